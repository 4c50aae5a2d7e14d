using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>
    /// A ring sector set by the user: the ring around Location between InnerRadius and OuterRadius,
    /// from StartAngle to EndAngle (degrees).
    /// </summary>
    [JsonSerializeFlag("21e34dc0-afb2-48bb-8373-2994b88b83ed")]
    public class SetSectorRoi : SetRingRoi
    {
        public float StartAngle { get; set; }

        public float EndAngle { get; set; } = 360f;
    }
}
