/*
 * A circle region stored by Radius alone; Width and Height both read and write the diameter and
 * are kept out of JSON.
 */
using Newtonsoft.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>A circle around Location.</summary>
    [JsonSerializeFlag("ccacf542-0128-47e0-97e2-392667f9a042")]
    public class SetCircleRoi : RoiData
    {
        public float Radius { get; set; }

        [JsonIgnore]
        public override float Width
        {
            get => Radius * 2;
            // Width 10 gives Radius 5, so Height reads 10 too.
            set => Radius = value / 2;
        }

        [JsonIgnore]
        public override float Height
        {
            get => Radius * 2;
            set => Radius = value / 2;
        }
    }
}
