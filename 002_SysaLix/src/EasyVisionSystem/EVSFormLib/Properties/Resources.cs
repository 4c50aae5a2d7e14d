using System.Drawing;

namespace SysaLix.EVSFormLib.Properties
{
    /// <summary>
    /// The form library's images. The image files are missing, so each one is a blank
    /// placeholder of its size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap lorvilor_logo => new Bitmap(32, 32);
    }
}
