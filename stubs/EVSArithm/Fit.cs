// Stand-in for the native image libraries behind PictureProcessCaller and EVSArithmCaller:
// the least-squares fits (plane, line, circle) and the convex hull shared by their C# replacements.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PictureProcessCaller
{
    /// <summary>
    /// Least-squares fits.
    /// </summary>
    internal static class Fit
    {
        /// <summary>Solves the 3×3 system m·x = r (m row-major) by Cramer's rule.</summary>
        public static bool Solve3(double[] m, double[] r, out double[] x)
        {
            Func<double[], double> det = a =>
                a[0] * (a[4] * a[8] - a[5] * a[7]) - a[1] * (a[3] * a[8] - a[5] * a[6]) + a[2] * (a[3] * a[7] - a[4] * a[6]);
            x = new double[3];
            double d = det(m);
            if (Math.Abs(d) < 1e-12)
                return false;
            for (int c = 0; c < 3; c++)
            {
                var mc = (double[])m.Clone();
                for (int row = 0; row < 3; row++)
                    mc[row * 3 + c] = r[row];
                x[c] = det(mc) / d;
            }
            return true;
        }

        /// <summary>Fits y = a + b·x; false when all x are equal or fewer than two points.</summary>
        public static bool Line(IList<PointF> pts, out double a, out double b)
        {
            a = b = 0;
            int n = pts.Count;
            if (n < 2)
                return false;
            double sx = 0, sy = 0, sxx = 0, sxy = 0;
            foreach (var p in pts)
            {
                sx += p.X;
                sy += p.Y;
                sxx += p.X * p.X;
                sxy += p.X * p.Y;
            }
            double d = n * sxx - sx * sx;
            if (Math.Abs(d) < 1e-9)
                return false;
            b = (n * sxy - sx * sy) / d;
            a = (sy - b * sx) / n;
            return true;
        }

        /// <summary>Algebraic (Kåsa) circle fit: minimises Σ(x² + y² + D·x + E·y + F)².</summary>
        public static bool Circle(IList<PointF> pts, out PointF center, out double radius)
        {
            center = PointF.Empty;
            radius = 0;
            if (pts.Count < 3)
                return false;
            var m = new double[9];
            var r = new double[3];
            foreach (var p in pts)
            {
                double x = p.X, y = p.Y, z = -(x * x + y * y);
                double[] row = { x, y, 1 };
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        m[i * 3 + j] += row[i] * row[j];
                    r[i] += row[i] * z;
                }
            }
            if (!Solve3(m, r, out double[] s))
                return false;
            double cx = -s[0] / 2, cy = -s[1] / 2, rr = cx * cx + cy * cy - s[2];
            if (rr <= 0)
                return false;
            center = new PointF((float)cx, (float)cy);
            radius = Math.Sqrt(rr);
            return true;
        }

        /// <summary>Mean of the squared residuals, leaving out the <paramref name="ignore"/> largest.</summary>
        public static float MeanSquare(IEnumerable<double> residuals, int ignore)
        {
            var squares = new List<double>();
            foreach (double e in residuals)
                squares.Add(e * e);
            squares.Sort();
            int n = Math.Max(1, squares.Count - Math.Max(0, ignore));
            double sum = 0;
            for (int i = 0; i < n && i < squares.Count; i++)
                sum += squares[i];
            return squares.Count == 0 ? 0 : (float)(sum / n);
        }

        /// <summary>
        /// Indices of the convex hull's points (monotone chain), counter-clockwise in y-up terms,
        /// no point repeated.
        /// </summary>
        public static List<int> ConvexHull(IList<PointF> pts)
        {
            var order = new List<int>();
            for (int i = 0; i < pts.Count; i++)
                order.Add(i);
            order.Sort((p, q) => pts[p].X != pts[q].X ? pts[p].X.CompareTo(pts[q].X) : pts[p].Y != pts[q].Y ? pts[p].Y.CompareTo(pts[q].Y) : p.CompareTo(q));
            Func<int, int, int, double> cross = (o, p, q) =>
                (pts[p].X - pts[o].X) * (double)(pts[q].Y - pts[o].Y) - (pts[p].Y - pts[o].Y) * (double)(pts[q].X - pts[o].X);
            var hull = new List<int>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (int i in order)
                {
                    while (hull.Count >= start + 2 && cross(hull[hull.Count - 2], hull[hull.Count - 1], i) <= 0)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(i);
                }
                hull.RemoveAt(hull.Count - 1);
                order.Reverse();
            }
            return hull;
        }
    }
}
