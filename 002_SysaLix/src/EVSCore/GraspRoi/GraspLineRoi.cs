using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>A line-grasp region: scan lines run across the rotated rectangle and the edges found on them are fitted to a line.</summary>
    [JsonSerializeFlag("89569ad2-b496-4fdb-b139-047e02df27df")]
    public class GraspLineRoi : RoiData
    {
    }
}
