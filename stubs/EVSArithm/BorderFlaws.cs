// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: burrs and flaws
// along a border (a traced path, a grasped line or curve, a grasped circle), in C# on
// System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        /// <summary>
        /// A flaw on a border: centre (x,y), extent along the border (width) and away from it
        /// (height), pixel count (size) and the direction of the border there (angle, degrees).
        /// </summary>
        public class FlawInfo
        {
            public float x;
            public float y;
            public float width;
            public float height;
            public float size;
            public float angle;
        }

        /// <summary>A flaw in the band beside a border (index i along the border, depth d = 1, 2, … away from it).</summary>
        private sealed class BandFlaw
        {
            public int Area, Near, Far, Seed;
            public double SumX, SumY, Strength;
            public readonly Dictionary<int, int> NearPerColumn = new Dictionary<int, int>();
        }

        #region Border flaws

        /// <summary>
        /// Burrs (毛刺) on a border: a closed path (last point = first, as traced) or a grasped line
        /// (its scan points), smoothed first so that points taken on a burr do not follow it. Along
        /// the border, each pixel of the band up to maxHeight + 2 away on the inner and/or outer side
        /// is compared with the median of its neighbours along the border; bright and/or dark
        /// deviations of at least contrast form flaws. Kept are those of extent along the border in
        /// [minThickness, maxThickness], height in [minHeight, maxHeight], at least minSize pixels,
        /// and attached to the border at least as strongly as adhesion (0–100; 0 keeps also flaws
        /// apart from the border, 100 only those touching it). Only pixels where mask is not 0 count.
        /// The inner side of a closed path is its inside; of a line, the side its scan runs to.
        /// </summary>
        public bool detectBorderBurrs(Bitmap img, PointF[] border, int minThickness, int minSize, int maxThickness, int minHeight,
            int maxHeight, int contrast, int adhesion, bool bright, bool dark, bool inner, bool outer, ref FlawInfo[] flaws, Bitmap mask)
        {
            flaws = new FlawInfo[0];
            if (!CanRead(img) || !SameSize(img, mask))
                return false;
            if (border == null || border.Length < 2)
                return Fail("边界点不足");
            bool closed = border.Length > 3 && Distance(border[0], border[border.Length - 1]) < 1;
            var pts = Resample(closed ? WithoutSpikes(border) : Smooth(border), closed);
            flaws = Burrs(img, mask, pts, closed, minThickness, minSize, maxThickness, minHeight, maxHeight, contrast, adhesion,
                bright, dark, inner, outer);
            return Ok();
        }

        /// <summary>
        /// Burrs on a flat or gently curved border given by the scan points of a line grasp; the same
        /// search as detectBorderBurrs (maxWidth is the largest extent along the border).
        /// debugPoints receives the smoothed border, one point per pixel.
        /// </summary>
        public bool detectFlatBorderBurrs(Bitmap img, PointF[] borderPts, int minThickness, int minSize, int maxWidth, int minHeight,
            int maxHeight, int contrast, int adhesion, bool bright, bool dark, bool onlyInternal, bool onlyExternal,
            ref FlawInfo[] flaws, ref PointF[] debugPoints, Bitmap mask)
        {
            flaws = new FlawInfo[0];
            debugPoints = new PointF[0];
            if (!CanRead(img) || !SameSize(img, mask))
                return false;
            if (borderPts == null || borderPts.Length < 2)
                return Fail("边界点不足");
            debugPoints = Resample(Smooth(borderPts), false);
            flaws = Burrs(img, mask, debugPoints, false, minThickness, minSize, maxWidth, minHeight, maxHeight, contrast, adhesion,
                bright, dark, onlyInternal, onlyExternal);
            return Ok();
        }

        private static FlawInfo[] Burrs(Bitmap img, Bitmap mask, PointF[] pts, bool closed, int minThickness, int minSize,
            int maxThickness, int minHeight, int maxHeight, int contrast, int adhesion, bool bright, bool dark, bool inner, bool outer)
        {
            var g = Gray8.ReadGray(img);
            var m = mask == null ? null : Gray8.ReadGray(mask);
            var tangents = Tangents(pts, closed);
            double area = 0;
            for (int i = 0; closed && i < pts.Length; i++)
                area += pts[i].X * pts[(i + 1) % pts.Length].Y - pts[(i + 1) % pts.Length].X * pts[i].Y;
            var result = new List<FlawInfo>();
            foreach (int side in new[] { inner ? 1 : 0, outer ? -1 : 0 })
            {
                if (side == 0)
                    continue;
                // The inside of a closed path lies left of its direction when it runs clockwise on
                // screen (area > 0 with y down); a line's inner side is right of it.
                int toInner = closed && area > 0 ? 1 : -1;
                var normals = Array.ConvertAll(tangents, t => new PointF(-t.Y * toInner * side, t.X * toInner * side));
                foreach (int sign in new[] { bright ? 1 : 0, dark ? -1 : 0 })
                {
                    if (sign == 0)
                        continue;
                    foreach (var f in BandFlaws(g, m, pts, normals, maxHeight + 2, 2 * maxThickness + 1, closed, contrast, sign))
                    {
                        int width = f.NearPerColumn.Count, height = f.Far - f.Near + 1;
                        if (width < minThickness || width > maxThickness || height < minHeight || height > maxHeight
                            || f.Area < minSize || f.Strength < adhesion)
                            continue;
                        var t = tangents[f.Seed];
                        result.Add(new FlawInfo
                        {
                            x = (float)(f.SumX / f.Area), y = (float)(f.SumY / f.Area), width = width, height = height, size = f.Area,
                            angle = (float)(Math.Atan2(t.Y, t.X) * 180 / Math.PI)
                        });
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Flaws on a circular border: the circle is grasped in the ring (see GraspCircle; the worst
        /// quarter of the scan points is dropped), then the band up to maxHeight + 2 outside (or
        /// inside) the circle, of radius + radiusOffset (radiusOffset itself with absoluteRadius), is
        /// compared along the circumference with the median of scanWidth neighbours. Bright and/or
        /// dark deviations of at least flawContrast, no higher than maxHeight and no longer than
        /// scanWidth, are flaws, touching the circle or not: flawPos = their centres, flawSize =
        /// (pixel count, height). centre and radius are the grasped circle.
        /// </summary>
        public bool DetectCircleBorderFlaws(Bitmap img, int cx, int cy, int rOuter, int rInner, float start, float end, bool innerToOuter,
            int scanType, int contrast, int scanLineGroup, int denoise, bool stabilize, int stabilizeWidth, int subPixel, int maxHeight,
            int flawContrast, int scanWidth, bool bright, bool dark, bool outside, bool absoluteRadius, float radiusOffset,
            ref Point[] flawPos, ref Point[] flawSize, ref PointF centre, ref float radius, Bitmap mask)
        {
            flawPos = new Point[0];
            flawSize = new Point[0];
            if (!SameSize(img, mask) || !GraspCircle(img, cx, cy, rOuter, rInner, start, end, innerToOuter, scanLineGroup, denoise,
                    contrast, scanType, scanLineGroup / 4, stabilize, stabilizeWidth, subPixel, 0, out PointF c, out float r, out _, out _))
                return false;
            centre = c;
            radius = r;
            float rUse = absoluteRadius ? radiusOffset : r + radiusOffset;
            if (rUse < 1)
                return Fail("检测半径无效");
            double sweep = end - start;
            while (sweep <= 0)
                sweep += 360;
            bool full = sweep >= 360;
            int n = Math.Max(8, (int)Math.Ceiling(rUse * Math.Min(sweep, 360) * Math.PI / 180));
            var pts = new PointF[n];
            var normals = new PointF[n];
            for (int i = 0; i < n; i++)
            {
                double a = (start + sweep * i / (full ? n : n - 1)) * Math.PI / 180;
                float ux = (float)Math.Cos(a), uy = (float)Math.Sin(a);
                pts[i] = new PointF(c.X + rUse * ux, c.Y + rUse * uy);
                normals[i] = outside ? new PointF(ux, uy) : new PointF(-ux, -uy);
            }
            var g = Gray8.ReadGray(img);
            var m = mask == null ? null : Gray8.ReadGray(mask);
            var positions = new List<Point>();
            var sizes = new List<Point>();
            foreach (int sign in new[] { bright ? 1 : 0, dark ? -1 : 0 })
            {
                if (sign == 0)
                    continue;
                foreach (var f in BandFlaws(g, m, pts, normals, maxHeight + 2, Math.Max(5, scanWidth), full, flawContrast, sign))
                {
                    if (f.Far > maxHeight || f.NearPerColumn.Count > scanWidth)
                        continue;
                    positions.Add(new Point((int)Math.Round(f.SumX / f.Area), (int)Math.Round(f.SumY / f.Area)));
                    sizes.Add(new Point(f.Area, f.Far - f.Near + 1));
                }
            }
            flawPos = positions.ToArray();
            flawSize = sizes.ToArray();
            return Ok();
        }

        /// <summary>
        /// The band beside a border: at pts[i] + d·normals[i], d = 1 … depth, each sample is compared
        /// with the median of the samples at the same d within window along the border (wrapping when
        /// closed); samples off the image or where mask is 0 take no part. Samples deviating by at
        /// least contrast in the direction of sign (1 brighter, -1 darker) are grouped 8-connected.
        /// Strength is 100 for a flaw touching the border, else how far the band between them keeps
        /// the flaw's deviation (0–100) in its best column.
        /// </summary>
        private static List<BandFlaw> BandFlaws(Gray8 g, Gray8 mask, PointF[] pts, PointF[] normals, int depth, int window, bool closed,
            int contrast, int sign)
        {
            int n = pts.Length, half = Math.Max(2, window / 2);
            contrast = Math.Max(1, contrast);
            var value = new float[n, depth + 1];
            var valid = new bool[n, depth + 1];
            for (int i = 0; i < n; i++)
                for (int d = 1; d <= depth; d++)
                {
                    float x = pts[i].X + d * normals[i].X, y = pts[i].Y + d * normals[i].Y;
                    int ix = (int)Math.Round(x), iy = (int)Math.Round(y);
                    valid[i, d] = ix >= 0 && iy >= 0 && ix < g.Width && iy < g.Height && (mask == null || mask[ix, iy] != 0);
                    value[i, d] = valid[i, d] ? g.Sample(x, y) : 0;
                }
            var dev = new float[n, depth + 1];
            var around = new List<float>();
            for (int d = 1; d <= depth; d++)
                for (int i = 0; i < n; i++)
                {
                    if (!valid[i, d])
                        continue;
                    around.Clear();
                    for (int k = -half; k <= half; k++)
                    {
                        int j = closed ? ((i + k) % n + n) % n : i + k;
                        if (j >= 0 && j < n && valid[j, d])
                            around.Add(value[j, d]);
                    }
                    around.Sort();
                    dev[i, d] = sign * (value[i, d] - around[around.Count / 2]);
                }
            var seen = new bool[n, depth + 1];
            var flaws = new List<BandFlaw>();
            var queue = new Queue<Point>();
            for (int i0 = 0; i0 < n; i0++)
                for (int d0 = 1; d0 <= depth; d0++)
                {
                    if (seen[i0, d0] || dev[i0, d0] < contrast)
                        continue;
                    var f = new BandFlaw { Near = d0, Far = d0, Seed = i0 };
                    double sum = 0;
                    seen[i0, d0] = true;
                    queue.Enqueue(new Point(i0, d0));
                    while (queue.Count > 0)
                    {
                        var p = queue.Dequeue();
                        f.Area++;
                        sum += dev[p.X, p.Y];
                        f.SumX += pts[p.X].X + p.Y * normals[p.X].X;
                        f.SumY += pts[p.X].Y + p.Y * normals[p.X].Y;
                        f.Near = Math.Min(f.Near, p.Y);
                        f.Far = Math.Max(f.Far, p.Y);
                        f.NearPerColumn[p.X] = f.NearPerColumn.TryGetValue(p.X, out int near) ? Math.Min(near, p.Y) : p.Y;
                        for (int di = -1; di <= 1; di++)
                            for (int dd = -1; dd <= 1; dd++)
                            {
                                int i = closed ? ((p.X + di) % n + n) % n : p.X + di, d = p.Y + dd;
                                if (i >= 0 && i < n && d >= 1 && d <= depth && !seen[i, d] && dev[i, d] >= contrast)
                                {
                                    seen[i, d] = true;
                                    queue.Enqueue(new Point(i, d));
                                }
                            }
                    }
                    double mean = sum / f.Area;
                    foreach (var column in f.NearPerColumn)
                    {
                        double gap = mean;
                        for (int d = 1; d < column.Value; d++)
                            gap = Math.Min(gap, dev[column.Key, d]);
                        f.Strength = Math.Max(f.Strength, 100 * Math.Max(0, gap) / mean);
                    }
                    flaws.Add(f);
                }
            return flaws;
        }

        /// <summary>
        /// Scan points of a line or gentle curve, ordered along their chord and with their offsets
        /// from it replaced by the running median over half of the points, so that the few points
        /// taken on a burr fall back onto the border.
        /// </summary>
        private static PointF[] Smooth(PointF[] pts)
        {
            PointF a = pts[0], b = pts[pts.Length - 1];
            double len = Distance(a, b);
            if (len < 1e-6 || pts.Length < 3)
                return pts;
            double ux = (b.X - a.X) / len, uy = (b.Y - a.Y) / len;
            var along = new List<PointF>();
            foreach (var p in pts)
                along.Add(new PointF((float)((p.X - a.X) * ux + (p.Y - a.Y) * uy), (float)((p.Y - a.Y) * ux - (p.X - a.X) * uy)));
            along.Sort((p, q) => p.X.CompareTo(q.X));
            int n = along.Count, reach = Math.Max(2, n / 4);
            var result = new PointF[n];
            var window = new List<float>();
            for (int i = 0; i < n; i++)
            {
                int h = Math.Min(reach, Math.Min(i, n - 1 - i));
                window.Clear();
                for (int j = i - h; j <= i + h; j++)
                    window.Add(along[j].Y);
                window.Sort();
                double s = along[i].X, r = window[window.Count / 2];
                result[i] = new PointF((float)(a.X + s * ux - r * uy), (float)(a.Y + s * uy + r * ux));
            }
            return result;
        }

        /// <summary>
        /// A closed path (last point = first) whose points lying more than 1.5 px off the line
        /// through their second neighbours on both sides are moved onto that line, so that single
        /// points traced on a burr fall back onto the border.
        /// </summary>
        private static PointF[] WithoutSpikes(PointF[] closedPath)
        {
            int n = closedPath.Length - 1;
            var result = (PointF[])closedPath.Clone();
            for (int i = 0; i < n; i++)
            {
                PointF a = closedPath[(i + n - 2) % n], b = closedPath[(i + 2) % n], p = closedPath[i];
                double len = Distance(a, b);
                if (len < 1e-6)
                    continue;
                double ux = (b.X - a.X) / len, uy = (b.Y - a.Y) / len, t = (p.X - a.X) * ux + (p.Y - a.Y) * uy;
                if (DistanceToLine(p, a, b) > 1.5)
                    result[i] = new PointF((float)(a.X + t * ux), (float)(a.Y + t * uy));
            }
            result[n] = result[0];
            return result;
        }

        /// <summary>Points 1 px apart along the polyline (a closed one does not repeat its start).</summary>
        private static PointF[] Resample(PointF[] pts, bool closed)
        {
            var result = new List<PointF> { pts[0] };
            double left = 1;
            for (int i = 0; i + 1 < pts.Length; i++)
            {
                PointF a = pts[i], b = pts[i + 1];
                double len = Distance(a, b), t = 0;
                while (len - t >= left)
                {
                    t += left;
                    left = 1;
                    result.Add(new PointF((float)(a.X + (b.X - a.X) * t / len), (float)(a.Y + (b.Y - a.Y) * t / len)));
                }
                left -= len - t;
            }
            if (closed && result.Count > 2 && Distance(result[0], result[result.Count - 1]) < 0.5)
                result.RemoveAt(result.Count - 1);
            return result.ToArray();
        }

        /// <summary>Unit direction of the polyline at each point, from its neighbours.</summary>
        private static PointF[] Tangents(PointF[] pts, bool closed)
        {
            int n = pts.Length;
            var result = new PointF[n];
            for (int i = 0; i < n; i++)
            {
                PointF a = pts[closed ? (i + n - 1) % n : Math.Max(0, i - 1)], b = pts[closed ? (i + 1) % n : Math.Min(n - 1, i + 1)];
                double len = Math.Max(1e-6, Distance(a, b));
                result[i] = new PointF((float)((b.X - a.X) / len), (float)((b.Y - a.Y) / len));
            }
            return result;
        }

        #endregion
    }
}
