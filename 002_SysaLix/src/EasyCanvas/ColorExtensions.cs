/*
 * Maps a GDI+ Color's 0 to 255 channels to 0 to 1 floats, e.g. R 255 becomes 1.0.
 */
using System.Drawing;
using SharpDX.Mathematics.Interop;

namespace SysaLix.EasyCanvas
{
    public static class ColorExtensions
    {
        public static RawColor4 ToD2DColor(this Color color)
        {
            return new RawColor4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }
    }
}
