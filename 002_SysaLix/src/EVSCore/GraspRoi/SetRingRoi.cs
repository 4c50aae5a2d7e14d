/*
 * A ring region stored by its two radii; Width and Height both read and write the outer diameter
 * and are kept out of JSON.
 */
using Newtonsoft.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>A full ring around Location between InnerRadius and OuterRadius.</summary>
    [JsonSerializeFlag("a0288b26-0fa8-4f22-b33e-95acaa00c38b")]
    public class SetRingRoi : RoiData
    {
        public float InnerRadius { get; set; }

        public float OuterRadius { get; set; }

        [JsonIgnore]
        public override float Width
        {
            get => OuterRadius * 2;
            // Width 20 makes OuterRadius 10 and leaves InnerRadius unchanged.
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
