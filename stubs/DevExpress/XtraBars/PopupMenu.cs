// Stands in for DevExpress.XtraBars.PopupMenu (DevExpress WinForms): a context menu of bar item links,
// shown as a WinForms ContextMenuStrip.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class PopupMenu : Component, ISupportInitialize
    {
        private ContextMenuStrip _menu;

        public PopupMenu()
        {
        }

        public PopupMenu(IContainer container) : this()
        {
            container?.Add(this);
        }

        public string Name { get; set; }

        public BarManager Manager { get; set; }

        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        /// <summary>Shows the menu at a point on the screen.</summary>
        public void ShowPopup(Point point)
        {
            _menu?.Dispose();
            _menu = new ContextMenuStrip();
            AddLinks(_menu.Items, LinksPersistInfo);
            _menu.Show(point);
        }

        private void AddLinks(ToolStripItemCollection target, LinksInfo links)
        {
            foreach (var link in links)
            {
                var item = link.Item;
                if (item == null || item.Visibility == BarItemVisibility.Never)
                {
                    continue;
                }
                if (item.Manager == null)
                {
                    item.Manager = Manager;
                }
                var menuItem = new ToolStripMenuItem(item.Caption, item.GetImage());
                switch (item)
                {
                    case BarSubItem subItem:
                        AddLinks(menuItem.DropDownItems, subItem.LinksPersistInfo);
                        break;
                    // A link container opens a sub-menu under its caption in this stub, whereas
                    // DevExpress shows the container's links in place in the parent menu.
                    case BarLinkContainerItem container:
                        AddLinks(menuItem.DropDownItems, container.LinksPersistInfo);
                        break;
                    default:
                        menuItem.Click += (s, e) => item.PerformClick();
                        break;
                }
                target.Add(menuItem);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _menu?.Dispose();
            }
            base.Dispose(disposing);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
