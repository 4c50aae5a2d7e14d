namespace SysaLix.EVSCore.Arithmetic
{
    /// <summary>
    /// The direction in which a tool scans its region for an edge.
    /// </summary>
    public enum ScanDirection
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }
}
