// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox (DevExpress WinForms):
// the items (description, value, image index) and the image list of an image combo box.
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        private object _smallImages;
        private HorzAlignment _glyphAlignment = HorzAlignment.Default;

        public new ImageComboBoxItemCollection Items => (ImageComboBoxItemCollection)base.Items;

        /// <summary>An ImageCollection or a WinForms ImageList.</summary>
        public object SmallImages
        {
            get => _smallImages;
            set { _smallImages = value; OnPropertiesChanged(); }
        }

        public HorzAlignment GlyphAlignment
        {
            get => _glyphAlignment;
            set { _glyphAlignment = value; OnPropertiesChanged(); }
        }

        internal override ComboBoxItemCollection CreateItems()
        {
            return new ImageComboBoxItemCollection();
        }
    }
}
