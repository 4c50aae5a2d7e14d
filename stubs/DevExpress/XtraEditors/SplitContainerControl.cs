// Stands in for DevExpress.XtraEditors.SplitContainerControl (DevExpress WinForms): a WinForms
// SplitContainer with its two panels.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class SplitContainerControl : SplitContainer
    {
    }
}
