// Stands in for DevExpress.XtraEditors.ImageComboBoxEdit (DevExpress WinForms): a drop-down list of
// ImageComboBoxItems, each drawn with its image; the value is the selected item's Value.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public ImageComboBoxEdit()
        {
            ((ComboBox)InnerControl).DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemImageComboBox();
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            var combo = (ComboBox)InnerControl;
            // Items are picked from the list; typing is not offered.
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            var imageSize = ImageCollection.GetImageSize(Properties.SmallImages);
            combo.ItemHeight = System.Math.Max(combo.Font.Height + 8, imageSize.Height + 2);
        }

        internal override object GetValue(object item)
        {
            return item is ImageComboBoxItem imageItem ? imageItem.Value : item;
        }

        internal override void DrawItem(DrawItemEventArgs e, object item)
        {
            var x = e.Bounds.X + 2;
            if (item is ImageComboBoxItem imageItem)
            {
                var image = ImageCollection.GetImage(Properties.SmallImages, imageItem.ImageIndex);
                if (image != null)
                {
                    var size = System.Math.Min(e.Bounds.Height - 2, ImageCollection.GetImageSize(Properties.SmallImages).Height);
                    e.Graphics.DrawImage(image, new Rectangle(x, e.Bounds.Y + (e.Bounds.Height - size) / 2, size, size));
                    x += size + 4;
                }
            }
            TextRenderer.DrawText(e.Graphics, item?.ToString() ?? string.Empty, e.Font,
                new Rectangle(x, e.Bounds.Y, e.Bounds.Right - x, e.Bounds.Height), e.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}
