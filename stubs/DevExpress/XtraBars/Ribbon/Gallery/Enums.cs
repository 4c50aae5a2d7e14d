// Stands in for small enums of DevExpress.XtraBars.Ribbon.Gallery (DevExpress WinForms): ItemCheckMode
// and ShowScrollBar.
namespace DevExpress.XtraBars.Ribbon.Gallery
{
    public enum ItemCheckMode
    {
        None,
        SingleCheck,
        SingleCheckInGroup
    }

    public enum ShowScrollBar
    {
        Auto
    }
}
