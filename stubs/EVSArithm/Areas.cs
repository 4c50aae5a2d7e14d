// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: blob areas
// (connected regions after a threshold) and the barycentre of a bright or dark cluster, in C# on
// System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        /// <summary>One region found by getAreas: bounding box (top-left x,y and w,h) and pixel count.</summary>
        public class AreaInfo
        {
            public int x;
            public int y;
            public int w;
            public int h;
            public int size;
        }

        #region Areas

        /// <summary>
        /// Regions of white (gray &gt; threshold) or black (gray &lt;= threshold) pixels inside roi,
        /// outside every ng polygon and where mask is not 0, 8-connected. Regions touching the
        /// border of the examined region are dropped when excludeBoundary; the others are filtered
        /// by pixel count [minSize, maxSize] first and then merged where their borders are no more
        /// than minDistance apart. At most maxCount regions are returned.
        /// </summary>
        public bool getAreas(Bitmap img, int threshold, bool whiteArea, int minSize, int maxSize, int minDistance,
            out AreaInfo[] areas, bool excludeBoundary, Point[] roi = null, Point[][] ng = null, int maxCount = 9999,
            Bitmap mask = null, int extra = 0)
        {
            areas = new AreaInfo[0];
            if (!CanRead(img))
                return false;
            var g = Gray8.ReadGray(img);
            int w = g.Width, h = g.Height;
            var inside = RegionMask.Build(w, h, roi, ng);
            if (mask != null)
            {
                if (mask.Width != w || mask.Height != h || !CanRead(mask))
                    return Fail("遮罩图像与图像大小不一致");
                var m = Gray8.ReadGray(mask);
                for (int i = 0; i < inside.Length; i++)
                    inside[i] &= m.Data[i] != 0;
            }
            var bin = new Gray8(w, h);
            for (int i = 0; i < inside.Length; i++)
                if (inside[i] && (g.Data[i] > threshold) == whiteArea)
                    bin.Data[i] = 255;
            var labels = Components.Label(bin, true, out List<int> sizes);
            int n = sizes.Count;
            var minX = new int[n]; var minY = new int[n]; var maxX = new int[n]; var maxY = new int[n];
            var touches = new bool[n];
            var border = new List<int>[n];
            for (int k = 1; k < n; k++)
            {
                minX[k] = minY[k] = int.MaxValue;
                maxX[k] = maxY[k] = -1;
                border[k] = new List<int>();
            }
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int k = labels[y * w + x];
                    if (k == 0)
                        continue;
                    minX[k] = Math.Min(minX[k], x); maxX[k] = Math.Max(maxX[k], x);
                    minY[k] = Math.Min(minY[k], y); maxY[k] = Math.Max(maxY[k], y);
                    bool edge = false;
                    for (int d = 0; d < 4; d++)
                    {
                        int nx = x + (d == 0 ? -1 : d == 1 ? 1 : 0), ny = y + (d == 2 ? -1 : d == 3 ? 1 : 0);
                        if (nx < 0 || ny < 0 || nx >= w || ny >= h || !inside[ny * w + nx])
                            touches[k] = true;
                        if (nx < 0 || ny < 0 || nx >= w || ny >= h || labels[ny * w + nx] != k)
                            edge = true;
                    }
                    if (edge)
                        border[k].Add(y * w + x);
                }
            var kept = new List<int>();
            for (int k = 1; k < n; k++)
                if (!(excludeBoundary && touches[k]) && sizes[k] >= minSize && sizes[k] <= maxSize)
                    kept.Add(k);
            var parent = new Dictionary<int, int>();
            foreach (int k in kept)
                parent[k] = k;
            Func<int, int> root = null;
            root = k => parent[k] == k ? k : (parent[k] = root(parent[k]));
            if (minDistance > 0)
                for (int i = 0; i < kept.Count; i++)
                    for (int j = i + 1; j < kept.Count; j++)
                    {
                        int a = kept[i], b = kept[j];
                        if (minX[b] - maxX[a] > minDistance || minX[a] - maxX[b] > minDistance
                            || minY[b] - maxY[a] > minDistance || minY[a] - maxY[b] > minDistance
                            || root(a) == root(b) || !BordersWithin(border[a], border[b], w, minDistance))
                            continue;
                        parent[root(a)] = root(b);
                    }
            var merged = new Dictionary<int, AreaInfo>();
            var result = new List<AreaInfo>();
            foreach (int k in kept)
            {
                int r = root(k);
                if (!merged.TryGetValue(r, out AreaInfo area))
                {
                    if (result.Count >= maxCount)
                        continue;
                    merged[r] = area = new AreaInfo { x = minX[k], y = minY[k], w = 0, h = 0 };
                    result.Add(area);
                }
                int right = Math.Max(area.x + area.w - 1, maxX[k]), bottom = Math.Max(area.y + area.h - 1, maxY[k]);
                area.x = Math.Min(area.x, minX[k]);
                area.y = Math.Min(area.y, minY[k]);
                area.w = right - area.x + 1;
                area.h = bottom - area.y + 1;
                area.size += sizes[k];
            }
            areas = result.ToArray();
            return Ok();
        }

        private static bool BordersWithin(List<int> a, List<int> b, int width, int distance)
        {
            long limit = (long)distance * distance;
            foreach (int p in a)
                foreach (int q in b)
                {
                    long dx = p % width - q % width, dy = p / width - q / width;
                    if (dx * dx + dy * dy <= limit)
                        return true;
                }
            return false;
        }

        #endregion

        #region Barycentre

        /// <summary>
        /// Centroid of the cluster inside roi and outside every ng polygon: with white the pixels
        /// of gray ≥ (brightest − contrast), otherwise those of gray ≤ (darkest + contrast).
        /// </summary>
        public bool getBarycenter(Bitmap img, int contrast, bool white, ref PointF centre, Point[] roi, Point[][] ng)
        {
            return Barycenter(img, contrast, white, out centre, roi, ng);
        }

        private static bool Barycenter(Bitmap img, int contrast, bool white, out PointF centre, Point[] roi, Point[][] ng)
        {
            centre = PointF.Empty;
            if (!CanRead(img))
                return false;
            var g = Gray8.ReadGray(img);
            var inside = RegionMask.Build(g.Width, g.Height, roi, ng);
            int darkest = 255, brightest = 0;
            for (int i = 0; i < inside.Length; i++)
                if (inside[i])
                {
                    darkest = Math.Min(darkest, g.Data[i]);
                    brightest = Math.Max(brightest, g.Data[i]);
                }
            if (darkest > brightest)
                return Fail("区域内没有像素");
            double sx = 0, sy = 0;
            long count = 0;
            for (int i = 0; i < inside.Length; i++)
                if (inside[i] && (white ? g.Data[i] >= brightest - contrast : g.Data[i] <= darkest + contrast))
                {
                    sx += i % g.Width;
                    sy += i / g.Width;
                    count++;
                }
            centre = new PointF((float)(sx / count), (float)(sy / count));
            return Ok();
        }

        #endregion
    }
}
