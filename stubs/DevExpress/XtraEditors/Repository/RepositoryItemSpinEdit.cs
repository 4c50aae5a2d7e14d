// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit (DevExpress WinForms): the
// settings of a numeric spin editor. MinValue and MaxValue both 0 mean no limits.
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private bool _isFloatValue = true;
        private decimal _increment = 1m;
        private decimal _minValue;
        private decimal _maxValue;
        private DefaultBoolean _allowNullInput = DefaultBoolean.Default;

        public bool IsFloatValue
        {
            get => _isFloatValue;
            set { _isFloatValue = value; OnPropertiesChanged(); }
        }

        public decimal Increment
        {
            get => _increment;
            set { _increment = value; OnPropertiesChanged(); }
        }

        public decimal MinValue
        {
            get => _minValue;
            set { _minValue = value; OnPropertiesChanged(); }
        }

        public decimal MaxValue
        {
            get => _maxValue;
            set { _maxValue = value; OnPropertiesChanged(); }
        }

        public DefaultBoolean AllowNullInput
        {
            get => _allowNullInput;
            set { _allowNullInput = value; OnPropertiesChanged(); }
        }
    }
}
