// Stands in for DevExpress.XtraEditors.PopupContainerEdit (DevExpress WinForms): a read-only text with
// a drop-down button that shows Properties.PopupControl below the editor.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class PopupContainerEdit : PopupBaseEdit
    {
        private readonly PopupHost _popup = new PopupHost();

        public PopupContainerEdit()
        {
            Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            InnerControl.Click += (s, e) => ShowPopup();
        }

        public new RepositoryItemPopupContainerEdit Properties => (RepositoryItemPopupContainerEdit)base.Properties;

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemPopupContainerEdit();
        }

        public override void ShowPopup()
        {
            var content = Properties.PopupControl;
            if (content == null || !Enabled)
            {
                return;
            }
            var size = content.Size;
            if (size.Width < Width)
            {
                size.Width = Width;
            }
            _popup.Show(content, this, PointToScreen(new Point(0, Height)), size, true);
        }

        public override void ClosePopup()
        {
            _popup.Close();
        }
    }
}
