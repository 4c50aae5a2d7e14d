// Stands in for DevExpress.XtraLayout.LayoutControlItem (DevExpress WinForms): a control with its
// caption to the left, placed by a LayoutControl.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraLayout
{
    /// <summary>
    /// Places one control with an optional caption Label on its left: Arrange sets the caption's
    /// text, its appearance and an image from the owner's Images at ImageIndex. It gives the
    /// caption a width from TextSize or the measured text plus any image, then puts the control to
    /// its right after TextToControlDistance. Setting Control removes the old control from the
    /// owner and adds the new one through Attach; Detach disposes the caption. The height comes
    /// from Size.Height, else the control's height (20 if none) plus vertical extras, and an
    /// auto-height editor keeps its preferred height, centred in the row.
    /// </summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        private Control _control;
        private Label _caption;
        private TextAlignModeItem _textAlignMode = TextAlignModeItem.UseParentOptions;
        private int _textToControlDistance = 5;

        public LayoutControlItem()
        {
            ImageOptions = new LayoutControlItemImageOptions(this);
        }

        public Control Control
        {
            get => _control;
            set
            {
                var owner = Owner;
                if (_control != null && owner != null && _control.Parent == owner)
                {
                    owner.Controls.Remove(_control);
                }
                _control = value;
                if (owner != null)
                {
                    Attach(owner);
                }
                OnItemChanged();
            }
        }

        public LayoutControlItemImageOptions ImageOptions { get; }

        public int ImageIndex
        {
            get => ImageOptions.ImageIndex;
            set => ImageOptions.ImageIndex = value;
        }

        public TextAlignModeItem TextAlignMode
        {
            get => _textAlignMode;
            set { _textAlignMode = value; OnItemChanged(); }
        }

        public int TextToControlDistance
        {
            get => _textToControlDistance;
            set { _textToControlDistance = value; OnItemChanged(); }
        }

        /// <summary>
        /// The MinSize width beside a shown caption; a nested layout control needs its items'
        /// minimum and room for its vertical scroll bar.
        /// </summary>
        internal override int MinWidth
        {
            get
            {
                var extras = Spacing.Left + Spacing.Right + Padding.Left + Padding.Right;
                var width = TextVisible && Text.Length > 0 && Owner != null
                    ? extras + GetCaptionWidth(GetCaption(Owner)) + _textToControlDistance + base.MinWidth
                    : base.MinWidth;
                if (_control is LayoutControl nested && nested.Root != null)
                {
                    width = Math.Max(width, extras + nested.Root.MinWidth + SystemInformation.VerticalScrollBarWidth);
                }
                return width;
            }
        }

        internal override void Attach(LayoutControl owner)
        {
            if (_control != null && _control.Parent != owner)
            {
                owner.Controls.Add(_control);
            }
        }

        internal override int MeasureHeight(LayoutControl owner, int width)
        {
            var natural = Size.Height > 0 ? Size.Height : (_control?.Height ?? 20) + VerticalExtras;
            return ConstrainHeight(natural);
        }

        internal override void Arrange(LayoutControl owner, Rectangle bounds)
        {
            var content = GetContentBounds(bounds);
            var captionWidth = 0;
            if (TextVisible && Text.Length > 0)
            {
                var caption = GetCaption(owner);
                caption.Text = Text;
                caption.Image = ImageCollection.GetImage(owner.Images, ImageOptions.ImageIndex);
                AppearanceItemCaption.ApplyTo(caption);
                captionWidth = GetCaptionWidth(caption);
                caption.Bounds = new Rectangle(content.X, content.Y, Math.Min(captionWidth, content.Width), content.Height);
                caption.Visible = true;
                owner.SetToolTip(caption, OptionsToolTip?.ToolTip);
                captionWidth += _textToControlDistance;
            }
            else if (_caption != null)
            {
                _caption.Visible = false;
            }
            if (_control == null)
            {
                return;
            }
            Attach(owner);
            var height = content.Height;
            if (_control is BaseEdit edit && edit.Properties.AutoHeight)
            {
                // An auto-height editor keeps its own height, centred in the row.
                height = Math.Min(content.Height, Math.Max(edit.InnerControl.PreferredSize.Height + 2, 20));
            }
            _control.Bounds = new Rectangle(content.X + captionWidth, content.Y + (content.Height - height) / 2,
                Math.Max(0, content.Width - captionWidth), height);
            _control.Visible = true;
            owner.SetToolTip(_control, OptionsToolTip?.ToolTip);
        }

        internal override void Hide(LayoutControl owner)
        {
            if (_caption != null)
            {
                _caption.Visible = false;
            }
            if (_control != null)
            {
                _control.Visible = false;
            }
        }

        internal override void Detach(LayoutControl owner)
        {
            if (_caption != null)
            {
                owner.Controls.Remove(_caption);
                _caption.Dispose();
                _caption = null;
            }
            if (_control != null && _control.Parent == owner)
            {
                owner.Controls.Remove(_control);
            }
        }

        private Label GetCaption(LayoutControl owner)
        {
            if (_caption == null)
            {
                _caption = new Label
                {
                    AutoSize = false,
                    TextAlign = ContentAlignment.MiddleLeft,
                    ImageAlign = ContentAlignment.MiddleLeft,
                    AutoEllipsis = true
                };
                owner.Controls.Add(_caption);
            }
            return _caption;
        }

        private int GetCaptionWidth(Label caption)
        {
            var imageWidth = caption.Image != null ? caption.Image.Width + 4 : 0;
            if (_textAlignMode == TextAlignModeItem.CustomSize || (_textAlignMode == TextAlignModeItem.UseParentOptions && TextSize.Width > 0))
            {
                return TextSize.Width + imageWidth;
            }
            return TextRenderer.MeasureText(Text, caption.Font).Width + 4 + imageWidth;
        }
    }
}
