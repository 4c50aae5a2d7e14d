// Stands in for DevExpress.Utils.AppearanceObject (DevExpress WinForms): the colours, font and
// text options of a part of a control. A change raises Changed so that the owning control repaints.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        private Color _backColor = Color.Empty;
        private Color _backColor2 = Color.Empty;
        private Color _borderColor = Color.Empty;
        private Color _foreColor = Color.Empty;
        private Font _font;
        private LinearGradientMode _gradientMode = LinearGradientMode.Horizontal;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
            TextOptions = new TextOptions(this);
        }

        public event EventHandler Changed;

        public AppearanceOptions Options { get; }

        public TextOptions TextOptions { get; }

        public Color BackColor
        {
            get => _backColor;
            set { _backColor = value; Options.SetUse(ref Options.useBackColor, true); OnChanged(); }
        }

        public Color BackColor2
        {
            get => _backColor2;
            set { _backColor2 = value; OnChanged(); }
        }

        public Color BorderColor
        {
            get => _borderColor;
            set { _borderColor = value; Options.SetUse(ref Options.useBorderColor, true); OnChanged(); }
        }

        public Color ForeColor
        {
            get => _foreColor;
            set { _foreColor = value; Options.SetUse(ref Options.useForeColor, true); OnChanged(); }
        }

        public Font Font
        {
            get => _font;
            set { _font = value; Options.SetUse(ref Options.useFont, value != null); OnChanged(); }
        }

        public LinearGradientMode GradientMode
        {
            get => _gradientMode;
            set { _gradientMode = value; OnChanged(); }
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Copies the colours and font that are in use onto a control.</summary>
        internal void ApplyTo(Control control, bool backColor = true)
        {
            if (control == null)
            {
                return;
            }
            // Only the back colour, fore colour and font reach the control. BackColor2,
            // GradientMode and BorderColor are stored but never drawn, whereas DevExpress paints a
            // gradient from BackColor to BackColor2 and draws the border colour.
            if (backColor && Options.UseBackColor && !_backColor.IsEmpty)
            {
                control.BackColor = _backColor.A == 0 ? Color.Transparent : _backColor;
            }
            if (Options.UseForeColor && !_foreColor.IsEmpty)
            {
                control.ForeColor = _foreColor;
            }
            if (Options.UseFont && _font != null)
            {
                control.Font = _font;
            }
        }

        /// <summary>The horizontal alignment of text, or the given default when none is set.</summary>
        internal ContentAlignment GetTextAlignment(ContentAlignment defaultAlignment)
        {
            if (!Options.UseTextOptions)
            {
                return defaultAlignment;
            }
            switch (TextOptions.HAlignment)
            {
                case HorzAlignment.Near:
                    return ContentAlignment.MiddleLeft;
                case HorzAlignment.Center:
                    return ContentAlignment.MiddleCenter;
                case HorzAlignment.Far:
                    return ContentAlignment.MiddleRight;
                default:
                    return defaultAlignment;
            }
        }
    }
}
