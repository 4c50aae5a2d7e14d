// Stand-in for the native library entry points of PictureProcessCaller.PictureProcessArithm (the
// preprocessors' image functions). The DLL cannot be had, so each entry point is written here as
// image processing in C# on System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace PictureProcessCaller
{
    /// <summary>
    /// Image functions of the preprocessors. Unless stated otherwise a function works in place on
    /// an 8-bit gray image (24/32-bit colour is processed channel by channel), returns false on bad
    /// input and leaves the reason in <see cref="LastError"/>.
    /// </summary>
    public static class PictureProcessArithm
    {
        /// <summary>Reason of the last failure; empty after a success.</summary>
        public static string LastError { get; private set; }

        private static bool Fail(string message)
        {
            LastError = message;
            return false;
        }

        /// <summary>Replaces every plane of <paramref name="image"/> by op(plane).</summary>
        private static bool Process(Bitmap image, bool grayOnly, Func<Gray8, Gray8> op)
        {
            if (image == null)
                return Fail("图像为空");
            int bpp = Gray8.BytesPerPixel(image);
            if (bpp == 0 || (grayOnly && bpp != 1))
                return Fail(grayOnly ? "只支持8位灰度图像" : "不支持的图像格式：" + image.PixelFormat);
            try
            {
                var planes = Gray8.ReadPlanes(image);
                for (int c = 0; c < planes.Length; c++)
                    planes[c] = op(planes[c]);
                Gray8.WritePlanes(image, planes);
                LastError = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        private static bool Map(Bitmap image, Func<int, double> f, bool grayOnly = false)
        {
            var lut = GrayFilters.MakeLut(f);
            return Process(image, grayOnly, g =>
            {
                GrayFilters.Lut(g, lut);
                return g;
            });
        }

        #region Point operations and histogram

        public static bool AdjustGray(Bitmap image, int delta)
        {
            return Map(image, v => v + delta);
        }

        public static bool inverseGray(Bitmap image)
        {
            return Map(image, v => 255 - v);
        }

        /// <summary>255 where start ≤ v ≤ end, else 0; the other way round when inverse.</summary>
        public static bool Gray2Mono(Bitmap image, int start, int end, bool inverse = false)
        {
            return Map(image, v => ((v >= start && v <= end) != inverse) ? 255 : 0, true);
        }

        /// <summary>Otsu binarisation: 255 above the automatic threshold, else 0.</summary>
        public static bool AutoThreshold(Bitmap image)
        {
            return Process(image, true, g =>
            {
                int t = GrayFilters.Otsu(g);
                GrayFilters.Lut(g, GrayFilters.MakeLut(v => v > t ? 255 : 0));
                return g;
            });
        }

        public static bool Gamma(Bitmap image, float gamma)
        {
            if (gamma < 0)
                return Fail("Gamma参数不能小于0");
            return Map(image, v => 255 * Math.Pow(v / 255.0, gamma));
        }

        /// <summary>Gamma applied separately to the dark half (0..127.5) and the bright half (127.5..255).</summary>
        public static bool Bigamma(Bitmap image, float gamma)
        {
            if (gamma < 0)
                return Fail("Gamma参数不能小于0");
            const double half = 127.5;
            return Map(image, v => v <= half
                ? half * Math.Pow(v / half, gamma)
                : half + half * Math.Pow((v - half) / half, gamma));
        }

        /// <summary>
        /// lo: the lowest used gray level at or below which lie at least blackCut of the pixels (the
        /// darkest level when blackCut is 0); hi likewise from the bright end.
        /// </summary>
        private static void CutLevels(Gray8 g, double blackCut, double whiteCut, out int lo, out int hi)
        {
            var hist = new long[256];
            foreach (byte v in g.Data)
                hist[v]++;
            long black = (long)Math.Round(blackCut * (double)g.Data.Length), white = (long)Math.Round(whiteCut * (double)g.Data.Length);
            long sum = 0;
            for (lo = 0; lo < 255 && (hist[lo] == 0 || sum + hist[lo] < black); lo++)
                sum += hist[lo];
            sum = 0;
            for (hi = 255; hi > 0 && (hist[hi] == 0 || sum + hist[hi] < white); hi--)
                sum += hist[hi];
        }

        private static bool ValidCut(float cut)
        {
            return cut >= 0 && cut <= 1;
        }

        /// <summary>The darkest blackCut fraction becomes 0, the rest is stretched to 0..255.</summary>
        public static bool BottomHistogramGray(Bitmap image, float blackCut)
        {
            if (!ValidCut(blackCut))
                return Fail("切割比例必须在0~1之间");
            return Process(image, false, g =>
            {
                CutLevels(g, blackCut, 0, out int lo, out int hi);
                GrayFilters.Lut(g, GrayFilters.MakeLut(v => lo >= 255 ? 0 : (v - lo) * 255.0 / (255 - lo)));
                return g;
            });
        }

        /// <summary>The brightest whiteCut fraction becomes 255, the rest is stretched to 0..255.</summary>
        public static bool TopHistogramGray(Bitmap image, float whiteCut)
        {
            if (!ValidCut(whiteCut))
                return Fail("切割比例必须在0~1之间");
            return Process(image, false, g =>
            {
                CutLevels(g, 0, whiteCut, out int lo, out int hi);
                GrayFilters.Lut(g, GrayFilters.MakeLut(v => hi <= 0 ? 255 : v * 255.0 / hi));
                return g;
            });
        }

        /// <summary>Histogram stretch clipping blackCut of the darkest and whiteCut of the brightest pixels.</summary>
        public static bool fitHistogram(Bitmap image, float blackCut, float whiteCut)
        {
            if (!ValidCut(blackCut) || !ValidCut(whiteCut))
                return Fail("切割比例必须在0~1之间");
            return Process(image, false, g =>
            {
                CutLevels(g, blackCut, whiteCut, out int lo, out int hi);
                if (hi <= lo)
                    hi = lo + 1;
                GrayFilters.Lut(g, GrayFilters.MakeLut(v => (v - lo) * 255.0 / (hi - lo)));
                return g;
            });
        }

        /// <summary>Contrast × span around mid-gray 128, plus the brightness offset.</summary>
        public static bool adjustContrast(Bitmap image, float span, int offset)
        {
            if (span <= 0)
                return Fail("跨度必须大于0");
            return Map(image, v => (v - 128) * span + 128 + offset);
        }

        /// <summary>Contrast × span around the middle of [start,end], for the pixels in that range only.</summary>
        public static bool adjustContrast(Bitmap image, float span, int startGray, int endGray)
        {
            if (span <= 0)
                return Fail("跨度必须大于0");
            double mid = (startGray + endGray) / 2.0;
            return Map(image, v => v >= startGray && v <= endGray ? (v - mid) * span + mid : v);
        }

        /// <summary>Adds an offset interpolated bilinearly from the four corner offsets.</summary>
        public static bool adjustBrightnessLinear(Bitmap image, int offsetLeftTop, int offsetRightTop, int offsetLeftBottom, int offsetRightBottom)
        {
            return Process(image, false, g =>
            {
                for (int y = 0; y < g.Height; y++)
                {
                    double fy = g.Height > 1 ? (double)y / (g.Height - 1) : 0;
                    for (int x = 0; x < g.Width; x++)
                    {
                        double fx = g.Width > 1 ? (double)x / (g.Width - 1) : 0;
                        double offset = offsetLeftTop * (1 - fx) * (1 - fy) + offsetRightTop * fx * (1 - fy)
                                        + offsetLeftBottom * (1 - fx) * fy + offsetRightBottom * fx * fy;
                        g[x, y] = Gray8.Clamp(g[x, y] + offset);
                    }
                }
                return g;
            });
        }

        /// <summary>Vignetting correction: gain 1 + ratio·(r/rmax)², so the corners brighten most.</summary>
        public static bool correctBrightness(Bitmap image, float darkenRatio)
        {
            if (darkenRatio < 0)
                return Fail("暗角系数不能小于0");
            return Process(image, false, g =>
            {
                double cx = (g.Width - 1) / 2.0, cy = (g.Height - 1) / 2.0, r2max = Math.Max(cx * cx + cy * cy, 1);
                for (int y = 0; y < g.Height; y++)
                    for (int x = 0; x < g.Width; x++)
                    {
                        double r2 = (x - cx) * (x - cx) + (y - cy) * (y - cy);
                        g[x, y] = Gray8.Clamp(g[x, y] * (1 + darkenRatio * r2 / r2max));
                    }
                return g;
            });
        }

        /// <summary>
        /// For the pixels above (processLight) or below the threshold, removes the planar brightness
        /// trend fitted to them, keeping their mean.
        /// </summary>
        public static bool correctBrightnessLinear(Bitmap image, int threshold, bool processLight)
        {
            return Process(image, false, g =>
            {
                Func<byte, bool> selected = v => processLight ? v > threshold : v < threshold;
                var m = new double[9];
                var r = new double[3];
                long n = 0;
                for (int y = 0; y < g.Height; y++)
                    for (int x = 0; x < g.Width; x++)
                    {
                        byte v = g[x, y];
                        if (!selected(v))
                            continue;
                        double[] row = { 1, x, y };
                        for (int i = 0; i < 3; i++)
                        {
                            for (int j = 0; j < 3; j++)
                                m[i * 3 + j] += row[i] * row[j];
                            r[i] += row[i] * v;
                        }
                        n++;
                    }
                if (n < 3 || !Fit.Solve3(m, r, out double[] p))
                    return g;
                double mean = r[0] / n;
                for (int y = 0; y < g.Height; y++)
                    for (int x = 0; x < g.Width; x++)
                        if (selected(g[x, y]))
                            g[x, y] = Gray8.Clamp(g[x, y] - (p[0] + p[1] * x + p[2] * y) + mean);
                return g;
            });
        }

        /// <summary>
        /// Grows 4-connected regions whose neighbouring pixels differ by at most tolerance and fills
        /// each with its minimum (-1), mean (0) or maximum (1).
        /// </summary>
        public static bool smartBrightnessCorrect(Bitmap image, int fillType, int tolerance, int accleration)
        {
            if (fillType < -1 || fillType > 1)
                return Fail("灰度填充类型必须为-1、0或1");
            if (tolerance < 0 || accleration < 0 || accleration > 5)
                return Fail("容差不能小于0，加速范围为0~5");
            return Process(image, false, g =>
            {
                int w = g.Width, h = g.Height;
                var done = new bool[w * h];
                var queue = new int[w * h];
                int[] dx = { 1, -1, 0, 0 }, dy = { 0, 0, 1, -1 };
                var result = g.Clone();
                for (int seed = 0; seed < done.Length; seed++)
                {
                    if (done[seed])
                        continue;
                    int head = 0, tail = 0, min = 255, max = 0;
                    long sum = 0;
                    done[seed] = true;
                    queue[tail++] = seed;
                    while (head < tail)
                    {
                        int p = queue[head++], v = g.Data[p];
                        sum += v;
                        min = Math.Min(min, v);
                        max = Math.Max(max, v);
                        for (int k = 0; k < 4; k++)
                        {
                            int x = p % w + dx[k], y = p / w + dy[k];
                            if (x < 0 || y < 0 || x >= w || y >= h)
                                continue;
                            int q = y * w + x;
                            if (!done[q] && Math.Abs(g.Data[q] - v) <= tolerance)
                            {
                                done[q] = true;
                                queue[tail++] = q;
                            }
                        }
                    }
                    byte fill = fillType < 0 ? (byte)min : fillType > 0 ? (byte)max : Gray8.Clamp((double)sum / tail);
                    for (int i = 0; i < tail; i++)
                        result.Data[queue[i]] = fill;
                }
                return result;
            });
        }

        /// <summary>
        /// Removes slowly varying shading: the background is the image with every structure thinner
        /// than size taken out (opening then closing); the result is image − background + its mean.
        /// </summary>
        public static bool ShadingCorrection(Bitmap image, int size)
        {
            if (size < 1)
                return Fail("大小必须在1~99之间");
            int r = size / 2 + 1;
            return Process(image, false, g =>
            {
                var open = GrayFilters.MinMax2D(GrayFilters.MinMax2D(g, r, false), r, true);
                var background = GrayFilters.MinMax2D(GrayFilters.MinMax2D(open, r, true), r, false);
                double mean = 0;
                foreach (byte v in background.Data)
                    mean += v;
                mean /= Math.Max(1, background.Data.Length);
                return GrayFilters.Combine(g, background, (v, b) => (int)Math.Round(v - b + mean));
            });
        }

        /// <summary>Difference image |image − reference| over the common area (the reference is read as gray).</summary>
        public static bool subtractGray(Bitmap image, Bitmap reference)
        {
            if (reference == null || Gray8.BytesPerPixel(reference) == 0)
                return Fail("基准图像为空或格式不支持");
            var refGray = Gray8.ReadGray(reference);
            return Process(image, false, g =>
            {
                int w = Math.Min(g.Width, refGray.Width), h = Math.Min(g.Height, refGray.Height);
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        g[x, y] = (byte)Math.Abs(g[x, y] - refGray[x, y]);
                return g;
            });
        }

        /// <summary>
        /// Reads the image as height data (gray = height), averages rows top..bottom into one profile
        /// and draws that cross-section (white curve on black, height upwards) over the whole image.
        /// </summary>
        public static bool project3DImage(Bitmap image, int top, int bottom)
        {
            if (image != null && (top < 0 || bottom >= image.Height || top > bottom))
                return Fail("Y方向区域超出图像范围");
            return Process(image, true, g =>
            {
                var result = new Gray8(g.Width, g.Height);
                int previous = -1;
                for (int x = 0; x < g.Width; x++)
                {
                    double sum = 0;
                    for (int y = top; y <= bottom; y++)
                        sum += g[x, y];
                    int level = (int)Math.Round((g.Height - 1) * (1 - sum / (bottom - top + 1) / 255.0));
                    int from = previous < 0 ? level : previous;
                    for (int y = Math.Min(from, level); y <= Math.Max(from, level); y++)
                        result[x, y] = 255;
                    previous = level;
                }
                return result;
            });
        }

        #endregion

        #region Filters and morphology

        /// <summary>Mean over a size × size neighbourhood.</summary>
        public static bool FastBlur(Bitmap image, int size)
        {
            if (size < 1)
                return Fail("大小必须在1~99之间");
            return Process(image, false, g => GrayFilters.BoxBlur(g, size));
        }

        /// <summary>Gaussian blur with σ = intensity; large selects the three-box approximation.</summary>
        public static bool GaussianBlur(Bitmap image, float intensity, bool large)
        {
            if (intensity < 0)
                return Fail("强度不能小于0");
            return Process(image, false, g => intensity == 0 ? g : GrayFilters.Gaussian(g, intensity, large));
        }

        /// <summary>1-D median of length size along X and/or Y (X first).</summary>
        public static bool filterDetail(Bitmap image, int size, bool x, bool y, bool paddingOnBoard)
        {
            if (size < 1)
                return Fail("大小必须在1~99之间");
            return Process(image, false, g =>
            {
                if (x)
                    g = GrayFilters.Median1D(g, size, true, paddingOnBoard);
                if (y)
                    g = GrayFilters.Median1D(g, size, false, paddingOnBoard);
                return g;
            });
        }

        /// <summary>Medians along X and along Y, keeping the brighter (keepBright) or darker of the two.</summary>
        public static bool MiddleValueXYOr(Bitmap image, bool keepBright, int size)
        {
            if (size < 1)
                return Fail("大小必须在1~99之间");
            return Process(image, false, g => GrayFilters.Combine(
                GrayFilters.Median1D(g, size, true, false), GrayFilters.Median1D(g, size, false, false),
                (a, b) => keepBright ? Math.Max(a, b) : Math.Min(a, b)));
        }

        /// <summary>3×3 maximum (gray dilation), count times.</summary>
        public static bool MaxValueGray(Bitmap image, int count)
        {
            return MinMax(image, count, g => GrayFilters.MinMax2D(g, count, true));
        }

        /// <summary>3×3 minimum (gray erosion), count times.</summary>
        public static bool MinValueGray(Bitmap image, int count)
        {
            return MinMax(image, count, g => GrayFilters.MinMax2D(g, count, false));
        }

        /// <summary>3-tap maximum along X (horizontal) or Y, count times.</summary>
        public static bool MaxValueGrayExt(Bitmap image, int count, bool horizontal)
        {
            return MinMax(image, count, g => GrayFilters.MinMax1D(g, count, count, horizontal, true));
        }

        /// <summary>3-tap minimum along X (horizontal) or Y, count times.</summary>
        public static bool MinValueGrayExt(Bitmap image, int count, bool horizontal)
        {
            return MinMax(image, count, g => GrayFilters.MinMax1D(g, count, count, horizontal, false));
        }

        private static bool MinMax(Bitmap image, int count, Func<Gray8, Gray8> op)
        {
            if (count < 1)
                return Fail("次数必须在1~99之间");
            return Process(image, false, op);
        }

        /// <summary>Maximum − minimum over the (2·radius+1)² window.</summary>
        public static bool MaxMinGray(Bitmap image, int radius, int accleration)
        {
            if (radius < 1)
                return Fail("半径必须在1~99之间");
            if (accleration < 0 || accleration > 5)
                return Fail("加速范围为0~5");
            return Process(image, false, g => GrayFilters.Combine(
                GrayFilters.MinMax2D(g, radius, true), GrayFilters.MinMax2D(g, radius, false), (a, b) => a - b));
        }

        /// <summary>Grows white toward the directions in dirMask (1 top, 2 bottom, 4 left, 8 right), count times.</summary>
        public static bool expandBorder(Bitmap image, int dirMask, int count)
        {
            return Directional(image, dirMask, count, true);
        }

        /// <summary>Shrinks white from the directions in dirMask (1 top, 2 bottom, 4 left, 8 right), count times.</summary>
        public static bool erodeBorder(Bitmap image, int dirMask, int count)
        {
            return Directional(image, dirMask, count, false);
        }

        private static bool Directional(Bitmap image, int dirMask, int count, bool expand)
        {
            if (count < 1)
                return Fail("次数必须在1~99之间");
            int top = (dirMask & 1) != 0 ? 1 : 0, bottom = (dirMask & 2) != 0 ? 1 : 0;
            int left = (dirMask & 4) != 0 ? 1 : 0, right = (dirMask & 8) != 0 ? 1 : 0;
            return Process(image, false, g =>
            {
                for (int i = 0; i < count; i++)
                {
                    // Growing toward the top takes the pixel below; shrinking from the top takes the one above.
                    var vertical = expand
                        ? GrayFilters.MinMax1D(g, bottom, top, false, true)
                        : GrayFilters.MinMax1D(g, top, bottom, false, false);
                    var horizontal = expand
                        ? GrayFilters.MinMax1D(g, right, left, true, true)
                        : GrayFilters.MinMax1D(g, left, right, true, false);
                    g = GrayFilters.Combine(vertical, horizontal, (a, b) => expand ? Math.Max(a, b) : Math.Min(a, b));
                }
                return g;
            });
        }

        /// <summary>Removes the 8-connected white (or black) areas whose pixel count is within [minSize, maxSize].</summary>
        public static bool filterArea(Bitmap image, int minSize, int maxSize, bool white)
        {
            return Areas(image, white, size => size >= minSize && size <= maxSize);
        }

        /// <summary>Keeps the 8-connected white (or black) areas whose pixel count is within [minSize, maxSize] and removes the others.</summary>
        public static bool keepArea(Bitmap image, int minSize, int maxSize, bool white)
        {
            return Areas(image, white, size => size < minSize || size > maxSize);
        }

        private static bool Areas(Bitmap image, bool white, Func<int, bool> remove)
        {
            return Process(image, true, g =>
            {
                var labels = Components.Label(g, white, out List<int> sizes);
                for (int i = 0; i < labels.Length; i++)
                    if (labels[i] != 0 && remove(sizes[labels[i]]))
                        g.Data[i] = white ? (byte)0 : (byte)255;
                return g;
            });
        }

        #endregion

        #region Edges and details

        /// <summary>Gradient magnitude: 0 right/down neighbour difference, 1 Sobel, 2 Roberts, 3 Prewitt.</summary>
        public static bool findBorderGray(Bitmap image, int mode)
        {
            if (mode < 0 || mode > 3)
                return Fail("不支持的算子：" + mode);
            return Process(image, false, g =>
            {
                var result = new Gray8(g.Width, g.Height);
                int side = mode == 1 ? 2 : 1;
                for (int y = 0; y < g.Height; y++)
                    for (int x = 0; x < g.Width; x++)
                    {
                        int v = g[x, y];
                        double m;
                        if (mode == 0)
                        {
                            m = Math.Abs(g.At(x + 1, y) - v) + Math.Abs(g.At(x, y + 1) - v);
                        }
                        else if (mode == 2)
                        {
                            int d1 = v - g.At(x + 1, y + 1), d2 = g.At(x + 1, y) - g.At(x, y + 1);
                            m = Math.Sqrt(d1 * d1 + d2 * d2);
                        }
                        else
                        {
                            int gx = g.At(x + 1, y - 1) + side * g.At(x + 1, y) + g.At(x + 1, y + 1)
                                     - g.At(x - 1, y - 1) - side * g.At(x - 1, y) - g.At(x - 1, y + 1);
                            int gy = g.At(x - 1, y + 1) + side * g.At(x, y + 1) + g.At(x + 1, y + 1)
                                     - g.At(x - 1, y - 1) - side * g.At(x, y - 1) - g.At(x + 1, y - 1);
                            m = Math.Sqrt((double)gx * gx + (double)gy * gy) / 2;
                        }
                        result[x, y] = Gray8.Clamp(m);
                    }
                return result;
            });
        }

        /// <summary>Brightness changes along X and/or Y: |∂/∂x|, |∂/∂y| (Sobel, scaled to the step height) or their sum.</summary>
        public static bool extractBorder(Bitmap image, bool x, bool y)
        {
            if (!x && !y)
                return Fail("未选择抽取边缘的方向");
            return Process(image, false, g =>
            {
                var result = new Gray8(g.Width, g.Height);
                for (int j = 0; j < g.Height; j++)
                    for (int i = 0; i < g.Width; i++)
                    {
                        int gx = g.At(i + 1, j - 1) + 2 * g.At(i + 1, j) + g.At(i + 1, j + 1)
                                 - g.At(i - 1, j - 1) - 2 * g.At(i - 1, j) - g.At(i - 1, j + 1);
                        int gy = g.At(i - 1, j + 1) + 2 * g.At(i, j + 1) + g.At(i + 1, j + 1)
                                 - g.At(i - 1, j - 1) - 2 * g.At(i, j - 1) - g.At(i + 1, j - 1);
                        result[i, j] = Gray8.Clamp(((x ? Math.Abs(gx) : 0) + (y ? Math.Abs(gy) : 0)) / 4.0);
                    }
                return result;
            });
        }

        /// <summary>Unsharp mask: v + 9·ratio·(v − mean 3×3); ratio 1 is the full 3×3 sharpening kernel.</summary>
        public static bool strengthBorder(Bitmap image, float ratio)
        {
            if (ratio <= 0)
                return Fail("强度必须在0.1~1之间");
            return Process(image, false, g => GrayFilters.Combine(g, GrayFilters.BoxBlur(g, 3),
                (v, mean) => (int)Math.Round(v + 9 * ratio * (v - mean))));
        }

        /// <summary>
        /// Details no wider than maxDetailWidth along X and/or Y: bright details are v − opening,
        /// dark details closing − v (1-D windows of maxDetailWidth + 1); the background becomes 0.
        /// </summary>
        public static bool findDetail(Bitmap image, int maxDetailWidth, bool x, bool y, bool paddingOnBoard, bool light, bool dark)
        {
            if (maxDetailWidth < 1)
                return Fail("最大瑕疵宽度必须大于0");
            if (!x && !y)
                return Fail("未选择检测方向");
            if (!light && !dark)
                return Fail("未选择检测类型");
            return Process(image, false, g => Details(g, maxDetailWidth, x, y, light, dark));
        }

        /// <summary>
        /// The detail map of findDetail: bright details v − opening plus dark details closing − v,
        /// 1-D windows of maxDetailWidth + 1 along X and/or Y, so details no wider than that remain.
        /// </summary>
        internal static Gray8 Details(Gray8 g, int maxDetailWidth, bool x, bool y, bool light, bool dark)
        {
            int before = (maxDetailWidth + 1) / 2, after = maxDetailWidth - before;
            // Min/max windows give the same result whether they shrink or repeat the border value,
            // so paddingOnBoard does not change the outcome here.
            Func<Gray8, bool, bool, Gray8> morph = (p, horizontal, opening) => GrayFilters.MinMax1D(
                GrayFilters.MinMax1D(p, before, after, horizontal, !opening), after, before, horizontal, opening);
            Func<bool, Gray8> background = opening =>
            {
                if (x && y)
                    return GrayFilters.Combine(morph(g, true, opening), morph(g, false, opening),
                        (a, b) => opening ? Math.Min(a, b) : Math.Max(a, b));
                return morph(g, x, opening);
            };
            var result = new Gray8(g.Width, g.Height);
            if (light)
                result = GrayFilters.Combine(result, GrayFilters.Combine(g, background(true), (v, b) => v - b), (r, d) => r + d);
            if (dark)
                result = GrayFilters.Combine(result, GrayFilters.Combine(background(false), g, (b, v) => b - v), (r, d) => r + d);
            return result;
        }

        /// <summary>
        /// Line-shaped defects: on the image scaled by scale, pixels differing by at least contrast
        /// from the background (thin structures removed by opening and closing), with gaps up to
        /// gap bridged by a closing; only elongated areas (length ≥ 3 × width) are kept. The result
        /// is a binary image (255 = defect).
        /// </summary>
        public static bool findThreadObjects(Bitmap image, int contrast, int gap, float scale)
        {
            if (contrast < 0 || gap < 0)
                return Fail("浓淡差和缺口宽度不能小于0");
            if (scale <= 0 || scale > 1)
                scale = 1;
            return Process(image, true, g =>
            {
                int sw = Math.Max(1, (int)Math.Round(g.Width * scale)), sh = Math.Max(1, (int)Math.Round(g.Height * scale));
                var smooth = scale < 1 ? GrayFilters.BoxBlur(g, Math.Max(1, (int)Math.Round(1 / scale))) : g;
                var small = new Gray8(sw, sh);
                for (int y = 0; y < sh; y++)
                    for (int x = 0; x < sw; x++)
                        small[x, y] = Gray8.Clamp(smooth.Sample((x + 0.5f) * g.Width / sw - 0.5f, (y + 0.5f) * g.Height / sh - 0.5f));
                const int r = 3;
                var open = GrayFilters.MinMax2D(GrayFilters.MinMax2D(small, r, false), r, true);
                var background = GrayFilters.MinMax2D(GrayFilters.MinMax2D(open, r, true), r, false);
                var binary = GrayFilters.Combine(small, background, (v, b) => Math.Abs(v - b) >= Math.Max(1, contrast) ? 255 : 0);
                int bridge = (int)Math.Ceiling(gap * scale / 2);
                if (bridge > 0)
                    binary = GrayFilters.MinMax2D(GrayFilters.MinMax2D(binary, bridge, true), bridge, false);
                var labels = Components.Label(binary, true, out List<int> sizes);
                var moments = new double[sizes.Count, 5];
                for (int i = 0; i < labels.Length; i++)
                {
                    int l = labels[i];
                    if (l == 0)
                        continue;
                    double x = i % sw, y = i / sw;
                    moments[l, 0] += x;
                    moments[l, 1] += y;
                    moments[l, 2] += x * x;
                    moments[l, 3] += y * y;
                    moments[l, 4] += x * y;
                }
                var keep = new bool[sizes.Count];
                for (int l = 1; l < sizes.Count; l++)
                {
                    double n = sizes[l], mx = moments[l, 0] / n, my = moments[l, 1] / n;
                    double cxx = moments[l, 2] / n - mx * mx, cyy = moments[l, 3] / n - my * my, cxy = moments[l, 4] / n - mx * my;
                    double root = Math.Sqrt((cxx - cyy) * (cxx - cyy) / 4 + cxy * cxy);
                    double major = (cxx + cyy) / 2 + root, minor = Math.Max((cxx + cyy) / 2 - root, 1.0 / 12);
                    keep[l] = major >= 9 * minor && Math.Sqrt(12 * major) >= 5;
                }
                var result = new Gray8(g.Width, g.Height);
                for (int y = 0; y < g.Height; y++)
                    for (int x = 0; x < g.Width; x++)
                    {
                        int sx = Math.Min(sw - 1, (int)(x * scale)), sy = Math.Min(sh - 1, (int)(y * scale));
                        result[x, y] = keep[labels[sy * sw + sx]] ? (byte)255 : (byte)0;
                    }
                return result;
            });
        }

        #endregion

        #region Colour and helpers

        /// <summary>A new 8-bit gray bitmap from a 24/32-bit colour one; null (and LastError) otherwise.</summary>
        public static Bitmap DIB2Gray(Bitmap color)
        {
            int bpp = color == null ? 0 : Gray8.BytesPerPixel(color);
            if (bpp < 3)
            {
                LastError = "彩色图像转灰度图像失败，输入图像不是彩色图像";
                return null;
            }
            try
            {
                var gray = Gray8.ReadGray(color).ToBitmap();
                LastError = string.Empty;
                return gray;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// A new w × h bitmap cut from <paramref name="src"/> at top-left (x,y) (note the argument
        /// order); parts outside the source are black. 8-bit stays 8-bit gray, colour becomes 24-bit.
        /// </summary>
        public static Bitmap getSub(Bitmap src, int w, int h, int x, int y)
        {
            if (src == null || w <= 0 || h <= 0 || Gray8.BytesPerPixel(src) == 0)
            {
                LastError = "子图获取失败：图像为空、尺寸无效或格式不支持";
                return null;
            }
            try
            {
                var planes = Gray8.ReadPlanes(src);
                var sub = new Gray8[planes.Length];
                for (int c = 0; c < planes.Length; c++)
                {
                    sub[c] = new Gray8(w, h);
                    for (int j = Math.Max(0, -y); j < h && y + j < src.Height; j++)
                        for (int i = Math.Max(0, -x); i < w && x + i < src.Width; i++)
                            sub[c][i, j] = planes[c][x + i, y + j];
                }
                Bitmap result;
                if (sub.Length == 1)
                {
                    result = sub[0].ToBitmap();
                }
                else
                {
                    result = new Bitmap(w, h, PixelFormat.Format24bppRgb);
                    Gray8.WritePlanes(result, sub);
                }
                LastError = string.Empty;
                return result;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
        }

        /// <summary>Mean gray of the whole bitmap (colour is read as gray); 0 with LastError on bad input.</summary>
        public static double getAverage(Bitmap image)
        {
            if (image == null || Gray8.BytesPerPixel(image) == 0)
            {
                LastError = "图像为空或格式不支持";
                return 0;
            }
            var g = Gray8.ReadGray(image);
            double sum = 0;
            foreach (byte v in g.Data)
                sum += v;
            LastError = string.Empty;
            return sum / Math.Max(1, g.Data.Length);
        }

        #endregion
    }
}
