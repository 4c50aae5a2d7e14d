// Stands in for DevExpress.XtraBars.Ribbon.GalleryItemGroup (DevExpress WinForms): a captioned group
// of gallery items.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.XtraBars.Ribbon
{
    public class GalleryItemGroup
    {
        private string _caption;
        private bool _visible = true;

        public GalleryItemGroup()
        {
            Items = new GalleryItemCollection(this);
        }

        public string Caption
        {
            get => _caption;
            set { _caption = value; Gallery?.OnChanged(); }
        }

        public object Tag { get; set; }

        public bool Visible
        {
            get => _visible;
            set { _visible = value; Gallery?.OnChanged(); }
        }

        public GalleryItemCollection Items { get; }

        internal GalleryControlGallery Gallery { get; set; }

        public List<GalleryItem> GetCheckedItems()
        {
            return Items.Where(x => x.Checked).ToList();
        }
    }
}
