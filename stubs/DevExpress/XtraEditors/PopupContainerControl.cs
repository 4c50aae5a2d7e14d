// Stands in for DevExpress.XtraEditors.PopupContainerControl (DevExpress WinForms): the panel that a
// PopupContainerEdit drops down.
namespace DevExpress.XtraEditors
{
    public class PopupContainerControl : PanelControl
    {
        public PopupContainerControl()
        {
            Visible = false;
        }
    }
}
