using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>A point-grasp region: the edge points found in the rotated rectangle give one point.</summary>
    [JsonSerializeFlag("df1e91c5-6ec5-454b-956a-8b6f6140779f")]
    public class GraspPointRoi : RoiData
    {
    }
}
