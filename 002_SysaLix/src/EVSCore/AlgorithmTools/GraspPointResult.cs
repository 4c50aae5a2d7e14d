using System.Drawing;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>What a point grasp found: the point chosen by the region's PointType setting and all edge points.</summary>
    public class GraspPointResult
    {
        public PointF Point { get; set; }

        /// <summary>The edge points found on the scan lines.</summary>
        public PointF[] Points { get; set; } = new PointF[0];
    }
}
