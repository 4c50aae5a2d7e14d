// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit (DevExpress WinForms): the
// settings of a multi-line text editor.
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        private bool _allowMouseWheel = true;
        private ScrollBars _scrollBars = ScrollBars.Vertical;

        public bool AllowMouseWheel
        {
            get => _allowMouseWheel;
            set { _allowMouseWheel = value; OnPropertiesChanged(); }
        }

        public ScrollBars ScrollBars
        {
            get => _scrollBars;
            set { _scrollBars = value; OnPropertiesChanged(); }
        }
    }
}
