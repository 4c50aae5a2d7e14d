// Stands in for DevExpress.XtraEditors.ButtonEdit (DevExpress WinForms): a text editor with buttons
// beside its text. Clicking one raises ButtonClick.
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ButtonEdit : TextEdit
    {
        private readonly EditorButtonsPanel _leftButtons;
        private readonly EditorButtonsPanel _rightButtons;

        public ButtonEdit()
        {
            _leftButtons = new EditorButtonsPanel(DockStyle.Left, OnButtonPressed);
            _rightButtons = new EditorButtonsPanel(DockStyle.Right, OnButtonPressed);
            Controls.Add(_leftButtons);
            Controls.Add(_rightButtons);
            // The inner control is docked Fill, so it comes last in docking order.
            InnerControl.BringToFront();
            ShowButtons();
        }

        public event ButtonPressedEventHandler ButtonClick;

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemButtonEdit();
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            if (InnerControl is TextBoxBase textBox && Properties.TextEditStyle == TextEditStyles.DisableTextEditor)
            {
                textBox.ReadOnly = true;
            }
            ShowButtons();
        }

        /// <summary>Whether a button gets drawn; editors whose own control has an arrow leave out Combo.</summary>
        internal virtual bool ShowsButton(EditorButton button)
        {
            return button.Visible;
        }

        internal virtual void OnButtonPressed(EditorButton button)
        {
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
        }

        private void ShowButtons()
        {
            // ApplyProperties runs from the base constructor, before the panels exist.
            if (_leftButtons == null)
            {
                return;
            }
            var buttons = Properties.Buttons.Where(ShowsButton).ToArray();
            _leftButtons.Show(buttons.Where(b => b.IsLeft).ToArray());
            _rightButtons.Show(buttons.Where(b => !b.IsLeft).ToArray());
        }
    }
}
