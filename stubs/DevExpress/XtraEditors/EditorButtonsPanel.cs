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
                    Tag = editorButton,
                    TabStop = false,
                    Margin = Padding.Empty,
                    Padding = Padding.Empty
                };
                if (editorButton.Image != null)
                {
                    // Images are scaled to 16 by 16 here, whereas DevExpress draws an editor
                    // button's image at its own size.
                    button.Image = new Bitmap(editorButton.Image, new Size(16, 16));
                }
                else if (editorButton.Kind == ButtonPredefines.Glyph)
                {
                    button.Text = editorButton.Caption.Length > 0 ? editorButton.Caption : "…";
                }
                else
                {
                    button.Image = DrawMark(editorButton.Kind);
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

        /// <summary>A small picture of the button kind: a down arrow, a cross or a right arrow.</summary>
        private static Image DrawMark(ButtonPredefines kind)
        {
            var bitmap = new Bitmap(12, 12);
            using (var g = Graphics.FromImage(bitmap))
            using (var pen = new Pen(SystemColors.ControlText, 2))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                switch (kind)
                {
                    case ButtonPredefines.Combo:
                        g.FillPolygon(SystemBrushes.ControlText, new[] { new Point(2, 4), new Point(10, 4), new Point(6, 9) });
                        break;
                    case ButtonPredefines.Delete:
                        g.DrawLine(pen, 2, 2, 10, 10);
                        g.DrawLine(pen, 10, 2, 2, 10);
                        break;
                    default:
                        g.DrawLines(pen, new[] { new Point(4, 2), new Point(8, 6), new Point(4, 10) });
                        break;
                }
            }
            return bitmap;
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
