namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// Where a camera takes its trigger from: software, or one of its input lines.
    /// </summary>
    public enum TriggerSource
    {
        Software = 0,
        Line0 = 1,
        Line1 = 2,
        Line2 = 3,
        Line3 = 4,
    }
}
