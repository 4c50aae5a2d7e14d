// Stands in for DevExpress.XtraLayout.Utils.LayoutVisibility (DevExpress WinForms).
namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility
    {
        Always,
        Never
    }
}
