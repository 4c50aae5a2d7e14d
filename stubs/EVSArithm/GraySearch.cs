// Stand-in for the native library entry points of EVSArithmCaller: the gray-level template search
// (normalised cross-correlation, small rotation) shared by the small-angle matchers.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    /// <summary>
    /// Finds a template in an image by normalised cross-correlation, turned by at most maxAngle
    /// degrees: a full search on both reduced by 2^level (more while the reduced template's
    /// smaller side is 32 or more, less while it is under 8), then a refinement at full size
    /// around each hit.
    /// </summary>
    internal static class GraySearch
    {
        /// <summary>
        /// A place of the template: its centre pixel (w/2, h/2) lies at (X, Y) of the image and it is
        /// turned by Angle (as VectorUtility.RotateVector turns); Score is the correlation.
        /// </summary>
        internal struct Hit
        {
            public double X, Y, Angle, Score;
        }

        /// <summary>Template pixels turned by one angle: offsets from the centre and zero-mean values.</summary>
        private sealed class Pattern
        {
            public int[] Dx, Dy;
            public double[] Value;
            public double Energy;
            /// <summary>The extent of the offsets (one more where the image is sampled between pixels).</summary>
            public int Left, Top, Right, Bottom;

            /// <summary>Offsets between pixels, the image sampled bilinearly (exact), or null.</summary>
            public float[] Fx, Fy;

            public Pattern(Gray8 t, double angle, int step, bool ellipse, bool exact = false)
            {
                var fx = new List<float>();
                var fy = new List<float>();
                double rad = angle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad);
                var dx = new List<int>();
                var dy = new List<int>();
                var value = new List<double>();
                double a = t.Width / 2.0, b = t.Height / 2.0;
                for (int v = 0; v < t.Height; v += step)
                    for (int u = 0; u < t.Width; u += step)
                    {
                        double du = u - t.Width / 2, dv = v - t.Height / 2;
                        if (ellipse && (du + 0.5) * (du + 0.5) / (a * a) + (dv + 0.5) * (dv + 0.5) / (b * b) > 1)
                            continue;
                        double ex = du * c - dv * s, ey = du * s + dv * c;
                        int x = (int)Math.Round(ex), y = (int)Math.Round(ey);
                        dx.Add(x);
                        dy.Add(y);
                        fx.Add((float)ex);
                        fy.Add((float)ey);
                        value.Add(t[u, v]);
                        Left = Math.Min(Left, exact ? (int)Math.Floor(ex) : x);
                        Top = Math.Min(Top, exact ? (int)Math.Floor(ey) : y);
                        Right = Math.Max(Right, exact ? (int)Math.Floor(ex) + 1 : x);
                        Bottom = Math.Max(Bottom, exact ? (int)Math.Floor(ey) + 1 : y);
                    }
                double mean = 0;
                foreach (double x in value)
                    mean += x;
                mean /= Math.Max(1, value.Count);
                Value = value.ConvertAll(x => x - mean).ToArray();
                foreach (double x in Value)
                    Energy += x * x;
                Dx = dx.ToArray();
                Dy = dy.ToArray();
                if (exact)
                {
                    Fx = fx.ToArray();
                    Fy = fy.ToArray();
                }
            }

            /// <summary>The correlation with the image at centre (x,y); every offset must be inside.</summary>
            public double Score(Gray8 img, int x, int y)
            {
                double si = 0, sii = 0, sit = 0;
                int n = Value.Length, w = img.Width;
                byte[] data = img.Data;
                for (int k = 0; k < n; k++)
                {
                    double i = Fx != null ? img.Sample(x + Fx[k], y + Fy[k]) : data[(y + Dy[k]) * w + x + Dx[k]];
                    si += i;
                    sii += i * i;
                    sit += i * Value[k];
                }
                double var = sii - si * si / n;
                return var <= 1e-6 || Energy <= 1e-6 ? 0 : sit / Math.Sqrt(var * Energy);
            }

            public bool Fits(Gray8 img, int x, int y)
            {
                return x + Left >= 0 && y + Top >= 0 && x + Right < img.Width && y + Bottom < img.Height;
            }
        }

        /// <summary>
        /// The places of tmpl in img with a score of at least minScore, best first, at most
        /// maxCount of them and none closer to a better one than half the template's smaller side.
        /// Only places where the turned template lies wholly inside the image count. ellipse limits
        /// the template to its inscribed ellipse.
        /// </summary>
        public static List<Hit> Find(Gray8 img, Gray8 tmpl, int level, double maxAngle, double minScore, int maxCount, bool ellipse)
        {
            int side = Math.Min(tmpl.Width, tmpl.Height), f = 1 << Math.Max(0, Math.Min(level, 5));
            while (side / (2 * f) >= 16)
                f *= 2;
            while (f > 1 && side / f < 8)
                f /= 2;
            Gray8 smallImg = Reduce(img, f), smallTmpl = Reduce(tmpl, f);
            double coarseStep = maxAngle <= 0 ? 1 : Math.Min(maxAngle, StepFor(smallTmpl));
            int angles = maxAngle <= 0 ? 0 : (int)Math.Ceiling(maxAngle / coarseStep);

            // Full search on the reduced images: the best angle at each place.
            var best = new double[smallImg.Width * smallImg.Height];
            var bestAngle = new double[best.Length];
            for (int i = 0; i < best.Length; i++)
                best[i] = double.NegativeInfinity;
            for (int a = -angles; a <= angles; a++)
            {
                var p = new Pattern(smallTmpl, a * coarseStep, 1, ellipse);
                for (int y = -p.Top; y < smallImg.Height - p.Bottom; y++)
                    for (int x = -p.Left; x < smallImg.Width - p.Right; x++)
                    {
                        double score = p.Score(smallImg, x, y);
                        if (score > best[y * smallImg.Width + x])
                        {
                            best[y * smallImg.Width + x] = score;
                            bestAngle[y * smallImg.Width + x] = a * coarseStep;
                        }
                    }
            }

            // Local maxima, leniently thresholded since reduction lowers the scores.
            var candidates = new List<Hit>();
            for (int y = 0; y < smallImg.Height; y++)
                for (int x = 0; x < smallImg.Width; x++)
                {
                    double score = best[y * smallImg.Width + x];
                    if (double.IsNegativeInfinity(score) || score < minScore - 0.2)
                        continue;
                    bool peak = true;
                    for (int dy = -1; dy <= 1 && peak; dy++)
                        for (int dx = -1; dx <= 1 && peak; dx++)
                        {
                            int xx = x + dx, yy = y + dy;
                            if ((dx != 0 || dy != 0) && xx >= 0 && yy >= 0 && xx < smallImg.Width && yy < smallImg.Height)
                                peak = best[yy * smallImg.Width + xx] <= score;
                        }
                    if (peak)
                        candidates.Add(new Hit { X = x, Y = y, Angle = bestAngle[y * smallImg.Width + x], Score = score });
                }
            candidates.Sort((a, b) => b.Score.CompareTo(a.Score));
            double apart = side / 2.0;
            candidates = Distinct(candidates, apart / f, (int)Math.Min(int.MaxValue, Math.Max(4L, maxCount * 4L)));

            // Each hit is followed down the pyramid, halving the reduction at each step.
            var levels = new Dictionary<int, Gray8[]> { [f] = new[] { smallImg, smallTmpl } };
            for (int g = f / 2; g >= 1; g /= 2)
                levels[g] = new[] { Reduce(img, g), Reduce(tmpl, g) };
            var hits = new List<Hit>();
            foreach (Hit c in candidates)
            {
                Hit h = c;
                double span = coarseStep;
                for (int g = f / 2; g >= 1; g /= 2)
                {
                    double step = maxAngle <= 0 ? 0 : Math.Min(span, StepFor(levels[g][1]));
                    h = Around(levels[g][0], levels[g][1], 2 * h.X + 0.5, 2 * h.Y + 0.5, 2, h.Angle, span, step, maxAngle, ellipse);
                    span = step;
                }
                h = Around(img, tmpl, h.X, h.Y, 1, h.Angle, span, span / 4, maxAngle, ellipse, true);
                if (double.IsNegativeInfinity(h.Score))
                    continue;
                var top = new Pattern(tmpl, h.Angle, Sampling(tmpl), ellipse, true);
                int bx = (int)h.X, by = (int)h.Y;
                h.X += Vertex(top, img, bx, by, 1, 0);
                h.Y += Vertex(top, img, bx, by, 0, 1);
                if (h.Score >= minScore)
                    hits.Add(h);
            }
            hits.Sort((a, b) => b.Score.CompareTo(a.Score));
            return Distinct(hits, apart, maxCount);
        }

        /// <summary>Every n-th template pixel in each direction, so that about 4000 are compared.</summary>
        private static int Sampling(Gray8 t)
        {
            return (int)Math.Max(1, Math.Ceiling(Math.Sqrt(t.Width * t.Height / 4000.0)));
        }

        /// <summary>
        /// The best place of tmpl in img within radius pixels of (x,y), turned within span of
        /// angle by steps of step (and within maxAngle); Score is −∞ when the template fits
        /// nowhere. exact samples the image between pixels.
        /// </summary>
        private static Hit Around(Gray8 img, Gray8 tmpl, double x, double y, int radius, double angle, double span, double step, double maxAngle, bool ellipse,
            bool exact = false)
        {
            var result = new Hit { X = x, Y = y, Angle = angle, Score = double.NegativeInfinity };
            int x0 = (int)Math.Round(x), y0 = (int)Math.Round(y), n = maxAngle <= 0 || step <= 0 ? 0 : (int)Math.Ceiling(span / step), sampling = Sampling(tmpl);
            for (int a = -n; a <= n; a++)
            {
                double turn = Math.Max(-maxAngle, Math.Min(maxAngle, angle + a * step));
                var p = new Pattern(tmpl, turn, sampling, ellipse, exact);
                for (int yy = y0 - radius; yy <= y0 + radius; yy++)
                    for (int xx = x0 - radius; xx <= x0 + radius; xx++)
                        if (p.Fits(img, xx, yy))
                        {
                            double score = p.Score(img, xx, yy);
                            if (score > result.Score)
                                result = new Hit { X = xx, Y = yy, Angle = turn, Score = score };
                        }
            }
            return result;
        }

        /// <summary>The offset (−0.5..0.5) of the top of the parabola through the scores at −1, 0, +1 along (dx,dy).</summary>
        private static double Vertex(Pattern p, Gray8 img, int x, int y, int dx, int dy)
        {
            if (!p.Fits(img, x - dx, y - dy) || !p.Fits(img, x + dx, y + dy))
                return 0;
            double a = p.Score(img, x - dx, y - dy), b = p.Score(img, x, y), c = p.Score(img, x + dx, y + dy);
            double d = a - 2 * b + c;
            return d < 0 ? Math.Max(-0.5, Math.Min(0.5, 0.5 * (a - c) / d)) : 0;
        }

        /// <summary>The angle (degrees) that moves the template's farthest pixel by about one pixel.</summary>
        private static double StepFor(Gray8 t)
        {
            double r = Math.Sqrt(t.Width * t.Width + t.Height * t.Height) / 2;
            return Math.Max(0.2, Math.Min(10, Math.Atan(1 / Math.Max(1, r)) * 180 / Math.PI));
        }

        /// <summary>Hits in order, dropping any closer than apart to one kept before; at most maxCount.</summary>
        private static List<Hit> Distinct(List<Hit> hits, double apart, int maxCount)
        {
            var kept = new List<Hit>();
            foreach (Hit h in hits)
            {
                if (kept.Count >= maxCount)
                    break;
                if (!kept.Exists(k => (k.X - h.X) * (k.X - h.X) + (k.Y - h.Y) * (k.Y - h.Y) < apart * apart))
                    kept.Add(h);
            }
            return kept;
        }

        /// <summary>The plane shrunk by f (mean of each f×f block).</summary>
        internal static Gray8 Reduce(Gray8 g, int f)
        {
            if (f <= 1)
                return g;
            var r = new Gray8(Math.Max(1, g.Width / f), Math.Max(1, g.Height / f));
            for (int y = 0; y < r.Height; y++)
                for (int x = 0; x < r.Width; x++)
                {
                    int sum = 0;
                    for (int yy = 0; yy < f; yy++)
                        for (int xx = 0; xx < f; xx++)
                            sum += g.At(x * f + xx, y * f + yy);
                    r[x, y] = (byte)(sum / (f * f));
                }
            return r;
        }

        /// <summary>The part of the plane inside rect (clipped to it); offset is its top-left.</summary>
        internal static Gray8 Crop(Gray8 g, Rectangle rect, out Point offset)
        {
            rect = rect.IsEmpty ? new Rectangle(0, 0, g.Width, g.Height) : Rectangle.Intersect(rect, new Rectangle(0, 0, g.Width, g.Height));
            offset = rect.Location;
            var r = new Gray8(Math.Max(0, rect.Width), Math.Max(0, rect.Height));
            for (int y = 0; y < r.Height; y++)
                Buffer.BlockCopy(g.Data, (rect.Y + y) * g.Width + rect.X, r.Data, y * r.Width, r.Width);
            return r;
        }
    }
}
