// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: the widths of a band
// scanned on many lines (straight, radial on a ring) and the smallest box around a convex border.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        /// <summary>
        /// Angles in radians of count radial scan lines spread evenly from startAngle to endAngle
        /// (degrees; the whole circle when they are 360 apart or equal).
        /// </summary>
        private static IEnumerable<double> SectorAngles(float startAngle, float endAngle, int count)
        {
            double sweep = endAngle - startAngle;
            while (sweep <= 0)
                sweep += 360;
            int parts = sweep >= 360 || count == 1 ? count : count - 1;
            for (int i = 0; i < count; i++)
                yield return (startAngle + sweep * i / parts) * Math.PI / 180;
        }

        /// <summary>
        /// The width of a band on each scan line that lines gives (its profile, and the image point
        /// of a position in it): the distance between the first edge from each end towards the
        /// other, both of polarity scanType as met from that end (with 0, either, the far one of
        /// the polarity the first has, so one edge is never both ends of a band). pts[0,1] = the
        /// pair of the minimum width, pts[2,3] = that of the maximum.
        /// </summary>
        private static bool ScanWidths(Bitmap img, Func<Gray8, IEnumerable<(float[] profile, Func<float, PointF> point)>> lines,
            int scanType, int contrast, int denoise, bool stabilize, int stabilizeWidth, int subPixelDegree,
            out float maxWidth, out float minWidth, out PointF[] pts)
        {
            maxWidth = minWidth = 0;
            pts = new PointF[0];
            if (!CanRead(img))
                return false;
            float max = -1, min = float.MaxValue;
            var found = new PointF[4];
            foreach (var line in lines(Gray8.ReadGray(img)))
            {
                var reversed = (float[])line.profile.Clone();
                Array.Reverse(reversed);
                float first = Caliper.FindEdge(line.profile, scanType, contrast, denoise, stabilize, stabilizeWidth, subPixelDegree);
                int farType = scanType != 0 ? scanType : Caliper.FindEdge(line.profile, 1, contrast, denoise, stabilize, stabilizeWidth, subPixelDegree) == first ? 1 : -1;
                float last = reversed.Length - 1 - Caliper.FindEdge(reversed, farType, contrast, denoise, stabilize, stabilizeWidth, subPixelDegree);
                if (first < 0 || last >= reversed.Length || last <= first)
                    continue;
                PointF p0 = line.point(first), p1 = line.point(last);
                float width = (float)Math.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));
                if (width < min)
                {
                    min = width;
                    found[0] = p0;
                    found[1] = p1;
                }
                if (width > max)
                {
                    max = width;
                    found[2] = p0;
                    found[3] = p1;
                }
            }
            if (max < 0)
                return Fail("没有检测到两个边缘");
            maxWidth = max;
            minWidth = min;
            pts = found;
            return Ok();
        }

        /// <summary>
        /// Width of a band on every column (scanDir 0, 上下) or row (1, 左右) of area (the whole
        /// image when empty), as ScanWidths, in image pixels.
        /// </summary>
        public bool detectIntevalMaxMinXY(Bitmap img, Rectangle area, int scanType, int scanDir, int contrast, int denoise,
            out float maxWidth, out float minWidth, out PointF[] pts)
        {
            bool vertical = scanDir == 0;
            IEnumerable<(float[], Func<float, PointF>)> Lines(Gray8 g)
            {
                var all = new Rectangle(0, 0, g.Width, g.Height);
                var r = area.IsEmpty ? all : Rectangle.Intersect(area, all);
                for (int i = 0; i < (vertical ? r.Width : r.Height); i++)
                {
                    float x0 = vertical ? r.Left + i : r.Left, y0 = vertical ? r.Top : r.Top + i;
                    yield return (Caliper.Profile(g, x0, y0, vertical ? 0 : 1, vertical ? 1 : 0, vertical ? r.Height : r.Width),
                        k => vertical ? new PointF(x0, y0 + k) : new PointF(x0 + k, y0));
                }
            }
            return ScanWidths(img, Lines, scanType, contrast, denoise, false, 0, 0, out maxWidth, out minWidth, out pts);
        }

        /// <summary>
        /// Widths of a ring sector around (cx,cy), as ScanWidths, on scanLineGroup radial lines
        /// (see SectorAngles), each from rInner to rOuter.
        /// </summary>
        public bool detectCircleStripWidthMaxMin(Bitmap img, int cx, int cy, int rOuter, int rInner, float startAngle, float endAngle,
            int scanType, int contrast, int scanLineGroup, int denoise, bool stabilize, int stabilizeWidth, int subPixelDegree,
            out float maxWidth, out float minWidth, out PointF[] pts)
        {
            int r0 = Math.Min(rInner, rOuter), r1 = Math.Max(rInner, rOuter);
            IEnumerable<(float[], Func<float, PointF>)> Lines(Gray8 g)
            {
                foreach (double angle in SectorAngles(startAngle, endAngle, scanLineGroup))
                {
                    double c = Math.Cos(angle), s = Math.Sin(angle);
                    yield return (Caliper.Profile(g, cx + r0 * c, cy + r0 * s, c, s, r1 - r0 + 1),
                        k => new PointF((float)(cx + (r0 + k) * c), (float)(cy + (r0 + k) * s)));
                }
            }
            if (r0 < 0 || r1 - r0 < 2)
            {
                maxWidth = minWidth = 0;
                pts = new PointF[0];
                return Fail("圆环范围太小");
            }
            return ScanWidths(img, Lines, scanType, contrast, denoise, stabilize, stabilizeWidth, subPixelDegree, out maxWidth, out minWidth, out pts);
        }

        /// <summary>
        /// The border of a convex part around (cx,cy): the first edge on each of 360 radial lines of
        /// length radius, scanned outwards (innerToOuter) or inwards. Of the boxes around the
        /// border's convex hull, one side along a hull edge, the one of least area is returned:
        /// center, its long side d along angle (degrees) and its short side a.
        /// </summary>
        public bool detectMinOutBoxOfBorder(Bitmap img, int cx, int cy, int radius, bool innerToOuter, int scanType, int contrast, int denoise,
            out PointF center, out float d, out float a, out float angle)
        {
            center = PointF.Empty;
            d = a = angle = 0;
            if (!CanRead(img))
                return false;
            if (radius < 2)
                return Fail("检测范围太小");
            var g = Gray8.ReadGray(img);
            var border = new List<PointF>();
            for (int i = 0; i < 360; i++)
            {
                double c = Math.Cos(i * Math.PI / 180), s = Math.Sin(i * Math.PI / 180), from = innerToOuter ? 0 : radius, dir = innerToOuter ? 1 : -1;
                float pos = Caliper.FindEdge(Caliper.Profile(g, cx + from * c, cy + from * s, dir * c, dir * s, radius + 1),
                    scanType, contrast, denoise, false, 0, 0);
                if (pos >= 0)
                    border.Add(new PointF((float)(cx + (from + dir * pos) * c), (float)(cy + (from + dir * pos) * s)));
            }
            var hull = Fit.ConvexHull(border).ConvertAll(i => border[i]);
            if (hull.Count < 3)
                return Fail("检测到的边缘点不足");
            double best = double.MaxValue;
            for (int i = 0; i < hull.Count; i++)
            {
                PointF p = hull[i], q = hull[(i + 1) % hull.Count];
                double ux = q.X - p.X, uy = q.Y - p.Y, len = Math.Sqrt(ux * ux + uy * uy);
                if (len == 0)
                    continue;
                ux /= len;
                uy /= len;
                double minU = double.MaxValue, maxU = double.MinValue, minV = double.MaxValue, maxV = double.MinValue;
                foreach (var h in hull)
                {
                    double u = h.X * ux + h.Y * uy, v = -h.X * uy + h.Y * ux;
                    minU = Math.Min(minU, u);
                    maxU = Math.Max(maxU, u);
                    minV = Math.Min(minV, v);
                    maxV = Math.Max(maxV, v);
                }
                double lu = maxU - minU, lv = maxV - minV;
                if (lu * lv >= best)
                    continue;
                best = lu * lv;
                double mu = (minU + maxU) / 2, mv = (minV + maxV) / 2;
                center = new PointF((float)(mu * ux - mv * uy), (float)(mu * uy + mv * ux));
                bool alongU = lu >= lv;
                d = (float)(alongU ? lu : lv);
                a = (float)(alongU ? lv : lu);
                angle = (float)(Math.Atan2(uy, ux) * 180 / Math.PI + (alongU ? 0 : 90));
            }
            return Ok();
        }
    }
}
