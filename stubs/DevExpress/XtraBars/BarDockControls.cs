// Stands in for DevExpress.XtraBars.BarDockControls (DevExpress WinForms): the dock strips of a
// BarManager.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars
{
    public class BarDockControls : Collection<BarDockControl>
    {
        private readonly BarManager _manager;

        internal BarDockControls(BarManager manager)
        {
            _manager = manager;
        }

        protected override void InsertItem(int index, BarDockControl item)
        {
            base.InsertItem(index, item);
            item.Manager = _manager;
        }
    }
}
