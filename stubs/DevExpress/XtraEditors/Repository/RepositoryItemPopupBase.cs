// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemPopupBase (DevExpress WinForms): the
// settings of an editor that opens a drop-down.
using System.Drawing;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        private Size _popupFormMinSize;

        public Size PopupFormMinSize
        {
            get => _popupFormMinSize;
            set { _popupFormMinSize = value; OnPropertiesChanged(); }
        }
    }
}
