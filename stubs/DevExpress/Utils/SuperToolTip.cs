// Stands in for DevExpress.Utils.SuperToolTip (DevExpress WinForms): a rich tooltip. The screens
// only pass null for it to EditorButton constructors; its text is shown as a plain tooltip.
namespace DevExpress.Utils
{
    public class SuperToolTip
    {
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
