// Stands in for DevExpress.XtraLayout.HiddenItemsCollection (DevExpress WinForms): the items a layout
// control (or a layout view) keeps without showing them.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraLayout
{
    /// <summary>
    /// Lists hidden items, setting or clearing each one's HiddenIn on add or removal, then runs the
    /// change callback (LayoutControl's ArrangeItems).
    /// </summary>
    public class HiddenItemsCollection
    {
        private readonly List<BaseLayoutItem> _items = new List<BaseLayoutItem>();
        private readonly Action _changed;

        internal HiddenItemsCollection(Action changed)
        {
            _changed = changed;
        }

        public int Count => _items.Count;

        public BaseLayoutItem this[int index] => _items[index];

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (var item in items)
            {
                _items.Add(item);
                item.HiddenIn = this;
            }
            _changed?.Invoke();
        }

        public int IndexOf(BaseLayoutItem item)
        {
            return _items.IndexOf(item);
        }

        public void RemoveAt(int index)
        {
            _items[index].HiddenIn = null;
            _items.RemoveAt(index);
            _changed?.Invoke();
        }

        internal bool Contains(BaseLayoutItem item)
        {
            return _items.Contains(item);
        }

        internal IEnumerable<BaseLayoutItem> Items => _items;
    }
}
