using System.Collections.Generic;

namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// A virtual port that fires when all its physical ports reach their levels together.
    /// </summary>
    public class IOPortGroupSetting
    {
        /// <summary>
        /// The number the group's event carries.
        /// </summary>
        public ushort Port { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 0 input, 1 output.
        /// </summary>
        public int Mode { get; set; }

        public IOPortEventType EventType { get; set; }

        public IOMonitorMode MonitorMode { get; set; }

        public int ExtendCardNo { get; set; }

        public int Priority { get; set; }

        /// <summary>
        /// The physical ports and the level each must have.
        /// </summary>
        public List<IoPortItem> IoPorts { get; set; } = new List<IoPortItem>();
    }
}
