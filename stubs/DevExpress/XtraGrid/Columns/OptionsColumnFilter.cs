// Stands in for DevExpress.XtraGrid.Columns.OptionsColumnFilter (DevExpress WinForms).
namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
    }
}
