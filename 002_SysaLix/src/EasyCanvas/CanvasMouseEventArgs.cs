using System.Drawing;
using System.Windows.Forms;

namespace SysaLix.EasyCanvas
{
    /// <summary>A mouse event on the canvas; Location is in view coordinates (IViewPort maps it to the image).</summary>
    public class CanvasMouseEventArgs
    {
        public CanvasMouseEventArgs(MouseEventArgs e)
        {
            Location = e.Location;
        }

        public PointF Location { get; }
    }
}
