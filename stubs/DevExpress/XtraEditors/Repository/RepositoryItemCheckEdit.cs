// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit (DevExpress WinForms): the
// settings of a check box editor.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption = string.Empty;

        public string Caption
        {
            get => _caption;
            set { _caption = value ?? string.Empty; OnPropertiesChanged(); }
        }
    }
}
