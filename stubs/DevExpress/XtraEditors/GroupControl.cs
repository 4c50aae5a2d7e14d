// Stands in for DevExpress.XtraEditors.GroupControl (DevExpress WinForms): a panel with a caption
// bar (text and optional image) above its content.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors
{
    public class GroupControl : PanelControl
    {
        /// <summary>
        /// The caption bar is fixed at 26 pixels in this stub; in DevExpress its height follows the
        /// caption font and skin.
        /// </summary>
        private const int CaptionHeight = 26;
        private bool _showCaption = true;

        public GroupControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            CaptionImageOptions = new GroupControlCaptionImageOptions();
            CaptionImageOptions.Changed += (s, e) => Invalidate();
            LookAndFeel = new UserLookAndFeel();
        }

        public GroupControlCaptionImageOptions CaptionImageOptions { get; }

        public Image CaptionImage
        {
            get => CaptionImageOptions.Image;
            set => CaptionImageOptions.Image = value;
        }

        public Padding CaptionImagePadding
        {
            get => CaptionImageOptions.Padding;
            set => CaptionImageOptions.Padding = value;
        }

        public UserLookAndFeel LookAndFeel { get; }

        public bool ShowCaption
        {
            get => _showCaption;
            set
            {
                _showCaption = value;
                PerformLayout();
                Invalidate();
            }
        }

        /// <summary>The content sits below the caption bar.</summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                var rect = base.DisplayRectangle;
                if (!_showCaption)
                {
                    return rect;
                }
                return new Rectangle(rect.X, rect.Y + CaptionHeight, rect.Width, System.Math.Max(0, rect.Height - CaptionHeight));
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!_showCaption)
            {
                return;
            }
            var bar = new Rectangle(0, 0, ClientSize.Width, CaptionHeight);
            using (var back = new SolidBrush(ControlPaint.Dark(BackColor, 0.05f)))
            {
                e.Graphics.FillRectangle(back, bar);
            }
            var x = 6;
            var image = CaptionImageOptions.Image;
            if (image != null)
            {
                var size = System.Math.Min(CaptionHeight - 6, image.Height);
                var width = image.Height == 0 ? size : image.Width * size / image.Height;
                e.Graphics.DrawImage(image, new Rectangle(x, (CaptionHeight - size) / 2, width, size));
                x += width + CaptionImageOptions.Padding.Right + 4;
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(x, 0, bar.Width - x, CaptionHeight), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}
