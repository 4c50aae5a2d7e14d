// Stands in for DevExpress.XtraGrid.Views.Layout.LayoutViewField (DevExpress WinForms): where a
// column's value sits on a card.
using DevExpress.XtraLayout;

namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutViewField : LayoutControlItem
    {
        public int EditorPreferredWidth { get; set; }
    }
}
