// Stands in for DevExpress.XtraEditors.XtraUserControl (DevExpress WinForms): a WinForms UserControl.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl
    {
    }
}
