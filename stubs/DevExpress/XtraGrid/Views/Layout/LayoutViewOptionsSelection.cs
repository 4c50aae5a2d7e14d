// Stands in for DevExpress.XtraGrid.Views.Layout.LayoutViewOptionsSelection (DevExpress WinForms).
using System;

namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutViewOptionsSelection
    {
        private bool _multiSelect;

        /// <summary>
        /// DevExpress does not have this event; it lets LayoutView give the list the new
        /// MultiSelect at once.
        /// </summary>
        internal event EventHandler Changed;

        public bool MultiSelect
        {
            get => _multiSelect;
            set { _multiSelect = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }
}
