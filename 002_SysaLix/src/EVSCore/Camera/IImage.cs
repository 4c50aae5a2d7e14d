using System;
using System.Drawing;

namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// An image taken by one camera config of one CCD: a 2D bitmap, or a 3D image.
    /// </summary>
    public interface IImage : IDisposable
    {
        long Sequence { get; set; }

        int CCDIndex { get; set; }

        int CameraConfigIndex { get; set; }

        Bitmap BitmapImage { get; set; }

        Image3D Image3D { get; set; }

        bool Is3DImage { get; }

        /// <summary>
        /// The bitmap to show: the 2D image, or for a 3D image its raw 2D view (else its Z view).
        /// </summary>
        Bitmap DisplayImage { get; }
    }
}
