// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemLookUpEditBase (DevExpress WinForms):
// a drop-down list over a data source, showing one member and storing another.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemLookUpEditBase : RepositoryItemPopupBase
    {
        private object _dataSource;
        private string _displayMember = string.Empty;
        private string _valueMember = string.Empty;
        private bool _showHeader = true;
        private bool _showFooter = true;

        public object DataSource
        {
            get => _dataSource;
            set { _dataSource = value; OnPropertiesChanged(); }
        }

        public string DisplayMember
        {
            get => _displayMember;
            set { _displayMember = value ?? string.Empty; OnPropertiesChanged(); }
        }

        public string ValueMember
        {
            get => _valueMember;
            set { _valueMember = value ?? string.Empty; OnPropertiesChanged(); }
        }

        /// <summary>
        /// Only stored; DevExpress shows or hides the popup's column header by this.
        /// </summary>
        public bool ShowHeader
        {
            get => _showHeader;
            set { _showHeader = value; OnPropertiesChanged(); }
        }

        public bool ShowFooter
        {
            get => _showFooter;
            set { _showFooter = value; OnPropertiesChanged(); }
        }
    }
}
