// Stands in for DevExpress.XtraBars.BarLinkContainerItem (DevExpress WinForms): a set of links shown
// in a menu, here as a sub-menu under its caption.
namespace DevExpress.XtraBars
{
    public class BarLinkContainerItem : BarItem
    {
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        public BarItemPaintStyle PaintStyle { get; set; } = BarItemPaintStyle.Standard;

        public bool ShowMenuCaption { get; set; }
    }
}
