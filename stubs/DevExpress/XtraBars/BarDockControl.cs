// Stands in for DevExpress.XtraBars.BarDockControl (DevExpress WinForms): the strip along an edge of a
// form where a BarManager docks its bars. The screens dock no bars, so it stays empty.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }
}
