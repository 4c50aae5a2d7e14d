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
            var hist = new long[256];
            for (int y = rect.Top; y < rect.Bottom; y++)
                for (int x = rect.Left; x < rect.Right; x++)
                    hist[g[x, y]]++;
            int threshold = GrayFilters.Otsu(hist, 0);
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
    }
}
