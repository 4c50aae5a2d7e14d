/*
 * An elliptical region with a radius handle on each axis. Its geometry is a unit circle sampled
 * into points and stretched by the half-axes, and the base class frame applies Angle.
 */
using System.Collections.Generic;
using System.Drawing;
using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas.Objects
{
    /// <summary>An ellipse of half-axes Radius1 (along Angle) and Radius2 around Location, a handle on each axis.</summary>
    public class EllipseObject : RoiObject
    {
        public EllipseObject()
        {
            AddRadiusHandle(() => Radius1, value => Radius1 = value, () => 0f);
            // This handle sits at 90 degrees, on the Radius2 axis.
            AddRadiusHandle(() => Radius2, value => Radius2 = value, () => 90f);
        }

        public float Radius1 { get; set; }

        public float Radius2 { get; set; }

        public float Angle { get; set; }

        protected override float Rotation => Angle;

        protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
        {
            var points = new List<PointF>();
            foreach (var point in GeometryHelper.GetArcPoints(PointF.Empty, 1, 0, 360))
            {
                // Each unit-circle point is stretched by its half-axis and the view scale, so the
                // outline is a 181-point polygon.
                points.Add(new PointF(point.X * Radius1 * viewPort.Scale, point.Y * Radius2 * viewPort.Scale));
            }
            return factory.CreatePathGeometry().OpenAction(sink => sink.AddPolygonFigure(points, FigureBegin.Filled));
        }
    }
}
