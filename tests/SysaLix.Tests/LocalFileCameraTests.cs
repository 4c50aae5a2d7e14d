/*
 * Checks a camera that serves the image files of a folder. Each test gets its own temporary folder
 * holding a red 40×30 PNG, a blue BMP and a text file; `Dispose` deletes it. A frame is readied by
 * a soft or hard trigger and then taken with `FetchImage`, and the frames cycle through the
 * images.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Camera.Default;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// xUnit calls `Dispose` after each test on its own instance, so every test gets a fresh
    /// folder.
    /// </summary>
    public class LocalFileCameraTests : IDisposable
    {
        private readonly string _dir;

        public LocalFileCameraTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "LocalFileCameraTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            SaveImage(Path.Combine(_dir, "a.png"), Color.Red, ImageFormat.Png);
            SaveImage(Path.Combine(_dir, "b.bmp"), Color.Blue, ImageFormat.Bmp);
            // A non-image file: the red, blue, red cycle at 467–469 shows that only the two images
            // are served.
            File.WriteAllText(Path.Combine(_dir, "notes.txt"), "not an image");
        }

        public void Dispose()
        {
            // `true` deletes the folder with its files.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void GivesTheImagesOfItsFolderInTurnOnePerTrigger()
        {
            var camera = new LocalFileCamera { Id = "Local0", BaseDir = _dir };
            // `Capture` reads `FetchTimeoutInMs` as its fetch timeout.
            camera.Config = new CameraConfig { TriggerInfo = new Trigger { IsHardTrigger = false, FetchTimeoutInMs = 500 } };

            var init = camera.Init();
            Assert.True(init.Success, init.Message);
            // 40 by 30 is the size `SaveImage` draws.
            Assert.Equal(40, camera.Width);
            Assert.Equal(30, camera.Height);

            // As CameraCaptureImageMgr fetches with a soft trigger: trigger, then fetch.
            Assert.Equal(Color.Red.ToArgb(), Capture(camera).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Capture(camera).ToArgb());
            // The third capture is red again, so the camera wraps round to the first image.
            Assert.Equal(Color.Red.ToArgb(), Capture(camera).ToArgb());
        }

        [Fact]
        public void FetchWithoutTriggerTimesOut()
        {
            var camera = new LocalFileCamera { Id = "Local0", BaseDir = _dir };
            Assert.True(camera.Init().Success);

            // With no trigger, the 50 ms fetch fails and yields no data.
            var result = camera.FetchImage(50);

            Assert.False(result.Success);
            Assert.Null(result.Data);

            // A signal on the trigger line readies the next frame.
            camera.HardTrigger();
            // The result is still red, so the failed fetch did not move on to the next file.
            using (var bitmap = camera.FetchImage(50).Data)
            {
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
            }
        }

        [Fact]
        public void InitFailsOnAFolderWithoutImages()
        {
            // The folder does not exist.
            var camera = new LocalFileCamera { BaseDir = Path.Combine(_dir, "missing") };

            Assert.False(camera.Init().Success);
        }

        [Fact]
        public void GivesAGrayPngAsAn8BitGrayImage()
        {
            // Mono loads a gray PNG as 32 bpp, as it loads this one.
            using (var gray = new Bitmap(40, 30, PixelFormat.Format32bppArgb))
            {
                using (var graphics = Graphics.FromImage(gray))
                {
                    graphics.Clear(Color.Gray);
                }
                // Overwrites `a.png` with a 32 bpp gray image of the same size.
                gray.Save(Path.Combine(_dir, "a.png"), ImageFormat.Png);
            }
            var camera = new LocalFileCamera { Id = "Local0", BaseDir = _dir };
            Assert.True(camera.Init().Success);

            camera.SoftTrigger();
            using (var bitmap = camera.FetchImage(500).Data)
            {
                // The camera returns it as 8 bpp indexed, and the sampled pixel keeps the gray
                // value.
                Assert.Equal(PixelFormat.Format8bppIndexed, bitmap.PixelFormat);
                Assert.Equal(Color.Gray.ToArgb(), bitmap.GetPixel(20, 15).ToArgb());
            }
        }

        private static Color Capture(ICamera camera)
        {
            // Keeps each trigger-and-fetch pair together on one camera.
            lock (camera)
            {
                bool grabbed = false;
                camera.SoftTrigger();
                var result = camera.FetchImage((uint)camera.Config.TriggerInfo.FetchTimeoutInMs, () => grabbed = true);
                Assert.True(result.Success, result.Message);
                // The fetch must have called the callback, which sets `grabbed`.
                Assert.True(grabbed);
                using (var bitmap = result.Data)
                {
                    // `Color` is a value, so it stays usable after the bitmap is disposed.
                    return bitmap.GetPixel(20, 15);
                }
            }
        }

        private static void SaveImage(string fileName, Color color, ImageFormat format)
        {
            using (var bitmap = new Bitmap(40, 30, PixelFormat.Format24bppRgb))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(color);
                }
                bitmap.Save(fileName, format);
            }
        }
    }
}
