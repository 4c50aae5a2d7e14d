// Stands in for the CustomHeaderButtons list of DevExpress.XtraLayout.LayoutControlGroup (DevExpress
// WinForms).
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraEditors.ButtonPanel;

namespace DevExpress.XtraLayout
{
    /// <summary>
    /// Lists header buttons; AddRange appends them and then reports the change to the owner item.
    /// </summary>
    public class CustomHeaderButtonCollection : IEnumerable<IBaseButton>
    {
        private readonly BaseLayoutItem _owner;
        private readonly List<IBaseButton> _buttons = new List<IBaseButton>();

        internal CustomHeaderButtonCollection(BaseLayoutItem owner)
        {
            _owner = owner;
        }

        public int Count => _buttons.Count;

        public void AddRange(IBaseButton[] buttons)
        {
            _buttons.AddRange(buttons);
            _owner.OnItemChanged();
        }

        public IEnumerator<IBaseButton> GetEnumerator()
        {
            return _buttons.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
