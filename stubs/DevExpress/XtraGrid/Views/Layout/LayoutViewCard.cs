// Stands in for DevExpress.XtraGrid.Views.Layout.LayoutViewCard (DevExpress WinForms): the template of
// the cards of a layout view: which fields a card has.
using DevExpress.XtraLayout;

namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutViewCard : LayoutControlGroup
    {
        public LayoutViewCardOptionsItemText OptionsItemText { get; } = new LayoutViewCardOptionsItemText();
    }
}
