/*
 * Adds an offset to a point component-wise, giving a new PointF.
 */
using System.Drawing;

namespace SysaLix.EasyCanvas
{
    public static class GdiDrawingHelper
    {
        public static PointF OffsetPoint(PointF point, PointF offset)
        {
            return new PointF(point.X + offset.X, point.Y + offset.Y);
        }
    }
}
