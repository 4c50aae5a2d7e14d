// Stands in for DevExpress.XtraEditors.IStyleController (DevExpress WinForms): a control that
// lends its look to editors (here: the layout control that hosts them).
namespace DevExpress.XtraEditors
{
    public interface IStyleController
    {
    }
}
