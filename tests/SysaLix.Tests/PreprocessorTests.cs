/*
 * Tests the plug-in's image preprocessors by running them on small 8-bit gray images drawn from
 * per-pixel functions, then reading each result back into a byte array indexed [x, y]. Every test
 * creates its steps through the Factory property, which loads the plug-ins through the
 * PluginManager singleton and returns its algorithm factory. The theory takes its rows from the
 * Cases table: it sets the listed inputs, runs the step over a region that covers the whole image
 * and applies the row's check. Other tests cover registration of every step, reference
 * subtraction, colour-to-gray conversion and a tool's preprocessing chain. One test writes an
 * override file into the shared category folder and restores the defaults in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.Plugin.AlgorithmTools.EVSAlogrithmTools;
using SysaLix.PluginCore.Plugin;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The preprocessors of the plug-in, reached as the program reaches them: PluginManager loads
    /// the plug-in from the program's folder and the factory creates each step by its code.
    /// </summary>
    [Collection("Plugin")]
    public class PreprocessorTests
    {
        /// <summary>
        /// Side of every square image in this file. The pattern functions and FullImageRegion
        /// depend on it, so changing it moves the pixels the checks read: Edge switches at column
        /// 20, and WhiteSquare spans 15..24.
        /// </summary>
        private const int Size = 40;

        internal static IAlgorithmControllerFactory Factory
        {
            get
            {
                // LoadPlugins runs on every access of Factory. The "Plugin" collection keeps the
                // tests that share this singleton from running in parallel with one another.
                PluginManager.Instance.LoadPlugins();
                return PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>();
            }
        }

        #region images

        /// <summary>
        /// Builds an 8-bit indexed image whose palette maps index i to (i,i,i), so each stored byte
        /// is its gray level. The value from value(x, y) is clamped to 0..255; for example, 270 is
        /// stored as 255. TemplateAndCorrectionToolTests also calls this with its own size.
        /// </summary>
        internal static Bitmap Gray(Func<int, int, int> value, int size = Size)
        {
            var bmp = new Bitmap(size, size, PixelFormat.Format8bppIndexed);
            ColorPalette palette = bmp.Palette;
            for (int i = 0; i < 256; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            bmp.Palette = palette;
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, size, size), ImageLockMode.WriteOnly, bmp.PixelFormat);
            // Row starts are Stride bytes apart. A row can be padded past the width, so the buffer
            // holds Stride×size bytes and pixel (x, y) goes to index y·Stride + x, leaving any
            // padding bytes at 0.
            var bytes = new byte[data.Stride * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    bytes[y * data.Stride + x] = (byte)Math.Max(0, Math.Min(255, value(x, y)));
                }
            }
            // The whole buffer is copied while the bits are locked, and UnlockBits then releases
            // them.
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// Builds a 24-bit image filled with one gray level. It serves Color2Gray, which only takes
        /// colour images.
        /// </summary>
        private static Bitmap Colour(int gray)
        {
            var colour = new Bitmap(Size, Size, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(colour))
            {
                g.Clear(Color.FromArgb(gray, gray, gray));
            }
            return colour;
        }

        /// <summary>
        /// Reverses Gray. It first requires that the output is still 8-bit indexed, copies the
        /// locked rows out, then drops the row padding. The returned bytes are palette indices, not
        /// palette colours.
        /// </summary>
        internal static byte[,] Read(Bitmap bmp)
        {
            Assert.Equal(PixelFormat.Format8bppIndexed, bmp.PixelFormat);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            var bytes = new byte[data.Stride * bmp.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            bmp.UnlockBits(data);
            var pixels = new byte[bmp.Width, bmp.Height];
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    pixels[x, y] = bytes[y * data.Stride + x];
                }
            }
            return pixels;
        }

        /// <summary>
        /// Brightness rises by 6 per column, from 0 at x = 0 to 234 at x = 39, and is the same on
        /// every row.
        /// </summary>
        private static int Ramp(int x, int y) => x * 6;

        private static int Edge(int x, int y) => x < Size / 2 ? 50 : 200;

        /// <summary>
        /// A 10×10 white square covering columns and rows 15..24, which is exactly 100 white pixels
        /// on black.
        /// </summary>
        private static int WhiteSquare(int x, int y) => x >= 15 && x < 25 && y >= 15 && y < 25 ? 255 : 0;

        /// <summary>A 3×3 white blob (9 px) at the top left and a 10×10 one (100 px) in the middle.</summary>
        private static int TwoBlobs(int x, int y) => (x >= 2 && x < 5 && y >= 2 && y < 5) || WhiteSquare(x, y) == 255 ? 255 : 0;

        /// <summary>
        /// A flat level of 100 with a lone 255 pixel at (10,10) and a lone 0 pixel at (30,30).
        /// </summary>
        private static int Spots(int x, int y) => x == 10 && y == 10 ? 255 : x == 30 && y == 30 ? 0 : 100;

        private static int CountWhite(byte[,] p) => p.Cast<byte>().Count(v => v == 255);

        #endregion

        /// <summary>Per code: the inputs to set, the image to make and the effect to check.</summary>
        private static readonly Dictionary<string, (Dictionary<string, object> Inputs, Func<int, int, int> Image, Action<byte[,]> Check)> Cases =
            new Dictionary<string, (Dictionary<string, object>, Func<int, int, int>, Action<byte[,]>)>
            {
                // Rows with null inputs run on the step's defaults, and most checks read row 5.
                // Here x = 10 gives Ramp 60, so 195 is expected. Gray2Mono below keeps 100..200
                // inclusive, which whitens columns 17..33 (values 102..198). GrayAdjusting caps at
                // 255.
                ["GrayInversion"] = (null, Ramp, p => Assert.All(Enumerable.Range(0, Size), x => Assert.Equal(255 - Ramp(x, 0), p[x, 5]))),
                ["Gray2Mono"] = (new Dictionary<string, object> { ["ThresholdType"] = 1, ["StartThreshold"] = 100, ["EndThreshold"] = 200 }, Ramp,
                    p => Assert.All(Enumerable.Range(0, Size), x => Assert.Equal(Ramp(x, 0) >= 100 && Ramp(x, 0) <= 200 ? 255 : 0, p[x, 5]))),
                ["GrayAdjusting"] = (new Dictionary<string, object> { ["AddBrightness"] = 20 }, Ramp,
                    p => Assert.All(Enumerable.Range(0, Size), x => Assert.Equal(Math.Min(255, Ramp(x, 0) + 20), p[x, 5]))),
                ["GammaCorrection"] = (new Dictionary<string, object> { ["Gamma"] = 2f }, Ramp,
                    p => Assert.InRange(p[20, 5], 54, 58)), // 255·(120/255)² = 56.5
                ["Expand"] = (null, WhiteSquare, p =>
                {
                    // More than the square's 100 white pixels means it grew. Columns 14 and 25 lie
                    // just outside each side of the square, so they only turn white if it grew by
                    // at least one pixel.
                    Assert.True(CountWhite(p) > 100, "the white square grows");
                    Assert.Equal(255, p[14, 20]);
                    Assert.Equal(255, p[25, 20]);
                }),
                ["Shrink"] = (null, WhiteSquare, p =>
                {
                    // Column 15 is the square's own edge, so shrinking must blacken it, while the
                    // centre (20,20) stays white.
                    Assert.True(CountWhite(p) < 100, "the white square shrinks");
                    Assert.Equal(0, p[15, 20]);
                    Assert.Equal(255, p[20, 20]);
                }),
                ["MaxValueFilter"] = (null, Spots, p => Assert.Equal(255, p[11, 10])),
                ["MinValueFilter"] = (null, Spots, p => Assert.Equal(0, p[31, 30])),
                ["Median"] = (null, Spots, p =>
                {
                    // Each lone spot is outvoted by its neighbours of 100, so the median filter
                    // turns both into 100.
                    Assert.Equal(100, p[10, 10]);
                    Assert.Equal(100, p[30, 30]);
                }),
                ["FastBlur"] = (null, Edge, p =>
                {
                    // Column 20 is the first column at 200, so a blur must leave it strictly
                    // between the two sides. Columns 5 and 35, far from the edge, must keep 50 and
                    // 200.
                    Assert.InRange(p[Size / 2, 5], 51, 199);
                    Assert.Equal(50, p[5, 5]);
                    Assert.Equal(200, p[35, 5]);
                }),
                ["GaussianBlur"] = (new Dictionary<string, object> { ["Intensity"] = 3f }, Edge, p =>
                {
                    // With Intensity 3, column 19 (the last column at 50) must be mixed, while
                    // column 2 stays 50.
                    Assert.InRange(p[Size / 2 - 1, 5], 51, 199);
                    Assert.Equal(50, p[2, 5]);
                }),
                ["Sobel"] = (null, Edge, p =>
                {
                    // A flat area has no gradient, so (5,5) must be 0. Depending on the kernel the
                    // edge can land on column 19 or 20, and either is accepted.
                    Assert.Equal(0, p[5, 5]);
                    Assert.True(p[Size / 2, 5] > 0 || p[Size / 2 - 1, 5] > 0, "the edge shows");
                }),
                ["FilterArea"] = (new Dictionary<string, object> { ["MinSize"] = 1, ["MaxSize"] = 50 }, TwoBlobs, p =>
                {
                    // Range 1..50 takes in the 9-pixel blob but not the 100-pixel square. The
                    // expected pixels show the blob cleared and the square left white.
                    Assert.Equal(0, p[3, 3]);
                    Assert.Equal(255, p[20, 20]);
                }),
                ["KeepArea"] = (new Dictionary<string, object> { ["MinSize"] = 50, ["MaxSize"] = 1000 }, TwoBlobs, p =>
                {
                    // Range 50..1000 takes in only the 100-pixel square. The same two pixels are
                    // checked as for FilterArea, now with the opposite range.
                    Assert.Equal(0, p[3, 3]);
                    Assert.Equal(255, p[20, 20]);
                }),
            };

        /// <summary>
        /// Each key of Cases becomes one theory row holding just the code string.
        /// </summary>
        public static IEnumerable<object[]> CaseCodes => Cases.Keys.Select(x => new object[] { x });

        [Theory]
        [MemberData(nameof(CaseCodes))]
        public void PreprocessorHasTheEffectItsDescriptionPromises(string code)
        {
            var testCase = Cases[code];
            IPreprocessor preprocessor = Factory.GetPreprocessor(code);
            Assert.NotNull(preprocessor);
            // A null Inputs becomes an empty loop, leaving the step on its defaults.
            foreach (var input in testCase.Inputs ?? new Dictionary<string, object>())
            {
                preprocessor.InputProperties[input.Key].Value = input.Value;
            }
            Bitmap image = Gray(testCase.Image);

            // FullImageRegion gives the 40×40 rectangle centred on the image.
            var result = preprocessor.Run(image, FullImageRegion());

            Assert.True(result.Success, result.Message);
            // Read asserts that the output is still 8-bit indexed before the row's check looks at
            // any pixel.
            testCase.Check(Read(result.Data));
        }

        [Fact]
        public void EveryPreprocessorIsRegisteredAndRunsWithItsDefaults()
        {
            List<PreprocessorInfo> infos = Factory.PreprocessorInfos.ToList();
            // Pins the number of registered steps at 39, so adding or removing a step means
            // changing this number.
            Assert.Equal(39, infos.Count);
            var failures = new List<string>();
            // Failures are collected rather than asserted one by one, so a single run lists every
            // failing code together with its message.
            foreach (PreprocessorInfo info in infos)
            {
                IPreprocessor preprocessor = Factory.GetPreprocessor(info.Code);
                Assert.Equal(info.Code, preprocessor.Code);
                // A step that compares against a reference gets the same Ramp image it is run on.
                if (preprocessor is IReferenceBasedPreprocessor referenceBased)
                {
                    referenceBased.ReferenceImage = Gray(Ramp);
                }
                if (info.Code == "ThreeDProjection")
                {
                    // Its default rows 100..200 lie outside the 40-row test image.
                    preprocessor.InputProperties["Top"].Value = 5;
                    preprocessor.InputProperties["Bottom"].Value = 30;
                }
                // Color2Gray takes colour images only.
                var result = preprocessor.Run(info.Code == "Color2Gray" ? Colour(90) : Gray(Ramp), FullImageRegion());
                if (!result.Success)
                {
                    failures.Add(info.Code + ": " + result.Message);
                }
            }
            // Checked once all 39 steps have run, so every message is shown together.
            Assert.Empty(failures);
        }

        [Fact]
        public void SubtractionOfTheReferenceLeavesOnlyTheDifference()
        {
            // The step is cast to IReferenceBasedPreprocessor to set the reference, then cast back
            // to IPreprocessor to run it.
            var subtraction = (IReferenceBasedPreprocessor)Factory.GetPreprocessor("Subtraction");
            subtraction.ReferenceImage = Gray(Edge);

            // The input matches the Edge reference except at (5,5), which is 250 instead of 50.
            var result = ((IPreprocessor)subtraction).Run(Gray((x, y) => x == 5 && y == 5 ? 250 : Edge(x, y)), FullImageRegion());

            Assert.True(result.Success, result.Message);
            byte[,] p = Read(result.Data);
            // Where input and reference match, the result is 0. At (5,5) it is 250 − 50 = 200.
            Assert.Equal(0, p[30, 30]);
            Assert.Equal(200, p[5, 5]);
        }

        [Fact]
        public void Color2GrayMakesAGrayImage()
        {
            // This overload of Run takes no region.
            var result = Factory.GetPreprocessor("Color2Gray").Run(Colour(90));

            Assert.True(result.Success, result.Message);
            // A uniform (90,90,90) image must come out as gray 90.
            Assert.Equal(90, Read(result.Data)[10, 10]);
        }

        [Fact]
        public void PreprocessorToolRunsItsChainBeforeItsWork()
        {
            IAlgorithmTool tool = Factory.GetAlgorithm("PreprocessorTool");
            // Inversion comes first and GrayAdjusting second. The second step is switched off on
            // the next line, so only the inversion should show in the result.
            tool.Preprocessors.AddPreprocessors(new[] { Factory.GetPreprocessor("GrayInversion"), Factory.GetPreprocessor("GrayAdjusting") });
            tool.Preprocessors.Processors[1].IsActive = false;
            tool.SetImage(Gray(Ramp));

            var result = tool.Run();

            Assert.True(result.Success, result.Message);
            // The check reads the tool's Image, not the input. Column 7 has Ramp 42, so it must
            // read 213 on any row.
            Assert.Equal(255 - Ramp(7, 0), Read(tool.Image)[7, 3]);
        }

        [Fact]
        public void PreprocessorJsonHidesAndRenamesAndSkipsUnknownCodes()
        {
            // The file goes into the category folder, which is created first in case it does not
            // exist yet.
            string file = Path.Combine(AlgorithmToolConstants.AlgorithmCategoryFolder, "Preprocessor.json");
            Directory.CreateDirectory(AlgorithmToolConstants.AlgorithmCategoryFolder);
            // The file hides GrayInversion, renames Sobel and gives it sequence 1, and lists a
            // code that names no step.
            File.WriteAllText(file, @"[
  { ""Code"": ""GrayInversion"", ""Name"": ""灰度反相"", ""Description"": ""反相"", ""Visible"": false, ""Sequence"": 5 },
  { ""Code"": ""Sobel"", ""Name"": ""Sobel边缘"", ""Description"": ""边缘"", ""Visible"": true, ""Sequence"": 1 },
  { ""Code"": ""NoSuchStep"", ""Name"": ""不存在"", ""Description"": """", ""Visible"": true, ""Sequence"": 1 }
]", Encoding.UTF8);
            try
            {
                // Reading Factory loads the plug-ins before the controller is initialised.
                Assert.NotNull(Factory);
                // The checks below expect Init on a new controller to apply the file to the infos
                // the shared factory returns.
                Assert.True(new EVSAlogorithmToolController().Init());

                List<PreprocessorInfo> infos = Factory.PreprocessorInfos.ToList();
                Assert.False(infos.Single(x => x.Code == "GrayInversion").Visible);
                Assert.Equal("Sobel边缘", infos.Single(x => x.Code == "Sobel").Name);
                Assert.Equal(1, infos.Single(x => x.Code == "Sobel").Sequence);
                // The unknown code must be dropped. Median, which the file does not mention, must
                // keep its default visibility.
                Assert.DoesNotContain(infos, x => x.Code == "NoSuchStep");
                Assert.True(infos.Single(x => x.Code == "Median").Visible);
            }
            finally
            {
                // This cleanup runs even when an assertion fails. Deleting the file and running
                // Init again restores the default infos for the other tests in the collection.
                File.Delete(file);
                new EVSAlogorithmToolController().Init();
            }
            // Confirms after the reset that the file's hiding of GrayInversion no longer applies.
            Assert.True(Factory.PreprocessorInfos.Single(x => x.Code == "GrayInversion").Visible);
        }

        /// <summary>
        /// The rectangle's Location is its centre, so centring it at (20,20) with size 40×40 covers
        /// the whole test image.
        /// </summary>
        private static DetectionRegion FullImageRegion()
        {
            return new DetectionRegion
            {
                Region = new SetRectRoi { Location = new PointF(Size / 2f, Size / 2f), Width = Size, Height = Size },
            };
        }
    }
}
