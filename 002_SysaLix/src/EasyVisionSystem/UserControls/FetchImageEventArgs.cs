/*
 * Carries a camera index and a configuration index together with bitmaps, either as event
 * arguments, whose image can be given at construction or set later, or as a plain holder that
 * pairs those indices with a 2D and a 3D bitmap.
 */
using System;
using System.Drawing;
using System.Security.Policy;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem.UserControls
{
    public class FetchImageEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves Image and ProcessedImage null, so a handler has to fill them in through their
        /// setters.
        /// </summary>
        public FetchImageEventArgs(int ccdIndex, int configIndex)
        {
            CCDIndex = ccdIndex;
            ConfigIndex = configIndex;
        }

        public FetchImageEventArgs(int ccdIndex, int configIndex, Bitmap bitmap)
        {
            CCDIndex = ccdIndex;
            ConfigIndex = configIndex;
            Image = bitmap;
        }

        public int CCDIndex { get; set; }
        public int ConfigIndex { get; set; }

        public Bitmap Image { get; set; }
        public Bitmap ProcessedImage { get; set; }
    }

    public class CcdImage
    {
        public int CcdIndex;
        public int CcdConfigIndex;
        public Bitmap BmpData;
        public Bitmap Bmp3DData;
    }

}
