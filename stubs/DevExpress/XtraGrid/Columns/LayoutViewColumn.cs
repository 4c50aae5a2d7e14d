// Stands in for DevExpress.XtraGrid.Columns.LayoutViewColumn (DevExpress WinForms): a column of a
// layout (card) view, shown in the field LayoutViewField.
using DevExpress.XtraGrid.Views.Layout;

namespace DevExpress.XtraGrid.Columns
{
    public class LayoutViewColumn : GridColumn
    {
        public LayoutViewField LayoutViewField { get; set; }
    }
}
