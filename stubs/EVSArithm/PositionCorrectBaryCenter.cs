// Stand-in for the native library behind EVSArithmCaller.PositionCorrectBaryCenter: correction by
// the barycentre of a blob, written in C#.
using System;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    /// <summary>Correction by the barycentre of the bright (with inversion the dark) pixels of a rectangle.</summary>
    public class PositionCorrectBaryCenter
    {
        /// <summary>
        /// Splits the pixels of measureRect (clipped to the image) at the Otsu threshold and takes
        /// the barycentre of the bright ones (dark ones with inversion); m is the shift from refPt
        /// onto it.
        /// </summary>
        public bool getCorrectMatrix(Bitmap img, bool inversion, PointF refPt, Rectangle measureRect, ref float[] m)
        {
            if (!EVSArithm.CanRead(img))
                return false;
            var rect = Rectangle.Intersect(measureRect, new Rectangle(0, 0, img.Width, img.Height));
            if (rect.Width < 1 || rect.Height < 1)
                return EVSArithm.Fail("测量区域不在图像内");
            var g = Gray8.ReadGray(img);
            var hist = new double[256];
            for (int y = rect.Top; y < rect.Bottom; y++)
                for (int x = rect.Left; x < rect.Right; x++)
                    hist[g[x, y]]++;
            int threshold = Otsu(hist);
            double sx = 0, sy = 0, n = 0;
            for (int y = rect.Top; y < rect.Bottom; y++)
                for (int x = rect.Left; x < rect.Right; x++)
                    if (g[x, y] > threshold != inversion)
                    {
                        sx += x;
                        sy += y;
                        n++;
                    }
            if (n == 0)
                return EVSArithm.Fail("测量区域内没有块状物");
            m = PositionCorrection.Rigid(0, refPt, new PointF((float)(sx / n), (float)(sy / n)));
            return EVSArithm.Ok();
        }

        /// <summary>The threshold t that best splits the histogram into ≤ t and &gt; t.</summary>
        private static int Otsu(double[] hist)
        {
            double total = 0, sum = 0;
            for (int i = 0; i < 256; i++)
            {
                total += hist[i];
                sum += i * hist[i];
            }
            double w0 = 0, s0 = 0, best = -1;
            int threshold = 0;
            for (int t = 0; t < 255; t++)
            {
                w0 += hist[t];
                s0 += t * hist[t];
                double w1 = total - w0;
                if (w0 == 0 || w1 == 0)
                    continue;
                double d = s0 / w0 - (sum - s0) / w1, between = w0 * w1 * d * d;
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
