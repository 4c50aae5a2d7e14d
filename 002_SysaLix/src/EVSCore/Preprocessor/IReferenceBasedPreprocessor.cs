using System.Drawing;

namespace SysaLix.EVSCore.Preprocessor
{
    /// <summary>A step that compares the image with the reference image, which the chain hands it before Run.</summary>
    public interface IReferenceBasedPreprocessor
    {
        Bitmap ReferenceImage { get; set; }
    }
}
