/*
 * Lets the user pick a rectangle with two mouse clicks and reports it through RectPicked.
 * MouseDown feeds a MultiClick with TotalStep 2, and MouseMove feeds its preview point. The first
 * click fixes the rectangle's corner, and moves resize the visible RectShape. The second click
 * hides it, normalizes it and raises RectPicked, converting it with the canvas view port when
 * ToRealRect is set. Escape raises Canceled.
 */
using System.Windows.Forms;
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.RawShape;
using SysaLix.EasyCanvas.Shapes;
using SysaLix.EasyCanvas.Style;
using SysaLix.EVSLib.Canvas.Component;

namespace SysaLix.EVSLib.Canvas.Tools;

public class RectPicker : ToolBase, IPaint
{
    public RectPicker()
    {
        Style.Stroke.Color = Color.FromArgb(67, 144, 216);
        Cursor = Cursors.Cross;
        // The preview rectangle uses the same Style object the picker holds at construction.
        _rectShape = new RectShape
        {
            Style = Style
        };
        _multiClickContext = new MultiClick(2)
        {
            OnStepChanged = context =>
            {
                // Only the first click sets the corner; the second step needs no action here.
                if (context.Step == 1)
                {
                    _rectShape.Location = context.ClickPoints[0];
                }
            },
            OnUpdate = context =>
            {
                // After a finished pick, Step is 0, so mouse moves leave the rectangle alone until
                // the next first click.
                if (context.Step < 1) return;

                _rectShape.Visible = true;
                // Width and height may be negative when the cursor is left of or above the first
                // click.
                _rectShape.Width = context.PreviewPoint.X - context.ClickPoints[0].X;
                _rectShape.Height = context.PreviewPoint.Y - context.ClickPoints[0].Y;
            },
            OnFinished = context =>
            {
                _rectShape.Visible = false;
                var left = _rectShape.Location.X;
                var top = _rectShape.Location.Y;
                // Normalizes the signed size. Location (100,50), width -30 and height 20 give left
                // 70, top 50, right 100 and bottom 70.
                var rect = RectangleF.FromLTRB(
                    Math.Min(left, left + _rectShape.Width),
                    Math.Min(top, top + _rectShape.Height),
                    Math.Max(left, left + _rectShape.Width),
                    Math.Max(top, top + _rectShape.Height));
                if (ToRealRect)
                {
                    rect = ((CanvasBase)Canvas).ViewPort.ToRealRect(rect);
                }
                OnRectPicked(rect);
            }
        };
    }
    public GeometryStyle Style { get; set; } = new()
    {
        Stroke = new()
        {
            Color = Color.FromArgb(67, 144, 216),
            LineStyle = LineStyle.Dash,
        }
    };
    public override string Name { get; } = nameof(RectPicker);

    public override bool KeyDown(KeyEventArgs e)
    {
        // Every key returns true; only Escape raises Canceled.
        if (e.KeyData == Keys.Escape)
        {
            OnCanceled();
        }
        return true;
    }

    public override bool MouseWheel(CanvasMouseEventArgs e)
    {
        return false;
    }

    public override bool MouseMove(CanvasMouseEventArgs e)
    {
        _multiClickContext.Update(e.Location);
        return true;
    }

    public override bool MouseUp(CanvasMouseEventArgs e)
    {
        return false;
    }

    public override bool KeyUp(KeyEventArgs e)
    {
        return false;
    }

    public override bool MouseDown(CanvasMouseEventArgs e)
    {
        _multiClickContext.Click(e.Location);
        return true;
    }

    public event EventHandler<EasyCanvas.EventArgs<RectangleF>> RectPicked;
    public event EventHandler Canceled;

    protected virtual void OnRectPicked(RectangleF rect)
    {
        RectPicked?.Invoke(this, new(rect));
    }

    protected virtual void OnCanceled()
    {
        Canceled?.Invoke(this, EventArgs.Empty);
    }

    public bool ToRealRect { get; set; } = true;
    private readonly MultiClick _multiClickContext;
    private readonly RectShape _rectShape;

    public void Paint(PaintContext e)
    {
        _rectShape.Paint(e);
    }
}
