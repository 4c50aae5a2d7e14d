using System.Drawing;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>The colour extraction a tool applies, as the colour picker sets it.</summary>
    [JsonSerializeFlag("dda00c81-1309-4338-a27f-bf7af6bbc6bb")]
    public class ColorPickUpInfo : IColorPickUpInfo
    {
        public int ProcessType { get; set; }

        public Color PickUpPointRGB { get; set; }

        public float Sensitivity { get; set; }

        public int Range { get; set; }
    }
}
