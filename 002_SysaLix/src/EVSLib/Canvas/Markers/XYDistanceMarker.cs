/*
 * Shows the horizontal and vertical offsets between two points as right-angle guide lines,
 * labelled "X <d> pixel" and "Y <d> pixel". XYDistanceMarker draws both parts. XDistanceMarker and
 * YDistanceMarker each switch one part off in their constructors through EnableY or EnableX.
 * Points are read from StartPointFunc and EndPointFunc on each paint, and CreateGeometry returns
 * null, so all drawing happens in Paint.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Shapes;
using LineShape = SysaLix.EasyCanvas.Shapes.LineShape;

namespace SysaLix.EVSLib.Canvas.Markers;

public class XDistanceMarker : XYDistanceMarker
{
    public XDistanceMarker()
    {
        EnableY = false;
    }
}
public class YDistanceMarker : XYDistanceMarker
{
    public YDistanceMarker()
    {
        EnableX = false;
    }
}

public class XYDistanceMarker : RoiObject
{
    /// <summary>
    /// Only the two measuring lines, X1 and Y1, carry arrows. All four guide lines share one style
    /// object from Style.Clone(), set to red dash-dot.
    /// </summary>
    public XYDistanceMarker()
    {
        LineShapeX1.ShowStartArrow = true;
        LineShapeX1.ShowEndArrow = true;
        LineShapeY1.ShowStartArrow = true;
        LineShapeY1.ShowEndArrow = true;

        TextShapeX.ScaleFont = false;
        TextShapeX.FontSize = 16;
        TextShapeY.ScaleFont = false;
        TextShapeY.FontSize = 16;
        var lineStyle = Style.Clone();
        lineStyle.Stroke.LineStyle = LineStyle.DashDot;
        lineStyle.Stroke.Color = Color.Red;
        LineShapeX1.Style = lineStyle;
        LineShapeY2.Style = lineStyle;
        LineShapeY1.Style = lineStyle;
        LineShapeX2.Style = lineStyle;
    }

    public LineShape LineShapeX1 { get; } = new();
    public LineShape LineShapeY2 { get; } = new();
    public LineShape LineShapeY1 { get; } = new();
    public LineShape LineShapeX2 { get; } = new();
    public TextShape TextShapeX { get; } = new();
    public TextShape TextShapeY { get; } = new();

    /// <summary>
    /// Protected, so only subclasses choose which parts are drawn.
    /// </summary>
    protected bool EnableX { get; set; } = true;
    protected bool EnableY { get; set; } = true;

    public Func<PointF> StartPointFunc { get; set; }
    public Func<PointF> EndPointFunc { get; set; }

    protected override SharpDX.Direct2D1.Geometry CreateGeometry(SharpDX.Direct2D1.Factory factory, IViewPort viewPort)
    {
        return null;
    }

    public override void Paint(PaintContext e)
    {
        if (StartPointFunc == null || EndPointFunc == null)
        {
            return;
        }
        var p1 = StartPointFunc();
        var p2 = EndPointFunc();
        // X1 runs horizontally from p1 to (p2.X, p1.Y), and X2 continues vertically to p2. With p1
        // (10,20) and p2 (40,60), the label reads X 30.0000 pixel.
        if (EnableX)
        {
            LineShapeX1.StartPoint = new PointF(p1.X, p1.Y);
            LineShapeX1.EndPoint = new(p2.X, p1.Y);
            LineShapeX1.Paint(e);

            LineShapeX2.StartPoint = new(p2.X, p1.Y);
            LineShapeX2.EndPoint = new(p2.X, p2.Y);
            LineShapeX2.Paint(e);

            // The length is the distance between X1's ends, so it is never negative.
            TextShapeX.TextContent = $"X {GeometryHelper.GetDistance(LineShapeX1.StartPoint, LineShapeX1.EndPoint):f4} pixel";
            if (TextShapeX.Metrics != null)
            {
                TextShapeX.Location = LineShapeX1.StartPoint.GetCenter(LineShapeX1.EndPoint);
                TextShapeX.Offset = new(0, -TextShapeX.Metrics.Value.Height);
                TextShapeX.Style = StyleSelected;
                TextShapeX.Paint(e);
            }
        }

        // Y1 runs vertically from p1 to (p1.X, p2.Y), and Y2 runs horizontally from there to p2.
        // For the same points, the label reads Y 40.0000 pixel.
        if (EnableY)
        {

            LineShapeY1.StartPoint = new PointF(p1.X, p1.Y);
            LineShapeY1.EndPoint = new(p1.X, p2.Y);
            LineShapeY1.Paint(e);

            LineShapeY2.StartPoint = new(p1.X, p2.Y);
            LineShapeY2.EndPoint = new(p2.X, p2.Y);
            LineShapeY2.Paint(e);

            TextShapeY.TextContent = $"Y {GeometryHelper.GetDistance(LineShapeY1.StartPoint, LineShapeY1.EndPoint):f4} pixel";
            if (TextShapeY.Metrics != null)
            {
                // Rotated 90 degrees to run along the vertical line.
                TextShapeY.Angle = 90;
                TextShapeY.Location = LineShapeY1.StartPoint.GetCenter(LineShapeY1.EndPoint);
                TextShapeY.Offset = new(0, -TextShapeY.Metrics.Value.Height);
                TextShapeY.Style = StyleSelected;
                TextShapeY.Paint(e);
            }
        }
    }

    /// <summary>
    /// Disposes the base first, then the six shapes this marker created.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        LineShapeX1?.Dispose();
        LineShapeY1?.Dispose();
        LineShapeX2?.Dispose();
        LineShapeY2?.Dispose();
        TextShapeX?.Dispose();
        TextShapeY?.Dispose();
    }
}
