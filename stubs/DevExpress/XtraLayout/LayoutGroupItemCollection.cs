// Stands in for DevExpress.XtraLayout.LayoutGroupItemCollection (DevExpress WinForms): the items of a
// layout group.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.XtraLayout
{
    public class LayoutGroupItemCollection : IEnumerable<BaseLayoutItem>
    {
        private readonly LayoutControlGroup _group;
        private readonly List<BaseLayoutItem> _items = new List<BaseLayoutItem>();

        internal LayoutGroupItemCollection(LayoutControlGroup group)
        {
            _group = group;
        }

        public int Count => _items.Count;

        /// <summary>The number of groups among the items.</summary>
        public int GroupCount => _items.Count(x => x is LayoutControlGroup);

        public BaseLayoutItem this[int index] => _items[index];

        /// <summary>Adds items with the places a designer gave them.</summary>
        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (var item in items)
            {
                _group.AddCore(item);
            }
            _group.OnItemChanged();
        }

        internal List<BaseLayoutItem> List => _items;

        public IEnumerator<BaseLayoutItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
