// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemTextEdit (DevExpress WinForms): the
// settings of a text editor.
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int _maxLength;

        public RepositoryItemTextEdit()
        {
            Mask = new MaskProperties();
            Mask.Changed += (s, e) => OnPropertiesChanged();
        }

        public MaskProperties Mask { get; }

        /// <summary>The longest text the user may type; 0 means no limit.</summary>
        public int MaxLength
        {
            get => _maxLength;
            set { _maxLength = value; OnPropertiesChanged(); }
        }
    }
}
