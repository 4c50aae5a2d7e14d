using System.Drawing;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>What a circle grasp found: the fitted circle, the edge points and their mean squared radial deviation.</summary>
    public class GraspCircleResult
    {
        public PointF Center { get; set; }

        public float Radius { get; set; }

        /// <summary>The edge points found on the radial scan lines.</summary>
        public PointF[] Points { get; set; } = new PointF[0];

        /// <summary>The mean squared radial deviation (pixels²) of the fitted points from the circle.</summary>
        public float Distance { get; set; }
    }
}
