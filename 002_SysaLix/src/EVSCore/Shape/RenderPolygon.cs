using System.Drawing;

namespace SysaLix.EVSCore.Shape
{
    /// <summary>A closed polygon through Points.</summary>
    public class RenderPolygon : RenderShape
    {
        public PointF[] Points { get; set; } = new PointF[0];
    }
}
