// Stands in for small enums of DevExpress.XtraLayout (DevExpress WinForms): SizeConstraintsType,
// TextAlignModeItem and InsertType.
namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType
    {
        Default,
        Custom
    }

    public enum TextAlignModeItem
    {
        UseParentOptions,
        CustomSize,
        AutoSize
    }

    public enum InsertType
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
