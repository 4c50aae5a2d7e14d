using System.Collections.Generic;

namespace SysaLix.EVSLib.Project
{
    /// <summary>
    /// The execution condition of a CCD's flow; with Conditional, the flow runs only when every
    /// listed CCD has finished with the required result.
    /// </summary>
    public class CcdExecutionCondition
    {
        public ExecutionType Type { get; set; } = ExecutionType.Always;

        public List<CcdExecutionConditionItem> Conditions { get; set; } = new List<CcdExecutionConditionItem>();
    }
}
