// Stands in for DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode (DevExpress WinForms).
namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode
    {
        Default,
        Never
    }
}
