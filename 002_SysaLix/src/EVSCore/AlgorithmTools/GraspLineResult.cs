using System.Drawing;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>What a line grasp found: the fitted line, the edge points and their mean squared distance from it.</summary>
    public class GraspLineResult
    {
        /// <summary>The two ends of the fitted line (empty when no line could be fitted).</summary>
        public PointF[] Line { get; set; } = new PointF[0];

        /// <summary>The edge points found on the scan lines.</summary>
        public PointF[] Points { get; set; } = new PointF[0];

        /// <summary>The mean squared distance (pixels²) of the fitted points from the line.</summary>
        public float Distance { get; set; }
    }
}
