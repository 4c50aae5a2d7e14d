// Stands in for DevExpress.XtraEditors.ImageListBoxControl (DevExpress WinForms): a WinForms ListBox
// whose items (ImageListBoxItem) are drawn with their image from ImageList before their value.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class ImageListBoxControl : ListBox
    {
        private object _imageList;

        public ImageListBoxControl()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            Items = new ImageListBoxItemCollection(base.Items);
        }

        public new ImageListBoxItemCollection Items { get; }

        /// <summary>An ImageCollection or a WinForms ImageList.</summary>
        public object ImageList
        {
            get => _imageList;
            set
            {
                _imageList = value;
                var size = ImageCollection.GetImageSize(value);
                ItemHeight = System.Math.Max(Font.Height + 4, size.Height + 4);
                Invalidate();
            }
        }

        /// <summary>The value of the selected item.</summary>
        public new object SelectedValue => (SelectedItem as ImageListBoxItem)?.Value;

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < base.Items.Count && base.Items[e.Index] is ImageListBoxItem item)
            {
                var x = e.Bounds.X + 2;
                var image = ImageCollection.GetImage(_imageList, item.ImageIndex);
                if (image != null)
                {
                    var size = ImageCollection.GetImageSize(_imageList);
                    e.Graphics.DrawImage(image, new Rectangle(x, e.Bounds.Y + 2, size.Width, size.Height));
                    x += size.Width + 6;
                }
                TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font,
                    new Rectangle(x, e.Bounds.Y, e.Bounds.Right - x, e.Bounds.Height), e.ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
