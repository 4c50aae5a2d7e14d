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

        internal static Bitmap toolitem_icon => new Bitmap(85, 70);

        internal static Bitmap edit_24_24 => new Bitmap(24, 24);

        internal static Bitmap delete_24_24 => new Bitmap(24, 24);

        internal static Bitmap add_24_24 => new Bitmap(24, 24);

        internal static Bitmap check_24 => new Bitmap(24, 24);

        internal static Bitmap nocheck_24 => new Bitmap(24, 24);
    }
}
