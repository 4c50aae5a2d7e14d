/*
 * Pans the canvas by the mouse's movement between successive events while a button is held. _last
 * holds the previous view position and is null when no drag is active.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SysaLix.EasyCanvas
{
    /// <summary>Drags the image: the view follows the mouse while a button is held.</summary>
    public class PanTool : ToolBase
    {
        private PointF? _last;

        public PanTool()
        {
            Cursor = Cursors.Hand;
        }

        public override string Name { get; } = "PanTool";

        public override bool MouseDown(CanvasMouseEventArgs e)
        {
            _last = e.Location;
            return true;
        }

        public override bool MouseMove(CanvasMouseEventArgs e)
        {
            if (_last == null)
            {
                return false;
            }

            // The delta is measured from the previous event, not the press, so each move pans by
            // its own step.
            Canvas.Pan(e.Location.X - _last.Value.X, e.Location.Y - _last.Value.Y);
            _last = e.Location;
            return true;
        }

        public override bool MouseUp(CanvasMouseEventArgs e)
        {
            _last = null;
            return true;
        }
    }
}
