// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: automatic threshold,
// contrast against a background gray, median and colour averages of a region, and masks from
// polygons, in C# on System.Drawing.Bitmap.
using System;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        #region Gray statistics and masks

        /// <summary>Otsu binarisation in place: 255 above the automatic threshold, else 0.</summary>
        public bool AutoThreshold(Bitmap img)
        {
            return PictureProcessArithm.AutoThreshold(img) ? Ok() : Fail(PictureProcessArithm.LastError);
        }

        /// <summary>
        /// Contrast of src against the background gray backValue: v − back where chkBright and the
        /// pixel is brighter, back − v where chkDark and it is darker, else 0. dst is replaced by a
        /// new 8-bit gray bitmap of src's size.
        /// </summary>
        public bool Gray2BackContrast(Bitmap src, int backValue, bool chkBright, bool chkDark, ref Bitmap dst)
        {
            if (!CanRead(src))
                return false;
            var g = Gray8.ReadGray(src);
            for (int i = 0; i < g.Data.Length; i++)
            {
                int d = g.Data[i] - backValue;
                g.Data[i] = (byte)(d > 0 ? (chkBright ? Math.Min(d, 255) : 0) : (chkDark ? Math.Min(-d, 255) : 0));
            }
            dst?.Dispose();
            dst = g.ToBitmap();
            return Ok();
        }

        /// <summary>Median gray of the pixels inside roi and outside every ng polygon.</summary>
        public bool getGrayMidVal(Bitmap img, ref int mid, Point[] roi, Point[][] ng)
        {
            if (!CanRead(img))
                return false;
            var values = RegionValues(img, roi, ng);
            if (values.Count == 0)
                return Fail("区域内没有像素");
            values.Sort();
            mid = values[(values.Count - 1) / 2];
            return Ok();
        }

        /// <summary>
        /// Mean R, G and B of the pixels inside roi and outside every ng polygon whose gray is above
        /// threshold (gray images give r = g = b).
        /// </summary>
        public bool getDIBChannelAverage(Bitmap img, ref int r, ref int g, ref int b, int threshold, Point[] roi, Point[][] ng)
        {
            if (!CanRead(img))
                return false;
            var planes = Gray8.ReadPlanes(img);
            var gray = Gray8.ReadGray(img);
            var inside = RegionMask.Build(img.Width, img.Height, roi, ng);
            var sum = new double[planes.Length];
            long count = 0;
            for (int i = 0; i < inside.Length; i++)
            {
                if (!inside[i] || gray.Data[i] <= threshold)
                    continue;
                for (int c = 0; c < planes.Length; c++)
                    sum[c] += planes[c].Data[i];
                count++;
            }
            if (count == 0)
                return Fail("区域内没有灰度大于阈值的像素");
            b = (int)Math.Round(sum[0] / count);
            g = planes.Length == 1 ? b : (int)Math.Round(sum[1] / count);
            r = planes.Length == 1 ? b : (int)Math.Round(sum[2] / count);
            return Ok();
        }

        /// <summary>
        /// Overwrites every pixel of img: 255 inside roi (the whole image when null) and outside
        /// every ng polygon, 0 elsewhere.
        /// </summary>
        public bool createMask(Bitmap img, Point[] roi, Point[][] ng)
        {
            if (!CanRead(img))
                return false;
            var inside = RegionMask.Build(img.Width, img.Height, roi, ng);
            var planes = Gray8.ReadPlanes(img);
            foreach (var plane in planes)
                for (int i = 0; i < inside.Length; i++)
                    plane.Data[i] = inside[i] ? (byte)255 : (byte)0;
            Gray8.WritePlanes(img, planes);
            return Ok();
        }

        #endregion
    }
}
