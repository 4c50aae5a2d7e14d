using System;

namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// A monitored port (or port group) fired.
    /// </summary>
    public class IOPortTriggerEventArgs : EventArgs
    {
        public ushort Port { get; set; }

        public string Name { get; set; }

        public IOPortEventType EventType { get; set; }

        /// <summary>
        /// The port's configured on-level.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// The level the port changed to.
        /// </summary>
        public int TriggerLevel { get; set; }

        /// <summary>
        /// How many times the port has fired since monitoring started.
        /// </summary>
        public long Count { get; set; }
    }
}
