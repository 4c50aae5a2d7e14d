// Stand-in for the native image libraries behind PictureProcessCaller and EVSArithmCaller:
// the neighbourhood filters (min/max, box, Gaussian, median) that their C# replacements share.
using System;

namespace PictureProcessCaller
{
    /// <summary>
    /// Filters on <see cref="Gray8"/> planes. 1-D filters run along rows (horizontal) or columns;
    /// the window of pixel i is [i - before, i + after], image borders repeat the edge value.
    /// </summary>
    internal static class GrayFilters
    {
        /// <summary>Applies a 256-entry look-up table in place.</summary>
        public static void Lut(Gray8 g, byte[] lut)
        {
            byte[] d = g.Data;
            for (int i = 0; i < d.Length; i++)
                d[i] = lut[d[i]];
        }

        public static byte[] MakeLut(Func<int, double> f)
        {
            var lut = new byte[256];
            for (int v = 0; v < 256; v++)
                lut[v] = Gray8.Clamp(f(v));
            return lut;
        }

        /// <summary>Runs <paramref name="line"/> over every row or column: (source, destination, start, stride, length).</summary>
        private static Gray8 Lines(Gray8 g, bool horizontal, Action<byte[], byte[], int, int, int> line)
        {
            var result = new Gray8(g.Width, g.Height);
            int count = horizontal ? g.Height : g.Width;
            int n = horizontal ? g.Width : g.Height;
            int stride = horizontal ? 1 : g.Width;
            for (int k = 0; k < count; k++)
                line(g.Data, result.Data, horizontal ? k * g.Width : k, stride, n);
            return result;
        }

        /// <summary>1-D running maximum or minimum (van Herk / Gil-Werman, constant time per pixel).</summary>
        public static Gray8 MinMax1D(Gray8 g, int before, int after, bool horizontal, bool max)
        {
            int k = before + after + 1;
            return Lines(g, horizontal, (src, dst, start, stride, n) =>
            {
                int len = n + k - 1;
                var p = new byte[len];
                var pre = new byte[len];
                var suf = new byte[len];
                for (int j = 0; j < len; j++)
                {
                    int s = Math.Min(Math.Max(j - before, 0), n - 1);
                    p[j] = src[start + s * stride];
                }
                for (int j = 0; j < len; j++)
                    pre[j] = j % k == 0 ? p[j] : (max ? Math.Max(pre[j - 1], p[j]) : Math.Min(pre[j - 1], p[j]));
                for (int j = len - 1; j >= 0; j--)
                    suf[j] = (j == len - 1 || (j + 1) % k == 0) ? p[j] : (max ? Math.Max(suf[j + 1], p[j]) : Math.Min(suf[j + 1], p[j]));
                for (int i = 0; i < n; i++)
                {
                    byte a = suf[i], b = pre[i + k - 1];
                    dst[start + i * stride] = max ? Math.Max(a, b) : Math.Min(a, b);
                }
            });
        }

        /// <summary>Maximum or minimum over the (2r+1)² square.</summary>
        public static Gray8 MinMax2D(Gray8 g, int radius, bool max)
        {
            return MinMax1D(MinMax1D(g, radius, radius, true, max), radius, radius, false, max);
        }

        /// <summary>1-D mean over the window, rounded.</summary>
        public static Gray8 Box1D(Gray8 g, int before, int after, bool horizontal)
        {
            int k = before + after + 1;
            return Lines(g, horizontal, (src, dst, start, stride, n) =>
            {
                Func<int, int> at = j => src[start + Math.Min(Math.Max(j, 0), n - 1) * stride];
                int sum = 0;
                for (int j = -before; j <= after; j++)
                    sum += at(j);
                for (int i = 0; i < n; i++)
                {
                    dst[start + i * stride] = (byte)((sum + k / 2) / k);
                    sum += at(i + after + 1) - at(i - before);
                }
            });
        }

        /// <summary>Mean over a size × size window (for an even size the window reaches one pixel further left/up).</summary>
        public static Gray8 BoxBlur(Gray8 g, int size)
        {
            int before = size / 2, after = size - 1 - before;
            return Box1D(Box1D(g, before, after, true), before, after, false);
        }

        /// <summary>Gaussian blur with standard deviation sigma; the fast path approximates it with three box blurs.</summary>
        public static Gray8 Gaussian(Gray8 g, double sigma, bool fast)
        {
            if (fast)
            {
                int size = (int)Math.Round(Math.Sqrt(4 * sigma * sigma + 1));
                if (size % 2 == 0)
                    size++;
                for (int i = 0; i < 3; i++)
                    g = BoxBlur(g, size);
                return g;
            }
            int r = Math.Max(1, (int)Math.Ceiling(3 * sigma));
            var kernel = new double[2 * r + 1];
            double total = 0;
            for (int i = -r; i <= r; i++)
                total += kernel[i + r] = Math.Exp(-i * i / (2 * sigma * sigma));
            for (int i = 0; i < kernel.Length; i++)
                kernel[i] /= total;
            int w = g.Width, h = g.Height;
            var tmp = new double[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double s = 0;
                    for (int i = -r; i <= r; i++)
                        s += kernel[i + r] * g.At(x + i, y);
                    tmp[y * w + x] = s;
                }
            var result = new Gray8(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double s = 0;
                    for (int i = -r; i <= r; i++)
                        s += kernel[i + r] * tmp[Math.Min(Math.Max(y + i, 0), h - 1) * w + x];
                    result.Data[y * w + x] = Gray8.Clamp(s);
                }
            return result;
        }

        /// <summary>
        /// 1-D median of a size-long window (sliding histogram). With shrink the window is cut at the
        /// image border; otherwise the border value fills it.
        /// </summary>
        public static Gray8 Median1D(Gray8 g, int size, bool horizontal, bool shrink)
        {
            int before = size / 2, after = size - 1 - before;
            return Lines(g, horizontal, (src, dst, start, stride, n) =>
            {
                var hist = new int[256];
                int count = 0, m = 0, below = 0;
                Action<int, int> change = (j, d) =>
                {
                    if (shrink && (j < 0 || j >= n))
                        return;
                    int v = src[start + Math.Min(Math.Max(j, 0), n - 1) * stride];
                    hist[v] += d;
                    count += d;
                    if (v < m)
                        below += d;
                };
                for (int j = -before; j <= after; j++)
                    change(j, 1);
                for (int i = 0; i < n; i++)
                {
                    int rank = (count - 1) / 2;
                    while (below > rank)
                    {
                        m--;
                        below -= hist[m];
                    }
                    while (below + hist[m] <= rank)
                    {
                        below += hist[m];
                        m++;
                    }
                    dst[start + i * stride] = (byte)m;
                    change(i - before, -1);
                    change(i + after + 1, 1);
                }
            });
        }

        /// <summary>Pixel-wise combination of two planes of the same size.</summary>
        public static Gray8 Combine(Gray8 a, Gray8 b, Func<int, int, int> f)
        {
            var result = new Gray8(a.Width, a.Height);
            for (int i = 0; i < result.Data.Length; i++)
                result.Data[i] = Gray8.Clamp(f(a.Data[i], b.Data[i]));
            return result;
        }

        /// <summary>Otsu threshold of a plane: the level t that best separates v &lt;= t from v &gt; t.</summary>
        public static int Otsu(Gray8 g)
        {
            var hist = new long[256];
            foreach (byte v in g.Data)
                hist[v]++;
            return Otsu(hist, 127);
        }

        /// <summary>Otsu threshold of a 256-bin histogram; none when no level splits it in two.</summary>
        public static int Otsu(long[] hist, int none)
        {
            long total = 0, sumAll = 0;
            for (int i = 0; i < 256; i++)
            {
                total += hist[i];
                sumAll += i * hist[i];
            }
            long wB = 0, sumB = 0;
            double best = -1;
            int threshold = none;
            for (int t = 0; t < 256; t++)
            {
                wB += hist[t];
                if (wB == 0)
                    continue;
                long wF = total - wB;
                if (wF == 0)
                    break;
                sumB += t * hist[t];
                double mB = (double)sumB / wB, mF = (double)(sumAll - sumB) / wF;
                double between = (double)wB * wF * (mB - mF) * (mB - mF);
                if (between > best)
                {
                    best = between;
                    threshold = t;
                }
            }
            return threshold;
        }
    }
}
