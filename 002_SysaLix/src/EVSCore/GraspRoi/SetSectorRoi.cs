using Newtonsoft.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>
    /// A ring sector set by the user: the area around Location between InnerRadius and OuterRadius,
    /// from StartAngle to EndAngle (degrees).
    /// </summary>
    [JsonSerializeFlag("21e34dc0-afb2-48bb-8373-2994b88b83ed")]
    public class SetSectorRoi : RoiData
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
