namespace SysaLix.EasyCanvas
{
    /// <summary>The dash pattern of a stroke.</summary>
    public enum LineStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
    }
}
