// Stands in for DevExpress.XtraGrid.Views.Layout.LayoutViewOptionsBehavior (DevExpress WinForms).
namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutViewOptionsBehavior
    {
        public bool AutoFocusNewCard { get; set; }

        public bool AutoSelectAllInEditor { get; set; } = true;

        public bool Editable { get; set; } = true;
    }
}
