// Stands in for DevExpress.XtraEditors.SpinEdit (DevExpress WinForms): a WinForms NumericUpDown whose
// number is the editor's value. Once the user changes it, the value is a decimal.
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class SpinEdit : ButtonEdit
    {
        private const decimal Unlimited = 1000000000000m;
        private bool _applying;

        public SpinEdit()
        {
            var spin = (NumericUpDown)InnerControl;
            spin.ValueChanged += (s, e) =>
            {
                if (_applying)
                {
                    return;
                }
                if (Properties.ReadOnly && !Pushing)
                {
                    PushValue();
                    return;
                }
                SetValueFromUser(spin.Value);
            };
            spin.Validated += (s, e) =>
            {
                if (spin.Text.Trim().Length == 0 && Properties.AllowNullInput != DefaultBoolean.False)
                {
                    SetValueFromUser(null);
                }
                // NumericUpDown takes the first text change after a refresh that left its text as it
                // was for its own (ChangingText), so one digit typed over the selected number would
                // be lost: the typed number is taken here.
                else if (decimal.TryParse(spin.Text, out var typed) && typed != spin.Value && !spin.ReadOnly)
                {
                    spin.Value = Math.Max(spin.Minimum, Math.Min(spin.Maximum, typed));
                }
            };
            EditValue = 0m;
        }

        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;

        public decimal Value
        {
            get => EditValue == null || EditValue is DBNull ? 0m : Convert.ToDecimal(EditValue);
            set => EditValue = value;
        }

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemSpinEdit();
        }

        internal override Control CreateInnerControl()
        {
            return new NumericUpDown { Minimum = -Unlimited, Maximum = Unlimited, BorderStyle = BorderStyle.FixedSingle };
        }

        internal override bool ShowsButton(EditorButton button)
        {
            // The up/down arrows of the NumericUpDown are the spin buttons.
            return base.ShowsButton(button) && button.Kind != ButtonPredefines.Combo;
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            _applying = true;
            try
            {
                ApplyRange((NumericUpDown)InnerControl);
            }
            finally
            {
                _applying = false;
            }
            PushValue();
        }

        private void ApplyRange(NumericUpDown spin)
        {
            var min = Properties.MinValue;
            var max = Properties.MaxValue;
            if (min == 0m && max == 0m)
            {
                min = -Unlimited;
                max = Unlimited;
            }
            else if (max < min)
            {
                max = Unlimited;
            }
            spin.Minimum = min;
            spin.Maximum = max;
            var places = Properties.Mask.DecimalPlaces;
            spin.DecimalPlaces = !Properties.IsFloatValue ? 0 : places >= 0 ? places : 3;
            spin.Increment = Properties.Increment > 0 ? Properties.Increment : 1m;
            spin.ReadOnly = Properties.ReadOnly;
        }

        internal override void UpdateInnerControl()
        {
            var spin = (NumericUpDown)InnerControl;
            var value = EditValue;
            if (value == null || value is DBNull)
            {
                spin.Text = string.Empty;
                return;
            }
            decimal number;
            try
            {
                number = Convert.ToDecimal(value);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                spin.Text = value.ToString();
                return;
            }
            spin.Value = Math.Max(spin.Minimum, Math.Min(spin.Maximum, number));
            // Setting the same Value leaves an emptied text as it is; this shows the number again.
            spin.Text = spin.Value.ToString("F" + spin.DecimalPlaces);
        }
    }
}
