using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>A single point (cross mark) at Location.</summary>
    [JsonSerializeFlag("17905140-f969-49bb-8e35-bff2c0ee0734")]
    public class SetCrossRoi : RoiData
    {
    }
}
