/*
 * A circle shape to draw; the constructor that takes a centre and radius also sets the bounding
 * size from the radius.
 */
using System.Drawing;

namespace SysaLix.EVSCore.Shape
{
    /// <summary>A circle given by its centre and radius.</summary>
    public class RenderCircle : RenderShape
    {
        public RenderCircle()
        {
        }

        public RenderCircle(PointF center, float radius)
        {
            Location = center;
            Radius = radius;
            // Width and Height hold the diameter, e.g. radius 5 gives a 10 by 10 box.
            Width = Height = radius * 2;
        }

        public float Radius { get; set; }
    }
}
