// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: detail comparison of
// an image with a reference (golden) image, in C# on System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        /// <summary>A rotated rectangle: centre, size and angle (degrees).</summary>
        public class ROI
        {
            public int CenX;
            public int CenY;
            public int Width;
            public int Height;
            public float Angle;
        }

        /// <summary>A window that differs from the reference: its centre in the image and its best match (0–1).</summary>
        public class DetailFlawInfo
        {
            public float x;
            public float y;
            public float match;
        }

        #region Detail comparison

        /// <summary>
        /// Detail comparison (细节比对): windows of radius windowRadius, one radius apart, over roi of
        /// img are matched with the same place of refRoi in refImg, shifted by up to ±tryRadiusH
        /// and ±tryRadiusV. A window matches fully where no pixel differs by graySensitivity or
        /// more; otherwise by normalised correlation, signed with inverseSensitive (an inverted
        /// detail does not match) and absolute without. Windows whose best match is below
        /// minMatchRatio are flaws. Only windows centred inside roiPts and outside ng (image
        /// coordinates) are compared. The images are reduced by accDegree + 1.
        /// </summary>
        public bool CompareDetail(Bitmap img, ROI roi, Bitmap refImg, ROI refRoi, int accDegree, float minMatchRatio, int graySensitivity,
            int windowRadius, int tryRadiusH, int tryRadiusV, bool inverseSensitive, out DetailFlawInfo[] flaws, Point[] roiPts, Point[][] ng)
        {
            flaws = new DetailFlawInfo[0];
            if (refImg == null)
                return Fail("基准图像为空");
            if (!CanRead(img) || !CanRead(refImg))
                return false;
            if (roi == null || refRoi == null || roi.Width < 1 || roi.Height < 1)
                return Fail("检测区域为空");
            Bitmap cur = null, reference = null;
            try
            {
                if (!getSub(img, roi.CenX, roi.CenY, roi.Width, roi.Height, roi.Angle, ref cur)
                    || !getSub(refImg, refRoi.CenX, refRoi.CenY, roi.Width, roi.Height, refRoi.Angle, ref reference))
                    return false;
                int f = Math.Max(0, accDegree) + 1;
                Gray8 s = Shrink(cur, f), r = Shrink(reference, f);
                int rad = Math.Max(1, windowRadius / f), th = Math.Max(0, tryRadiusH / f), tv = Math.Max(0, tryRadiusV / f);
                var inside = RegionMask.Build(img.Width, img.Height, roiPts, ng);
                double angle = roi.Angle * Math.PI / 180, c = Math.Cos(angle), sn = Math.Sin(angle);
                var found = new List<DetailFlawInfo>();
                for (int v = Math.Min(rad, s.Height / 2); v < s.Height - Math.Min(rad, s.Height / 2); v += rad)
                    for (int u = Math.Min(rad, s.Width / 2); u < s.Width - Math.Min(rad, s.Width / 2); u += rad)
                    {
                        double du = (u + 0.5) * cur.Width / s.Width - cur.Width / 2, dv = (v + 0.5) * cur.Height / s.Height - cur.Height / 2;
                        float x = (float)(roi.CenX + du * c - dv * sn), y = (float)(roi.CenY + du * sn + dv * c);
                        int ix = (int)x, iy = (int)y;
                        if (ix < 0 || iy < 0 || ix >= img.Width || iy >= img.Height || !inside[iy * img.Width + ix])
                            continue;
                        double best = -1;
                        for (int dy = -tv; dy <= tv; dy++)
                            for (int dx = -th; dx <= th; dx++)
                                best = Math.Max(best, WindowMatch(s, u, v, r, u + dx, v + dy, rad, graySensitivity, inverseSensitive));
                        if (best < minMatchRatio)
                            found.Add(new DetailFlawInfo { x = x, y = y, match = (float)Math.Max(0, best) });
                    }
                flaws = found.ToArray();
                return Ok();
            }
            finally
            {
                cur?.Dispose();
                reference?.Dispose();
            }
        }

        /// <summary>Match of the window at (u,v) of a with the one at (ru,rv) of b (see CompareDetail).</summary>
        private static double WindowMatch(Gray8 a, int u, int v, Gray8 b, int ru, int rv, int rad, int graySensitivity, bool signed)
        {
            double sa = 0, sb = 0, saa = 0, sbb = 0, sab = 0;
            int n = 0, maxDiff = 0;
            for (int y = -rad; y <= rad; y++)
                for (int x = -rad; x <= rad; x++, n++)
                {
                    int p = a.At(u + x, v + y), q = b.At(ru + x, rv + y);
                    maxDiff = Math.Max(maxDiff, Math.Abs(p - q));
                    sa += p;
                    sb += q;
                    saa += p * p;
                    sbb += q * q;
                    sab += p * q;
                }
            if (maxDiff < graySensitivity)
                return 1;
            double va = saa - sa * sa / n, vb = sbb - sb * sb / n;
            if (va < 1e-9 || vb < 1e-9)
                return 0;
            double ncc = (sab - sa * sb / n) / Math.Sqrt(va * vb);
            return signed ? ncc : Math.Abs(ncc);
        }

        #endregion
    }
}
