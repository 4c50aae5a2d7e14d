/*
 * Draws an angle annotation where two lines cross; the lines come from Line1Func and Line2Func on
 * each paint. Paint finds the intersection of the infinite lines and draws dashed extensions when
 * the segments themselves do not meet. It then draws an arc of radius 25 between the two
 * directions, a point at the vertex and a rotated label with the arc's angle. CreateGeometry
 * returns null, so all drawing happens in Paint.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.RawShape;
using SysaLix.EasyCanvas.Shapes;
using SysaLix.EasyCanvas.Style;
using SysaLix.EVSLib.Canvas.Tools;
using SharpDX.Direct2D1;

namespace SysaLix.EVSLib.Canvas.Markers;

public class AngleMarker : RoiObject
{
    /// <summary>
    /// The arc uses the marker's Style, set to red dots. The vertex point uses StyleSelected, and
    /// both dash lines share one gray dash-dot style.
    /// </summary>
    public AngleMarker()
    {
        Style.Stroke.LineStyle = LineStyle.Dot;
        Style.Stroke.Color = Color.Red;
        ArcShape.Style = Style;

        PointShape.Style = StyleSelected;

        DashLine1.Style = DashLine2.Style = new GeometryStyle
        {
            Stroke = new()
            {
                Color = Color.Gray,
                LineStyle = LineStyle.DashDot
            }
        };
    }

    public PointShape PointShape { get; } = new();
    public TextShape TextShape { get; } = new();
    public ArcShape ArcShape { get; } = new();
    public LineShape DashLine1 { get; } = new();
    public LineShape DashLine2 { get; } = new();

    public Func<Line> Line1Func { get; set; }
    public Func<Line> Line2Func { get; set; }

    protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
    {
        return null;
    }

    public override void Paint(PaintContext e)
    {
        if (Line1Func == null || Line2Func == null)
        {
            return;
        }

        var line1 = Line1Func.Invoke();
        var line2 = Line2Func.Invoke();

        // When no intersection is found, nothing is drawn.
        if (!GeometryHelper.GetLine2DIntersection(line1.Point1, line1.Point2,
                line2.Point1, line2.Point2, out var intersection))
        {
            return;
        }

        PaintDashLine(e, line1, line2, intersection);

        //  arc
        ArcShape.Center = intersection;
        ArcShape.Radius = 25;
        // The arc is measured from the directions of line1.Point1 and line2.Point2 as seen from
        // the intersection.
        var startAngle = GeometryHelper.GetAngle(intersection, line1.Point1);
        var endAngle = GeometryHelper.GetAngle(intersection, line2.Point2);
        if (endAngle < startAngle)
        {
            (endAngle, startAngle) = (startAngle, endAngle);
        }

        // Keeps the smaller arc. With angles 10 and 300 the span is 290, so the arc becomes 300 to
        // 370, spanning 70 degrees.
        if (endAngle - startAngle > 180)
        {
            var angle = endAngle - startAngle;
            var leftAngle = 360 - angle;
            startAngle += angle;
            endAngle = startAngle + leftAngle;
        }
        ArcShape.StartAngle = startAngle;
        ArcShape.EndAngle = endAngle;
        ArcShape.Paint(e);

        //  point
        PointShape.Location = intersection;
        PointShape.Paint(e);

        //  text
        TextShape.TextContent = $"A {ArcShape.Angle:f4} °";
        // Without text metrics only the label is skipped; the arc and point are already drawn.
        if (TextShape.Metrics == null)
            return;
        // The label is turned perpendicular to the arc's middle direction. It is placed at the
        // intersection, offset by the point ArcShape.GetPoint gives for that direction, and lifted
        // by its own height.
        TextShape.Angle = startAngle / 2 + endAngle / 2 + 90;
        TextShape.Location = GdiDrawingHelper.OffsetPoint(intersection, ArcShape.GetPoint(startAngle / 2 + endAngle / 2));
        TextShape.Offset = new(0, -TextShape.Metrics.Value.Height);
        TextShape.Style = StyleSelected;
        TextShape.Paint(e);
    }

    private void PaintDashLine(PaintContext e, Line l1, Line l2, PointF point)
    {
        // Dash lines are drawn only when the two segments do not cross, so the vertex lies on an
        // extension of at least one of them.
        if (!GeometryHelper.IsLineSegment2DIntersection(l1.Point1, l1.Point2, l2.Point1, l2.Point2))
        {
            DashLine1.StartPoint = DashLine2.StartPoint = point;
            // For each segment that does not contain the vertex within 0.5, a dash line joins the
            // vertex to that segment's nearer end.
            if (!GeometryHelper.IsPointOnLineSegment(point, l1.Point1, l1.Point2, epsilon: .5f))
            {
                var dis1 = GeometryHelper.GetDistance(point, l1.Point1);
                var dis2 = GeometryHelper.GetDistance(point, l1.Point2);
                DashLine1.EndPoint = dis1 < dis2 ? l1.Point1 : l1.Point2;
                DashLine1.Paint(e);
            }

            if (!GeometryHelper.IsPointOnLineSegment(point, l2.Point1, l2.Point2, epsilon: .5f))
            {
                var dis1 = GeometryHelper.GetDistance(point, l2.Point1);
                var dis2 = GeometryHelper.GetDistance(point, l2.Point2);
                DashLine2.EndPoint = dis1 < dis2 ? l2.Point1 : l2.Point2;
                DashLine2.Paint(e);
            }
        }
    }
}
