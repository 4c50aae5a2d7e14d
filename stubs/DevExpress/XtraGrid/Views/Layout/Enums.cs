// Stands in for small enums of DevExpress.XtraGrid.Views.Layout (DevExpress WinForms): CardsAlignment
// and LayoutViewMode.
namespace DevExpress.XtraGrid.Views.Layout
{
    public enum CardsAlignment
    {
        Center,
        Near
    }

    public enum LayoutViewMode
    {
        SingleRecord,
        Column
    }
}
