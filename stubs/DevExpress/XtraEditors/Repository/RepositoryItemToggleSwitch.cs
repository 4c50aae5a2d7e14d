// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemToggleSwitch (DevExpress WinForms):
// the texts an on/off switch shows.
namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemToggleSwitch : RepositoryItem
    {
        private string _onText = "On";
        private string _offText = "Off";

        public string OnText
        {
            get => _onText;
            set { _onText = value; OnPropertiesChanged(); }
        }

        public string OffText
        {
            get => _offText;
            set { _offText = value; OnPropertiesChanged(); }
        }
    }
}
