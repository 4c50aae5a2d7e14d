/*
 * Holds one captured frame, either a 2D bitmap or a 3D image, with the camera id, CCD index,
 * camera config index and sequence it was taken for. Each constructor fills only one kind of
 * image, and Is3DImage and DisplayImage follow from whether Image3D is set.
 */
using System;
using System.Drawing;

namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// An image with the sequence, CCD and camera config it was taken for.
    /// </summary>
    public class BaseImage : IImage
    {
        public BaseImage(string cameraId, int ccdIndex, int ccdConfigIndex, long sequence, Bitmap image)
        {
            CameraId = cameraId;
            CCDIndex = ccdIndex;
            CameraConfigIndex = ccdConfigIndex;
            Sequence = sequence;
            BitmapImage = image;
        }

        /// <summary>
        /// BitmapImage stays null here, so Is3DImage is true for an image built this way.
        /// </summary>
        public BaseImage(string cameraId, int ccdIndex, int ccdConfigIndex, long sequence, Image3D image3D)
        {
            CameraId = cameraId;
            CCDIndex = ccdIndex;
            CameraConfigIndex = ccdConfigIndex;
            Sequence = sequence;
            Image3D = image3D;
        }

        public string CameraId { get; set; }

        public long Sequence { get; set; }

        public int CCDIndex { get; set; }

        public int CameraConfigIndex { get; set; }

        public Bitmap BitmapImage { get; set; }

        public Image3D Image3D { get; set; }

        public bool Is3DImage => Image3D != null;

        public Bitmap DisplayImage
        {
            get
            {
                if (Image3D == null)
                {
                    return BitmapImage;
                }
                // The raw 2D view is preferred, then the grey Z view, then the height map itself;
                // the result is null when all three are null.
                return Image3D.Raw2DImage ?? Image3D.Z2DImage ?? Image3D.Z3DImage;
            }
        }

        public DateTime CapturedTime { get; set; }

        public long Timestamp { get; set; }

        public string ErrorMessage { get; set; }

        public virtual void Dispose()
        {
            // DisplayImage hands out these same bitmaps rather than copies, so they are disposed
            // too. Nulling the properties makes a second Dispose call do nothing.
            BitmapImage?.Dispose();
            BitmapImage = null;
            Image3D?.Dispose();
            Image3D = null;
        }
    }
}
