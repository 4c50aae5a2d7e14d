// Stands in for DevExpress.XtraBars.BarSubItem (DevExpress WinForms): a menu item that opens a
// sub-menu of its links.
namespace DevExpress.XtraBars
{
    public class BarSubItem : BarItem
    {
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
    }
}
