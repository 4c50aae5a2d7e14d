using System.Drawing;
using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas.Objects
{
    /// <summary>
    /// The part of the ring between InnerRadius and OuterRadius around Location from StartAngle to
    /// EndAngle (degrees, clockwise on the image, turned by Angle); a whole ring when the sweep is
    /// 0 or 360. Handles in the middle of the sweep set both radii.
    /// </summary>
    public class SectorObject : RoiObject
    {
        public SectorObject()
        {
            AddRadiusHandle(() => OuterRadius, value => OuterRadius = value, () => (StartAngle + EndAngle) / 2);
            AddRadiusHandle(() => InnerRadius, value => InnerRadius = value, () => (StartAngle + EndAngle) / 2);
        }

        public float OuterRadius { get; set; }

        public float InnerRadius { get; set; }

        public float StartAngle { get; set; }

        public float EndAngle { get; set; } = 360f;

        public float Angle { get; set; }

        protected override float Rotation => Angle;

        protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
        {
            var sweep = EndAngle - StartAngle;
            var full = sweep == 0 || System.Math.Abs(sweep) >= 360;
            var outer = OuterRadius * viewPort.Scale;
            var inner = InnerRadius * viewPort.Scale;
            return factory.CreatePathGeometry().OpenAction(sink =>
            {
                if (full)
                {
                    sink.AddArcFigure(outer, 0, 360, FigureBegin.Filled);
                    sink.AddArcFigure(inner, 360, 0, FigureBegin.Filled);
                    return;
                }

                var points = GeometryHelper.GetArcPoints(PointF.Empty, outer, StartAngle, EndAngle);
                var innerPoints = GeometryHelper.GetArcPoints(PointF.Empty, inner, StartAngle, EndAngle);
                innerPoints.Reverse();
                points.AddRange(innerPoints);
                sink.AddPolygonFigure(points, FigureBegin.Filled);
            });
        }
    }
}
