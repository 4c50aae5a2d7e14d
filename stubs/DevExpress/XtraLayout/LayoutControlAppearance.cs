// Stands in for the Appearance of DevExpress.XtraLayout.LayoutControl (DevExpress WinForms): the look
// of the control that has the focus.
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    public class LayoutControlAppearance
    {
        public AppearanceObject ControlFocused { get; } = new AppearanceObject();
    }
}
