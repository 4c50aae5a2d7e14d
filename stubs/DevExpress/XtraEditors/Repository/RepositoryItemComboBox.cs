// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemComboBox (DevExpress WinForms): the
// items of a combo box editor.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        private int _dropDownRows = 7;

        public RepositoryItemComboBox()
        {
            Items = CreateItems();
            Items.Changed += (s, e) => OnPropertiesChanged();
        }

        public ComboBoxItemCollection Items { get; }

        public int DropDownRows
        {
            get => _dropDownRows;
            set { _dropDownRows = value; OnPropertiesChanged(); }
        }

        internal virtual ComboBoxItemCollection CreateItems()
        {
            return new ComboBoxItemCollection();
        }
    }
}
