// Stand-in for the native image libraries behind PictureProcessCaller and EVSArithmCaller:
// the pixel buffer that their C# replacements share (one byte plane read from and written back
// to a Bitmap through LockBits).
using System.Drawing;
using System.Drawing.Imaging;

namespace PictureProcessCaller
{
    /// <summary>
    /// One 8-bit plane of an image, row-major, Width × Height bytes.
    /// </summary>
    internal sealed class Gray8
    {
        public readonly int Width;
        public readonly int Height;
        public readonly byte[] Data;

        public Gray8(int width, int height)
        {
            Width = width;
            Height = height;
            Data = new byte[width * height];
        }

        public byte this[int x, int y]
        {
            get { return Data[y * Width + x]; }
            set { Data[y * Width + x] = value; }
        }

        /// <summary>Value at (x,y) with the coordinates clamped into the image.</summary>
        public byte At(int x, int y)
        {
            x = x < 0 ? 0 : (x >= Width ? Width - 1 : x);
            y = y < 0 ? 0 : (y >= Height ? Height - 1 : y);
            return Data[y * Width + x];
        }

        /// <summary>Bilinear sample at (x,y), coordinates clamped into the image.</summary>
        public float Sample(float x, float y)
        {
            int x0 = (int)System.Math.Floor(x), y0 = (int)System.Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            float top = At(x0, y0) * (1 - fx) + At(x0 + 1, y0) * fx;
            float bottom = At(x0, y0 + 1) * (1 - fx) + At(x0 + 1, y0 + 1) * fx;
            return top * (1 - fy) + bottom * fy;
        }

        public Gray8 Clone()
        {
            var copy = new Gray8(Width, Height);
            System.Buffer.BlockCopy(Data, 0, copy.Data, 0, Data.Length);
            return copy;
        }

        public void CopyFrom(Gray8 other)
        {
            System.Buffer.BlockCopy(other.Data, 0, Data, 0, Data.Length);
        }

        public static byte Clamp(double v)
        {
            return v <= 0 ? (byte)0 : (v >= 255 ? (byte)255 : (byte)(v + 0.5));
        }

        /// <summary>Bytes per pixel of the formats handled here (8-bit indexed gray, 24/32-bit colour), else 0.</summary>
        public static int BytesPerPixel(Bitmap bmp)
        {
            switch (bmp.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed: return 1;
                case PixelFormat.Format24bppRgb: return 3;
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb: return 4;
                default: return 0;
            }
        }

        /// <summary>The planes of a bitmap: one for 8-bit gray, three (B, G, R) for colour.</summary>
        public static unsafe Gray8[] ReadPlanes(Bitmap bmp)
        {
            int bpp = BytesPerPixel(bmp), w = bmp.Width, h = bmp.Height;
            var planes = new Gray8[bpp == 1 ? 1 : 3];
            for (int c = 0; c < planes.Length; c++)
                planes[c] = new Gray8(w, h);
            var data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, bmp.PixelFormat);
            try
            {
                for (int y = 0; y < h; y++)
                {
                    byte* row = (byte*)data.Scan0 + (long)y * data.Stride;
                    for (int c = 0; c < planes.Length; c++)
                    {
                        byte[] dst = planes[c].Data;
                        int o = y * w;
                        for (int x = 0; x < w; x++)
                            dst[o + x] = row[x * bpp + c];
                    }
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            return planes;
        }

        /// <summary>Writes planes read by <see cref="ReadPlanes"/> back into the same bitmap.</summary>
        public static unsafe void WritePlanes(Bitmap bmp, Gray8[] planes)
        {
            int bpp = BytesPerPixel(bmp), w = bmp.Width, h = bmp.Height;
            var data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, bmp.PixelFormat);
            try
            {
                for (int y = 0; y < h; y++)
                {
                    byte* row = (byte*)data.Scan0 + (long)y * data.Stride;
                    for (int c = 0; c < planes.Length; c++)
                    {
                        byte[] src = planes[c].Data;
                        int o = y * w;
                        for (int x = 0; x < w; x++)
                            row[x * bpp + c] = src[o + x];
                    }
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }

        /// <summary>The gray plane of a bitmap; colour is weighted 0.299 R + 0.587 G + 0.114 B.</summary>
        public static Gray8 ReadGray(Bitmap bmp)
        {
            var planes = ReadPlanes(bmp);
            if (planes.Length == 1)
                return planes[0];
            var gray = new Gray8(bmp.Width, bmp.Height);
            byte[] b = planes[0].Data, g = planes[1].Data, r = planes[2].Data;
            for (int i = 0; i < gray.Data.Length; i++)
                gray.Data[i] = (byte)((299 * r[i] + 587 * g[i] + 114 * b[i] + 500) / 1000);
            return gray;
        }

        /// <summary>A new 8-bit indexed bitmap with a gray palette holding this plane.</summary>
        public Bitmap ToBitmap()
        {
            var bmp = new Bitmap(Width, Height, PixelFormat.Format8bppIndexed);
            SetGrayPalette(bmp);
            WritePlanes(bmp, new[] { this });
            return bmp;
        }

        public static void SetGrayPalette(Bitmap bmp)
        {
            var palette = bmp.Palette;
            for (int i = 0; i < 256; i++)
                palette.Entries[i] = Color.FromArgb(i, i, i);
            bmp.Palette = palette;
        }
    }
}
