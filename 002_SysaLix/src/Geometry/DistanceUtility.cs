using System;
using System.Drawing;

namespace SysaLix.Geometry
{
    public static class DistanceUtility
    {
        public static double GetDistance4Point2Point(PointF point1, PointF point2)
        {
            double dx = point2.X - point1.X;
            double dy = point2.Y - point1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Perpendicular distance from point to the infinite line through lineStart and lineEnd.
        /// If the two line points coincide, the distance to that point.
        /// </summary>
        public static double GetDistance4Point2Line(PointF point, PointF lineStart, PointF lineEnd)
        {
            PointF pedal = PointUtility.GetPedal(point, lineStart, lineEnd);
            return GetDistance4Point2Point(point, pedal);
        }

        /// <summary>
        /// Perpendicular distance from point to the infinite line through lineStart and lineEnd;
        /// pedal receives the foot of the perpendicular.
        /// </summary>
        public static double GetDistanceAndPedal4Point2Line(PointF point, PointF lineStart, PointF lineEnd, ref PointF pedal)
        {
            pedal = PointUtility.GetPedal(point, lineStart, lineEnd);
            return GetDistance4Point2Point(point, pedal);
        }

        /// <summary>
        /// The out form of GetDistanceAndPedal4Point2Line. C# cannot overload on ref against out
        /// alone, so here the point is passed with in.
        /// </summary>
        public static double GetDistanceAndPedal4Point2Line(in PointF point, PointF lineStart, PointF lineEnd, out PointF pedal)
        {
            pedal = PointUtility.GetPedal(point, lineStart, lineEnd);
            return GetDistance4Point2Point(point, pedal);
        }
    }
}
