/*
 * Rectangle shape whose constructors fill the inherited Location, Width, Height and Angle; the
 * float overload packs its centre into a PointF and forwards to the PointF overload.
 */
using System.Drawing;

namespace SysaLix.EVSCore.Shape
{
    /// <summary>A rectangle given by its centre, size and rotation (degrees).</summary>
    public class RenderRectangle : RenderShape
    {
        public RenderRectangle()
        {
        }

        public RenderRectangle(float centerX, float centerY, float width, float height, float angle = 0f)
            : this(new PointF(centerX, centerY), width, height, angle)
        {
        }

        public RenderRectangle(PointF center, float width, float height, float angle = 0f)
        {
            // Location is the centre, not a corner: (10, 20, 4, 2) spans x 8 to 12 and y 19 to 21
            // when unrotated.
            Location = center;
            Width = width;
            Height = height;
            Angle = angle;
        }
    }
}
