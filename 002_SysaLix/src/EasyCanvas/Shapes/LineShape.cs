using System.Drawing;
using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas.Shapes
{
    /// <summary>A line between two image points, with an optional arrowhead at either end.</summary>
    public class LineShape : ShapeBase
    {
        /// <summary>Length and half-width of an arrowhead, in view pixels.</summary>
        private const float ArrowLength = 10f;
        private const float ArrowHalfWidth = 4f;

        public PointF StartPoint { get; set; }

        public PointF EndPoint { get; set; }

        public bool ShowStartArrow { get; set; }

        public bool ShowEndArrow { get; set; }

        /// <summary>The direction from StartPoint to EndPoint in degrees.</summary>
        public float Angle => GeometryHelper.GetAngle(StartPoint, EndPoint);

        public override void Paint(PaintContext e)
        {
            e.DrawLine(StartPoint, EndPoint, Style);
            if (ShowStartArrow)
            {
                PaintArrow(e, StartPoint, Angle + 180);
            }
            if (ShowEndArrow)
            {
                PaintArrow(e, EndPoint, Angle);
            }
        }

        /// <summary>A filled arrowhead with its tip on the point, pointing in the direction angle.</summary>
        private void PaintArrow(PaintContext e, PointF tip, float angle)
        {
            var drawTip = tip.ScalePoint(e.ViewPort.Scale);
            var points = new[]
            {
                drawTip,
                drawTip.OffsetPoint(GeometryHelper.RotateVector(new PointF(-ArrowLength, ArrowHalfWidth), angle)),
                drawTip.OffsetPoint(GeometryHelper.RotateVector(new PointF(-ArrowLength, -ArrowHalfWidth), angle)),
            };
            using (var geometry = e.Factory.CreatePathGeometry().OpenAction(sink => sink.AddPolygonFigure(points, FigureBegin.Filled)))
            {
                e.Fill(geometry, Style);
            }
        }
    }
}
