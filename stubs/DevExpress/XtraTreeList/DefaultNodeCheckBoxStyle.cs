// Stands in for DevExpress.XtraTreeList.DefaultNodeCheckBoxStyle (DevExpress WinForms).
namespace DevExpress.XtraTreeList
{
    public enum DefaultNodeCheckBoxStyle
    {
        Default,
        Check
    }
}
