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
    /// degrees: a full search on both reduced by 2^level, then a refinement at full size around
    /// each hit.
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
            public int Reach;

            public Pattern(Gray8 t, double angle, int step, bool ellipse)
            {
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
                        int x = (int)Math.Round(du * c - dv * s), y = (int)Math.Round(du * s + dv * c);
                        dx.Add(x);
                        dy.Add(y);
                        value.Add(t[u, v]);
                        Reach = Math.Max(Reach, Math.Max(Math.Abs(x), Math.Abs(y)));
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
            }

            /// <summary>The correlation with the image at centre (x,y); every offset must be inside.</summary>
            public double Score(Gray8 img, int x, int y)
            {
                double si = 0, sii = 0, sit = 0;
                int n = Value.Length, w = img.Width;
                byte[] data = img.Data;
                for (int k = 0; k < n; k++)
                {
                    int i = data[(y + Dy[k]) * w + x + Dx[k]];
                    si += i;
                    sii += i * i;
                    sit += i * Value[k];
                }
                double var = sii - si * si / n;
                return var <= 1e-6 || Energy <= 1e-6 ? 0 : sit / Math.Sqrt(var * Energy);
            }

            public bool Fits(Gray8 img, int x, int y)
            {
                return x - Reach >= 0 && y - Reach >= 0 && x + Reach < img.Width && y + Reach < img.Height;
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
            int f = 1 << Math.Max(0, Math.Min(level, 5));
            while (f > 1 && Math.Min(tmpl.Width, tmpl.Height) / f < 8)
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
                for (int y = p.Reach; y < smallImg.Height - p.Reach; y++)
                    for (int x = p.Reach; x < smallImg.Width - p.Reach; x++)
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
                        candidates.Add(new Hit { X = x * f + (f - 1) / 2.0, Y = y * f + (f - 1) / 2.0, Angle = bestAngle[y * smallImg.Width + x], Score = score });
                }
            candidates.Sort((a, b) => b.Score.CompareTo(a.Score));
            double apart = Math.Min(tmpl.Width, tmpl.Height) / 2.0;
            candidates = Distinct(candidates, apart, (int)Math.Min(int.MaxValue, Math.Max(16L, maxCount * 4L)));

            int step = (int)Math.Max(1, Math.Ceiling(Math.Sqrt(tmpl.Width * tmpl.Height / 4000.0)));
            double fineStep = maxAngle <= 0 ? 0 : Math.Min(coarseStep, StepFor(tmpl));
            var hits = new List<Hit>();
            foreach (Hit c in candidates)
            {
                Hit h = Refine(img, tmpl, c, f, coarseStep, fineStep, maxAngle, step, ellipse);
                if (h.Score >= minScore)
                    hits.Add(h);
            }
            hits.Sort((a, b) => b.Score.CompareTo(a.Score));
            return Distinct(hits, apart, maxCount);
        }

        /// <summary>
        /// Searches the template around a coarse hit at full size: places within f + 1 pixels and
        /// angles within a coarse step (by fine steps), then places within one pixel and angles
        /// within a fine step (by quarter steps); the place is finished by a parabola through the
        /// neighbouring scores.
        /// </summary>
        private static Hit Refine(Gray8 img, Gray8 tmpl, Hit c, int f, double coarseStep, double fineStep, double maxAngle, int step, bool ellipse)
        {
            var result = new Hit { X = Math.Round(c.X), Y = Math.Round(c.Y), Angle = c.Angle, Score = double.NegativeInfinity };
            var passes = new[] { (Radius: f + 1, Span: coarseStep, Step: fineStep), (Radius: 1, Span: fineStep, Step: fineStep / 4) };
            foreach (var pass in passes)
            {
                int x0 = (int)result.X, y0 = (int)result.Y, n = maxAngle <= 0 ? 0 : (int)Math.Ceiling(pass.Span / pass.Step);
                double centre = result.Angle;
                for (int a = -n; a <= n; a++)
                {
                    double angle = Math.Max(-maxAngle, Math.Min(maxAngle, centre + a * pass.Step));
                    var p = new Pattern(tmpl, angle, step, ellipse);
                    for (int y = y0 - pass.Radius; y <= y0 + pass.Radius; y++)
                        for (int x = x0 - pass.Radius; x <= x0 + pass.Radius; x++)
                        {
                            if (!p.Fits(img, x, y))
                                continue;
                            double score = p.Score(img, x, y);
                            if (score > result.Score)
                                result = new Hit { X = x, Y = y, Angle = angle, Score = score };
                        }
                }
                if (double.IsNegativeInfinity(result.Score))
                    return result;
            }
            var best = new Pattern(tmpl, result.Angle, step, ellipse);
            int bx = (int)result.X, by = (int)result.Y;
            result.X += Vertex(best, img, bx, by, 1, 0);
            result.Y += Vertex(best, img, bx, by, 0, 1);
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
