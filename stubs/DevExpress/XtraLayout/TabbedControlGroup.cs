// Stands in for DevExpress.XtraLayout.TabbedControlGroup (DevExpress WinForms): a set of tab pages in
// a layout. The screens only declare one; it has no pages and takes no space.
using System.Drawing;

namespace DevExpress.XtraLayout
{
    public class TabbedControlGroup : BaseLayoutItem
    {
        internal override int MeasureHeight(LayoutControl owner, int width)
        {
            return 0;
        }

        internal override void Arrange(LayoutControl owner, Rectangle bounds)
        {
        }

        internal override void Hide(LayoutControl owner)
        {
        }

        internal override void Detach(LayoutControl owner)
        {
        }
    }
}
