/*
 * Draws the base rectangle, then a line along the x axis of the drawing frame with a filled
 * triangular arrowhead at its positive end.
 */
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Objects;

namespace SysaLix.EVSLib.Canvas
{
    /// <summary>Rectangle with a direction: an arrow along its centre line points along Angle.</summary>
    public class DirectedRect : RectObject
    {
        public override void PaintNormal(PaintContext e)
        {
            // The base is painted first, so the arrow lies on top of the rectangle.
            base.PaintNormal(e);

            // The line spans the drawn width about the origin: a drawn width of 100 gives a line
            // from (-50, 0) to (50, 0).
            var halfWidth = GetDrawWidth(e.ViewPort.Scale) / 2;
            var from = new RawVector2(-halfWidth, 0);
            var to = new RawVector2(halfWidth, 0);
            using (var brush = e.RenderTarget.CreateSolidColorBrush(Style.Stroke.Color.ToD2DColor()))
            using (var arrow = e.Factory.CreatePathGeometry().OpenAction(sink =>
            {
                // The arrowhead is a fixed 10 by 8 triangle that does not scale: tip (50, 0) gives
                // base corners (40, -4) and (40, 4).
                sink.BeginFigure(to, FigureBegin.Filled);
                sink.AddLine(new RawVector2(to.X - 10, to.Y - 4));
                sink.AddLine(new RawVector2(to.X - 10, to.Y + 4));
                sink.EndFigure(FigureEnd.Closed);
            }))
            {
                e.RenderTarget.DrawLine(from, to, brush);
                e.RenderTarget.FillGeometry(arrow, brush);
            }
        }
    }
}
