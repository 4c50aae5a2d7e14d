// Stands in for DevExpress.XtraGrid.Views.Layout.LayoutViewOptionsHeaderPanel (DevExpress WinForms).
namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutViewOptionsHeaderPanel
    {
        public bool EnableCustomizeButton { get; set; } = true;
    }
}
