// Stands in for small enums of DevExpress.Utils (DevExpress WinForms): HorzAlignment,
// DefaultBoolean, Locations, GroupElementLocation, ToolTipAnchor, ToolTipIconType.
namespace DevExpress.Utils
{
    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far
    }

    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }

    public enum Locations
    {
        Default,
        Top,
        Left,
        Bottom,
        Right
    }

    public enum GroupElementLocation
    {
        Default,
        BeforeText,
        AfterText
    }

    public enum ToolTipAnchor
    {
        Default
    }

    public enum ToolTipIconType
    {
        None,
        Information
    }
}
