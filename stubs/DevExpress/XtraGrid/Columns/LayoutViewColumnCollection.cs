// Stands in for DevExpress.XtraGrid.Columns.LayoutViewColumnCollection (DevExpress WinForms).
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid.Columns
{
    public class LayoutViewColumnCollection : Collection<LayoutViewColumn>
    {
        /// <summary>
        /// Adding columns does not rebuild the shown list here, unlike DevExpress, which updates
        /// the view at once.
        /// </summary>
        public void AddRange(LayoutViewColumn[] columns)
        {
            foreach (var column in columns)
            {
                Add(column);
            }
        }
    }
}
