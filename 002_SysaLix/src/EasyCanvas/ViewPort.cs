/*
 * Maps between image and view coordinates as view = image × Scale + Offset. ToRealPoint inverts
 * this, and ToRealRect maps the corner that way and divides the size by Scale alone.
 */
using System.Drawing;

namespace SysaLix.EasyCanvas
{
    /// <summary>The canvas's zoom (Scale) and pan (Offset, in view pixels).</summary>
    public class ViewPort : IViewPort
    {
        public float Scale { get; set; } = 1f;

        public PointF Offset { get; set; }

        public PointF ToRealPoint(PointF viewPoint)
        {
            // Example: Scale 2 and Offset (10,0) turn view (30,4) into image (10,2).
            return new PointF((viewPoint.X - Offset.X) / Scale, (viewPoint.Y - Offset.Y) / Scale);
        }

        public PointF ToViewPoint(PointF realPoint)
        {
            return new PointF(realPoint.X * Scale + Offset.X, realPoint.Y * Scale + Offset.Y);
        }

        public RectangleF ToRealRect(RectangleF viewRect)
        {
            var location = ToRealPoint(viewRect.Location);
            return new RectangleF(location, new SizeF(viewRect.Width / Scale, viewRect.Height / Scale));
        }
    }
}
