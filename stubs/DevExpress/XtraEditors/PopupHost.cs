// Part of the DevExpress stand-in: shows a control in a borderless top-most window at a screen
// point, as DevExpress popups do, and puts it back where it was when the popup closes.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    internal sealed class PopupHost
    {
        private Form _window;
        private Control _content;
        private Control _oldParent;
        private DockStyle _oldDock;
        private Point _oldLocation;
        private bool _oldVisible;

        internal event EventHandler Closed;

        internal bool IsOpen => _window != null && _window.Visible;

        internal void Show(Control content, Control owner, Point screenLocation, Size size, bool closeOnDeactivate)
        {
            Close();
            _content = content;
            _oldParent = content.Parent;
            _oldDock = content.Dock;
            _oldLocation = content.Location;
            _oldVisible = content.Visible;
            _window = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                TopMost = true,
                Location = screenLocation,
                ClientSize = size,
                Text = string.Empty
            };
            _oldParent?.Controls.Remove(content);
            content.Dock = DockStyle.Fill;
            content.Visible = true;
            _window.Controls.Add(content);
            if (closeOnDeactivate)
            {
                _window.Deactivate += (s, e) => Close();
            }
            var ownerForm = owner?.FindForm();
            if (ownerForm != null && ownerForm != _window)
            {
                _window.Show(ownerForm);
            }
            else
            {
                _window.Show();
            }
            _window.Location = screenLocation;
        }

        internal void Close()
        {
            if (_window == null)
            {
                return;
            }
            var window = _window;
            _window = null;
            window.Controls.Remove(_content);
            _content.Dock = _oldDock;
            _content.Location = _oldLocation;
            _content.Visible = _oldVisible;
            _oldParent?.Controls.Add(_content);
            window.Close();
            window.Dispose();
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
