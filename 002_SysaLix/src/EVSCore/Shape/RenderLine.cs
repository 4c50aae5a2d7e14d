using System.Drawing;

namespace SysaLix.EVSCore.Shape
{
    /// <summary>A line from StartPoint to EndPoint; IsSegment false means the line runs on past both ends.</summary>
    public class RenderLine : RenderShape
    {
        public RenderLine()
        {
        }

        public RenderLine(PointF startPoint, PointF endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Location = startPoint;
        }

        public PointF StartPoint { get; set; }

        public PointF EndPoint { get; set; }

        public bool IsSegment { get; set; } = true;
    }
}
