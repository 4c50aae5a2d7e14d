using System.Drawing;
using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas.Shapes
{
    /// <summary>An arc of Radius (image units) around Center from StartAngle to EndAngle (degrees).</summary>
    public class ArcShape : ShapeBase
    {
        public PointF Center { get; set; }

        public float Radius { get; set; }

        public float StartAngle { get; set; }

        public float EndAngle { get; set; }

        /// <summary>The sweep of the arc in degrees.</summary>
        public float Angle => EndAngle - StartAngle;

        /// <summary>The point of the arc's circle in the direction angle, relative to Center.</summary>
        public PointF GetPoint(float angle)
        {
            return GeometryHelper.RotateVector(new PointF(Radius, 0), angle);
        }

        public override void Paint(PaintContext e)
        {
            var points = GeometryHelper.GetArcPoints(Center.ScalePoint(e.ViewPort.Scale), Radius * e.ViewPort.Scale, StartAngle, EndAngle);
            using (var geometry = e.Factory.CreatePathGeometry().OpenAction(sink =>
            {
                sink.BeginFigure(points[0].ToD2DPointF(), FigureBegin.Hollow);
                for (var i = 1; i < points.Count; i++)
                {
                    sink.AddLine(points[i].ToD2DPointF());
                }
                sink.EndFigure(FigureEnd.Open);
            }))
            {
                e.Draw(geometry, Style);
            }
        }
    }
}
