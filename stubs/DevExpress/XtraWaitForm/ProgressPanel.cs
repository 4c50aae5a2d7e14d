// Stands in for DevExpress.XtraWaitForm.ProgressPanel (DevExpress WinForms): a panel with a turning
// wait indicator, a caption and a description.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraWaitForm
{
    public class ProgressPanel : Control
    {
        private const int IndicatorSize = 32;
        private readonly Timer _timer;
        private string _caption = "Please Wait";
        private string _description = "Loading ...";
        private int _angle;

        public ProgressPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint
                     | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor, true);
            Appearance = new AppearanceObject();
            AppearanceCaption = new AppearanceObject();
            AppearanceDescription = new AppearanceObject();
            Appearance.Changed += (s, e) => { Appearance.ApplyTo(this); Invalidate(); };
            AppearanceCaption.Changed += (s, e) => Invalidate();
            AppearanceDescription.Changed += (s, e) => Invalidate();
            _timer = new Timer { Interval = 100 };
            _timer.Tick += (s, e) =>
            {
                _angle = (_angle + 30) % 360;
                Invalidate(new Rectangle(ImageHorzOffset, 0, IndicatorSize + 4, Height));
            };
        }

        public AppearanceObject Appearance { get; }

        public AppearanceObject AppearanceCaption { get; }

        public AppearanceObject AppearanceDescription { get; }

        public BorderStyles BorderStyle { get; set; } = BorderStyles.Default;

        public int ImageHorzOffset { get; set; } = 8;

        public string Caption
        {
            get => _caption;
            set { _caption = value ?? string.Empty; Invalidate(); }
        }

        public string Description
        {
            get => _description;
            set { _description = value ?? string.Empty; Invalidate(); }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            _timer.Enabled = Visible;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _timer.Enabled = Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            // Any BorderStyle other than NoBorder draws the same thin solid border in this stub,
            // in a darker shade of BackColor. DevExpress instead paints the border according to
            // the chosen style and the active skin.
            if (BorderStyle != BorderStyles.NoBorder)
            {
                ControlPaint.DrawBorder(g, ClientRectangle, ControlPaint.Dark(BackColor), ButtonBorderStyle.Solid);
            }
            DrawIndicator(g, new Rectangle(ImageHorzOffset, (Height - IndicatorSize) / 2, IndicatorSize, IndicatorSize));
            var textLeft = ImageHorzOffset + IndicatorSize + 10;
            var textArea = new Rectangle(textLeft, 0, Math.Max(0, Width - textLeft - 4), Height);
            var captionFont = AppearanceCaption.Font ?? Font;
            var descriptionFont = AppearanceDescription.Font ?? Font;
            var captionHeight = TextRenderer.MeasureText(_caption, captionFont).Height;
            var descriptionHeight = _description.Length > 0 ? TextRenderer.MeasureText(_description, descriptionFont).Height : 0;
            var top = (Height - captionHeight - descriptionHeight) / 2;
            TextRenderer.DrawText(g, _caption, captionFont, new Rectangle(textArea.X, top, textArea.Width, captionHeight),
                Pick(AppearanceCaption.ForeColor), TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if (descriptionHeight > 0)
            {
                TextRenderer.DrawText(g, _description, descriptionFont, new Rectangle(textArea.X, top + captionHeight, textArea.Width, descriptionHeight),
                    Pick(AppearanceDescription.ForeColor), TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
        }

        private Color Pick(Color color)
        {
            return color.IsEmpty ? ForeColor : color;
        }

        private void DrawIndicator(Graphics g, Rectangle bounds)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
            for (var i = 0; i < 12; i++)
            {
                var angle = (_angle + i * 30) * Math.PI / 180;
                var alpha = 40 + i * 18;
                using (var pen = new Pen(Color.FromArgb(Math.Min(255, alpha), Pick(AppearanceCaption.ForeColor)), 3))
                {
                    var inner = bounds.Width * 0.25;
                    var outer = bounds.Width * 0.5;
                    g.DrawLine(pen,
                        (float)(center.X + inner * Math.Cos(angle)), (float)(center.Y + inner * Math.Sin(angle)),
                        (float)(center.X + outer * Math.Cos(angle)), (float)(center.Y + outer * Math.Sin(angle)));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
