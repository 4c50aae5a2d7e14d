// Stands in for DevExpress.LookAndFeel.UserLookAndFeel (DevExpress WinForms): the skin a control
// asks for. Skins do not exist here; the name is kept.
namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
    }
}
