// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: the 3-D height-map
// functions. A height map (Image3D.Z3DImage) holds the raw height of each pixel as its gray value;
// mm = value × ResolutionZ along Z and column × ResolutionX along X.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        /// <summary>
        /// For each rectangle, in raw heights: avg = mean (calcType Avg) or median (Mid) of its
        /// heights; max/min = mean of the highest/lowest sampleRatio share of them (at least one).
        /// </summary>
        public bool getApproximateValue(Bitmap z, Rectangle[] rois, out double[] avg, out double[] max, out double[] min, float sampleRatio, int calcType)
        {
            int count = rois == null ? 0 : rois.Length;
            avg = new double[count];
            max = new double[count];
            min = new double[count];
            if (!CanRead(z))
                return false;
            if (count == 0)
                return Fail("没有检测区域");
            var g = Gray8.ReadGray(z);
            for (int i = 0; i < count; i++)
            {
                var values = Heights(g, rois[i]);
                if (values.Count == 0)
                    return Fail("检测区域超出图像范围");
                values.Sort();
                int n = values.Count, k = Math.Min(n, Math.Max(1, (int)Math.Round(n * sampleRatio)));
                avg[i] = calcType == (int)EnumCalculationType.Mid ? (values[(n - 1) / 2] + values[n / 2]) / 2.0 : MeanOf(values, 0, n);
                max[i] = MeanOf(values, n - k, k);
                min[i] = MeanOf(values, 0, k);
            }
            return Ok();
        }

        private static List<int> Heights(Gray8 g, Rectangle roi)
        {
            var r = Rectangle.Intersect(roi, new Rectangle(0, 0, g.Width, g.Height));
            var values = new List<int>();
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    values.Add(g[x, y]);
            return values;
        }

        private static double MeanOf(List<int> values, int from, int count)
        {
            double sum = 0;
            for (int i = from; i < from + count; i++)
                sum += values[i];
            return sum / count;
        }

        /// <summary>
        /// The X profile of a rectangle in mm: for each column, (x × resX, mean height × resZ).
        /// Empty when the rectangle is outside the image.
        /// </summary>
        private static List<PointF> Profile(Gray8 g, Rectangle roi, float resX, float resZ)
        {
            var r = Rectangle.Intersect(roi, new Rectangle(0, 0, g.Width, g.Height));
            var profile = new List<PointF>();
            for (int x = r.Left; x < r.Right; x++)
            {
                double sum = 0;
                for (int y = r.Top; y < r.Bottom; y++)
                    sum += g[x, y];
                profile.Add(new PointF(x * resX, (float)(sum / r.Height * resZ)));
            }
            return profile;
        }

        /// <summary>
        /// The datum line z = a + b·x fitted to the profile of datum, and the profile of measure;
        /// false (with LastError) when either cannot be had.
        /// </summary>
        private static bool DatumAndProfile(Bitmap z, Rectangle datum, Rectangle measure, float resX, float resZ, int minColumns,
            out double a, out double b, out List<PointF> profile)
        {
            a = b = 0;
            profile = null;
            if (!CanRead(z))
                return false;
            var g = Gray8.ReadGray(z);
            if (!Fit.Line(Profile(g, datum, resX, resZ), out a, out b))
                return Fail("基准区域无法拟合直线");
            profile = Profile(g, measure, resX, resZ);
            return profile.Count >= minColumns || Fail("检测区域太小");
        }

        /// <summary>Signed distance of p above the line z = a + b·x.</summary>
        private static double AboveLine(PointF p, double a, double b)
        {
            return (p.Y - a - b * p.X) / Math.Sqrt(1 + b * b);
        }

        /// <summary>
        /// Distance in mm from the R-corner in the middle half of r2 to the line fitted to the X
        /// profile of r1. The corner is the point of the middle half farthest from the chord
        /// joining the profile at the quarter marks (the apex of the rounded edge).
        /// </summary>
        public bool getRCornerVertDis(Bitmap z, Rectangle r1, Rectangle r2, float resX, float resZ, out float dist)
        {
            dist = 0;
            if (!DatumAndProfile(z, r1, r2, resX, resZ, 4, out double a, out double b, out List<PointF> profile))
                return false;
            int from = profile.Count / 4, to = profile.Count * 3 / 4;
            PointF p0 = profile[from], p1 = profile[to];
            double chordB = (p1.Y - p0.Y) / (p1.X - p0.X), chordA = p0.Y - chordB * p0.X;
            int corner = from;
            for (int i = from; i <= to; i++)
                if (Math.Abs(AboveLine(profile[i], chordA, chordB)) > Math.Abs(AboveLine(profile[corner], chordA, chordB)))
                    corner = i;
            dist = (float)Math.Abs(AboveLine(profile[corner], a, b));
            return Ok();
        }

        /// <summary>
        /// Walking out from the middle column of r2 (right side first at equal steps), the first
        /// column whose profile is farther than tolerance (mm) from the line fitted to the X profile
        /// of r1 is the end point. dist = its distance from that line in mm, endX = its column
        /// counted from r2's left edge.
        /// </summary>
        public bool getRayEnd2LineDis(Bitmap z, Rectangle r1, Rectangle r2, float tolerance, float resX, float resZ, out float dist, out int endX)
        {
            dist = 0;
            endX = 0;
            if (!DatumAndProfile(z, r1, r2, resX, resZ, 1, out double a, out double b, out List<PointF> profile))
                return false;
            int middle = profile.Count / 2;
            for (int step = 0; step <= middle; step++)
                foreach (int i in new[] { middle + step, middle - step })
                {
                    if (i < 0 || i >= profile.Count || Math.Abs(AboveLine(profile[i], a, b)) <= tolerance)
                        continue;
                    dist = (float)Math.Abs(AboveLine(profile[i], a, b));
                    endX = i + Math.Max(0, -r2.Left);
                    return Ok();
                }
            return Fail("没有找到端点");
        }
    }
}
