using System.Drawing;

namespace SysaLix.EVSCore.Shape
{
    /// <summary>A point marker drawn as a dot of the given radius.</summary>
    public class RenderPoint : RenderShape
    {
        public RenderPoint()
        {
        }

        public RenderPoint(PointF location)
        {
            Location = location;
        }

        public float Radius { get; set; } = 2f;
    }
}
