// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: polygons (densify,
// expand, simplify, trace by magic stick, dents against the convex hull, border along a polygon),
// in C# on System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        /// <summary>A dent of a path against its convex hull.</summary>
        public class ConcaveInfo
        {
            /// <summary>The deepest point of the dent (after the ignored points).</summary>
            public PointF PosInConcave;

            /// <summary>That point projected onto the hull.</summary>
            public PointF PosInPath;

            /// <summary>Depth: distance of PosInConcave from the hull.</summary>
            public float ConcaveVal;

            /// <summary>Area between the hull and the path over the dent.</summary>
            public float AreaSize;

            /// <summary>Extent of the dent along the hull.</summary>
            public float Width;
        }

        #region Polygons

        /// <summary>The closed polygon with points inserted so that neighbours are at most step apart.</summary>
        public PointF[] subdevidePoly(PointF[] poly, int step)
        {
            var result = new List<PointF>();
            for (int i = 0; i < poly.Length; i++)
            {
                PointF a = poly[i], b = poly[(i + 1) % poly.Length];
                int parts = Math.Max(1, (int)Math.Ceiling(Distance(a, b) / Math.Max(1, step)));
                for (int k = 0; k < parts; k++)
                    result.Add(new PointF(a.X + (b.X - a.X) * k / parts, a.Y + (b.Y - a.Y) * k / parts));
            }
            return result.ToArray();
        }

        /// <summary>In place, moves every vertex away from centre by dist (towards it when negative).</summary>
        public void expandPoly(PointF[] poly, PointF centre, float dist)
        {
            for (int i = 0; i < poly.Length; i++)
            {
                double d = Distance(poly[i], centre);
                if (d > 0)
                    poly[i] = new PointF((float)(poly[i].X + (poly[i].X - centre.X) / d * dist), (float)(poly[i].Y + (poly[i].Y - centre.Y) / d * dist));
            }
        }

        /// <summary>
        /// The closed polygon without the vertices that lie within mergeError of the simplified
        /// outline (Douglas–Peucker from the first vertex and the one farthest from it).
        /// </summary>
        public Point[] removePolyVerts(Point[] poly, float mergeError)
        {
            int n = poly?.Length ?? 0;
            if (n < 4)
                return poly ?? new Point[0];
            int far = 0;
            for (int i = 1; i < n; i++)
                if (Distance(poly[i], poly[0]) > Distance(poly[far], poly[0]))
                    far = i;
            var keep = new bool[n];
            keep[0] = keep[far] = true;
            var spans = new Stack<int[]>(new[] { new[] { 0, far }, new[] { far, n } });
            while (spans.Count > 0)
            {
                int[] span = spans.Pop();
                int worst = -1;
                double most = mergeError;
                for (int i = span[0] + 1; i < span[1]; i++)
                {
                    double d = DistanceToLine(poly[i], poly[span[0]], poly[span[1] % n]);
                    if (d > most)
                    {
                        most = d;
                        worst = i;
                    }
                }
                if (worst < 0)
                    continue;
                keep[worst] = true;
                spans.Push(new[] { span[0], worst });
                spans.Push(new[] { worst, span[1] });
            }
            return poly.Where((p, i) => keep[i]).ToArray();
        }

        /// <summary>
        /// Magic stick: the 8-connected region around seed of the pixels within grayTolerance of
        /// the seed's gray, as the polygon of its outer contour with a vertex every pointsInterval
        /// contour pixels, simplified by removePolyVerts(mergeError). reserved and reservedFlag (0
        /// and false at the call site) are not used.
        /// </summary>
        public bool createPolyByMagicStick(Bitmap img, Point seed, int grayTolerance, int reserved, bool reservedFlag,
            int pointsInterval, float mergeError, out Point[] poly)
        {
            poly = new Point[0];
            if (!CanRead(img))
                return false;
            if (seed.X < 0 || seed.Y < 0 || seed.X >= img.Width || seed.Y >= img.Height)
                return Fail("种子点在图像之外");
            var g = Gray8.ReadGray(img);
            int seedGray = g[seed.X, seed.Y];
            var near = new Gray8(g.Width, g.Height);
            for (int i = 0; i < g.Data.Length; i++)
                near.Data[i] = Math.Abs(g.Data[i] - seedGray) <= grayTolerance ? (byte)255 : (byte)0;
            var labels = Components.Label(near, true, out _);
            var contour = Contour.Trace(labels, g.Width, g.Height, Array.IndexOf(labels, labels[seed.Y * g.Width + seed.X]));
            poly = removePolyVerts(contour.Where((p, i) => i % Math.Max(1, pointsInterval) == 0).ToArray(), mergeError);
            return Ok();
        }

        /// <summary>
        /// Dents of the closed path against its convex hull. A dent is a run of path points more
        /// than one pixel inside the hull; its ignorePoints deepest points are ignored (a dent of no
        /// more points is dropped) and its depth is that of the next deepest, which must reach
        /// minHeight.
        /// </summary>
        public ConcaveInfo[] findPolyConcave(PointF[] path, int ignorePoints, int minHeight)
        {
            var dents = new List<ConcaveInfo>();
            int n = path?.Length ?? 0;
            if (n < 3)
                return dents.ToArray();
            var hull = new bool[n];
            foreach (int i in Fit.ConvexHull(path))
                hull[i] = true;
            int first = Array.IndexOf(hull, true), a = first;
            do
            {
                int b = (a + 1) % n;
                while (!hull[b])
                    b = (b + 1) % n;
                var run = new List<int>();
                for (int i = (a + 1) % n; ; i = (i + 1) % n)
                {
                    if (i != b && DistanceToLine(path[i], path[a], path[b]) > 1)
                    {
                        run.Add(i);
                        continue;
                    }
                    AddDent(dents, path, run, path[a], path[b], ignorePoints, minHeight);
                    run.Clear();
                    if (i == b)
                        break;
                }
                a = b;
            }
            while (a != first);
            return dents.ToArray();
        }

        private static void AddDent(List<ConcaveInfo> dents, PointF[] path, List<int> run, PointF a, PointF b, int ignorePoints, int minHeight)
        {
            if (run.Count <= ignorePoints)
                return;
            int deepest = run.OrderByDescending(i => DistanceToLine(path[i], a, b)).ElementAt(Math.Max(0, ignorePoints));
            float depth = (float)DistanceToLine(path[deepest], a, b);
            if (depth < minHeight)
                return;
            Func<PointF, PointF> project = p =>
            {
                double len2 = (b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y);
                double t = len2 == 0 ? 0 : ((p.X - a.X) * (b.X - a.X) + (p.Y - a.Y) * (b.Y - a.Y)) / len2;
                return new PointF((float)(a.X + t * (b.X - a.X)), (float)(a.Y + t * (b.Y - a.Y)));
            };
            var outline = new List<PointF> { project(path[run[0]]) };
            outline.AddRange(run.Select(i => path[i]));
            outline.Add(project(path[run[run.Count - 1]]));
            dents.Add(new ConcaveInfo
            {
                PosInConcave = path[deepest],
                PosInPath = project(path[deepest]),
                ConcaveVal = depth,
                AreaSize = (float)Contour.Area(outline),
                Width = (float)Distance(outline[0], outline[outline.Count - 1]),
            });
        }

        /// <summary>
        /// Border along the polygon: from every vertex a scan of |expandOrShrink| pixels along the
        /// outward normal (expandOrShrink &gt; 0) or the inward one (&lt; 0); the first edge of
        /// polarity borderType (1 dark→bright, -1 bright→dark, 0 either) in scan direction with step
        /// ≥ contrast, blips narrower than denoise ignored. edge = the edge points in vertex order.
        /// </summary>
        public bool detectEdgeByPoly(Bitmap img, PointF[] poly, int expandOrShrink, int denoise, int contrast, int borderType, out PointF[] edge)
        {
            edge = new PointF[0];
            if (!CanRead(img))
                return false;
            int n = poly?.Length ?? 0;
            if (n < 3 || expandOrShrink == 0)
                return Fail("多边形或检测距离无效");
            double signedArea = 0;
            for (int i = 0; i < n; i++)
                signedArea += poly[i].X * poly[(i + 1) % n].Y - poly[(i + 1) % n].X * poly[i].Y;
            // With y downwards and a positive signed area, (ey, -ex) of an edge e points outwards.
            double outwards = (signedArea > 0 ? 1 : -1) * Math.Sign(expandOrShrink);
            Func<int, PointF> normal = i =>
            {
                PointF a = poly[i], b = poly[(i + 1) % n];
                double len = Math.Max(1e-9, Distance(a, b));
                return new PointF((float)((b.Y - a.Y) / len), (float)(-(b.X - a.X) / len));
            };
            var g = Gray8.ReadGray(img);
            var points = new List<PointF>();
            for (int i = 0; i < n; i++)
            {
                PointF n1 = normal((i + n - 1) % n), n2 = normal(i);
                double nx = n1.X + n2.X, ny = n1.Y + n2.Y, len = Math.Sqrt(nx * nx + ny * ny);
                if (len < 1e-9)
                    continue;
                nx *= outwards / len;
                ny *= outwards / len;
                var profile = Caliper.Profile(g, poly[i].X, poly[i].Y, nx, ny, Math.Abs(expandOrShrink) + 1);
                float pos = Caliper.FindEdge(profile, borderType, contrast, denoise, false, 0, 1);
                if (pos >= 0)
                    points.Add(new PointF((float)(poly[i].X + pos * nx), (float)(poly[i].Y + pos * ny)));
            }
            edge = points.ToArray();
            return edge.Length == 0 ? Fail("没有检测到边界") : Ok();
        }

        private static double Distance(PointF a, PointF b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        /// <summary>Distance of p from the line through a and b (from a when they coincide).</summary>
        private static double DistanceToLine(PointF p, PointF a, PointF b)
        {
            double len = Distance(a, b);
            return len < 1e-9 ? Distance(p, a) : Math.Abs((b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X)) / len;
        }

        #endregion
    }
}
