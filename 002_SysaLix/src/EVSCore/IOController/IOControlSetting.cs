using System.Collections.Generic;
using SysaLix.EVSCore.Peripheral;
using SysaLix.EVSCore.Project;

namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// The IO card of the project, its ports and what is monitored.
    /// </summary>
    public class IOControlSetting : ISetting
    {
        public PeripheralModel Model { get; set; } = new PeripheralModel();

        public List<IOPortSetting> Ports { get; set; } = new List<IOPortSetting>();

        public List<IOPortGroupSetting> GroupPorts { get; set; } = new List<IOPortGroupSetting>();

        public List<IOCardGroup> IOGroups { get; set; } = new List<IOCardGroup>();

        public IoHeartBeatMode HeartBeatMode { get; set; }
    }
}
