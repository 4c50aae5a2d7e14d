// Stands in for DevExpress.XtraEditors.Controls.ImageListBoxItem (DevExpress WinForms): an item of an
// image list box: its value and the index of its image.
namespace DevExpress.XtraEditors.Controls
{
    public class ImageListBoxItem
    {
        public ImageListBoxItem(object value, int imageIndex)
        {
            Value = value;
            ImageIndex = imageIndex;
        }

        public object Value { get; set; }

        public int ImageIndex { get; set; }

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }
}
