using System.Drawing;
using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas.Shapes
{
    /// <summary>A dot at an image point, the same size at any zoom.</summary>
    public class PointShape : ShapeBase
    {
        /// <summary>Radius of the dot in view pixels.</summary>
        private const float Radius = 3f;

        public PointF Location { get; set; }

        public override void Paint(PaintContext e)
        {
            var points = GeometryHelper.GetArcPoints(Location.ScalePoint(e.ViewPort.Scale), Radius, 0, 360);
            using (var geometry = e.Factory.CreatePathGeometry().OpenAction(sink => sink.AddPolygonFigure(points, FigureBegin.Filled)))
            {
                e.Fill(geometry, Style);
            }
        }
    }
}
