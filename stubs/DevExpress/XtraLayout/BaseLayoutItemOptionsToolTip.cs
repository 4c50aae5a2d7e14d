// Stands in for DevExpress.XtraLayout.BaseLayoutItemOptionsToolTip (DevExpress WinForms): the tooltip
// of a layout item.
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    public class BaseLayoutItemOptionsToolTip
    {
        public string ToolTip { get; set; } = string.Empty;

        public ToolTipIconType ToolTipIconType { get; set; } = ToolTipIconType.None;
    }
}
