// Stands in for DevExpress.XtraBars.BarButtonItem (DevExpress WinForms): a menu or toolbar button.
namespace DevExpress.XtraBars
{
    public class BarButtonItem : BarItem
    {
    }
}
