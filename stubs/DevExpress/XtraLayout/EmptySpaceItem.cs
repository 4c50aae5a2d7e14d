// Stands in for DevExpress.XtraLayout.EmptySpaceItem (DevExpress WinForms): blank space in a layout.
using System;
using System.Drawing;

namespace DevExpress.XtraLayout
{
    public class EmptySpaceItem : BaseLayoutItem
    {
        internal override int MeasureHeight(LayoutControl owner, int width)
        {
            // Filler space is kept small so that it does not push the content apart.
            return ConstrainHeight(Math.Min(Size.Height > 0 ? Size.Height : 10, 10));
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
