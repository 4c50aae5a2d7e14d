// Stands in for DevExpress.Utils.TextOptions (DevExpress WinForms): text alignment of an appearance.
namespace DevExpress.Utils
{
    public class TextOptions
    {
        private readonly AppearanceObject _owner;
        private HorzAlignment _hAlignment = HorzAlignment.Default;

        internal TextOptions(AppearanceObject owner)
        {
            _owner = owner;
        }

        public HorzAlignment HAlignment
        {
            get => _hAlignment;
            set
            {
                _hAlignment = value;
                _owner.Options.UseTextOptions = true;
                _owner.OnChanged();
            }
        }
    }
}
