// Stands in for small enums of DevExpress.XtraBars (DevExpress WinForms): BarItemVisibility,
// BarItemPaintStyle and BarItemLinkAlignment.
namespace DevExpress.XtraBars
{
    public enum BarItemVisibility
    {
        Always,
        Never
    }

    public enum BarItemPaintStyle
    {
        Standard,
        CaptionGlyph
    }

    public enum BarItemLinkAlignment
    {
        Default,
        Left
    }
}
