// Stands in for DevExpress.Utils.AppearanceOptions (DevExpress WinForms): which settings of an
// AppearanceObject are in use.
namespace DevExpress.Utils
{
    public class AppearanceOptions
    {
        private readonly AppearanceObject _owner;
        /// <summary>
        /// Only these five use flags are kept here; the DevExpress class has more, such as
        /// UseImage.
        /// </summary>
        internal bool useBackColor;
        internal bool useBorderColor;
        internal bool useForeColor;
        internal bool useFont;
        internal bool useTextOptions;

        internal AppearanceOptions(AppearanceObject owner)
        {
            _owner = owner;
        }

        public bool UseBackColor
        {
            get => useBackColor;
            set => SetUse(ref useBackColor, value);
        }

        public bool UseBorderColor
        {
            get => useBorderColor;
            set => SetUse(ref useBorderColor, value);
        }

        public bool UseForeColor
        {
            get => useForeColor;
            set => SetUse(ref useForeColor, value);
        }

        public bool UseFont
        {
            get => useFont;
            set => SetUse(ref useFont, value);
        }

        public bool UseTextOptions
        {
            get => useTextOptions;
            set => SetUse(ref useTextOptions, value);
        }

        internal void SetUse(ref bool field, bool value)
        {
            if (field == value)
            {
                return;
            }
            field = value;
            _owner.OnChanged();
        }
    }
}
