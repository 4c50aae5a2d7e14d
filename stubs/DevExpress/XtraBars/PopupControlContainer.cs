// Stands in for DevExpress.XtraBars.PopupControlContainer (DevExpress WinForms): a panel kept hidden
// on its form until ShowPopup shows it in a popup window at a screen point.
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars
{
    public class PopupControlContainer : PanelControl
    {
        private readonly PopupHost _popup = new PopupHost();

        public PopupControlContainer()
        {
            Visible = false;
        }

        public PopupControlContainer(IContainer container) : this()
        {
        }

        public BarManager Manager { get; set; }

        /// <summary>Whether the popup closes when another window is activated.</summary>
        public bool CloseOnLostFocus { get; set; } = true;

        public void ShowPopup(Point point)
        {
            _popup.Show(this, Manager?.Form ?? Parent, point, Size, CloseOnLostFocus);
        }

        public void HidePopup()
        {
            _popup.Close();
            Visible = false;
        }
    }
}
