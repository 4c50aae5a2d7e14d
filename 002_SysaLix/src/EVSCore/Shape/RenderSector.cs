using System.Drawing;

namespace SysaLix.EVSCore.Shape
{
    /// <summary>
    /// A sector of a ring around Location, from StartAngle to EndAngle (degrees, clockwise on the
    /// image), between InnerRadius and OuterRadius.
    /// </summary>
    public class RenderSector : RenderShape
    {
        public RenderSector()
        {
        }

        public RenderSector(PointF center, float width, float height, float startAngle, float endAngle,
            float outerRadius, float innerRadius)
        {
            Location = center;
            Width = width;
            Height = height;
            StartAngle = startAngle;
            EndAngle = endAngle;
            OuterRadius = outerRadius;
            InnerRadius = innerRadius;
        }

        public float StartAngle { get; set; }

        public float EndAngle { get; set; }

        public float InnerRadius { get; set; }

        public float OuterRadius { get; set; }
    }
}
