using System.Drawing;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>The colour extraction a tool applies: method, picked colour, sensitivity and range.</summary>
    public interface IColorPickUpInfo
    {
        /// <summary>0 none, 1 colour binarisation, 2 colour density, 3 gray.</summary>
        int ProcessType { get; set; }

        Color PickUpPointRGB { get; set; }

        /// <summary>A fraction, 0..1.</summary>
        float Sensitivity { get; set; }

        int Range { get; set; }
    }
}
