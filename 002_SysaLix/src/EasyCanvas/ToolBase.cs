using System.Windows.Forms;

namespace SysaLix.EasyCanvas
{
    /// <summary>
    /// A tool of the canvas. The current tool sees each mouse and key event first; returning true
    /// keeps the canvas from handling it too (selecting, dragging, zooming).
    /// </summary>
    public abstract class ToolBase
    {
        public abstract string Name { get; }

        public Cursor Cursor { get; set; } = Cursors.Default;

        public CanvasBase Canvas { get; internal set; }

        public virtual bool KeyDown(KeyEventArgs e) => false;

        public virtual bool KeyUp(KeyEventArgs e) => false;

        public virtual bool MouseDown(CanvasMouseEventArgs e) => false;

        public virtual bool MouseMove(CanvasMouseEventArgs e) => false;

        public virtual bool MouseUp(CanvasMouseEventArgs e) => false;

        public virtual bool MouseWheel(CanvasMouseEventArgs e) => false;
    }
}
