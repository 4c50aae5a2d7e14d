// Stand-in for the native image libraries behind EVSArithmCaller: tracing the outer contour of a
// labelled region, shared by the shape and polygon functions of its C# replacement.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PictureProcessCaller
{
    /// <summary>
    /// Outer contours of 8-connected regions.
    /// </summary>
    internal static class Contour
    {
        // The 8 neighbours clockwise on screen (y downwards), starting east.
        private static readonly int[] Dx = { 1, 1, 0, -1, -1, -1, 0, 1 };
        private static readonly int[] Dy = { 0, 1, 1, 1, 0, -1, -1, -1 };

        /// <summary>
        /// The outer boundary pixels, in order, of the region labels[start] (start must be its
        /// first pixel in raster order), traced clockwise by Moore neighbour tracing.
        /// </summary>
        public static List<Point> Trace(int[] labels, int width, int height, int start)
        {
            int label = labels[start], sx = start % width, sy = start / width;
            Func<int, int, bool> inside = (x, y) => x >= 0 && y >= 0 && x < width && y < height && labels[y * width + x] == label;
            var points = new List<Point> { new Point(sx, sy) };
            int cx = sx, cy = sy, back = 4; // the pixel west of the start is outside
            for (int guard = 0; guard < 4 * labels.Length; guard++)
            {
                int next = -1;
                for (int k = 1; k <= 8 && next < 0; k++)
                    if (inside(cx + Dx[(back + k) % 8], cy + Dy[(back + k) % 8]))
                        next = (back + k) % 8;
                if (next < 0)
                    break;
                int nx = cx + Dx[next], ny = cy + Dy[next];
                if (cx == sx && cy == sy && points.Count > 1 && points[1] == new Point(nx, ny))
                {
                    points.RemoveAt(points.Count - 1);
                    break;
                }
                // The neighbour checked before the next pixel is outside; seen from the next pixel.
                int bx = cx + Dx[(next + 7) % 8] - nx, by = cy + Dy[(next + 7) % 8] - ny;
                for (int d = 0; d < 8; d++)
                    if (Dx[d] == bx && Dy[d] == by)
                        back = d;
                cx = nx;
                cy = ny;
                points.Add(new Point(cx, cy));
            }
            return points;
        }

        /// <summary>Area enclosed by the closed polyline through the points (shoelace formula).</summary>
        public static double Area(IList<PointF> points)
        {
            double twice = 0;
            for (int i = 0; i < points.Count; i++)
            {
                PointF a = points[i], b = points[(i + 1) % points.Count];
                twice += a.X * b.Y - b.X * a.Y;
            }
            return Math.Abs(twice / 2);
        }

        /// <summary>Length of the closed polyline through the points.</summary>
        public static double Length(IList<PointF> points)
        {
            double length = 0;
            for (int i = 0; i < points.Count; i++)
            {
                PointF a = points[i], b = points[(i + 1) % points.Count];
                length += Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
            }
            return points.Count < 2 ? 0 : length;
        }
    }
}
