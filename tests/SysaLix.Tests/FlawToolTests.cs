/*
 * Each test adds a flaw tool by its code and runs it on a grayscale image drawn from a function of
 * (x, y). It then checks the Count output, and the centres of the shapes the tool hands out,
 * against where the flaw was drawn. The same tool is then run on the image without the flaw and
 * checked with OkWithALimit. Add and the single-argument Run belong to GraspToolTests: they set
 * the tool's regions in order and require a successful run. OkWithALimit changes the tool's Count
 * limit, so it is called only after the other checks on that tool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using Xunit;
using static SysaLix.Tests.BlobToolTests;
using static SysaLix.Tests.GraspToolTests;
using static SysaLix.Tests.MeasurementToolTests;

namespace SysaLix.Tests
{
    /// <summary>
    /// The stain and flaw tools of the plug-in, created by the factory by their code and run on
    /// images drawn here: each finds the flaw where it was drawn and nothing on the same image
    /// without it. DetailComparison also gives its message when the reference image is missing.
    /// </summary>
    [Collection("Plugin")]
    public class FlawToolTests
    {
        /// <summary>The centres of the shapes the tool handed out.</summary>
        private static PointF[] Found(IAlgorithmTool tool) =>
            ((ICanvasToolRequired)tool).OutputRoiData.OfType<RenderShape>().Select(s => s.Location).ToArray();

        /// <summary>
        /// Callers pass the boxed value through Convert.ToInt32, so any numeric type the tool
        /// stores reads the same.
        /// </summary>
        private static object Count(IAlgorithmTool tool) => tool.OutputProperties["Count"].Value;

        /// <summary>Whether the tool judges its part OK with the limit 瑕疵数 上限 0 set on its Count.</summary>
        private static bool OkWithALimit(IAlgorithmTool tool)
        {
            // Writing HighLimit changes the tool's own output property, so any later check of the
            // same tool sees the limit of 0 too.
            tool.OutputProperties["Count"].HighLimit = 0;
            return !tool.IsNg;
        }

        /// <summary>
        /// Each axis is checked on its own, so the accepted area is a square of side 2 × tolerance,
        /// not a circle. With the default 3, an expected (22, 14) accepts a found (24.9, 11.5).
        /// </summary>
        private static void Near(PointF expected, PointF actual, float tolerance = 3)
        {
            Assert.True(Math.Abs(expected.X - actual.X) <= tolerance && Math.Abs(expected.Y - actual.Y) <= tolerance,
                $"expected near {expected}, found {actual}");
        }

        /// <summary>
        /// A uniform gray of 100 with nothing to find; it serves as the flawless image for the
        /// stain and scratch tools.
        /// </summary>
        private static readonly Func<int, int, int> Plain = (x, y) => 100;

        #region Stains

        [Fact]
        public void TotalStainAreaFindsADarkStain()
        {
            var inputs = new Dictionary<string, object> { ["MinSize"] = 5 };
            IAlgorithmTool tool = Run("TotalStainArea", PreprocessorTests.Gray((x, y) => Box(20, 12, 25, 17)(x, y) ? 40 : 100), inputs, Whole);

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            Assert.InRange(Output(tool, "Size"), 16, 36);
            // Single also asserts that the tool handed out exactly one RenderShape.
            Near(new PointF(22, 14), Found(tool).Single());
            Assert.True(OkWithALimit(Run("TotalStainArea", PreprocessorTests.Gray(Plain), inputs, Whole)));
        }

        [Fact]
        public void EachStainFindsABrightStain()
        {
            var inputs = new Dictionary<string, object> { ["MinSize"] = 5 };
            IAlgorithmTool tool = Run("EachStain", PreprocessorTests.Gray((x, y) => Box(10, 24, 15, 29)(x, y) ? 170 : 100), inputs, Whole);

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            Near(new PointF(12, 26), Found(tool).Single());
            Assert.True(OkWithALimit(Run("EachStain", PreprocessorTests.Gray(Plain), inputs, Whole)));
        }

        [Fact]
        public void ContrastWithBackgroundFindsASpotBrighterThanTheBackground()
        {
            var inputs = new Dictionary<string, object>();
            IAlgorithmTool tool = Run("ContrastWithBackground", PreprocessorTests.Gray((x, y) => Box(25, 8, 30, 13)(x, y) ? 180 : 100), inputs, Whole, Whole);

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            // The spot is checked against the last shape handed out rather than a single one, so
            // shapes before it are allowed.
            Near(new PointF(27, 10), Found(tool).Last());
            Assert.True(OkWithALimit(Run("ContrastWithBackground", PreprocessorTests.Gray(Plain), inputs, Whole, Whole)));
        }

        [Fact]
        public void DetectFlawWithRepeatPatternFindsTheBrokenCopy()
        {
            // Squares of 5 px every 10 px; the one at (50, 20) is missing in the broken image.
            Func<int, int, int> pattern = (x, y) => x % 10 < 5 && y % 10 < 5 ? 120 : 40;
            var inputs = new Dictionary<string, object> { ["MinSize"] = 10, ["AccelerateDegree"] = 0 };
            SetRectRoi region = Rect(50, 50, 90, 90);
            // Box(50, 20, 55, 25) paints that square with the background value 40. The expected
            // centre (52, 22) is therefore the middle of the square's pattern pixels 50..54 on x
            // and 20..24 on y.
            IAlgorithmTool tool = Run("DetectFlawWithRepeatPattern", PreprocessorTests.Gray((x, y) => Box(50, 20, 55, 25)(x, y) ? 40 : pattern(x, y), 100), inputs, region, region);

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            Near(new PointF(52, 22), Found(tool).Single());
            Assert.True(OkWithALimit(Run("DetectFlawWithRepeatPattern", PreprocessorTests.Gray(pattern, 100), inputs, region, region)));
        }

        [Fact]
        public void FindScratchFindsADiagonalScratch()
        {
            var inputs = new Dictionary<string, object> { ["MinSize"] = 10, ["ProbeLength"] = 20 };
            // The scratch runs along x = y from 8 to 31, so its middle is (19.5, 19.5), which is
            // within 3 of the expected (20, 20).
            IAlgorithmTool tool = Run("FindScratch", PreprocessorTests.Gray((x, y) => x == y && x >= 8 && x < 32 ? 170 : 100), inputs, Rect(20, 20, 40, 40));

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            Near(new PointF(20, 20), Found(tool).Single());
            Assert.True(OkWithALimit(Run("FindScratch", PreprocessorTests.Gray(Plain), inputs, Rect(20, 20, 40, 40))));
        }

        #endregion

        #region Borders

        [Fact]
        public void FlawOnCurveFindsABurrOnTheGraspedEdge()
        {
            // Dark left of x = 22, bright right of it; the burr juts 4 px into the dark side.
            Func<int, int, int> edge = (x, y) => x < 22 ? 30 : 220;
            var line = new GraspLineRoi { Location = new PointF(20, 20), Width = 30, Height = 30 };
            // Add requires the grasp line first and the plain region second, each matching the
            // kind of region the tool starts with. GraspToolTests.Run then asserts that the run
            // succeeded.
            IAlgorithmTool tool = GraspToolTests.Run(Add("FlawOnCurve", PreprocessorTests.Gray((x, y) => Box(18, 18, 22, 22)(x, y) ? 220 : edge(x, y)), line, Rect(20, 20, 40, 40)));

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            Near(new PointF(20, 19.5f), Found(tool).Single());
            Assert.True(OkWithALimit(GraspToolTests.Run(Add("FlawOnCurve", PreprocessorTests.Gray(edge), line, Rect(20, 20, 40, 40)))));
        }

        [Fact]
        public void FlawOnLineFindsABurrOnTheGraspedLine()
        {
            // Dark left of x = 22, bright right of it; the burr juts 4 px into the dark side.
            Func<int, int, int> edge = (x, y) => x < 22 ? 30 : 220;
            var line = new GraspLineRoi { Location = new PointF(20, 20), Width = 30, Height = 30 };
            var none = new Dictionary<string, object>();
            IAlgorithmTool tool = Run(Add("FlawOnLine", PreprocessorTests.Gray((x, y) => Box(18, 18, 22, 22)(x, y) ? 220 : edge(x, y)), line, Rect(20, 20, 40, 40)), none);

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            Near(new PointF(20, 19.5f), Found(tool).Single());
            Assert.True(OkWithALimit(Run(Add("FlawOnLine", PreprocessorTests.Gray(edge), line, Rect(20, 20, 40, 40)), none)));
        }

        [Fact]
        public void FlawOnPathFindsABurrOnTheTracedBorder()
        {
            // A bright disc of radius 12 at (20, 20), its border traced from a circle of radius 8;
            // the burr juts 4 px out of its right side.
            Func<int, int, int> disc = (x, y) => Disc(20, 20, 12)(x, y) ? 220 : 30;
            // Thirty-six points, one every π/18 rad (10°), lie on a circle of radius 8 about (20,
            // 20). The disc's actual border is 4 px further out.
            var path = new SetPolygonRoi { Points = Enumerable.Range(0, 36).Select(i => new PointF(20 + 8 * (float)Math.Cos(i * Math.PI / 18), 20 + 8 * (float)Math.Sin(i * Math.PI / 18))).ToArray() };
            var inputs = new Dictionary<string, object> { ["RedetectBorder"] = true };
            IAlgorithmTool tool = Run(Add("FlawOnPath", PreprocessorTests.Gray((x, y) => Box(30, 18, 36, 22)(x, y) ? 220 : disc(x, y)), path, Rect(20, 20, 40, 40)), inputs);

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            // On the row y = 20 the disc reaches x = 32 and the burr reaches 36, so the jutting
            // part is centred near x = 34.
            Near(new PointF(34, 20), Found(tool).Single());
            Assert.True(OkWithALimit(Run(Add("FlawOnPath", PreprocessorTests.Gray(disc), path, Rect(20, 20, 40, 40)), inputs)));
        }

        [Fact]
        public void FlawOnRingFindsADentInsideTheCircle()
        {
            // A bright disc of radius 18.5 (smooth edge) at (30, 30) with a dark dent 5 px deep at
            // its right, found inside the circle (圆内, 0) and not outside it (圆外, 1).
            Func<int, int, int> disc = (x, y) => 30 + (int)(190 * Math.Max(0, Math.Min(1, 18.5 - Math.Sqrt((x - 30) * (x - 30) + (y - 30) * (y - 30)))));
            // The disc is 220 for r ≤ 17.5 and 30 for r ≥ 18.5, with a ramp between them: r = 18
            // gives 30 + 190 × 0.5 = 125.
            Bitmap dent = PreprocessorTests.Gray((x, y) => Box(44, 28, 60, 33)(x, y) ? 30 : disc(x, y), 60);
            var ring = new GraspCircleRoi { Location = new PointF(30, 30), InnerRadius = 8, OuterRadius = 26 };
            var inside = new Dictionary<string, object>();
            IAlgorithmTool tool = Run(Add("FlawOnRing", dent, ring), inside);

            Assert.Equal(1, Convert.ToInt32(Count(tool)));
            // The first shape is the dent; the last one must lie within 1 px of the ring's centre
            // (30, 30).
            Near(new PointF(46, 30), Found(tool).First());
            Near(new PointF(30, 30), Found(tool).Last(), 1);
            // FlawPositionType 1 looks outside the circle, where there is no dent, so the same
            // dented image must pass.
            Assert.True(OkWithALimit(Run(Add("FlawOnRing", dent, ring), new Dictionary<string, object> { ["FlawPositionType"] = 1 })));
            Assert.True(OkWithALimit(Run(Add("FlawOnRing", PreprocessorTests.Gray(disc, 60), ring), inside)));
        }

        #endregion

        #region Detail comparison

        [Fact]
        public void DetailComparisonFindsTheDetailThatDiffersFromTheReference()
        {
            // Four dark 6×6 squares; the current image lacks the one at the bottom right.
            Func<int, int, int> reference = (x, y) => x % 18 >= 8 && x % 18 < 14 && y % 18 >= 8 && y % 18 < 14 ? 40 : 150;
            // Pixels with both x and y at least 26 become plain 150. This erases the square whose
            // pixels are 26..31 on both axes, centred at (28.5, 28.5).
            IAlgorithmTool tool = Add("DetailComparison", PreprocessorTests.Gray((x, y) => x >= 26 && y >= 26 ? 150 : reference(x, y)), Whole);
            tool.DetectionReferenceImage = new ReferenceImage { BitmapImage = PreprocessorTests.Gray(reference) };

            Assert.True(tool.Run(true).Success);
            // Every shape must lie within 10 of the missing square. The nearest shared square,
            // centred at (10.5, 28.5), is 18 away on x, so no shape may mark it.
            Assert.All(Found(tool), f => Near(new PointF(28, 28), f, 10));
            // The test reads Flaws as ';'-separated entries whose first two comma fields are x and
            // y, and checks only the last entry.
            string[] worst = tool.OutputProperties["Flaws"].Value.ToString().Split(';').Last().Split(',');
            Near(new PointF(28, 28), new PointF(float.Parse(worst[0]), float.Parse(worst[1])), 4);

            // After the current image is replaced by the reference itself, nothing differs, so the
            // Count limit of 0 must hold.
            tool.SetImage(PreprocessorTests.Gray(reference));
            Assert.True(tool.Run(true).Success);
            Assert.True(OkWithALimit(tool));
        }

        [Fact]
        public void DetailComparisonWithoutReferenceImageSaysSo()
        {
            // No DetectionReferenceImage is set, so the run must fail with exactly this message,
            // which is compared verbatim.
            var result = Add("DetailComparison", PreprocessorTests.Gray(Plain), Whole).Run(true);

            Assert.False(result.Success);
            Assert.Equal("缺少基准图像", result.Message);
        }

        #endregion
    }
}
