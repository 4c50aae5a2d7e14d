// Stands in for DevExpress.XtraEditors.XtraScrollableControl (DevExpress WinForms): a panel that
// scrolls its content. Mouse-wheel scrolling goes through OnMouseWheelCore, which subclasses
// override to switch it off.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraScrollableControl : Panel
    {
        public XtraScrollableControl()
        {
            AutoScroll = true;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            OnMouseWheelCore(e);
        }

        protected virtual void OnMouseWheelCore(MouseEventArgs ev)
        {
            base.OnMouseWheel(ev);
        }
    }
}
