/*
 * Labels a circle's radius with a leader and the text "R <radius> pixel". An arrow runs from the
 * circle at -45 degrees to a point a fixed screen distance away, and a horizontal line runs under
 * the text from there. Center and radius come from CenterFunc and RadiusFunc on each paint.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.RawShape;
using SysaLix.EasyCanvas.Shapes;
using SharpDX.Direct2D1;
using LineShape = SysaLix.EasyCanvas.Shapes.LineShape;

namespace SysaLix.EVSLib.Canvas.Markers;

public class RadiusMarker : RoiObject
{
    public RadiusMarker()
    {
        LineArrowShape.ShowStartArrow = true;
        LineArrowShape.Style = Style;

        LineShape.Style = Style;

        TextShape.ScaleFont = false;
        TextShape.FontSize = 16;
    }

    public LineShape LineArrowShape { get; } = new();
    public LineShape LineShape { get; } = new();
    public TextShape TextShape { get; } = new();

    public Func<PointF> CenterFunc { get; set; }
    public Func<float> RadiusFunc { get; set; }

    protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
    {
        return null;
    }

    public override void Paint(PaintContext e)
    {
        if (CenterFunc == null || RadiusFunc == null)
        {
            return;
        }

        var center = CenterFunc();
        var radius = RadiusFunc();

        TextShape.TextContent = $"R {radius:f4} pixel";
        if (TextShape.Metrics != null)
        {
            TextShape.Offset = new(0, -TextShape.Metrics.Value.Height);
            TextShape.Style = StyleSelected;

            // Rotating (radius, 0) by -45 degrees and adding it to the center gives the point on
            // the circle where the arrow starts.
            var offsetPoint = center.OffsetPoint(GeometryHelper.RotateVector(new PointF(radius, 0), -45));
            // The 25, -25 shift is applied in view coordinates and converted back, so the leader
            // has the same on-screen length at any zoom.
            var endPoint = ViewPort.ToRealPoint(ViewPort.ToViewPoint(offsetPoint).OffsetPoint(25, -25));
            // Text width is in view units; dividing by the scale gives real units, so the
            // underline matches the text width.
            var rightPoint = endPoint.OffsetPoint(TextShape.Metrics.Value.Width / e.ViewPort.Scale, 0);
            TextShape.Location = endPoint.GetCenter(rightPoint);
            TextShape.Paint(e);
            LineArrowShape.StartPoint = offsetPoint;
            LineArrowShape.EndPoint = endPoint;
            LineArrowShape.Paint(e);
            LineShape.StartPoint = endPoint;
            LineShape.EndPoint = rightPoint;
        }
        // Painted even when metrics are missing, using the endpoints last set.
        LineShape.Paint(e);
    }
}
