// Stands in for DevExpress.XtraEditors.LabelControl (DevExpress WinForms): a WinForms Label with a
// DevExpress appearance, auto-size mode, border, image and tooltip.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class LabelControl : Label
    {
        private LabelAutoSizeMode _autoSizeMode = LabelAutoSizeMode.Default;
        private BorderStyles _borderStyle = BorderStyles.Default;
        private string _toolTip;
        private System.Windows.Forms.ToolTip _toolTipComponent;

        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) =>
            {
                Appearance.ApplyTo(this);
                TextAlign = Appearance.GetTextAlignment(TextAlign);
            };
            ImageOptions = new LabelControlImageOptions();
            ImageOptions.Changed += (s, e) =>
            {
                Image = ImageCollection.GetImage(ImageOptions.ImageList, ImageOptions.ImageIndex);
                ImageAlign = ContentAlignment.MiddleCenter;
            };
            base.BorderStyle = System.Windows.Forms.BorderStyle.None;
        }

        public AppearanceObject Appearance { get; }

        public LabelControlImageOptions ImageOptions { get; }

        public LabelAutoSizeMode AutoSizeMode
        {
            get => _autoSizeMode;
            set
            {
                _autoSizeMode = value;
                // Vertical turns AutoSize off here, so the height does not grow to fit wrapped
                // text as it does in the DevExpress Vertical mode.
                AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
            }
        }

        public new BorderStyles BorderStyle
        {
            get => _borderStyle;
            set
            {
                _borderStyle = value;
                base.BorderStyle = value == BorderStyles.Default ? System.Windows.Forms.BorderStyle.None : BorderStylesHelper.ToWinForms(value);
            }
        }

        public string ToolTip
        {
            get => _toolTip;
            set
            {
                _toolTip = value;
                if (_toolTipComponent == null)
                {
                    _toolTipComponent = new System.Windows.Forms.ToolTip();
                }
                _toolTipComponent.SetToolTip(this, value ?? string.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTipComponent?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
