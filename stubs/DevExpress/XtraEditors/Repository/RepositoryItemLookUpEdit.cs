// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit (DevExpress WinForms).
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
    {
        /// <summary>The data source members the drop-down shows, filled by PopulateColumns.</summary>
        internal List<string> Columns { get; } = new List<string>();

        /// <summary>Takes the drop-down's columns from the public properties of the data source rows.</summary>
        public void PopulateColumns()
        {
            Columns.Clear();
            if (DataSource is System.Collections.IEnumerable rows)
            {
                var first = rows.Cast<object>().FirstOrDefault(x => x != null);
                if (first != null)
                {
                    Columns.AddRange(first.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name));
                }
            }
            OnPropertiesChanged();
        }
    }
}
