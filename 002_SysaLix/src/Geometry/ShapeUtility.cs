using System;
using System.Drawing;

namespace SysaLix.Geometry
{
    public static class ShapeUtility
    {
        /// <summary>
        /// Least-squares plane through count points packed as x, y, z triplets. The plane is
        /// a*x + b*y + c*z + d = 0 with (a, b, c) a unit normal and c &gt; 0, so z = -(a*x + b*y + d) / c
        /// and a*x + b*y + c*z + d is the signed distance of a point above the plane. The fit
        /// minimises the z residuals. Returns false, with all four values 0, when there are fewer
        /// than three points or they lie on one vertical plane.
        /// </summary>
        public static bool GetApproximatePlane(int count, double[] points, out double a, out double b, out double c, out double d)
        {
            a = b = c = d = 0;
            if (points == null || count < 3 || points.Length < count * 3)
            {
                return false;
            }

            // Centre the data for numerical stability, then solve z' = p*x' + q*y'.
            double meanX = 0, meanY = 0, meanZ = 0;
            for (int i = 0; i < count; i++)
            {
                meanX += points[i * 3];
                meanY += points[i * 3 + 1];
                meanZ += points[i * 3 + 2];
            }
            meanX /= count;
            meanY /= count;
            meanZ /= count;

            double sxx = 0, sxy = 0, syy = 0, sxz = 0, syz = 0;
            for (int i = 0; i < count; i++)
            {
                double x = points[i * 3] - meanX;
                double y = points[i * 3 + 1] - meanY;
                double z = points[i * 3 + 2] - meanZ;
                sxx += x * x;
                sxy += x * y;
                syy += y * y;
                sxz += x * z;
                syz += y * z;
            }

            double determinant = sxx * syy - sxy * sxy;
            if (Math.Abs(determinant) <= 1e-12 * Math.Max(1.0, sxx * syy))
            {
                return false;
            }

            double p = (sxz * syy - syz * sxy) / determinant;
            double q = (syz * sxx - sxz * sxy) / determinant;
            double r = meanZ - p * meanX - q * meanY;

            // z = p*x + q*y + r  <=>  -p*x - q*y + z - r = 0, then normalised.
            double norm = Math.Sqrt(p * p + q * q + 1);
            a = -p / norm;
            b = -q / norm;
            c = 1 / norm;
            d = -r / norm;
            return true;
        }

        /// <summary>
        /// The circle through three points. Returns false, leaving center and radius unchanged,
        /// when the points are collinear.
        /// </summary>
        public static bool GetCircle(PointF point1, PointF point2, PointF point3, ref PointF center, ref double radius)
        {
            double bx = point2.X - point1.X;
            double by = point2.Y - point1.Y;
            double cx = point3.X - point1.X;
            double cy = point3.Y - point1.Y;
            double denominator = 2 * (bx * cy - by * cx);
            if (denominator == 0)
            {
                return false;
            }

            double b2 = bx * bx + by * by;
            double c2 = cx * cx + cy * cy;
            double ux = (cy * b2 - by * c2) / denominator;
            double uy = (bx * c2 - cx * b2) / denominator;
            center = new PointF((float)(point1.X + ux), (float)(point1.Y + uy));
            radius = Math.Sqrt(ux * ux + uy * uy);
            return true;
        }
    }
}
