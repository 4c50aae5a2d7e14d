namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// When a monitored port raises its event: never, on each change, or on a change to low or high.
    /// </summary>
    public enum IOMonitorMode
    {
        Unknown = 0,
        OnEdge = 1,
        OnLowLevel = 2,
        OnHighLevel = 3,
    }
}
