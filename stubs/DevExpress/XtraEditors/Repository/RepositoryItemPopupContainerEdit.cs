// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit (DevExpress
// WinForms): the panel a popup container editor drops down.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public PopupContainerControl PopupControl { get; set; }
    }
}
