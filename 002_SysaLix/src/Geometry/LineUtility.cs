using System;
using System.Drawing;

namespace SysaLix.Geometry
{
    public static class LineUtility
    {
        /// <summary>
        /// The line through throughPoint parallel to lineStart-lineEnd, as two points:
        /// throughPoint and throughPoint moved by (lineEnd - lineStart).
        /// </summary>
        public static PointF[] GetParallelLine(PointF lineStart, PointF lineEnd, PointF throughPoint)
        {
            return new[]
            {
                throughPoint,
                new PointF(throughPoint.X + (lineEnd.X - lineStart.X), throughPoint.Y + (lineEnd.Y - lineStart.Y))
            };
        }

        /// <summary>
        /// Fits a straight line through the points by orthogonal least squares. The two end points
        /// are the projections of the outermost points onto the line, point1 on the side of the
        /// first input point. With fewer than two points, point1 and point2 are left unchanged.
        /// </summary>
        public static void FitALine(PointF[] points, ref PointF point1, ref PointF point2)
        {
            if (points == null || points.Length < 2)
            {
                return;
            }

            double meanX = 0, meanY = 0;
            foreach (var p in points)
            {
                meanX += p.X;
                meanY += p.Y;
            }
            meanX /= points.Length;
            meanY /= points.Length;

            double sxx = 0, syy = 0, sxy = 0;
            foreach (var p in points)
            {
                double dx = p.X - meanX;
                double dy = p.Y - meanY;
                sxx += dx * dx;
                syy += dy * dy;
                sxy += dx * dy;
            }

            // Direction of largest spread (principal axis of the scatter).
            double theta = 0.5 * Math.Atan2(2 * sxy, sxx - syy);
            double ux = Math.Cos(theta);
            double uy = Math.Sin(theta);

            double tFirst = (points[0].X - meanX) * ux + (points[0].Y - meanY) * uy;
            double tLast = (points[points.Length - 1].X - meanX) * ux + (points[points.Length - 1].Y - meanY) * uy;
            if (tFirst > tLast)
            {
                ux = -ux;
                uy = -uy;
            }

            double tMin = double.MaxValue, tMax = double.MinValue;
            foreach (var p in points)
            {
                double t = (p.X - meanX) * ux + (p.Y - meanY) * uy;
                tMin = Math.Min(tMin, t);
                tMax = Math.Max(tMax, t);
            }

            point1 = new PointF((float)(meanX + tMin * ux), (float)(meanY + tMin * uy));
            point2 = new PointF((float)(meanX + tMax * ux), (float)(meanY + tMax * uy));
        }
    }
}
