// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemCollection (DevExpress WinForms): the
// editor settings a grid, tree list or bar manager keeps for its in-place editors.
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }
}
