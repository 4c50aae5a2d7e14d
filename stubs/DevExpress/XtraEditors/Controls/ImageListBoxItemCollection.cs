// Stands in for DevExpress.XtraEditors.Controls.ImageListBoxItemCollection (DevExpress WinForms): the
// items of an image list box, kept in the WinForms list box underneath.
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    public class ImageListBoxItemCollection
    {
        private readonly ListBox.ObjectCollection _items;

        internal ImageListBoxItemCollection(ListBox.ObjectCollection items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        public ImageListBoxItem this[int index] => (ImageListBoxItem)_items[index];

        public int Add(object value, int imageIndex)
        {
            return _items.Add(new ImageListBoxItem(value, imageIndex));
        }

        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>The index of the item that is, or whose value equals, the given object.</summary>
        public int IndexOf(object value)
        {
            for (var i = 0; i < _items.Count; i++)
            {
                var item = (ImageListBoxItem)_items[i];
                if (ReferenceEquals(item, value) || Equals(item.Value, value))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
