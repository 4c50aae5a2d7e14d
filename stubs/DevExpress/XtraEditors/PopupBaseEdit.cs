// Stands in for DevExpress.XtraEditors.PopupBaseEdit (DevExpress WinForms): an editor that drops
// down a popup; its Combo button opens it.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public abstract class PopupBaseEdit : ButtonEdit
    {
        internal PopupBaseEdit()
        {
        }

        public virtual void ShowPopup()
        {
        }

        public virtual void ClosePopup()
        {
        }

        internal override void OnButtonPressed(EditorButton button)
        {
            if (button.Kind == ButtonPredefines.Combo)
            {
                ShowPopup();
                return;
            }
            base.OnButtonPressed(button);
        }
    }
}
