// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm. The DLL cannot be
// had, so the entry points that the preprocessors, the shading tools and the grasp (caliper)
// functions of the tool base class call are written here in C# on System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    /// <summary>
    /// Image measuring functions (singleton). Functions return false on failure and leave the reason
    /// in <see cref="LastError"/>. Angles are in degrees; in image coordinates (y downwards) angle
    /// a points along (cos a, sin a), so 0 is left→right and 90 top→bottom.
    /// </summary>
    public partial class EVSArithm
    {
        public static EVSArithm Instance { get; } = new EVSArithm();

        /// <summary>Reason of the last failure; empty after a success.</summary>
        public static string LastError { get; private set; }

        private EVSArithm()
        {
        }

        internal static bool Fail(string message)
        {
            LastError = message;
            return false;
        }

        internal static bool Ok()
        {
            LastError = string.Empty;
            return true;
        }

        internal static bool CanRead(Bitmap img)
        {
            return img != null && Gray8.BytesPerPixel(img) != 0 || Fail("图像为空或格式不支持");
        }

        #region Filters and gray statistics

        /// <summary>
        /// In place, 1-D median of length size along the line at angle. With paddingOnBoard the
        /// window shrinks at the image border, otherwise the border value fills it.
        /// </summary>
        public bool MiddleValueAngle(Bitmap img, float angle, int size, bool paddingOnBoard)
        {
            if (!CanRead(img))
                return false;
            if (size < 1)
                return Fail("大小必须在1~99之间");
            int before = size / 2, total = size;
            double rad = angle * Math.PI / 180;
            var dx = new int[total];
            var dy = new int[total];
            for (int t = 0; t < total; t++)
            {
                dx[t] = (int)Math.Round((t - before) * Math.Cos(rad));
                dy[t] = (int)Math.Round((t - before) * Math.Sin(rad));
            }
            var planes = Gray8.ReadPlanes(img);
            for (int c = 0; c < planes.Length; c++)
            {
                Gray8 g = planes[c], result = new Gray8(g.Width, g.Height);
                var hist = new int[256];
                for (int y = 0; y < g.Height; y++)
                {
                    Array.Clear(hist, 0, 256);
                    int count = 0, m = 0, below = 0;
                    Action<int, int> change = (x, d) =>
                    {
                        for (int t = 0; t < total; t++)
                        {
                            int sx = x + dx[t], sy = y + dy[t];
                            if (paddingOnBoard && (sx < 0 || sy < 0 || sx >= g.Width || sy >= g.Height))
                                continue;
                            int v = g.At(sx, sy);
                            hist[v] += d;
                            count += d;
                            if (v < m)
                                below += d;
                        }
                    };
                    for (int x = 0; x < g.Width; x++)
                    {
                        if (x > 0)
                            change(x - 1, -1);
                        change(x, 1);
                        int rank = (count - 1) / 2;
                        while (below > rank)
                            below -= hist[--m];
                        while (below + hist[m] <= rank)
                            below += hist[m++];
                        result[x, y] = (byte)m;
                    }
                }
                planes[c] = result;
            }
            Gray8.WritePlanes(img, planes);
            return Ok();
        }

        /// <summary>Gray values inside roi (whole image when null) and outside every ng polygon.</summary>
        private static List<byte> RegionValues(Bitmap img, Point[] roi, Point[][] ng)
        {
            var g = Gray8.ReadGray(img);
            var mask = RegionMask.Build(g.Width, g.Height, roi, ng);
            var values = new List<byte>();
            for (int i = 0; i < mask.Length; i++)
                if (mask[i])
                    values.Add(g.Data[i]);
            return values;
        }

        private static double Mean(List<byte> values)
        {
            double sum = 0;
            foreach (byte v in values)
                sum += v;
            return values.Count == 0 ? 0 : sum / values.Count;
        }

        /// <summary>Mean gray of the pixels inside roi and outside every ng polygon.</summary>
        public bool getGrayAverage(Bitmap img, ref int avg, Point[] roi, Point[][] ng)
        {
            if (!CanRead(img))
                return false;
            var values = RegionValues(img, roi, ng);
            if (values.Count == 0)
                return Fail("区域内没有像素");
            avg = (int)Math.Round(Mean(values));
            return Ok();
        }

        /// <summary>
        /// result[0] = mean gray of the region, result[1] = mean of its pixels below that mean
        /// (foreground), result[2] = mean of its pixels at or above it (background).
        /// </summary>
        public bool countAvgBrightnessGray8(Bitmap img, out int[] result, Point[] roi, Point[][] ng)
        {
            result = new int[3];
            if (!CanRead(img))
                return false;
            var values = RegionValues(img, roi, ng);
            if (values.Count == 0)
                return Fail("区域内没有像素");
            double mean = Mean(values);
            var dark = values.FindAll(v => v < mean);
            var bright = values.FindAll(v => v >= mean);
            result[0] = (int)Math.Round(mean);
            result[1] = dark.Count == 0 ? result[0] : (int)Math.Round(Mean(dark));
            result[2] = bright.Count == 0 ? result[0] : (int)Math.Round(Mean(bright));
            return Ok();
        }

        #endregion

        #region Grasp (caliper) functions

        /// <summary>
        /// Scans the rotated rectangle centred at (cx,cy): scanLineGroup lines spread evenly across
        /// ±halfAcross, each running along scanAngle from -halfAlong to +halfAlong, and takes the
        /// first edge on each. Returns the edge points in image coordinates; frame receives them as
        /// (across, along) in the rectangle's own frame.
        /// </summary>
        private static List<PointF> ScanRect(Gray8 g, int halfAlong, int halfAcross, int cx, int cy, double scanAngle, int scanLineGroup,
            int denoise, int contrast, int scanType, bool stabilize, int stabilizeWidth, int subPixelDegree, List<PointF> frame)
        {
            double rad = scanAngle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad);
            var points = new List<PointF>();
            for (int i = 0; i < scanLineGroup; i++)
            {
                double v = scanLineGroup == 1 ? 0 : -halfAcross + 2.0 * halfAcross * i / (scanLineGroup - 1);
                double x0 = cx - halfAlong * c - v * s, y0 = cy - halfAlong * s + v * c;
                var profile = Caliper.Profile(g, x0, y0, c, s, 2 * halfAlong + 1);
                float pos = Caliper.FindEdge(profile, scanType, contrast, denoise, stabilize, stabilizeWidth, subPixelDegree);
                if (pos < 0)
                    continue;
                points.Add(new PointF((float)(x0 + pos * c), (float)(y0 + pos * s)));
                frame?.Add(new PointF((float)v, pos - halfAlong));
            }
            return points;
        }

        private static bool CheckRect(Bitmap img, int halfAlong, int scanLineGroup, int minLines)
        {
            if (!CanRead(img))
                return false;
            if (halfAlong < 1)
                return Fail("检测范围太小");
            if (scanLineGroup < minLines)
                return Fail("扫描线数量不足，至少需要" + minLines + "条");
            return true;
        }

        /// <summary>
        /// Point grasp: the first edge on each scan line of the rotated rectangle (see GraspLine for
        /// the parameters), in image coordinates and scan-line order. False when no edge is found.
        /// </summary>
        public bool GraspPoint(Bitmap img, int halfAlongScan, int halfAcross, int cx, int cy, float scanAngle, int scanLineGroup,
            int denoise, int contrast, int scanType, bool stabilize, int stabilizeWidth, int subPixelDegree, out PointF[] scanPts)
        {
            scanPts = new PointF[0];
            if (!CheckRect(img, halfAlongScan, scanLineGroup, 1))
                return false;
            scanPts = ScanRect(Gray8.ReadGray(img), halfAlongScan, halfAcross, cx, cy, scanAngle, scanLineGroup,
                denoise, contrast, scanType, stabilize, stabilizeWidth, subPixelDegree, null).ToArray();
            return scanPts.Length == 0 ? Fail("没有检测到边缘") : Ok();
        }

        /// <summary>
        /// Line grasp (抓线) in the rectangle of half sizes halfAlongScan × halfAcross centred at
        /// (cx,cy), scanning along scanAngle (0 left→right, 90 top→bottom, 180, 270) on
        /// scanLineGroup lines. The first edge of polarity scanType (1 dark→bright, -1 bright→dark,
        /// 0 either) with step ≥ contrast is taken on each line; the line is fitted by least squares
        /// after dropping the ignoreNumber worst points. line = the fitted line's points on the first
        /// and last scan line, scanPts = all edge points found, msd = mean squared distance of the
        /// fitted points from the line without the ignoreNum4MSD largest.
        /// </summary>
        public bool GraspLine(Bitmap img, int halfAlongScan, int halfAcross, int cx, int cy, float scanAngle, int scanLineGroup,
            int denoise, int contrast, int scanType, int ignoreNumber, bool stabilize, int stabilizeWidth, int subPixelDegree,
            int ignoreNum4MSD, ref PointF[] line, ref PointF[] scanPts, ref float msd)
        {
            return GraspLineCore(img, halfAlongScan, halfAcross, cx, cy, scanAngle, scanLineGroup, denoise, contrast, scanType,
                ignoreNumber, stabilize, stabilizeWidth, subPixelDegree, ignoreNum4MSD, out line, out scanPts, out msd);
        }

        /// <summary>
        /// The same as the ref form above. (C# cannot overload on ref/out alone, so the angle is a
        /// double here; a float argument binds to either form by its ref/out arguments.)
        /// </summary>
        public bool GraspLine(Bitmap img, int halfAlongScan, int halfAcross, int cx, int cy, double scanAngle, int scanLineGroup,
            int denoise, int contrast, int scanType, int ignoreNumber, bool stabilize, int stabilizeWidth, int subPixelDegree,
            int ignoreNum4MSD, out PointF[] line, out PointF[] scanPts, out float msd)
        {
            return GraspLineCore(img, halfAlongScan, halfAcross, cx, cy, scanAngle, scanLineGroup, denoise, contrast, scanType,
                ignoreNumber, stabilize, stabilizeWidth, subPixelDegree, ignoreNum4MSD, out line, out scanPts, out msd);
        }

        private static bool GraspLineCore(Bitmap img, int halfAlong, int halfAcross, int cx, int cy, double scanAngle, int scanLineGroup,
            int denoise, int contrast, int scanType, int ignoreNumber, bool stabilize, int stabilizeWidth, int subPixelDegree,
            int ignoreNum4MSD, out PointF[] line, out PointF[] scanPts, out float msd)
        {
            line = new PointF[0];
            scanPts = new PointF[0];
            msd = 0;
            if (!CheckRect(img, halfAlong, scanLineGroup, 2))
                return false;
            var frame = new List<PointF>();
            scanPts = ScanRect(Gray8.ReadGray(img), halfAlong, halfAcross, cx, cy, scanAngle, scanLineGroup,
                denoise, contrast, scanType, stabilize, stabilizeWidth, subPixelDegree, frame).ToArray();
            if (frame.Count < 2)
                return Fail("检测到的边缘点不足，无法拟合直线");
            // In the rectangle's frame the line is along = a + b·across; residuals are perpendicular distances.
            double a = 0, b = 0;
            Func<PointF, double> residual = p => (p.Y - a - b * p.X) / Math.Sqrt(1 + b * b);
            for (int drop = 0; ; drop++)
            {
                if (!Fit.Line(frame, out a, out b))
                    return Fail("拟合直线失败");
                if (drop >= ignoreNumber || frame.Count <= 2)
                    break;
                int worst = 0;
                for (int i = 1; i < frame.Count; i++)
                    if (Math.Abs(residual(frame[i])) > Math.Abs(residual(frame[worst])))
                        worst = i;
                frame.RemoveAt(worst);
            }
            msd = Fit.MeanSquare(frame.ConvertAll(p => residual(p)), ignoreNum4MSD);
            double rad = scanAngle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad);
            double v0 = -halfAcross, v1 = halfAcross;
            Func<double, PointF> toImage = v =>
            {
                double u = a + b * v;
                return new PointF((float)(cx + u * c - v * s), (float)(cy + u * s + v * c));
            };
            line = new[] { toImage(v0), toImage(v1) };
            return Ok();
        }

        /// <summary>
        /// Circle grasp (抓圆) around (cx,cy): scanLineGroup radial scan lines spread evenly from
        /// startAngle to endAngle (sweep end − start, a full circle when that is 0 or 360), each
        /// running from rInner to rOuter (innerToOuter) or back. The first edge of polarity
        /// scanType with step ≥ contrast is taken on each line, the circle is fitted (algebraic
        /// least squares) after dropping the ignoreNumber worst points. center/radius = the fitted
        /// circle, scanPts = all edge points found, msd = mean squared radial deviation of the
        /// fitted points without the ignoreNum4MSD largest.
        /// </summary>
        public bool GraspCircle(Bitmap img, int cx, int cy, int rOuter, int rInner, float startAngle, float endAngle, bool innerToOuter,
            int scanLineGroup, int denoise, int contrast, int scanType, int ignoreNumber, bool stabilize, int stabilizeWidth,
            int subPixelDegree, int ignoreNum4MSD, out PointF center, out float radius, out PointF[] scanPts, out float msd)
        {
            center = PointF.Empty;
            radius = 0;
            scanPts = new PointF[0];
            msd = 0;
            if (!CanRead(img))
                return false;
            int r0 = Math.Min(rInner, rOuter), r1 = Math.Max(rInner, rOuter);
            if (r0 < 0 || r1 - r0 < 1)
                return Fail("圆环范围太小");
            if (scanLineGroup < 3)
                return Fail("扫描线数量不足，至少需要3条");
            var g = Gray8.ReadGray(img);
            var points = new List<PointF>();
            foreach (double angle in SectorAngles(startAngle, endAngle, scanLineGroup))
            {
                double c = Math.Cos(angle), s = Math.Sin(angle), from = innerToOuter ? r0 : r1, dir = innerToOuter ? 1 : -1;
                var profile = Caliper.Profile(g, cx + from * c, cy + from * s, dir * c, dir * s, r1 - r0 + 1);
                float pos = Caliper.FindEdge(profile, scanType, contrast, denoise, stabilize, stabilizeWidth, subPixelDegree);
                if (pos >= 0)
                    points.Add(new PointF((float)(cx + (from + dir * pos) * c), (float)(cy + (from + dir * pos) * s)));
            }
            scanPts = points.ToArray();
            if (points.Count < 3)
                return Fail("检测到的边缘点不足，无法拟合圆");
            PointF fitCenter = PointF.Empty;
            double fitRadius = 0;
            Func<PointF, double> residual = p =>
                Math.Sqrt((p.X - fitCenter.X) * (p.X - fitCenter.X) + (p.Y - fitCenter.Y) * (p.Y - fitCenter.Y)) - fitRadius;
            for (int drop = 0; ; drop++)
            {
                if (!Fit.Circle(points, out fitCenter, out fitRadius))
                    return Fail("拟合圆失败");
                if (drop >= ignoreNumber || points.Count <= 3)
                    break;
                int worst = 0;
                for (int i = 1; i < points.Count; i++)
                    if (Math.Abs(residual(points[i])) > Math.Abs(residual(points[worst])))
                        worst = i;
                points.RemoveAt(worst);
            }
            center = fitCenter;
            radius = (float)fitRadius;
            msd = Fit.MeanSquare(points.ConvertAll(p => residual(p)), ignoreNum4MSD);
            return Ok();
        }

        #endregion
    }
}
