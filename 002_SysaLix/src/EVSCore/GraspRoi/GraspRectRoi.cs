using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>A rectangular grasp region.</summary>
    [JsonSerializeFlag("3b94ae93-f2ad-416a-beec-c37fd34143e9")]
    public class GraspRectRoi : RoiData
    {
    }
}
