// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: the caliper (edge
// search along a gray profile) that its grasp functions share.
using System;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    /// <summary>
    /// Finds the first edge of a gray profile sampled along a scan line.
    /// </summary>
    internal static class Caliper
    {
        /// <summary>Bilinear samples at from + k·step, k = 0..count-1.</summary>
        public static float[] Profile(Gray8 g, double fromX, double fromY, double stepX, double stepY, int count)
        {
            var p = new float[count];
            for (int k = 0; k < count; k++)
                p[k] = g.Sample((float)(fromX + k * stepX), (float)(fromY + k * stepY));
            return p;
        }

        /// <summary>
        /// Position (in samples, between two samples for a step) of the first edge in scan order,
        /// or -1. The step at k compares the means of denoise samples on each side, so blips narrower
        /// than denoise are weakened; it must reach contrast with the polarity of scanType
        /// (1 dark→bright, -1 bright→dark, 0 either). Within a run of such steps the strongest one is
        /// taken. With stabilize, the new level must hold for stabilizeWidth samples after the edge,
        /// otherwise the edge is taken as interference and the search goes on. subPixelDegree &gt; 0
        /// refines the position by a parabola through the step strengths. The search starts at sample
        /// from.
        /// </summary>
        public static float FindEdge(float[] p, int scanType, int contrast, int denoise, bool stabilize, int stabilizeWidth, int subPixelDegree,
            int from = 0)
        {
            int n = p.Length, w = Math.Max(1, denoise);
            if (n < 2)
                return -1;
            var sum = new double[n + 1];
            for (int i = 0; i < n; i++)
                sum[i + 1] = sum[i] + p[i];
            Func<int, int, double> mean = (a, b) => (sum[b + 1] - sum[a]) / (b - a + 1);
            var step = new double[n - 1];
            for (int k = 0; k < n - 1; k++)
                step[k] = mean(k + 1, Math.Min(n - 1, k + w)) - mean(Math.Max(0, k - w + 1), k);
            double threshold = Math.Max(1, contrast);
            Func<int, int> polarity = k =>
                (scanType >= 0 && step[k] >= threshold) ? 1 : (scanType <= 0 && step[k] <= -threshold) ? -1 : 0;
            for (int k = Math.Max(0, from); k < n - 1; k++)
            {
                int sign = polarity(k);
                if (sign == 0)
                    continue;
                int peak = k, end = k;
                while (end + 1 < n - 1 && polarity(end + 1) == sign)
                {
                    end++;
                    if (Math.Abs(step[end]) > Math.Abs(step[peak]))
                        peak = end;
                }
                k = end;
                if (stabilize && stabilizeWidth > 0)
                {
                    double middle = (mean(Math.Max(0, peak - w + 1), peak) + mean(peak + 1, Math.Min(n - 1, peak + w))) / 2;
                    bool holds = true;
                    for (int j = peak + 1; j <= Math.Min(n - 1, peak + stabilizeWidth); j++)
                        holds &= sign > 0 ? p[j] >= middle : p[j] <= middle;
                    if (!holds)
                        continue;
                }
                double offset = 0;
                if (subPixelDegree > 0 && peak > 0 && peak < n - 2)
                {
                    double a = Math.Abs(step[peak - 1]), b = Math.Abs(step[peak]), c = Math.Abs(step[peak + 1]);
                    double d = a - 2 * b + c;
                    if (d < 0)
                        offset = Math.Max(-0.5, Math.Min(0.5, 0.5 * (a - c) / d));
                }
                return (float)(peak + 0.5 + offset);
            }
            return -1;
        }
    }
}
