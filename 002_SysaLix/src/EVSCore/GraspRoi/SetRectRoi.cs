using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>A rotated rectangle set by the user (search, detection or mask area).</summary>
    [JsonSerializeFlag("2530d968-dc64-4349-a014-d74541ade83d")]
    public class SetRectRoi : RoiData
    {
    }
}
