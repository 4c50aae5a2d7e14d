// Stands in for DevExpress.Utils.Drawing.ImageLayoutMode (DevExpress WinForms): how an item image
// fits its box.
namespace DevExpress.Utils.Drawing
{
    public enum ImageLayoutMode
    {
        Default,
        ZoomInside
    }
}
