using System.Drawing;

namespace SysaLix.EasyCanvas.RawShape
{
    /// <summary>The line through two image points.</summary>
    public class Line
    {
        public PointF Point1 { get; set; }

        public PointF Point2 { get; set; }
    }
}
