// Stands in for DevExpress.XtraBars.BarItem (DevExpress WinForms): a command shown in bars and menus.
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.XtraBars
{
    public abstract class BarItem : Component
    {
        internal BarItem()
        {
        }

        public event ItemClickEventHandler ItemClick;

        public string Name { get; set; }

        public string Caption { get; set; } = string.Empty;

        public Image Glyph { get; set; }

        public Image LargeGlyph { get; set; }

        public int Id { get; set; }

        public int ImageIndex { get; set; } = -1;

        public BarItemVisibility Visibility { get; set; } = BarItemVisibility.Always;

        internal BarManager Manager { get; set; }

        /// <summary>The image to show: the Glyph, else the manager's image at ImageIndex.</summary>
        internal Image GetImage()
        {
            return Glyph ?? Utils.ImageCollection.GetImage(Manager?.Images, ImageIndex);
        }

        internal void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }
}
