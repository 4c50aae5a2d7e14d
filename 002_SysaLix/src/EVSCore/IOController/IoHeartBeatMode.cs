namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// How the heartbeat output is driven: unspecified (held on), answered to the heartbeat input
    /// (Auto) or pulsed in a loop.
    /// </summary>
    public enum IoHeartBeatMode
    {
        Unspe = 0,
        Auto = 1,
        Loop = 2,
    }
}
