// Stands in for DevExpress.XtraGrid.Columns.OptionsColumn (DevExpress WinForms): what the user may do
// with a grid column.
using DevExpress.Utils;

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;

        public bool AllowFocus { get; set; } = true;

        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;

        public bool ReadOnly { get; set; }
    }
}
