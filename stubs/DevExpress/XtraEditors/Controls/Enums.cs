// Stands in for small enums of DevExpress.XtraEditors.Controls (DevExpress WinForms):
// BorderStyles, ButtonPredefines, TextEditStyles, PictureSizeMode, ShowDropDown.
namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple,
        HotFlat,
        Office2003
    }

    public enum ButtonPredefines
    {
        Combo,
        Glyph,
        Delete,
        Right
    }

    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor
    }

    public enum PictureSizeMode
    {
        Clip,
        Zoom
    }

    public enum ShowDropDown
    {
        SingleClick,
        Never
    }
}
