// Stands in for small enums of DevExpress.XtraEditors (DevExpress WinForms): ImageLocation and
// LabelAutoSizeMode.
namespace DevExpress.XtraEditors
{
    public enum ImageLocation
    {
        Default,
        TopLeft,
        TopCenter,
        MiddleLeft,
        MiddleCenter
    }

    public enum LabelAutoSizeMode
    {
        Default,
        None,
        Horizontal,
        Vertical
    }
}
