using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>An ellipse around Location with axes Width and Height, rotated by Angle.</summary>
    [JsonSerializeFlag("6e315e0d-3358-4eee-a6be-8776063d734e")]
    public class SetEllipseRoi : RoiData
    {
    }
}
