// Stands in for DevExpress.XtraBars.Ribbon.GalleryItem (DevExpress WinForms): an image with a caption
// in a gallery, which the user can check by clicking it.
using System.Drawing;

namespace DevExpress.XtraBars.Ribbon
{
    public class GalleryItem
    {
        private bool _checked;

        public GalleryItem(Image image, string caption, string description)
        {
            Image = image;
            Caption = caption;
            Description = description;
        }

        public Image Image { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public string Hint { get; set; }

        public object Tag { get; set; }

        public bool Checked
        {
            get => _checked;
            set
            {
                _checked = value;
                Group?.Gallery?.OnChanged();
            }
        }

        internal GalleryItemGroup Group { get; set; }
    }
}
