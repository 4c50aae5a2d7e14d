using System.Drawing;
using System.IO;
using SysaLix.EVSCore.Common;

namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// Reads, writes and copies the height maps of 3D images. A height map is kept as an image file
    /// in the format its extension names (PNG when it names none).
    /// </summary>
    public static class Image3DHelper
    {
        /// <summary>
        /// Loads a height map; the file is not kept open. Null when the file is missing or unreadable.
        /// </summary>
        public static Bitmap Load3DImage(string fileName)
        {
            return ImageUtility.LoadBitmapFromFile(fileName);
        }

        /// <summary>
        /// Saves a height map, creating its folder when needed.
        /// </summary>
        public static void Save3DImage(string fileName, Bitmap image)
        {
            if (image == null || string.IsNullOrEmpty(fileName))
            {
                return;
            }
            string folder = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            image.Save(fileName, Path.GetExtension(fileName).ToImageFormat());
        }

        /// <summary>
        /// A copy of a height map; null for null.
        /// </summary>
        public static Bitmap Clone3DImage(Bitmap image)
        {
            return image?.CloneBitmap();
        }

        /// <summary>
        /// Height z of the plane at (x, y), in the plane's units (mm); 0 for a vertical plane.
        /// </summary>
        public static float GetHeight(DatumPlane plane, float x, float y)
        {
            return plane.C == 0 ? 0 : -(plane.A * x + plane.B * y + plane.D) / plane.C;
        }
    }
}
