// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: edge detection along
// the axes of a sub-image and along a ring sector (positions, widths, pitches, peak widths), and
// the line grasp that sets its own edge threshold, in C# on System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    /// <summary>
    /// Edge functions. An edge is a step of polarity scanType (1 dark→bright, −1 bright→dark, 0
    /// either) of at least contrast in a gray profile, in the scan direction; the next edge is
    /// looked for denoise samples past the last one. Finding no edge is not a failure: the results
    /// are then empty. Positions are in the pixels of the given image.
    /// </summary>
    public partial class EVSArithm
    {
        #region Edges along the axes of an image

        /// <summary>
        /// All edges met scanning area (the whole image when empty) in scanDir (1 top→bottom,
        /// 0 bottom→top, 3 left→right, 2 right→left), the gray averaged across the area. pts are
        /// the edges in scan order, on the area's centre line.
        /// </summary>
        public bool detectEdgePositionXY(Bitmap sub, Rectangle area, int scanType, int scanDir, int contrast, int denoise, ref PointF[] pts)
        {
            pts = new PointF[0];
            var edges = AxisEdges(sub, ref area, scanDir, scanType, contrast, denoise);
            if (edges == null)
                return false;
            pts = AxisPoints(area, scanDir < 2, edges);
            return Ok();
        }

        /// <summary>
        /// Width between two edges (检测范围内的2个边缘间的宽度), the gray averaged across area:
        /// scanDir 0 vertical and 2 horizontal take the first edge met from each end inwards, 1
        /// vertical and 3 horizontal the first edge met from the middle outwards. pts = the two
        /// edges (top or left first) on the centre line, width = their distance.
        /// </summary>
        public bool detectIntevalXY(Bitmap sub, Rectangle area, int scanType, int scanDir, int contrast, int denoise, ref PointF[] pts, ref float width)
        {
            return IntervalXY(sub, area, scanType, scanDir, contrast, denoise, out pts, out width);
        }

        /// <summary>
        /// The same as the ref form. (C# cannot overload on ref/out alone, so denoise is a long
        /// here; an int argument binds to either form by its ref/out arguments.)
        /// </summary>
        public bool detectIntevalXY(Bitmap sub, Rectangle area, int scanType, int scanDir, int contrast, long denoise, out PointF[] pts, out float width)
        {
            return IntervalXY(sub, area, scanType, scanDir, contrast, (int)denoise, out pts, out width);
        }

        private static bool IntervalXY(Bitmap sub, Rectangle area, int scanType, int scanDir, int contrast, int denoise, out PointF[] pts, out float width)
        {
            pts = new PointF[0];
            width = 0;
            if (!ReadArea(sub, ref area, out Gray8 g))
                return false;
            bool vertical = scanDir < 2;
            if (EdgePair(AxisProfile(g, area, vertical), scanDir % 2 == 1, scanType, contrast, denoise, out float a, out float b))
            {
                pts = AxisPoints(area, vertical, new List<float> { a, b });
                width = b - a;
            }
            return Ok();
        }

        /// <summary>
        /// Gap pitch (间隔节距): all edges as in detectEdgePositionXY, taken in pairs (0,1), (2,3), …;
        /// widths = the distance within each pair. A single edge is a failure.
        /// </summary>
        public bool detectIntevalInterceptXY(Bitmap sub, Rectangle area, int scanType, int scanDir, int contrast, int denoise, out PointF[] pts, out float[] widths)
        {
            pts = new PointF[0];
            widths = new float[0];
            var edges = AxisEdges(sub, ref area, scanDir, scanType, contrast, denoise);
            if (edges == null)
                return false;
            if (edges.Count == 1)
                return Fail("只检测到1个边缘，无法计算间隔");
            pts = AxisPoints(area, scanDir < 2, edges);
            widths = PairSpans(edges);
            return Ok();
        }

        /// <summary>
        /// Centre pitch (中心节距): all edges as in detectEdgePositionXY, taken in pairs (0,1), (2,3),
        /// …; pts = the centre of each pair, widths = the distances between consecutive centres.
        /// Edges that give fewer than two pairs are a failure.
        /// </summary>
        public bool detectCenterInterceptXY(Bitmap sub, Rectangle area, int scanType, int scanDir, int contrast, int denoise, ref PointF[] pts, ref float[] widths)
        {
            pts = new PointF[0];
            widths = new float[0];
            var edges = AxisEdges(sub, ref area, scanDir, scanType, contrast, denoise);
            if (edges == null)
                return false;
            var centres = PairCentres(edges);
            if (edges.Count > 0 && centres.Count < 2)
                return Fail("检测到的边缘不足2对，无法计算节距");
            pts = AxisPoints(area, scanDir < 2, centres);
            widths = Steps(centres);
            return Ok();
        }

        /// <summary>
        /// Peak-to-peak width (峰间宽度) along Y (scanDir 0) or X (1): on every scan line of area the
        /// first edge from each end inwards; the near and far borders' extreme positions give
        /// maxWidth (outermost peaks, pts[0], pts[1]) and minWidth (innermost peaks, pts[2],
        /// pts[3]), measured along the scan axis.
        /// </summary>
        public bool detectPeakIntevalXY(Bitmap sub, Rectangle area, int scanType, int scanDir, int contrast, int denoise,
            ref float maxWidth, ref float minWidth, ref PointF[] pts)
        {
            pts = new PointF[0];
            maxWidth = minWidth = 0;
            if (!ReadArea(sub, ref area, out Gray8 g))
                return false;
            bool vertical = scanDir == 0;
            int lines = vertical ? area.Width : area.Height, n = vertical ? area.Height : area.Width;
            var near = new List<PointF>();
            var far = new List<PointF>();
            var p = new float[n];
            for (int i = 0; i < lines; i++)
            {
                for (int k = 0; k < n; k++)
                    p[k] = vertical ? g[area.X + i, area.Y + k] : g[area.X + k, area.Y + i];
                if (!EdgePair(p, false, scanType, contrast, denoise, out float a, out float b))
                    continue;
                var ends = AxisPoints(new Rectangle(area.X + (vertical ? i : 0), area.Y + (vertical ? 0 : i), vertical ? 1 : n, vertical ? n : 1),
                    vertical, new List<float> { a, b });
                near.Add(ends[0]);
                far.Add(ends[1]);
            }
            if (near.Count == 0)
                return Ok();
            Func<PointF, float> along = q => vertical ? q.Y : q.X;
            Func<List<PointF>, int, PointF> extreme = (border, sign) =>
            {
                PointF best = border[0];
                foreach (var q in border)
                    if (sign * along(q) > sign * along(best))
                        best = q;
                return best;
            };
            pts = new[] { extreme(near, -1), extreme(far, 1), extreme(near, 1), extreme(far, -1) };
            maxWidth = along(pts[1]) - along(pts[0]);
            minWidth = along(pts[3]) - along(pts[2]);
            return Ok();
        }

        private static bool ReadArea(Bitmap img, ref Rectangle area, out Gray8 g)
        {
            g = null;
            if (!CanRead(img))
                return false;
            var whole = new Rectangle(0, 0, img.Width, img.Height);
            area = area.IsEmpty ? whole : Rectangle.Intersect(area, whole);
            if (area.Width < 2 || area.Height < 2)
                return Fail("检测范围太小");
            g = Gray8.ReadGray(img);
            return true;
        }

        /// <summary>The gray of area averaged across the scan axis: one value per row when vertical.</summary>
        private static float[] AxisProfile(Gray8 g, Rectangle area, bool vertical)
        {
            int n = vertical ? area.Height : area.Width, m = vertical ? area.Width : area.Height;
            var p = new float[n];
            for (int k = 0; k < n; k++)
            {
                for (int j = 0; j < m; j++)
                    p[k] += vertical ? g[area.X + j, area.Y + k] : g[area.X + k, area.Y + j];
                p[k] /= m;
            }
            return p;
        }

        /// <summary>
        /// The edges met in scanDir (as in detectEdgePositionXY), as positions from the area's top or
        /// left; null when the image can't be read.
        /// </summary>
        private static List<float> AxisEdges(Bitmap img, ref Rectangle area, int scanDir, int scanType, int contrast, int denoise)
        {
            if (!ReadArea(img, ref area, out Gray8 g))
                return null;
            var p = AxisProfile(g, area, scanDir < 2);
            int start = scanDir == 1 || scanDir == 3 ? 0 : p.Length - 1, dir = start == 0 ? 1 : -1;
            return ProfileEdges(Walk(p, start, dir), scanType, contrast, denoise).ConvertAll(e => start + dir * e);
        }

        /// <summary>Positions t along the scan axis of area as points on its centre line.</summary>
        private static PointF[] AxisPoints(Rectangle area, bool vertical, List<float> t)
        {
            return t.ConvertAll(v => vertical ? new PointF(area.X + area.Width / 2, area.Y + v) : new PointF(area.X + v, area.Y + area.Height / 2)).ToArray();
        }

        #endregion

        #region Edges along a ring sector

        /// <summary>
        /// All edges met scanning along the arc (tangentially) of the band r0..r1 around centre from
        /// startAng to endAng (degrees, a full circle when the sweep is 0 or 360), the gray averaged
        /// across the band. angles = their polar angles (0..360), pts = their points on the mid radius.
        /// </summary>
        public bool detectEdgePositionCircle(Bitmap img, Point centre, float r0, float r1, float startAng, float endAng, int scanType,
            int contrast, int denoise, ref float[] angles, ref Point[] pts)
        {
            angles = new float[0];
            pts = new Point[0];
            var edges = ArcEdges(img, centre, r0, r1, startAng, endAng, scanType, contrast, denoise);
            if (edges == null)
                return false;
            angles = edges.ConvertAll(a => (a % 360 + 360) % 360).ToArray();
            pts = Array.ConvertAll(ArcPoints(centre, r0, r1, edges), Point.Round);
            return Ok();
        }

        /// <summary>
        /// Centre pitch along a ring sector: the edges of detectEdgePositionCircle taken in pairs
        /// (0,1), (2,3), …; pts = the centre of each pair on the mid radius, angles = the angular
        /// pitch (degrees) between consecutive centres. Edges that give fewer than two pairs are a failure.
        /// </summary>
        public bool detectCenterInterceptCircle(Bitmap sub, Point centre, float rIn, float rOut, float start, float end, int scanType,
            int contrast, int denoise, ref PointF[] pts, ref float[] angles)
        {
            pts = new PointF[0];
            angles = new float[0];
            var edges = ArcEdges(sub, centre, rIn, rOut, start, end, scanType, contrast, denoise);
            if (edges == null)
                return false;
            var centres = PairCentres(edges);
            if (edges.Count > 0 && centres.Count < 2)
                return Fail("检测到的边缘不足2对，无法计算节距");
            pts = ArcPoints(centre, rIn, rOut, centres);
            angles = Steps(centres);
            return Ok();
        }

        /// <summary>
        /// Gap pitch along a ring sector: the edges of detectEdgePositionCircle (pts, on the mid
        /// radius) taken in pairs (0,1), (2,3), …; widths = the arc length within each pair at the
        /// mid radius. A single edge is a failure.
        /// </summary>
        public bool detectIntevalInterceptCircle(Bitmap sub, Point centre, float rIn, float rOut, float start, float end, int scanType,
            int contrast, int denoise, out PointF[] pts, out float[] widths)
        {
            pts = new PointF[0];
            widths = new float[0];
            var edges = ArcEdges(sub, centre, rIn, rOut, start, end, scanType, contrast, denoise);
            if (edges == null)
                return false;
            if (edges.Count == 1)
                return Fail("只检测到1个边缘，无法计算间隔");
            pts = ArcPoints(centre, rIn, rOut, edges);
            widths = Array.ConvertAll(PairSpans(edges), a => (float)(a * Math.PI / 180 * (rIn + rOut) / 2));
            return Ok();
        }

        /// <summary>
        /// Width between the two radial edges of a ring sector (its inner and outer border), the
        /// gray averaged across the sector's arc: the first edge met from the inner radius outwards
        /// and from the outer one inwards. pts = the two edges on the sector's middle angle, the
        /// one on the starting side (outer when outerToInner) first; width = their distance.
        /// </summary>
        public bool detectIntevalCircle(Bitmap sub, Point centre, float rIn, float rOut, float start, float end, int scanType, bool outerToInner,
            int contrast, int denoise, out Point[] pts, out float width)
        {
            pts = new Point[0];
            width = 0;
            if (!ReadRing(sub, rIn, rOut, out Gray8 g))
                return false;
            float r0 = Math.Min(rIn, rOut), r1 = Math.Max(rIn, rOut);
            double sweep = Sweep(start, end);
            var p = SectorProfile(g, centre, r0, r1, start, sweep, true);
            if (!EdgePair(p, false, scanType, contrast, denoise, out float a, out float b))
                return Ok();
            double middle = (start + sweep / 2) * Math.PI / 180;
            Func<float, Point> at = r => Point.Round(new PointF((float)(centre.X + (r0 + r) * Math.Cos(middle)), (float)(centre.Y + (r0 + r) * Math.Sin(middle))));
            pts = outerToInner ? new[] { at(b), at(a) } : new[] { at(a), at(b) };
            width = b - a;
            return Ok();
        }

        private static bool ReadRing(Bitmap img, float rIn, float rOut, out Gray8 g)
        {
            g = null;
            if (!CanRead(img))
                return false;
            if (Math.Min(rIn, rOut) < 0 || Math.Max(rIn, rOut) < 1)
                return Fail("圆环范围太小");
            g = Gray8.ReadGray(img);
            return true;
        }

        /// <summary>The sweep from start to end in degrees, in (0, 360].</summary>
        private static double Sweep(float start, float end)
        {
            double sweep = end - start;
            while (sweep <= 0)
                sweep += 360;
            return Math.Min(sweep, 360);
        }

        /// <summary>
        /// Gray profile of the ring sector r0..r1 from start over sweep degrees: along the arc, one
        /// sample per pixel of the mid radius, each the mean across the radii; or (radial) along
        /// the radius from r0, one sample per pixel, each the mean across the arc.
        /// </summary>
        private static float[] SectorProfile(Gray8 g, Point c, float r0, float r1, float start, double sweep, bool radial)
        {
            int arc = Math.Max(2, (int)(sweep * Math.PI / 180 * (r0 + r1) / 2) + 1), radii = (int)(r1 - r0) + 1;
            var p = new float[radial ? radii : arc];
            for (int i = 0; i < arc; i++)
            {
                double a = (start + sweep * i / (arc - 1)) * Math.PI / 180;
                for (int j = 0; j < radii; j++)
                    p[radial ? j : i] += g.Sample((float)(c.X + (r0 + j) * Math.Cos(a)), (float)(c.Y + (r0 + j) * Math.Sin(a))) / (radial ? arc : radii);
            }
            return p;
        }

        /// <summary>The polar angles (degrees, from start on) of the edges met along the arc; null when the image can't be read.</summary>
        private static List<float> ArcEdges(Bitmap img, Point c, float rIn, float rOut, float start, float end, int scanType, int contrast, int denoise)
        {
            if (!ReadRing(img, rIn, rOut, out Gray8 g))
                return null;
            double sweep = Sweep(start, end);
            var p = SectorProfile(g, c, Math.Min(rIn, rOut), Math.Max(rIn, rOut), start, sweep, false);
            return ProfileEdges(p, scanType, contrast, denoise).ConvertAll(e => (float)(start + e * sweep / (p.Length - 1)));
        }

        /// <summary>Polar angles as points on the mid radius.</summary>
        private static PointF[] ArcPoints(Point c, float rIn, float rOut, List<float> angles)
        {
            float r = (rIn + rOut) / 2;
            return angles.ConvertAll(a => new PointF((float)(c.X + r * Math.Cos(a * Math.PI / 180)), (float)(c.Y + r * Math.Sin(a * Math.PI / 180)))).ToArray();
        }

        #endregion

        #region Profiles and pairs

        /// <summary>All edges of profile p, in order, as positions in p.</summary>
        private static List<float> ProfileEdges(float[] p, int scanType, int contrast, int denoise)
        {
            var edges = new List<float>();
            for (int from = 0; ;)
            {
                float pos = Caliper.FindEdge(p, scanType, contrast, denoise, false, 0, 1, from);
                if (pos < 0)
                    return edges;
                edges.Add(pos);
                from = (int)pos + Math.Max(1, denoise);
            }
        }

        /// <summary>The samples of p from start to its end in direction dir (1 or −1).</summary>
        private static float[] Walk(float[] p, int start, int dir)
        {
            var w = new float[dir > 0 ? p.Length - start : start + 1];
            for (int k = 0; k < w.Length; k++)
                w[k] = p[start + dir * k];
            return w;
        }

        /// <summary>
        /// The first edge met from each end of p inwards, or from its middle outwards, as positions
        /// in p (first ≤ second); false when one is missing or both are the same edge.
        /// </summary>
        private static bool EdgePair(float[] p, bool fromMiddle, int scanType, int contrast, int denoise, out float first, out float second)
        {
            int n = p.Length, mid = n / 2;
            int[] starts = fromMiddle ? new[] { mid, mid } : new[] { 0, n - 1 };
            int[] dirs = fromMiddle ? new[] { -1, 1 } : new[] { 1, -1 };
            var t = new float[2];
            for (int i = 0; i < 2; i++)
            {
                float e = Caliper.FindEdge(Walk(p, starts[i], dirs[i]), scanType, contrast, denoise, false, 0, 1);
                t[i] = e < 0 ? float.NaN : starts[i] + dirs[i] * e;
            }
            first = Math.Min(t[0], t[1]);
            second = Math.Max(t[0], t[1]);
            return second - first >= 1;
        }

        /// <summary>The spans of the pairs (0,1), (2,3), … of positions e.</summary>
        private static float[] PairSpans(List<float> e)
        {
            var spans = new float[e.Count / 2];
            for (int i = 0; i < spans.Length; i++)
                spans[i] = Math.Abs(e[2 * i + 1] - e[2 * i]);
            return spans;
        }

        /// <summary>The centres of the pairs (0,1), (2,3), … of positions e.</summary>
        private static List<float> PairCentres(List<float> e)
        {
            var centres = new List<float>();
            for (int i = 0; i + 1 < e.Count; i += 2)
                centres.Add((e[i] + e[i + 1]) / 2);
            return centres;
        }

        /// <summary>The distances between consecutive positions.</summary>
        private static float[] Steps(List<float> c)
        {
            var steps = new float[Math.Max(0, c.Count - 1)];
            for (int i = 0; i < steps.Length; i++)
                steps[i] = Math.Abs(c[i + 1] - c[i]);
            return steps;
        }

        #endregion

        #region Smart line grasp

        /// <summary>
        /// Line grasp as GraspLine that sets its own edge threshold: half the strongest contrast
        /// that a scan line of the rectangle still reaches. threadBorderWidth (线状边界宽度) is the
        /// width over which a step is measured, so a line-like border that thin counts in full.
        /// </summary>
        public bool GraspLineSmart(Bitmap img, int halfAlong, int halfAcross, int cx, int cy, float angle, int scanLineGroup, int scanType,
            bool stabilize, int stabilizeWidth, int subPixelDegree, int threadBorderWidth, int ignoreNum4MSD,
            out PointF[] line, out PointF[] scanPts, out float msd)
        {
            line = new PointF[0];
            scanPts = new PointF[0];
            msd = 0;
            if (!CheckRect(img, halfAlong, scanLineGroup, 2))
                return false;
            var g = Gray8.ReadGray(img);
            int denoise = Math.Max(1, threadBorderWidth), reached = 0, missed = 256;
            while (missed - reached > 1)
            {
                int contrast = (reached + missed) / 2;
                if (ScanRect(g, halfAlong, halfAcross, cx, cy, angle, scanLineGroup, denoise, contrast, scanType, false, 0, 0, null).Count > 0)
                    reached = contrast;
                else
                    missed = contrast;
            }
            if (reached == 0)
                return Fail("没有检测到边缘");
            return GraspLineCore(img, halfAlong, halfAcross, cx, cy, angle, scanLineGroup, denoise, Math.Max(1, reached / 2), scanType, 0,
                stabilize, stabilizeWidth, subPixelDegree, ignoreNum4MSD, out line, out scanPts, out msd);
        }

        #endregion
    }
}
