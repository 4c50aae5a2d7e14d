// Stands in for DevExpress.XtraEditors.Mask.MaskProperties (DevExpress WinForms): the input mask of
// a text editor. Numeric masks use .NET format strings ("f3", "p2", "N00").
using System;
using System.Globalization;

namespace DevExpress.XtraEditors.Mask
{
    public class MaskProperties
    {
        private string _editMask = string.Empty;
        private MaskType _maskType = MaskType.None;
        private bool _useMaskAsDisplayFormat;

        internal event EventHandler Changed;

        public string EditMask
        {
            get => _editMask;
            set { _editMask = value ?? string.Empty; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public MaskType MaskType
        {
            get => _maskType;
            set { _maskType = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public bool UseMaskAsDisplayFormat
        {
            get => _useMaskAsDisplayFormat;
            set { _useMaskAsDisplayFormat = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        internal bool IsNumeric => _maskType == MaskType.Numeric;

        internal bool IsPercent => IsNumeric && _editMask.StartsWith("p", StringComparison.OrdinalIgnoreCase);

        /// <summary>The number of decimals a numeric mask shows ("f3" 3, "f" 2, "N00" 0), or -1.</summary>
        internal int DecimalPlaces
        {
            get
            {
                if (!IsNumeric || _editMask.Length == 0)
                {
                    return -1;
                }
                var digits = _editMask.Substring(1);
                if (digits.Length == 0)
                {
                    return 2;
                }
                return int.TryParse(digits, NumberStyles.Integer, CultureInfo.InvariantCulture, out var count) ? count : -1;
            }
        }

        internal string Format(object value)
        {
            if (value == null || value is DBNull)
            {
                return string.Empty;
            }
            if (IsNumeric && _editMask.Length > 0 && value is IFormattable formattable)
            {
                try
                {
                    return formattable.ToString(_editMask, CultureInfo.CurrentCulture);
                }
                catch (FormatException)
                {
                }
            }
            return value.ToString();
        }
    }
}
