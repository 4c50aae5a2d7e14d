// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: cutting and pasting
// sub-images (plain and rotated) and scaling a gray image, in C# on System.Drawing.Bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        #region Sub-images

        /// <summary>
        /// Cuts the w×h rectangle centred at (cx,cy) and turned by angle (degrees, the way
        /// SysaLix.Geometry.VectorUtility.RotateVector turns) into a new upright bitmap:
        /// sub(u,v) = img(Rot(angle)·(u − w/2, v − h/2) + (cx,cy)). 8-bit sources give 8-bit gray,
        /// colour sources 24-bit colour.
        /// </summary>
        public bool getSub(Bitmap src, int cx, int cy, int w, int h, float angle, ref Bitmap sub)
        {
            sub = CutRotated(src, cx, cy, w, h, angle);
            return sub != null;
        }

        /// <summary>The same as the ref form; the callers that write out take this one.</summary>
        public bool getSub(Bitmap src, int cx, int cy, int w, int h, double angle, out Bitmap sub)
        {
            sub = CutRotated(src, cx, cy, w, h, angle);
            return sub != null;
        }

        /// <summary>Plain crop of the w×h rectangle whose top-left is (x,y).</summary>
        public bool getSub(Bitmap src, int x, int y, int w, int h, ref Bitmap sub)
        {
            sub = CutRotated(src, x + w / 2, y + h / 2, w, h, 0);
            return sub != null;
        }

        private static Bitmap CutRotated(Bitmap src, int cx, int cy, int w, int h, double angle)
        {
            if (!CanRead(src))
                return null;
            if (w <= 0 || h <= 0)
            {
                Fail("截取区域大小无效");
                return null;
            }
            if (cx < 0 || cy < 0 || cx >= src.Width || cy >= src.Height)
            {
                Fail("截取区域超出图像范围");
                return null;
            }
            double rad = angle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad);
            var planes = Gray8.ReadPlanes(src);
            var cut = new Gray8[planes.Length];
            for (int p = 0; p < planes.Length; p++)
            {
                Gray8 g = planes[p], r = cut[p] = new Gray8(w, h);
                for (int v = 0; v < h; v++)
                    for (int u = 0; u < w; u++)
                    {
                        double du = u - w / 2, dv = v - h / 2;
                        r[u, v] = Gray8.Clamp(g.Sample((float)(du * c - dv * s + cx), (float)(du * s + dv * c + cy)));
                    }
            }
            Ok();
            if (cut.Length == 1)
                return cut[0].ToBitmap();
            var bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            Gray8.WritePlanes(bmp, cut);
            return bmp;
        }

        /// <summary>
        /// Inverse of getSub: pastes src, turned by angle and centred at (cx,cy), into dest in place.
        /// </summary>
        public bool setSub(ref Bitmap dest, Bitmap src, int cx, int cy, float angle)
        {
            return Paste(dest, src, cx, cy, angle);
        }

        /// <summary>Pastes src unturned with its top-left at (x,y) of dest.</summary>
        public bool setSub(ref Bitmap dest, Bitmap src, int x, int y)
        {
            return src != null && Paste(dest, src, x + src.Width / 2, y + src.Height / 2, 0);
        }

        private static bool Paste(Bitmap dest, Bitmap src, int cx, int cy, double angle)
        {
            if (!CanRead(dest) || !CanRead(src))
                return false;
            var to = Gray8.ReadPlanes(dest);
            var from = Gray8.ReadPlanes(src);
            if (from.Length != to.Length)
                from = to.Length == 1 ? new[] { Gray8.ReadGray(src) } : new[] { from[0], from[0], from[0] };
            int w = src.Width, h = src.Height;
            double rad = angle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad);
            int reach = (int)Math.Ceiling(Math.Sqrt(w * w + h * h) / 2) + 1;
            for (int y = Math.Max(0, cy - reach); y <= Math.Min(dest.Height - 1, cy + reach); y++)
                for (int x = Math.Max(0, cx - reach); x <= Math.Min(dest.Width - 1, cx + reach); x++)
                {
                    double dx = x - cx, dy = y - cy;
                    int u = (int)Math.Round(dx * c + dy * s) + w / 2, v = (int)Math.Round(-dx * s + dy * c) + h / 2;
                    if (u < 0 || v < 0 || u >= w || v >= h)
                        continue;
                    for (int p = 0; p < to.Length; p++)
                        to[p][x, y] = from[p][u, v];
                }
            Gray8.WritePlanes(dest, to);
            return Ok();
        }

        /// <summary>A new 8-bit gray bitmap resized by factor (area average when shrinking).</summary>
        public Bitmap scaleGray(Bitmap src, float factor)
        {
            if (!CanRead(src))
                return null;
            int w = (int)Math.Round(src.Width * factor), h = (int)Math.Round(src.Height * factor);
            if (factor <= 0 || w < 1 || h < 1)
            {
                Fail("缩放比例无效");
                return null;
            }
            Gray8 g = Gray8.ReadGray(src), r = new Gray8(w, h);
            double step = 1 / (double)factor;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int x0 = (int)(x * step), y0 = (int)(y * step);
                    int x1 = Math.Max(x0 + 1, Math.Min(g.Width, (int)((x + 1) * step)));
                    int y1 = Math.Max(y0 + 1, Math.Min(g.Height, (int)((y + 1) * step)));
                    double sum = 0;
                    for (int yy = y0; yy < y1; yy++)
                        for (int xx = x0; xx < x1; xx++)
                            sum += g.At(xx, yy);
                    r[x, y] = Gray8.Clamp(sum / ((x1 - x0) * (y1 - y0)));
                }
            Ok();
            return r.ToBitmap();
        }

        #endregion
    }
}
