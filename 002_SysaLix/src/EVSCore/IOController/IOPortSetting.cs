namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// One IO port of the card and what it does.
    /// </summary>
    public class IOPortSetting
    {
        public ushort Port { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 0 input, 1 output.
        /// </summary>
        public int Mode { get; set; }

        public IOPortEventType EventType { get; set; }

        public IOMonitorMode MonitorMode { get; set; }

        /// <summary>
        /// 0 for the main card, else the extension card number.
        /// </summary>
        public int ExtendCardNo { get; set; }

        /// <summary>
        /// Level written to switch the output on.
        /// </summary>
        public int Level { get; set; } = 1;

        /// <summary>
        /// Level written to switch the output off.
        /// </summary>
        public int ReverseLevel { get; set; }

        /// <summary>
        /// Length in ms of an output pulse.
        /// </summary>
        public int Duration { get; set; } = 50;

        /// <summary>
        /// Ports are monitored in ascending priority.
        /// </summary>
        public int Priority { get; set; }
    }
}
