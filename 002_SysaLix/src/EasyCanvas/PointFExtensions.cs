/*
 * Extension-method forms of point helpers: scaling about the origin, offsetting, midpoint and
 * conversion to Direct2D's RawVector2. Offset and midpoint forward to GdiDrawingHelper and
 * GeometryHelper.
 */
using System.Drawing;
using SharpDX.Mathematics.Interop;

namespace SysaLix.EasyCanvas
{
    public static class PointFExtensions
    {
        /// <summary>
        /// Scales about the origin, which turns image coordinates into draw coordinates.
        /// </summary>
        public static PointF ScalePoint(this PointF point, float scale)
        {
            return new PointF(point.X * scale, point.Y * scale);
        }

        public static PointF OffsetPoint(this PointF point, PointF offset)
        {
            return GdiDrawingHelper.OffsetPoint(point, offset);
        }

        public static PointF OffsetPoint(this PointF point, float x, float y)
        {
            return new PointF(point.X + x, point.Y + y);
        }

        public static PointF GetCenter(this PointF point, PointF other)
        {
            return GeometryHelper.GetCenter(point, other);
        }

        public static RawVector2 ToD2DPointF(this PointF point)
        {
            return new RawVector2(point.X, point.Y);
        }
    }
}
