// Stands in for DevExpress.XtraTreeList.Columns.TreeListOptionsColumn (DevExpress WinForms).
namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;

        public bool AllowSort { get; set; } = true;

        public bool ReadOnly { get; set; }
    }
}
