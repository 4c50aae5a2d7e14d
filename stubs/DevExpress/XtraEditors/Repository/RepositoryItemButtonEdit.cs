// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit (DevExpress WinForms): the
// settings of a text editor with buttons beside the text.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles _textEditStyle = TextEditStyles.Standard;
        private BorderStyles _buttonsStyle = BorderStyles.Default;

        public RepositoryItemButtonEdit()
        {
            Buttons = new EditorButtonCollection();
            Buttons.Changed += (s, e) => OnPropertiesChanged();
        }

        public EditorButtonCollection Buttons { get; }

        /// <summary>DisableTextEditor lets the user only pick, not type.</summary>
        public TextEditStyles TextEditStyle
        {
            get => _textEditStyle;
            set { _textEditStyle = value; OnPropertiesChanged(); }
        }

        public BorderStyles ButtonsStyle
        {
            get => _buttonsStyle;
            set { _buttonsStyle = value; OnPropertiesChanged(); }
        }
    }
}
