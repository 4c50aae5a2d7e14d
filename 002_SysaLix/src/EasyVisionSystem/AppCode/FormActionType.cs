/*
 * Lists the actions a form can be opened for: add, edit or save as.
 */
namespace SysaLix.EasyVisionSystem.AppCode
{
    public enum FormActionType
    {
        Add,
        Edit,
        SaveAs
    }
}
