// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemColorEdit (DevExpress WinForms): the
// settings of a colour editor.
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemColorEdit : RepositoryItemPopupBase
    {
        private HorzAlignment _colorAlignment = HorzAlignment.Default;
        private bool _showColorDialog = true;
        private ShowDropDown _showDropDown = ShowDropDown.SingleClick;

        public HorzAlignment ColorAlignment
        {
            get => _colorAlignment;
            set { _colorAlignment = value; OnPropertiesChanged(); }
        }

        public bool ShowColorDialog
        {
            get => _showColorDialog;
            set { _showColorDialog = value; OnPropertiesChanged(); }
        }

        public ShowDropDown ShowDropDown
        {
            get => _showDropDown;
            set { _showDropDown = value; OnPropertiesChanged(); }
        }
    }
}
