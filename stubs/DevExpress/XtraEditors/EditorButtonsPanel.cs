// Part of the DevExpress stand-in: the strip of small WinForms buttons that shows the
// EditorButtons of an editor beside its text.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    internal sealed class EditorButtonsPanel : Panel
    {
        private readonly Action<EditorButton> _pressed;
        private readonly System.Windows.Forms.ToolTip _toolTip = new System.Windows.Forms.ToolTip();

        internal EditorButtonsPanel(DockStyle dock, Action<EditorButton> pressed)
        {
            _pressed = pressed;
            Dock = dock;
            Width = 0;
        }

        internal void Show(EditorButton[] buttons)
        {
            SuspendLayout();
            foreach (Control old in Controls)
            {
                _toolTip.SetToolTip(old, null);
            }
            Controls.Clear();
            var width = 0;
            // Docked controls are added in reverse so that they appear in collection order.
            for (var i = buttons.Length - 1; i >= 0; i--)
            {
                var editorButton = buttons[i];
                var button = new Button
                {
                    Dock = DockStyle.Left,
                    Width = editorButton.Width > 0 ? editorButton.Width : 22,
                    Enabled = editorButton.Enabled,
                    FlatStyle = FlatStyle.Flat,
                    Tag = editorButton,
                    TabStop = false,
                    Margin = Padding.Empty,
                    Padding = Padding.Empty
                };
                button.FlatAppearance.BorderSize = 0;
                if (editorButton.Image != null)
                {
                    button.Image = new Bitmap(editorButton.Image, new Size(16, 16));
                }
                else
                {
                    button.Text = GetText(editorButton);
                }
                if (editorButton.ToolTip.Length > 0)
                {
                    _toolTip.SetToolTip(button, editorButton.ToolTip);
                }
                button.Click += (s, e) => _pressed(editorButton);
                Controls.Add(button);
                width += button.Width;
            }
            Width = width;
            ResumeLayout(true);
        }

        private static string GetText(EditorButton button)
        {
            switch (button.Kind)
            {
                case ButtonPredefines.Combo:
                    return "▼";
                case ButtonPredefines.Delete:
                    return "✕";
                case ButtonPredefines.Right:
                    return "›";
                default:
                    return button.Caption.Length > 0 ? button.Caption : "…";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
