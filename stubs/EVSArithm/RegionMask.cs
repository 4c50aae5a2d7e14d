// Stand-in for the native image libraries behind EVSArithmCaller: the ROI / NG polygon mask
// used by the region statistics of its C# replacement.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PictureProcessCaller
{
    /// <summary>
    /// Pixel masks from polygons (even-odd rule, pixel centres).
    /// </summary>
    internal static class RegionMask
    {
        /// <summary>
        /// true for the pixels inside <paramref name="roi"/> (the whole image when null) and outside
        /// every polygon of <paramref name="ng"/>.
        /// </summary>
        public static bool[] Build(int width, int height, Point[] roi, Point[][] ng)
        {
            var mask = new bool[width * height];
            if (roi == null || roi.Length < 3)
            {
                for (int i = 0; i < mask.Length; i++)
                    mask[i] = true;
            }
            else
            {
                Fill(mask, width, height, roi, true);
            }
            if (ng != null)
                foreach (var polygon in ng)
                    if (polygon != null && polygon.Length >= 3)
                        Fill(mask, width, height, polygon, false);
            return mask;
        }

        private static void Fill(bool[] mask, int width, int height, Point[] poly, bool value)
        {
            var xs = new List<double>();
            for (int y = 0; y < height; y++)
            {
                double cy = y + 0.5;
                xs.Clear();
                for (int i = 0; i < poly.Length; i++)
                {
                    Point a = poly[i], b = poly[(i + 1) % poly.Length];
                    if ((a.Y <= cy) != (b.Y <= cy))
                        xs.Add(a.X + (cy - a.Y) * (b.X - a.X) / (b.Y - a.Y));
                }
                xs.Sort();
                for (int k = 0; k + 1 < xs.Count; k += 2)
                {
                    int x0 = Math.Max(0, (int)Math.Ceiling(xs[k] - 0.5));
                    int x1 = Math.Min(width - 1, (int)Math.Ceiling(xs[k + 1] - 0.5) - 1);
                    for (int x = x0; x <= x1; x++)
                        mask[y * width + x] = value;
                }
            }
        }
    }
}
