// Part of the DevExpress stand-in: the caption bar of a LayoutControlGroup, with its expand button,
// caption (and image) and custom header buttons.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.ButtonsPanelControl;

namespace DevExpress.XtraLayout
{
    internal sealed class LayoutGroupHeader : Panel
    {
        /// <summary>
        /// The header height is fixed at 26 pixels in this stub, while DevExpress sizes a group's
        /// header from its skin and caption font.
        /// </summary>
        internal const int HeaderHeight = 26;
        private readonly LayoutControlGroup _group;
        private readonly Label _expand;
        private readonly Label _caption;
        private readonly FlowLayoutPanel _buttons;
        private readonly ToolTip _toolTip = new ToolTip();

        internal LayoutGroupHeader(LayoutControlGroup group)
        {
            _group = group;
            Height = HeaderHeight;
            BackColor = SystemColors.ControlLight;
            _expand = new Label
            {
                Dock = DockStyle.Left,
                Width = 20,
                TextAlign = ContentAlignment.MiddleCenter,
                Cursor = Cursors.Hand
            };
            _expand.Click += (s, e) => _group.Expanded = !_group.Expanded;
            _caption = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                ImageAlign = ContentAlignment.MiddleLeft,
                AutoEllipsis = true
            };
            _caption.DoubleClick += (s, e) =>
            {
                if (_group.ExpandOnDoubleClick)
                {
                    _group.Expanded = !_group.Expanded;
                }
            };
            _buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Right,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                WrapContents = false,
                Padding = new Padding(0, 1, 2, 0)
            };
            Controls.Add(_caption);
            Controls.Add(_buttons);
            Controls.Add(_expand);
        }

        internal void UpdateFromGroup()
        {
            _expand.Visible = _group.ExpandButtonVisible;
            _expand.Text = _group.Expanded ? "▾" : "▸";
            _caption.Text = _group.Text;
            var image = _group.CaptionImageOptions.Image;
            _caption.Image = image;
            _caption.Padding = new Padding(image != null ? image.Width + 4 : 2, 0, 0, 0);
            _group.AppearanceGroup.ApplyTo(_caption, false);
            // Buttons are rebuilt only when their count differs, so a later change to an existing
            // button's Visible, Caption or image does not show here until the count changes;
            // DevExpress redraws the header when such a property changes.
            if (_buttons.Controls.Count != _group.CustomHeaderButtons.Count)
            {
                CreateButtons();
            }
        }

        private void CreateButtons()
        {
            _buttons.Controls.Clear();
            foreach (var headerButton in _group.CustomHeaderButtons)
            {
                var image = (headerButton as GroupBoxButton)?.GetImage();
                var button = new Button
                {
                    Size = new Size(image != null || !headerButton.UseCaption ? 24 : 60, HeaderHeight - 4),
                    FlatStyle = FlatStyle.Flat,
                    Margin = new Padding(1, 0, 1, 0),
                    Visible = headerButton.Visible,
                    TabStop = false
                };
                button.FlatAppearance.BorderSize = 0;
                if (image != null)
                {
                    button.Image = new Bitmap(image, new Size(16, 16));
                }
                if (headerButton.UseCaption || image == null)
                {
                    // Without an image, a short mark stands for the caption.
                    button.Text = headerButton.UseCaption ? headerButton.Caption : GetMark(headerButton.Caption);
                }
                _toolTip.SetToolTip(button, headerButton.ToolTip);
                var pressed = headerButton;
                button.Click += (s, e) => _group.RaiseCustomButtonClick(pressed);
                _buttons.Controls.Add(button);
            }
        }

        private static string GetMark(string caption)
        {
            return string.IsNullOrEmpty(caption) ? "•" : caption.Substring(0, 1);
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
