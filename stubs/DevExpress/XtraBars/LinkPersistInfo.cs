// Stands in for DevExpress.XtraBars.LinkPersistInfo (DevExpress WinForms): a link from a menu to one
// of its items.
namespace DevExpress.XtraBars
{
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }
}
