using System;
using System.Drawing;

namespace SysaLix.Geometry
{
    /// <summary>
    /// A 2D coordinate system in image pixels, given by its origin and the end points of its two
    /// axes.
    /// </summary>
    public class CoordinateSystemInfo
    {
        public CoordinateSystemInfo(PointF origin, PointF xAxisPoint, PointF yAxisPoint)
        {
            Origin = origin;
            XAxisPoint = xAxisPoint;
            YAxisPoint = yAxisPoint;
        }

        public PointF Origin { get; }

        /// <summary>
        /// The end point of the drawn X axis.
        /// </summary>
        public PointF XAxisPoint { get; }

        /// <summary>
        /// The end point of the drawn Y axis.
        /// </summary>
        public PointF YAxisPoint { get; }

        /// <summary>
        /// Direction of the X axis in degrees, atan2 of its image vector (y down), so it is the
        /// angle that Graphics.RotateTransform and VectorUtility.RotateVector turn (1, 0) by.
        /// </summary>
        public float Angle
        {
            get
            {
                return (float)(Math.Atan2(XAxisPoint.Y - Origin.Y, XAxisPoint.X - Origin.X) * 180.0 / Math.PI);
            }
        }

        /// <summary>
        /// Length of the X axis in pixels.
        /// </summary>
        public float AxisLength
        {
            get
            {
                double dx = XAxisPoint.X - Origin.X;
                double dy = XAxisPoint.Y - Origin.Y;
                return (float)Math.Sqrt(dx * dx + dy * dy);
            }
        }

        /// <summary>
        /// True when the Y axis is the X axis turned by -90 degrees (counter-clockwise on
        /// screen), so that with y pointing down the system looks right-handed: X right, Y up.
        /// </summary>
        public bool RightHanded
        {
            get
            {
                double xx = XAxisPoint.X - Origin.X;
                double xy = XAxisPoint.Y - Origin.Y;
                double yx = YAxisPoint.X - Origin.X;
                double yy = YAxisPoint.Y - Origin.Y;
                return xx * yy - xy * yx < 0;
            }
        }
    }
}
