/*
 * Draws a dimension line between two points, with extension lines and an optional text label; the
 * points come from StartPointFunc and EndPointFunc. Paint builds the arrowed LineShape from the
 * points according to Direction and MarkerOffset. LineShape1 and LineShape2 then join each real
 * point to its end of that line. All three are painted, followed by the text from TextFunc placed
 * along the line. The marker creates its four shapes and disposes them.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Shapes;

namespace SysaLix.EVSLib.Canvas.Markers;

public class DistanceMarker : IPaint, IDisposable
{
    /// <summary>
    /// Only the main dimension line has arrows; the two extension lines are plain. The label uses
    /// font size 16 with ScaleFont turned off.
    /// </summary>
    public DistanceMarker()
    {
        LineShape.ShowStartArrow = true;
        LineShape.ShowEndArrow = true;

        LineShape1.ShowStartArrow = false;
        LineShape1.ShowEndArrow = false;

        LineShape2.ShowStartArrow = false;
        LineShape2.ShowEndArrow = false;

        TextShape.ScaleFont = false;
        TextShape.FontSize = 16;
    }

    /// <summary>
    /// X measures horizontally, Y vertically, and XY along the straight line between the points.
    /// </summary>
    public enum DirectionType
    {
        X,
        Y,
        XY,
    }

    public LineShape LineShape1 { get; } = new();
    public LineShape LineShape2 { get; } = new();
    public LineShape LineShape { get; } = new();
    public TextShape TextShape { get; } = new();

    public DirectionType Direction { get; set; } = DirectionType.XY;
    /// <summary>
    /// A shift added to both ends of the dimension line, moving it away from the measured points.
    /// </summary>
    public PointF MarkerOffset { get; set; }
    public Func<PointF> StartPointFunc { get; set; }
    public Func<PointF> EndPointFunc { get; set; }
    public Func<string> TextFunc { get; set; }


    public void Paint(PaintContext e)
    {
        if (StartPointFunc == null || EndPointFunc == null)
        {
            return;
        }

        // rotationAngle is the rotation in degrees used only by the X direction.
        var startPoint = StartPointFunc(); var rotationAngle = 0f;
        var endPoint = EndPointFunc();

        switch (Direction)
        {
            // With start (0,0), end (50,30) and offset (0,-10), the line runs from (0,-10) to
            // (50,-10).
            case DirectionType.X:
                
                // X mode takes the horizontal span at the start point's Y, shifts it by
                // MarkerOffset, then rotates it by rotationAngle about its midpoint.
                var start = GdiDrawingHelper.OffsetPoint(startPoint, MarkerOffset);
                var end = GdiDrawingHelper.OffsetPoint(new PointF(endPoint.X, startPoint.Y), MarkerOffset);
                var center =  GeometryHelper.GetCenter(start, end);
                var vectorStart = new PointF(start.X - center.X, start.Y - center.Y);
                var vectorEnd = new PointF(end.X - center.X, end.Y - center.Y);
                var rotationVector = GeometryHelper.RotateVector(vectorStart, rotationAngle);  
                var rotationVector1 = GeometryHelper.RotateVector(vectorEnd, rotationAngle);
                var rotatedStart = new PointF(rotationVector.X + center.X, rotationVector.Y + center.Y);
                var rotatedEnd = new PointF(rotationVector1.X + center.X, rotationVector1.Y + center.Y);
                LineShape.StartPoint = rotatedStart;
                LineShape.EndPoint = rotatedEnd;
                break;
            // The vertical span at the start point's X, shifted by MarkerOffset.
            case DirectionType.Y:
                LineShape.StartPoint = GdiDrawingHelper.OffsetPoint(startPoint, MarkerOffset);
                LineShape.EndPoint = GdiDrawingHelper.OffsetPoint(new PointF(startPoint.X, endPoint.Y), MarkerOffset);
                break;
            case DirectionType.XY:
                LineShape.StartPoint = GdiDrawingHelper.OffsetPoint(new PointF(startPoint.X, startPoint.Y), MarkerOffset);
                LineShape.EndPoint = GdiDrawingHelper.OffsetPoint(new PointF(endPoint.X, endPoint.Y), MarkerOffset);
                break;
        }
        // Extension lines run from each measured point to the matching end of the dimension line.
        // In XY mode with a zero offset, both shrink to a single point.
        LineShape1.StartPoint = new PointF(startPoint.X, startPoint.Y);
        LineShape1.EndPoint = LineShape.StartPoint;

        LineShape2.StartPoint = new PointF(endPoint.X, endPoint.Y);
        LineShape2.EndPoint = LineShape.EndPoint;
        
        LineShape1.Paint(e);
        LineShape2.Paint(e);
        LineShape.Paint(e);

        PaintText(e);
    }

    private void PaintText(PaintContext e)
    {
        if (TextFunc == null)
        {
            return;
        }

        var content = TextFunc();

        // Null or empty text draws no label.
        if (string.IsNullOrEmpty(content))
            return;
        TextShape.TextContent = content;
        if (TextShape.Metrics == null)
            return;
    
        // Folds the line angle into the range -90 to 90: 170 becomes -10, and -120 becomes 60.
        var angle = LineShape.Angle;
        if (angle < -90)
            angle = angle + 180;
        else if (angle > 90)
            angle = angle - 180; 
        TextShape.Angle = angle;

        // The label is centered on the dimension line and lifted by its own height.
        TextShape.Location = GeometryHelper.GetCenter(LineShape.StartPoint, LineShape.EndPoint);
        TextShape.Offset = new PointF(0, -TextShape.Metrics.Value.Height);
        TextShape.Paint(e);
    }
    /// <summary>
    /// Releases the four shapes this marker created.
    /// </summary>
    public void Dispose()
    {
        LineShape1?.Dispose();
        LineShape2?.Dispose();
        LineShape?.Dispose();
        TextShape?.Dispose();
    }
}
