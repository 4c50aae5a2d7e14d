// Stands in for DevExpress.XtraBars.Ribbon.RibbonForm (DevExpress WinForms): the screens' base form,
// a WinForms Form.
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonForm : Form
    {
    }
}
