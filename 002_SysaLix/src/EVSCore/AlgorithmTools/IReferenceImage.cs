using System.Drawing;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A registered reference (base) or mask image of a flow, which tools compare against.</summary>
    public interface IReferenceImage
    {
        int ImageIndex { get; set; }

        string Code { get; set; }

        /// <summary>The file extension the image is saved with (bmp, png, ...).</summary>
        string Ext { get; set; }

        bool Is3DImage { get; set; }

        int CameraConfigIndex { get; set; }

        Bitmap BitmapImage { get; set; }

        /// <summary>The image as shown on screen.</summary>
        Image DisplayImage { get; }
    }
}
