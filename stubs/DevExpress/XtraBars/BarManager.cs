// Stands in for DevExpress.XtraBars.BarManager (DevExpress WinForms): the component that owns the bar
// items, images and editors of a form's menus.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager()
        {
            Items = new BarItems(this);
            DockControls = new BarDockControls(this);
        }

        public BarManager(IContainer container) : this()
        {
            container?.Add(this);
        }

        public BarItems Items { get; }

        public BarDockControls DockControls { get; }

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        /// <summary>The control the bars belong to.</summary>
        public Control Form { get; set; }

        /// <summary>The item images (an ImageCollection or a WinForms ImageList).</summary>
        public object Images { get; set; }

        public int MaxItemId { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
