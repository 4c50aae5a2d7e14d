using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>
    /// A circle-grasp region: the ring sector around Location between InnerRadius and OuterRadius,
    /// from StartAngle to EndAngle (degrees), scanned along the radii.
    /// </summary>
    [JsonSerializeFlag("1e4bd500-2336-424a-92e2-33de922e7288")]
    public class GraspCircleRoi : SetSectorRoi
    {
    }
}
