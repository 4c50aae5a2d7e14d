using Newtonsoft.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>
    /// A circle-grasp region: the ring sector around Location between InnerRadius and OuterRadius,
    /// from StartAngle to EndAngle (degrees), scanned along the radii.
    /// </summary>
    [JsonSerializeFlag("1e4bd500-2336-424a-92e2-33de922e7288")]
    public class GraspCircleRoi : RoiData
    {
        public float InnerRadius { get; set; }

        public float OuterRadius { get; set; }

        public float StartAngle { get; set; }

        public float EndAngle { get; set; } = 360f;

        [JsonIgnore]
        public override float Width
        {
            get => OuterRadius * 2;
            set => OuterRadius = value / 2;
        }

        [JsonIgnore]
        public override float Height
        {
            get => OuterRadius * 2;
            set => OuterRadius = value / 2;
        }
    }
}
