// Stands in for DevExpress.XtraLayout.OptionsCustomizationForm (DevExpress WinForms): where the
// designer's customization window was. There is no customization window here.
using System.Drawing;

namespace DevExpress.XtraLayout
{
    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }
}
