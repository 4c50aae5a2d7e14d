// Stands in for DevExpress.XtraGrid.Columns.GridColumnSortInfoCollection (DevExpress WinForms).
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        /// <summary>
        /// Adding entries does not re-sort the rows here, unlike DevExpress, which sorts again when
        /// SortInfo changes.
        /// </summary>
        public void AddRange(GridColumnSortInfo[] infos)
        {
            foreach (var info in infos)
            {
                Add(info);
            }
        }
    }
}
