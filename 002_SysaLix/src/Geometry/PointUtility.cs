using System.Drawing;

namespace SysaLix.Geometry
{
    public static class PointUtility
    {
        /// <summary>
        /// Intersection of the infinite line through line1Start and line1End with the infinite
        /// line through line2Start and line2End. Returns false, leaving intersection unchanged,
        /// when the lines are parallel or a line's two points coincide.
        /// </summary>
        public static bool GetIntersection4Lines(PointF line1Start, PointF line1End, PointF line2Start, PointF line2End, ref PointF intersection)
        {
            double d1x = line1End.X - line1Start.X;
            double d1y = line1End.Y - line1Start.Y;
            double d2x = line2End.X - line2Start.X;
            double d2y = line2End.Y - line2Start.Y;
            double denominator = d1x * d2y - d1y * d2x;
            if (denominator == 0)
            {
                return false;
            }

            double sx = line2Start.X - line1Start.X;
            double sy = line2Start.Y - line1Start.Y;
            double t = (sx * d2y - sy * d2x) / denominator;
            intersection = new PointF((float)(line1Start.X + t * d1x), (float)(line1Start.Y + t * d1y));
            return true;
        }

        /// <summary>
        /// The out form of GetIntersection4Lines; intersection is (0,0) when it returns false.
        /// C# cannot overload on ref against out alone, so here the first point is passed with in.
        /// </summary>
        public static bool GetIntersection4Lines(in PointF line1Start, PointF line1End, PointF line2Start, PointF line2End, out PointF intersection)
        {
            intersection = PointF.Empty;
            return GetIntersection4Lines(line1Start, line1End, line2Start, line2End, ref intersection);
        }

        /// <summary>
        /// Foot of the perpendicular from point to the infinite line through lineStart and
        /// lineEnd. If the two line points coincide, that point.
        /// </summary>
        public static PointF GetPedal(PointF point, PointF lineStart, PointF lineEnd)
        {
            double dx = lineEnd.X - lineStart.X;
            double dy = lineEnd.Y - lineStart.Y;
            double lengthSquared = dx * dx + dy * dy;
            if (lengthSquared == 0)
            {
                return lineStart;
            }

            double t = ((point.X - lineStart.X) * dx + (point.Y - lineStart.Y) * dy) / lengthSquared;
            return new PointF((float)(lineStart.X + t * dx), (float)(lineStart.Y + t * dy));
        }
    }
}
