// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: stains and flaws
// found by their contrast with the background, flaws in a repeated pattern and scratches, in C#
// on System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        /// <summary>One scratch found by findScratch: bounding box (top-left, image pixels) and pixel count.</summary>
        public class Scratch
        {
            public Rectangle Pos;
            public int Size;
        }

        #region Flaw detection

        /// <summary>
        /// Detail detection: dst receives, per pixel, how much brighter (bright) and/or darker (dark)
        /// it is than its background, for details whose thickness along X (scanX) and/or Y (scanY)
        /// lies in [minThickness, maxThickness] (and within a third of the image); pixels below
        /// contrast or where mask is 0 are 0.
        /// The image is reduced by accDegree + 1 for the search. dst is reused when it is an 8-bit
        /// bitmap of the size of src, otherwise replaced.
        /// </summary>
        public bool detectFlawWithContrast(Bitmap src, ref Bitmap dst, int maxThickness, int contrast, int minThickness,
            bool bright, bool dark, bool scanX, bool scanY, int accDegree, Bitmap mask)
        {
            if (!CanRead(src) || !SameSize(src, mask))
                return false;
            if (!scanX && !scanY)
                return Fail("未选择检测方向");
            if (!bright && !dark)
                return Fail("未选择检测类型");
            if (maxThickness < 1 || minThickness > maxThickness)
                return Fail("瑕疵粗细范围无效");
            int f = Math.Max(0, accDegree) + 1, min = minThickness / f;
            var g = Shrink(src, f);
            // The background window reaches at most a third of the scanned size, so larger details
            // fade into the background rather than the whole line becoming one.
            int max = Math.Max(1, Math.Min(maxThickness / f, Math.Min(scanX ? g.Width : int.MaxValue, scanY ? g.Height : int.MaxValue) / 3));
            var map = PictureProcessArithm.Details(g, max, scanX, scanY, bright, dark);
            if (min > 1)
                map = GrayFilters.Combine(map, PictureProcessArithm.Details(g, min - 1, scanX, scanY, bright, dark), (a, b) => a - b);
            var m = mask == null ? null : Gray8.ReadGray(mask);
            var result = new Gray8(src.Width, src.Height);
            for (int y = 0; y < result.Height; y++)
                for (int x = 0; x < result.Width; x++)
                {
                    byte v = map.At(x * map.Width / result.Width, y * map.Height / result.Height);
                    result[x, y] = v < contrast || m != null && m[x, y] == 0 ? (byte)0 : v;
                }
            dst = Store(result, dst);
            return Ok();
        }

        /// <summary>
        /// Flaws in a repeated pattern: the repeat period along X and Y is estimated (shift of least
        /// mean difference), each pixel is compared with the median of its copies one to three
        /// periods away, and pixels differing by at least contrast form flaws. A flaw whose area is
        /// not below repeatRatioThresh of the image (flaw area ÷ pattern area ÷ repeats) is taken
        /// for a repeated difference and dropped. flawMap receives 255 for flaw pixels, 0 elsewhere.
        /// </summary>
        public bool detectFlawWithRepeatPattern(Bitmap sub, ref Bitmap flawMap, int contrast, int accDegree, float repeatRatioThresh)
        {
            if (!CanRead(sub))
                return false;
            int f = Math.Max(0, accDegree) + 1;
            var g = Shrink(sub, f);
            int px = Period(g, true, contrast), py = Period(g, false, contrast);
            if (px == 0 && py == 0)
                return Fail("未找到重复模式");
            const int reach = 3;
            var diff = new Gray8(g.Width, g.Height);
            var copies = new List<int>();
            for (int y = 0; y < g.Height; y++)
                for (int x = 0; x < g.Width; x++)
                {
                    copies.Clear();
                    for (int j = py == 0 ? 0 : -reach; j <= (py == 0 ? 0 : reach); j++)
                        for (int i = px == 0 ? 0 : -reach; i <= (px == 0 ? 0 : reach); i++)
                        {
                            int cx = x + i * px, cy = y + j * py;
                            if ((i != 0 || j != 0) && cx >= 0 && cy >= 0 && cx < g.Width && cy < g.Height)
                                copies.Add(g[cx, cy]);
                        }
                    copies.Sort();
                    if (copies.Count > 0 && Math.Abs(g[x, y] - copies[copies.Count / 2]) >= Math.Max(1, contrast))
                        diff[x, y] = 255;
                }
            var labels = Components.Label(diff, true, out List<int> sizes);
            for (int i = 0; i < labels.Length; i++)
                if (labels[i] != 0 && sizes[labels[i]] >= repeatRatioThresh * labels.Length)
                    diff.Data[i] = 0;
            var result = new Gray8(sub.Width, sub.Height);
            for (int y = 0; y < result.Height; y++)
                for (int x = 0; x < result.Width; x++)
                    result[x, y] = diff.At(x * diff.Width / result.Width, y * diff.Height / result.Height);
            flawMap = Store(result, null);
            return Ok();
        }

        /// <summary>
        /// The repeat period along X (or Y): the smallest shift of 2 … half the size whose mean
        /// absolute difference is within a fifth of the least one; 0 when even the best shift leaves
        /// copies differing by half the contrast on average (no repetition that way).
        /// </summary>
        private static int Period(Gray8 g, bool alongX, int contrast)
        {
            int n = alongX ? g.Width : g.Height;
            var mad = new double[n / 2 + 1];
            double best = double.MaxValue;
            for (int s = 2; s <= n / 2; s++)
            {
                double sum = 0;
                int count = 0;
                for (int y = 0; y < g.Height - (alongX ? 0 : s); y++)
                    for (int x = 0; x < g.Width - (alongX ? s : 0); x++, count++)
                        sum += Math.Abs(g[x, y] - (alongX ? g[x + s, y] : g[x, y + s]));
                mad[s] = sum / Math.Max(1, count);
                best = Math.Min(best, mad[s]);
            }
            if (best >= contrast / 2.0)
                return 0;
            for (int s = 2; s <= n / 2; s++)
                if (mad[s] <= best * 1.2 + 1)
                    return s;
            return 0;
        }

        /// <summary>
        /// Scratches: line-shaped details no thicker than maxThickness that differ from the
        /// background by at least contrast (scratchType -1 dark, 1 bright, 0 both), inside roi,
        /// outside ng and where mask is not 0. A probe of probeLength pixels is turned about each
        /// such pixel (in finer steps for a longer probe, coarser ones for a higher accDegree); where
        /// the share of detail pixels on it reaches possibility, they belong to a scratch. The image
        /// is reduced by imgAccDegree.
        /// Scratches of at least minSize pixels are returned, at most maxNum.
        /// </summary>
        public bool findScratch(Bitmap img, int probeLength, float possibility, int maxThickness, int contrast, int scratchType,
            int minSize, int imgAccDegree, int accDegree, int maxNum, ref Scratch[] scratches, Point[] roi, Point[][] ng, Bitmap mask)
        {
            scratches = new Scratch[0];
            if (!CanRead(img) || !SameSize(img, mask))
                return false;
            if (probeLength < 2 || maxThickness < 1)
                return Fail("探针长度或瑕疵粗细无效");
            int f = Math.Max(1, imgAccDegree);
            var g = Shrink(img, f);
            int w = g.Width, h = g.Height;
            var inside = RegionMask.Build(img.Width, img.Height, roi, ng);
            var m = mask == null ? null : Gray8.ReadGray(mask);
            var detail = PictureProcessArithm.Details(g, Math.Max(1, maxThickness / f), true, true, scratchType >= 0, scratchType <= 0);
            var candidate = new bool[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int ix = Math.Min(img.Width - 1, x * f + f / 2), iy = Math.Min(img.Height - 1, y * f + f / 2);
                    candidate[y * w + x] = detail[x, y] >= Math.Max(1, contrast) && inside[iy * img.Width + ix] && (m == null || m[ix, iy] != 0);
                }
            // At accDegree 1 the probe's end moves about a pixel from one angle to the next.
            int half = Math.Max(1, probeLength / f / 2);
            double step = Math.Atan(1.0 / half) * 180 / Math.PI * (Math.Max(0, accDegree) + 1) / 2;
            var marked = new Gray8(w, h);
            for (int p = 0; p < candidate.Length; p++)
            {
                if (!candidate[p] || marked.Data[p] != 0)
                    continue;
                int px = p % w, py = p / w, bestCount = 0;
                double bestAngle = 0;
                for (double a = 0; a < 180; a += step)
                {
                    double c = Math.Cos(a * Math.PI / 180), s = Math.Sin(a * Math.PI / 180);
                    int count = 0;
                    for (int k = -half; k <= half; k++)
                    {
                        int x = px + (int)Math.Round(k * c), y = py + (int)Math.Round(k * s);
                        if (x >= 0 && y >= 0 && x < w && y < h && candidate[y * w + x])
                            count++;
                    }
                    if (count > bestCount)
                    {
                        bestCount = count;
                        bestAngle = a;
                    }
                }
                if (bestCount < possibility * (2 * half + 1))
                    continue;
                double bc = Math.Cos(bestAngle * Math.PI / 180), bs = Math.Sin(bestAngle * Math.PI / 180);
                for (int k = -half; k <= half; k++)
                {
                    int x = px + (int)Math.Round(k * bc), y = py + (int)Math.Round(k * bs);
                    if (x >= 0 && y >= 0 && x < w && y < h && candidate[y * w + x])
                        marked[x, y] = 255;
                }
            }
            var labels = Components.Label(marked, true, out List<int> sizes);
            var boxes = new Dictionary<int, Scratch>();
            var found = new List<Scratch>();
            for (int i = 0; i < labels.Length; i++)
            {
                int l = labels[i];
                if (l == 0 || sizes[l] * f * f < minSize)
                    continue;
                if (!boxes.TryGetValue(l, out Scratch sc))
                {
                    if (found.Count >= maxNum)
                        continue;
                    boxes[l] = sc = new Scratch { Pos = new Rectangle(i % w, i / w, 1, 1), Size = sizes[l] * f * f };
                    found.Add(sc);
                }
                sc.Pos = Rectangle.Union(sc.Pos, new Rectangle(i % w, i / w, 1, 1));
            }
            foreach (var sc in found)
                sc.Pos = new Rectangle(sc.Pos.X * f, sc.Pos.Y * f, sc.Pos.Width * f, sc.Pos.Height * f);
            scratches = found.ToArray();
            return Ok();
        }

        #endregion

        #region Helpers of the flaw functions

        private static bool SameSize(Bitmap img, Bitmap mask)
        {
            return mask == null || mask.Width == img.Width && mask.Height == img.Height && Gray8.BytesPerPixel(mask) != 0
                || Fail("遮罩图像与图像大小不一致");
        }

        /// <summary>The gray plane of img reduced by factor (see scaleGray); unreduced for 1.</summary>
        private static Gray8 Shrink(Bitmap img, int factor)
        {
            if (factor <= 1)
                return Gray8.ReadGray(img);
            using (var small = Instance.scaleGray(img, 1f / factor))
                return Gray8.ReadGray(small);
        }

        /// <summary>Writes the plane into dst when that is an 8-bit bitmap of its size, else into a new one.</summary>
        private static Bitmap Store(Gray8 plane, Bitmap dst)
        {
            if (dst == null || dst.Width != plane.Width || dst.Height != plane.Height || Gray8.BytesPerPixel(dst) != 1)
                return plane.ToBitmap();
            Gray8.SetGrayPalette(dst);
            Gray8.WritePlanes(dst, new[] { plane });
            return dst;
        }

        #endregion
    }
}
