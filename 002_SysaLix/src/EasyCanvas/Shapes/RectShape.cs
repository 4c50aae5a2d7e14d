/*
 * Draws an upright rectangle outline by scaling its image corner and size by the view's zoom and
 * stroking a four-point polygon with the shape's style.
 */
using System;
using System.Drawing;
using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas.Shapes
{
    /// <summary>An upright rectangle from the corner Location; a negative Width or Height extends left or up.</summary>
    public class RectShape : ShapeBase
    {
        public PointF Location { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public bool Visible { get; set; } = true;

        public override void Paint(PaintContext e)
        {
            if (!Visible)
            {
                return;
            }

            // Example: Location (10,20), Width 5, Height -4 and Scale 2 give corners (20,40),
            // (30,40), (30,32), (20,32); the negative height only places the polygon above the
            // corner.
            var corner = Location.ScalePoint(e.ViewPort.Scale);
            var width = Width * e.ViewPort.Scale;
            var height = Height * e.ViewPort.Scale;
            var points = new[] { corner, corner.OffsetPoint(width, 0), corner.OffsetPoint(width, height), corner.OffsetPoint(0, height) };
            using (var geometry = e.Factory.CreatePathGeometry().OpenAction(sink => sink.AddPolygonFigure(points, FigureBegin.Hollow)))
            {
                e.Draw(geometry, Style);
            }
        }
    }
}
