// Stands in for DevExpress.XtraDataLayout.DataLayoutControl (DevExpress WinForms): a layout control;
// the screens use it only as a layout control.
using DevExpress.XtraLayout;

namespace DevExpress.XtraDataLayout
{
    public class DataLayoutControl : LayoutControl
    {
    }
}
