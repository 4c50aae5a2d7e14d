using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace SysaLix.EVSCore.Common
{
    /// <summary>
    /// Bitmap helpers. Copies keep the pixel format, so an 8-bit gray image (8bpp indexed with a gray
    /// palette), which the algorithms need, stays one.
    /// </summary>
    public static class ImageUtility
    {
        /// <summary>A copy with the same size, pixel format, palette and resolution.</summary>
        public static Bitmap CloneBitmap(this Bitmap bitmap)
        {
            return GetSubBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
        }

        /// <summary>
        /// The part of the bitmap inside the rectangle (clipped to the bitmap), in the same pixel
        /// format; null when nothing of the rectangle lies on the bitmap.
        /// </summary>
        public static Bitmap GetSubBitmap(this Bitmap bitmap, Rectangle rectangle)
        {
            Rectangle area = Rectangle.Intersect(rectangle, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            if (area.Width <= 0 || area.Height <= 0) return null;
            Bitmap result = CreateLike(bitmap, area.Width, area.Height, bitmap.PixelFormat);
            CopyPixels(bitmap, area, result, new Rectangle(0, 0, area.Width, area.Height));
            return result;
        }

        /// <summary>
        /// Pastes the sub-image into the target with its top-left corner at (x, y); the part outside
        /// the target is dropped. A sub-image of another pixel format is converted (to gray luminance
        /// for an 8-bit target).
        /// </summary>
        public static void SetSubBitmap(ref Bitmap target, Bitmap subBitmap, int x, int y)
        {
            Rectangle area = Rectangle.Intersect(new Rectangle(x, y, subBitmap.Width, subBitmap.Height),
                new Rectangle(0, 0, target.Width, target.Height));
            if (area.Width <= 0 || area.Height <= 0) return;
            Rectangle sourceArea = new Rectangle(area.X - x, area.Y - y, area.Width, area.Height);
            if (subBitmap.PixelFormat == target.PixelFormat)
            {
                CopyPixels(subBitmap, sourceArea, target, area);
            }
            else
            {
                WriteArgb(target, area, ReadArgb(subBitmap, sourceArea));
            }
        }

        public static bool Is8Or24Bitmap(this Image image)
        {
            return image.Is8Bitmap() || image.Is24Bitmap();
        }

        public static bool Is8Bitmap(this Image image)
        {
            return image != null && image.PixelFormat == PixelFormat.Format8bppIndexed;
        }

        public static bool Is24Bitmap(this Image image)
        {
            return image != null && image.PixelFormat == PixelFormat.Format24bppRgb;
        }

        /// <summary>Gives an 8-bit indexed bitmap the gray palette (index i = gray level i).</summary>
        public static void SetGray8Palette(this Bitmap bitmap)
        {
            if (!bitmap.Is8Bitmap()) return;
            ColorPalette palette = bitmap.Palette;
            for (int i = 0; i < palette.Entries.Length; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            bitmap.Palette = palette;
        }

        /// <summary>Whether the image exists, has not been disposed and has a size.</summary>
        public static bool IsValidImage(this Image image)
        {
            if (image == null) return false;
            try
            {
                return image.Width > 0 && image.Height > 0;
            }
            catch (Exception)
            {
                // A disposed image throws on every member.
                return false;
            }
        }

        /// <summary>The image when it is valid, otherwise the fallback.</summary>
        public static Image ToValidImage(this Image image, Image fallback)
        {
            return image.IsValidImage() ? image : fallback;
        }

        /// <summary>
        /// The bitmap resized to the given size (each pixel the mean of the pixels it covers), in the
        /// same pixel format; the bitmap itself when the size is unchanged, null for an empty size.
        /// </summary>
        public static Bitmap ScaleBitmap(this Bitmap bitmap, Size size)
        {
            if (size == bitmap.Size) return bitmap;
            if (size.Width <= 0 || size.Height <= 0) return null;
            PixelFormat format = bitmap.PixelFormat;
            if (format != PixelFormat.Format8bppIndexed && format != PixelFormat.Format24bppRgb && Image.GetPixelFormatSize(format) != 32)
            {
                format = PixelFormat.Format32bppArgb;
            }
            int channels = Image.GetPixelFormatSize(format) / 8;
            Bitmap result = CreateLike(bitmap, size.Width, size.Height, format);
            BitmapData source = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, format);
            BitmapData target = result.LockBits(new Rectangle(0, 0, size.Width, size.Height), ImageLockMode.WriteOnly, format);
            try
            {
                unsafe
                {
                    long[] sums = new long[channels];
                    for (int ty = 0; ty < size.Height; ty++)
                    {
                        int y0 = (int)((long)ty * bitmap.Height / size.Height);
                        int y1 = Math.Max(y0 + 1, (int)((long)(ty + 1) * bitmap.Height / size.Height));
                        byte* targetRow = (byte*)target.Scan0 + (long)ty * target.Stride;
                        for (int tx = 0; tx < size.Width; tx++)
                        {
                            int x0 = (int)((long)tx * bitmap.Width / size.Width);
                            int x1 = Math.Max(x0 + 1, (int)((long)(tx + 1) * bitmap.Width / size.Width));
                            Array.Clear(sums, 0, channels);
                            for (int y = y0; y < y1; y++)
                            {
                                byte* pixel = (byte*)source.Scan0 + (long)y * source.Stride + x0 * channels;
                                for (int x = x0; x < x1; x++)
                                {
                                    for (int c = 0; c < channels; c++)
                                    {
                                        sums[c] += *pixel++;
                                    }
                                }
                            }
                            int count = (y1 - y0) * (x1 - x0);
                            for (int c = 0; c < channels; c++)
                            {
                                *targetRow++ = (byte)((sums[c] + count / 2) / count);
                            }
                        }
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(source);
                result.UnlockBits(target);
            }
            return result;
        }

        /// <summary>
        /// The ImageFormat named by a format name or file extension ("Png", "jpg", ".bmp"...);
        /// Png for a name it doesn't know.
        /// </summary>
        public static ImageFormat ToImageFormat(this string format)
        {
            switch ((format ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant())
            {
                case "bmp":
                    return ImageFormat.Bmp;
                case "jpg":
                case "jpeg":
                    return ImageFormat.Jpeg;
                case "gif":
                    return ImageFormat.Gif;
                case "tif":
                case "tiff":
                    return ImageFormat.Tiff;
                case "ico":
                case "icon":
                    return ImageFormat.Icon;
                case "emf":
                    return ImageFormat.Emf;
                case "wmf":
                    return ImageFormat.Wmf;
                case "exif":
                    return ImageFormat.Exif;
                default:
                    return ImageFormat.Png;
            }
        }

        public static Bitmap LoadBitmap(string fileName)
        {
            return LoadBitmapFromFile(fileName);
        }

        /// <summary>
        /// The image of the file, in its own pixel format, without keeping the file open; null when
        /// the file is missing or is no image.
        /// </summary>
        public static Bitmap LoadBitmapFromFile(string fileName)
        {
            if (!File.Exists(fileName)) return null;
            try
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
                using (var bitmap = new Bitmap(stream))
                {
                    return CloneBitmap(bitmap);
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// The image of the file as a camera gives it, 8-bit gray or 24-bit colour: an image of
        /// another format (Mono loads a gray PNG as 32 bpp) becomes 8-bit when all its pixels are
        /// gray, else 24-bit; null as LoadBitmapFromFile.
        /// </summary>
        public static Bitmap Load8Or24BitmapFromFile(string fileName)
        {
            Bitmap bitmap = LoadBitmapFromFile(fileName);
            if (bitmap == null || bitmap.Is8Or24Bitmap()) return bitmap;
            using (bitmap)
            {
                Rectangle all = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                int[] pixels = ReadArgb(bitmap, all);
                bool gray = pixels.All(x => (x & 0xFF) == ((x >> 8) & 0xFF) && (x & 0xFF) == ((x >> 16) & 0xFF));
                var result = new Bitmap(bitmap.Width, bitmap.Height, gray ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
                result.SetGray8Palette();
                WriteArgb(result, all, pixels);
                return result;
            }
        }

        public static Image LoadImageFromFile(string fileName)
        {
            return LoadBitmapFromFile(fileName);
        }

        /// <summary>
        /// An 8-bit gray bitmap of the given size (640×480 for an empty size, as of a camera that
        /// never started) with the text in its middle, standing for an image that could not be had.
        /// </summary>
        public static Bitmap CreateErrorGrayBitmap(int width, int height, string text)
        {
            if (width <= 0 || height <= 0)
            {
                width = 640;
                height = 480;
            }
            using (var canvas = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(canvas))
                {
                    graphics.Clear(Color.Gray);
                    if (!string.IsNullOrEmpty(text))
                    {
                        using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8f, Math.Min(width, height) / 8f), GraphicsUnit.Pixel))
                        using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                        {
                            graphics.DrawString(text, font, Brushes.White, new RectangleF(0, 0, width, height), format);
                        }
                    }
                }
                var result = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
                result.SetGray8Palette();
                Rectangle all = new Rectangle(0, 0, width, height);
                WriteArgb(result, all, ReadArgb(canvas, all));
                return result;
            }
        }

        private static Bitmap CreateLike(Bitmap bitmap, int width, int height, PixelFormat format)
        {
            var result = new Bitmap(width, height, format);
            if ((format & PixelFormat.Indexed) != 0)
            {
                result.Palette = bitmap.Palette;
            }
            if (bitmap.HorizontalResolution > 0 && bitmap.VerticalResolution > 0)
            {
                result.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            }
            return result;
        }

        /// <summary>
        /// Copies a block of pixels between two bitmaps of the same pixel format. The whole bitmaps
        /// are locked: libgdiplus writes a locked sub-rectangle of an 8-bit bitmap into its top-left
        /// corner.
        /// </summary>
        private static void CopyPixels(Bitmap source, Rectangle sourceArea, Bitmap target, Rectangle targetArea)
        {
            PixelFormat format = source.PixelFormat;
            int pixelBits = Image.GetPixelFormatSize(format), rowBytes = (sourceArea.Width * pixelBits + 7) / 8;
            BitmapData sourceData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, format);
            try
            {
                BitmapData targetData = target.LockBits(new Rectangle(0, 0, target.Width, target.Height), ImageLockMode.ReadWrite, format);
                try
                {
                    unsafe
                    {
                        for (int y = 0; y < sourceArea.Height; y++)
                        {
                            Buffer.MemoryCopy((byte*)sourceData.Scan0 + (long)(sourceArea.Y + y) * sourceData.Stride + sourceArea.X * pixelBits / 8,
                                (byte*)targetData.Scan0 + (long)(targetArea.Y + y) * targetData.Stride + targetArea.X * pixelBits / 8, rowBytes, rowBytes);
                        }
                    }
                }
                finally
                {
                    target.UnlockBits(targetData);
                }
            }
            finally
            {
                source.UnlockBits(sourceData);
            }
        }

        /// <summary>The pixels of an area as ARGB values, row by row (8-bit indexed through the palette).</summary>
        private static int[] ReadArgb(Bitmap bitmap, Rectangle area)
        {
            int[] pixels = new int[area.Width * area.Height];
            bool indexed = bitmap.PixelFormat == PixelFormat.Format8bppIndexed;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, indexed ? PixelFormat.Format8bppIndexed : PixelFormat.Format32bppArgb);
            try
            {
                Color[] palette = indexed ? bitmap.Palette.Entries : null;
                unsafe
                {
                    for (int y = 0; y < area.Height; y++)
                    {
                        byte* row = (byte*)data.Scan0 + (long)(area.Y + y) * data.Stride + area.X * (indexed ? 1 : 4);
                        for (int x = 0; x < area.Width; x++)
                        {
                            pixels[y * area.Width + x] = indexed
                                ? (row[x] < palette.Length ? palette[row[x]].ToArgb() : Color.FromArgb(row[x], row[x], row[x]).ToArgb())
                                : ((int*)row)[x];
                        }
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return pixels;
        }

        /// <summary>Writes ARGB values into an area (as gray luminance into an 8-bit indexed bitmap).</summary>
        private static void WriteArgb(Bitmap bitmap, Rectangle area, int[] pixels)
        {
            bool indexed = bitmap.PixelFormat == PixelFormat.Format8bppIndexed;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, indexed ? PixelFormat.Format8bppIndexed : PixelFormat.Format32bppArgb);
            try
            {
                unsafe
                {
                    for (int y = 0; y < area.Height; y++)
                    {
                        byte* row = (byte*)data.Scan0 + (long)(area.Y + y) * data.Stride + area.X * (indexed ? 1 : 4);
                        for (int x = 0; x < area.Width; x++)
                        {
                            int argb = pixels[y * area.Width + x];
                            if (indexed)
                            {
                                int r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
                                row[x] = (byte)((r * 299 + g * 587 + b * 114 + 500) / 1000);
                            }
                            else
                            {
                                ((int*)row)[x] = argb;
                            }
                        }
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
