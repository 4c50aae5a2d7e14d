// Stands in for DevExpress.XtraEditors.TextEdit (DevExpress WinForms): a WinForms TextBox whose text
// is the editor's value. With a numeric mask, only numbers are typed and the value is a number (of
// the type the value had before, else decimal).
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TextEdit : BaseEdit
    {
        private bool _showingNullText;
        private bool _suppressInnerText;

        public TextEdit()
        {
            if (InnerControl is TextBoxBase textBox)
            {
                textBox.TextChanged += (s, e) => OnInnerTextChanged();
                textBox.KeyPress += OnInnerKeyPress;
                textBox.Enter += (s, e) => HideNullText();
                textBox.Leave += (s, e) => PushValue();
            }
            InnerControl.TextChanged += (s, e) => OnTextChanged(e);
            PushValue();
        }

        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;

        public override string Text
        {
            get => _showingNullText ? string.Empty : InnerControl.Text;
            set
            {
                // A new value raises TextChanged even when it shows the same text (no value → "").
                var shown = InnerControl.Text;
                var changed = !Equals(EditValue, value);
                EditValue = value;
                if (changed && InnerControl.Text == shown)
                {
                    OnTextChanged(EventArgs.Empty);
                }
            }
        }

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemTextEdit();
        }

        internal override Control CreateInnerControl()
        {
            return new TextBox { BorderStyle = BorderStyle.FixedSingle };
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            if (InnerControl is TextBoxBase textBox)
            {
                textBox.ReadOnly = Properties.ReadOnly;
                // A MaxLength of 0 becomes the WinForms default of 32767 characters here, whereas
                // DevExpress sets no limit for 0.
                textBox.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
                textBox.BorderStyle = DevExpress.XtraEditors.Controls.BorderStylesHelper.ToWinForms(Properties.BorderStyle) == BorderStyle.None
                    ? BorderStyle.None
                    : BorderStyle.FixedSingle;
                PushValue();
            }
        }

        internal override void UpdateInnerControl()
        {
            if (!(InnerControl is TextBoxBase textBox))
            {
                return;
            }
            var value = EditValue;
            _showingNullText = (value == null || value is DBNull) && Properties.NullText.Length > 0 && !textBox.Focused;
            if (_showingNullText)
            {
                textBox.Text = Properties.NullText;
                textBox.ForeColor = SystemColors.GrayText;
                return;
            }
            textBox.ForeColor = Properties.Appearance.Options.UseForeColor ? Properties.Appearance.ForeColor : SystemColors.WindowText;
            textBox.Text = Properties.Mask.Format(value);
        }

        private void HideNullText()
        {
            if (_showingNullText && InnerControl is TextBoxBase textBox && !textBox.ReadOnly)
            {
                _suppressInnerText = true;
                try
                {
                    _showingNullText = false;
                    textBox.Text = string.Empty;
                    textBox.ForeColor = SystemColors.WindowText;
                }
                finally
                {
                    _suppressInnerText = false;
                }
            }
        }

        private void OnInnerTextChanged()
        {
            if (Pushing || _suppressInnerText || _showingNullText)
            {
                return;
            }
            SetValueFromUser(ParseText(InnerControl.Text));
        }

        /// <summary>
        /// This stub's numeric mask only filters keys: digits, the culture's minus sign, its
        /// decimal separator unless DecimalPlaces is 0, and % for percent masks. DevExpress numeric
        /// masks also reformat the text while it is typed, which is not done here.
        /// </summary>
        private void OnInnerKeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Properties.Mask.IsNumeric || char.IsControl(e.KeyChar))
            {
                return;
            }
            var format = CultureInfo.CurrentCulture.NumberFormat;
            var allowed = char.IsDigit(e.KeyChar)
                          || format.NegativeSign.IndexOf(e.KeyChar) >= 0
                          || (Properties.Mask.DecimalPlaces != 0 && format.NumberDecimalSeparator.IndexOf(e.KeyChar) >= 0)
                          || (Properties.Mask.IsPercent && e.KeyChar == '%');
            e.Handled = !allowed;
        }

        /// <summary>The value the typed text stands for.</summary>
        private object ParseText(string text)
        {
            if (!Properties.Mask.IsNumeric)
            {
                return text;
            }
            var trimmed = text.Replace("%", string.Empty).Trim();
            if (trimmed.Length == 0)
            {
                return null;
            }
            if (!decimal.TryParse(trimmed, NumberStyles.Number, CultureInfo.CurrentCulture, out var number))
            {
                return EditValue;
            }
            if (Properties.Mask.IsPercent)
            {
                number /= 100m;
            }
            var previous = EditValue;
            if (previous is IConvertible && !(previous is string) && !(previous is bool))
            {
                try
                {
                    return Convert.ChangeType(number, previous.GetType(), CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                }
            }
            return number;
        }
    }
}
