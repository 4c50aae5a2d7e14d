using System.Collections.Generic;
using SysaLix.EVSCore.Project;

namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// The axes of a turntable and its sorter.
    /// </summary>
    public class IOMotionControllerSetting : ISetting
    {
        public List<IOAxisMoveSetting> AsixSettings { get; set; } = new List<IOAxisMoveSetting>();

        public IOSortingSetting Sorting { get; set; } = new IOSortingSetting();
    }
}
