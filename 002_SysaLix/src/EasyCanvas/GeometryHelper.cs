/*
 * Plane geometry on PointF, computed in doubles. It rotates vectors and gives angles, distances
 * and midpoints between points. It intersects lines and segments with 2-D cross products, tests
 * points against segments and samples arcs into polylines. Angles are in degrees, and because y
 * points down, a positive angle turns clockwise on screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SysaLix.EasyCanvas
{
    /// <summary>Plane geometry in image coordinates (y down; angles in degrees, clockwise on the image).</summary>
    public static class GeometryHelper
    {
        public static PointF RotateVector(PointF vector, float angle)
        {
            var radian = angle * Math.PI / 180;
            var cos = Math.Cos(radian);
            var sin = Math.Sin(radian);
            // This is the standard rotation matrix; e.g. (1,0) turned by 90 gives (0,1), which
            // points down the image.
            return new PointF((float)(vector.X * cos - vector.Y * sin), (float)(vector.X * sin + vector.Y * cos));
        }

        /// <summary>The angle of the direction from p1 to p2.</summary>
        public static float GetAngle(PointF p1, PointF p2)
        {
            // Atan2 yields -180 to 180; e.g. p1 (0,0), p2 (0,1) gives 90.
            return (float)(Math.Atan2(p2.Y - p1.Y, p2.X - p1.X) * 180 / Math.PI);
        }

        public static float GetDistance(PointF p1, PointF p2)
        {
            return (float)Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
        }

        public static PointF GetCenter(PointF p1, PointF p2)
        {
            return new PointF((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
        }

        /// <summary>The crossing of the lines through p1, p2 and through p3, p4; false when they are parallel.</summary>
        public static bool GetLine2DIntersection(PointF p1, PointF p2, PointF p3, PointF p4, out PointF intersection)
        {
            intersection = PointF.Empty;
            // d is the cross product of the two directions; near zero means parallel or
            // zero-length lines, so false is returned with intersection left Empty.
            var d = Cross(p2.X - p1.X, p2.Y - p1.Y, p4.X - p3.X, p4.Y - p3.Y);
            if (Math.Abs(d) < 1e-9)
            {
                return false;
            }

            // t is the position along p1→p2 (0 at p1, 1 at p2) and is not clamped. E.g. p1 (0,0),
            // p2 (2,0), p3 (1,-1), p4 (1,1) gives d = 4 and t = 2/4 = 0.5, so the crossing is
            // (1,0).
            var t = Cross(p3.X - p1.X, p3.Y - p1.Y, p4.X - p3.X, p4.Y - p3.Y) / d;
            intersection = new PointF((float)(p1.X + t * (p2.X - p1.X)), (float)(p1.Y + t * (p2.Y - p1.Y)));
            return true;
        }

        /// <summary>Whether the segments p1-p2 and p3-p4 cross or touch.</summary>
        public static bool IsLineSegment2DIntersection(PointF p1, PointF p2, PointF p3, PointF p4)
        {
            var d1 = Cross(p4.X - p3.X, p4.Y - p3.Y, p1.X - p3.X, p1.Y - p3.Y);
            var d2 = Cross(p4.X - p3.X, p4.Y - p3.Y, p2.X - p3.X, p2.Y - p3.Y);
            var d3 = Cross(p2.X - p1.X, p2.Y - p1.Y, p3.X - p1.X, p3.Y - p1.Y);
            var d4 = Cross(p2.X - p1.X, p2.Y - p1.Y, p4.X - p1.X, p4.Y - p1.Y);
            // Strictly opposite signs on both sides mean a proper crossing; touching or collinear
            // cases give a zero product and fall through to the on-segment checks.
            if (d1 * d2 < 0 && d3 * d4 < 0)
            {
                return true;
            }

            return IsPointOnLineSegment(p1, p3, p4) || IsPointOnLineSegment(p2, p3, p4)
                || IsPointOnLineSegment(p3, p1, p2) || IsPointOnLineSegment(p4, p1, p2);
        }

        /// <summary>Whether the point lies within epsilon of the segment start-end.</summary>
        public static bool IsPointOnLineSegment(PointF point, PointF start, PointF end, float epsilon = 1e-4f)
        {
            var dx = end.X - start.X;
            var dy = end.Y - start.Y;
            var lengthSquared = dx * dx + dy * dy;
            // t projects the point onto the segment, clamped to [0,1] so the nearest point stays
            // on it; a zero-length segment uses start.
            var t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / lengthSquared));
            return GetDistance(point, new PointF(start.X + t * dx, start.Y + t * dy)) <= epsilon;
        }

        /// <summary>Points along the arc around center from startAngle to endAngle, at most 2° apart.</summary>
        public static List<PointF> GetArcPoints(PointF center, float radius, float startAngle, float endAngle)
        {
            // There is one step per 2 degrees, rounded up, with at least one step, giving steps+1
            // points including both ends. E.g. 0 to 360 gives 181 points, the last equal to the
            // first.
            var steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(endAngle - startAngle) / 2));
            var points = new List<PointF>(steps + 1);
            for (var i = 0; i <= steps; i++)
            {
                var angle = (startAngle + (endAngle - startAngle) * i / steps) * Math.PI / 180;
                points.Add(new PointF(center.X + radius * (float)Math.Cos(angle), center.Y + radius * (float)Math.Sin(angle)));
            }
            return points;
        }

        private static double Cross(double x1, double y1, double x2, double y2)
        {
            return x1 * y2 - y1 * x2;
        }
    }
}
