// Stands in for DevExpress.XtraTreeList.TreeListOptionsMenu (DevExpress WinForms). The column menu of
// the original does not exist here.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
    }
}
