using System.Drawing;

namespace SysaLix.Geometry
{
    /// <summary>
    /// A point and the foot of its perpendicular on a line.
    /// </summary>
    public class PointToLineInfo
    {
        public PointF Point { get; set; }

        /// <summary>
        /// The foot of the perpendicular (pedal point) from Point onto the line.
        /// </summary>
        public PointF Petal { get; set; }
    }
}
