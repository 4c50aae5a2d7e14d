// Stands in for DevExpress.XtraBars.Ribbon.GalleryItemCollection (DevExpress WinForms): the items of a
// gallery group.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars.Ribbon
{
    public class GalleryItemCollection : Collection<GalleryItem>
    {
        private readonly GalleryItemGroup _group;

        internal GalleryItemCollection(GalleryItemGroup group)
        {
            _group = group;
        }

        protected override void InsertItem(int index, GalleryItem item)
        {
            base.InsertItem(index, item);
            item.Group = _group;
            _group.Gallery?.OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Group = null;
            base.RemoveItem(index);
            _group.Gallery?.OnChanged();
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Group = null;
            }
            base.ClearItems();
            _group.Gallery?.OnChanged();
        }
    }
}
