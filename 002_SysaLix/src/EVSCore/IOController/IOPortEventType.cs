namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// What an IO port is used for.
    /// </summary>
    public enum IOPortEventType
    {
        Unknown = 0,
        /// <summary>A detection signal (e.g. part in place, camera trigger).</summary>
        Signal = 1,
        RisingEdge = 2,
        /// <summary>The heartbeat in and out.</summary>
        Ping = 3,
        /// <summary>The tower light and buzzer outputs.</summary>
        Buzzer = 4,
        VibratingPlate = 5,
    }
}
