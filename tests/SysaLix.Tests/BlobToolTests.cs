/*
 * Tests the plug-in's cluster, count, presence, area and shape tools on small gray or colour
 * images drawn here. Scene, Disc, Box, Rect, Output, Add and Ng come from the two static imports.
 * Box(x1, y1, x2, y2) covers x1 ≤ x < x2 and y1 ≤ y < y2, which the pixel counts below bear out:
 * Box(12, 14, 18, 19) has 6 × 5 = 30 pixels. Each test adds a tool with its regions through Add,
 * sets inputs through Run and then reads outputs. Ng is given the expected NG message, the tool
 * code, the image and the regions. Rect regions are given by their centre, width and height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using Xunit;
using static SysaLix.Tests.GraspToolTests;
using static SysaLix.Tests.MeasurementToolTests;

namespace SysaLix.Tests
{
    /// <summary>
    /// The cluster, count, presence, area and shape tools of the plug-in, created by the factory by
    /// their code and run on images drawn here, grouped by category; each category also
    /// gives its NG message for a harmless mistake.
    /// </summary>
    [Collection("Plugin")]
    public class BlobToolTests
    {
        /// <summary>
        /// The shading tests assert these levels back exactly, so changing either changes the
        /// expected grays and their difference.
        /// </summary>
        private const int Bright = 220;
        private const int Dark = 30;

        /// <summary>40×40, dark where any shape lies, bright elsewhere (the other way round from Scene).</summary>
        private static Bitmap Holes(params Func<int, int, bool>[] shapes) => PreprocessorTests.Gray((x, y) => shapes.Any(s => s(x, y)) ? Dark : Bright);

        /// <summary>A 24-bit black image with the rectangle painted in colour.</summary>
        private static Bitmap Painted(Color colour, Rectangle rectangle)
        {
            // The image is 24-bit so the colour tools see true RGB; the black background has none
            // of the painted colour.
            var bmp = new Bitmap(40, 40, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                using (var brush = new SolidBrush(colour))
                {
                    g.FillRectangle(brush, rectangle);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Centred at (20, 20) and 36 wide and high, this region spans 2 to 38 in x and y, leaving
        /// a two-pixel border of the 40×40 images.
        /// </summary>
        internal static SetRectRoi Whole => Rect(20, 20, 36, 36);

        /// <summary>The tool with its regions, image and these inputs, run; it must succeed.</summary>
        internal static IAlgorithmTool Run(string code, Bitmap image, Dictionary<string, object> inputs, params IRoiData[] rois) => Run(Add(code, image, rois), inputs);

        /// <summary>The tool with these inputs, run; it must succeed.</summary>
        internal static IAlgorithmTool Run(IAlgorithmTool tool, Dictionary<string, object> inputs)
        {
            // Null inputs run the loop over an empty dictionary, so the tool keeps its defaults.
            foreach (var input in inputs ?? new Dictionary<string, object>())
            {
                tool.InputProperties[input.Key].Value = input.Value;
            }
            // The name must be qualified: inside this class, Run finds this class's overloads
            // first, and none of them takes the tool alone.
            return GraspToolTests.Run(tool);
        }

        #region Position and angle

        [Fact]
        public void ClusterGivesTheCentreOfABrightDisc()
        {
            // Scene draws the disc bright on dark; the precision 1 compares the centres rounded to
            // one decimal place.
            IAlgorithmTool tool = Run("Cluster", Scene(Disc(22, 17, 6)), null, Whole);

            Assert.Equal(22, Output(tool, "Center_X"), 1);
            Assert.Equal(17, Output(tool, "Center_Y"), 1);
        }

        [Fact]
        public void DarkOrBrightClusterGivesTheCentreOfADarkDiscAgainstTheMeanGray()
        {
            // The dark disc of radius 5 at (15, 24) is accepted with its centre found up to one
            // pixel lower in x and y.
            IAlgorithmTool tool = Run("DarkOrBrightCluster", Holes(Disc(15, 24, 5)), null, Whole);

            Assert.InRange(Output(tool, "Center_X"), 14, 15);
            Assert.InRange(Output(tool, "Center_Y"), 23, 24);
        }

        [Fact]
        public void Distance4ClustersMeasuresBetweenTheDiscCentres()
        {
            // Each region is centred on one disc, so the distance is between (10, 10) and (28,
            // 30): √(18² + 20²) = √724 ≈ 26.9.
            IAlgorithmTool tool = GraspToolTests.Run(Add("Distance4Clusters", Scene(Disc(10, 10, 4), Disc(28, 30, 4)),
                Rect(10, 10, 16, 16), Rect(28, 30, 16, 16)));

            Assert.Equal(Math.Sqrt(18 * 18 + 20 * 20), Output(tool, "Distance"), 1);
        }

        [Fact]
        public void DarkOrBrightClusterOnAFlatImageGivesItsNgMessage()
        {
            // A Scene with no shapes is flat, so no pixel differs from the mean gray.
            Ng("没有检测到比背景亮或暗的区域", "DarkOrBrightCluster", Scene(), Whole);
        }

        #endregion

        #region Count

        [Fact]
        public void CountByClusterCountsThreeBrightDiscs()
        {
            // Three bright discs of radius 4 lie far enough apart to stay separate clusters.
            IAlgorithmTool tool = Run("CountByCluster", Scene(Disc(8, 8, 4), Disc(30, 10, 4), Disc(20, 30, 4)), null, Whole);

            Assert.Equal(3, Output(tool, "Count"));
            // A part with none is NG under 块状物体个数 下限 1.
            IAlgorithmTool empty = Run("CountByCluster", Scene(), null, Whole);
            // The limit is set after the run, and IsNg is read afterwards, so the limit applies to
            // the count of 0 already produced.
            empty.OutputProperties["Count"].LowerLimit = 1;
            Assert.True(empty.IsNg);
        }

        [Fact]
        public void CountByDarkOrBrightClusterCountsThreeDarkDiscs()
        {
            // DetectType 1 is the value these tests pair with the dark shapes of Holes.
            IAlgorithmTool tool = Run("CountByDarkOrBrightCluster", Holes(Disc(8, 8, 4), Disc(30, 10, 4), Disc(20, 30, 4)),
                new Dictionary<string, object> { ["DetectType"] = 1 }, Whole);

            Assert.Equal(3, Output(tool, "Count"));
        }

        [Fact]
        public void CountByEdgeCountsTheRisingEdgesOfThreeStripes()
        {
            // The stripes are 4 pixels wide, at x 6, 16 and 26. The region, centred at (20, 20)
            // and 36 by 20, spans x 2 to 38 and y 10 to 30, so it crosses each stripe once. Each
            // stripe gives one dark-to-bright edge, three in all.
            IAlgorithmTool tool = Run("CountByEdge", Scene(Box(6, 0, 10, 40), Box(16, 0, 20, 40), Box(26, 0, 30, 40)),
                new Dictionary<string, object> { ["ScanType"] = 1, ["ScanDirection"] = 3, ["DenoiseWidth"] = 2 }, Rect(20, 20, 36, 20));

            Assert.Equal(3, Output(tool, "Count"));
        }

        [Fact]
        public void CountByClusterWithoutAnImageGivesItsNgMessage()
        {
            // A null image must give the NG message rather than an exception.
            Ng("图像为空或格式不支持", "CountByCluster", null, Whole);
        }

        #endregion

        #region Presence

        [Fact]
        public void ShadingSimpleComparesTheWorkpieceWithTheBackground()
        {
            // The first region lies inside the bright box, which spans 10 to 30. The second spans
            // 2 to 8 in x and 32 to 38 in y, off the box, so the grays are exactly Bright and
            // Dark.
            IAlgorithmTool tool = GraspToolTests.Run(Add("ShadingSimple", Scene(Box(10, 10, 30, 30)), Rect(20, 20, 10, 10), Rect(5, 35, 6, 6)));

            Assert.Equal(Bright, Output(tool, "WorkpieceGray"));
            Assert.Equal(Dark, Output(tool, "BackgroundGray"));
            Assert.Equal(Bright - Dark, Output(tool, "AverageGrayDifference"));
        }

        [Fact]
        public void EnhancedShadingSimpleSplitsTheWorkpieceIntoForegroundAndBackground()
        {
            // Above y = 30 the image is 100 left of x = 20 and 200 right of it; from y = 30 down
            // it is 50.
            Bitmap image = PreprocessorTests.Gray((x, y) => y >= 30 ? 50 : x < 20 ? 100 : 200);

            // The workpiece region spans x 10 to 30 and y 5 to 25, half 100 and half 200, giving a
            // mean of 150. The background region spans y 32 to 38, where all pixels are 50.
            IAlgorithmTool tool = GraspToolTests.Run(Add("EnhancedShadingSimple", image, Rect(20, 15, 20, 20), Rect(20, 35, 20, 6)));

            Assert.Equal(150, Output(tool, "WorkpieceAverageGray"));
            Assert.Equal(100, Output(tool, "WorkpieceForegroundGray"));
            Assert.Equal(200, Output(tool, "WorkpieceBackgroundGray"));
            Assert.Equal(50, Output(tool, "BackgroundGray"));
        }

        [Fact]
        public void ColorSpecificAreaGivesTheAreaPaintedInTheColour()
        {
            // The red patch is 10 × 8 = 80 pixels.
            IAlgorithmTool tool = Run("ColorSpecificArea", Painted(Color.Red, new Rectangle(12, 15, 10, 8)),
                new Dictionary<string, object> { ["Threshold"] = 50 }, Whole);

            Assert.Equal(80, Output(tool, "Area"));
            // With nothing in the colour, the area is 0 and a part is NG under 面积 下限 1.
            tool.SetImage(Painted(Color.Red, Rectangle.Empty));
            GraspToolTests.Run(tool);
            tool.OutputProperties["Area"].LowerLimit = 1;
            Assert.True(tool.IsNg);
        }

        [Fact]
        public void ColorSpecificAreaWithRedPickedGivesTheRedAreaOnly()
        {
            // The red patch is 10 × 8 = 80 pixels. The lime and orange patches are added to show
            // that other colours are left out, even orange, whose red channel is also full.
            Bitmap image = Painted(Color.Red, new Rectangle(4, 4, 10, 8));
            using (Graphics g = Graphics.FromImage(image))
            {
                g.FillRectangle(Brushes.Lime, 20, 4, 10, 6);
                g.FillRectangle(Brushes.Orange, 4, 20, 12, 10);
            }
            IAlgorithmTool tool = Add("ColorSpecificArea", image, Whole);
            // As 拾取点颜色 sets it: colour binarisation around the red clicked on.
            tool.ColorPickUpInfo = new ColorPickUpInfo { ProcessType = 1, PickUpPointRGB = Color.Red, Sensitivity = 0.2f };

            // The tool is run directly here, with no inputs, so the colour picked up is what
            // selects the pixels.
            Assert.Equal(80, Output(GraspToolTests.Run(tool), "Area"));
        }

        [Fact]
        public void BlackWhiteSpecificAreaGivesTheAreaOfADarkSquareAfterTheAutomaticThreshold()
        {
            // The dark box is 6 × 5 = 30 pixels in one region.
            IAlgorithmTool tool = Run("BlackWhiteSpecificArea", Holes(Box(12, 14, 18, 19)), new Dictionary<string, object> { ["DetectType"] = 1 }, Whole);

            Assert.Equal(30, Output(tool, "Area"));
            Assert.Equal(1, Output(tool, "Count"));
        }

        [Fact]
        public void BlackAndWhiteAreaRoundnessOfASquareIsBelowADiscs()
        {
            // Each call creates, runs and reads a fresh tool on the given image.
            Func<Bitmap, double> roundness = image => Output(Run("BlackAndWhiteAreaRoundness", image, null, Whole), "BiggestAreaRoundness");

            double disc = roundness(Scene(Disc(20, 20, 8)));
            // The square is 14 × 14, against the disc of radius 8.
            double square = roundness(Scene(Box(12, 12, 26, 26)));

            Assert.InRange(disc, 0.85, 1);
            // The square must be at least 0.05 below the disc; the message shows both values when
            // it is not.
            Assert.True(square < disc - 0.05, $"square {square}, disc {disc}");
        }

        [Fact]
        public void ColorComponentSimpleGivesTheColourOfThePaintedPatch()
        {
            // A 12 × 12 patch of (200, 100, 50) on black; the exact channel values are expected
            // back.
            IAlgorithmTool tool = Run("ColorComponentSimple", Painted(Color.FromArgb(200, 100, 50), new Rectangle(10, 10, 12, 12)),
                new Dictionary<string, object> { ["Threshold"] = 30 }, Whole);

            Assert.Equal(new[] { 200.0, 100, 50 }, new[] { Output(tool, "R"), Output(tool, "G"), Output(tool, "B") });
        }

        [Fact]
        public void ShadingSimpleWithAnEmptyBackgroundRegionGivesItsNgMessage()
        {
            // A region of zero width and height holds no pixels, which must give this NG message.
            Ng("获取背景区域平均灰度值失败：区域内没有像素", "ShadingSimple", Scene(), Rect(20, 20, 10, 10), Rect(5, 5, 0, 0));
        }

        #endregion

        #region Stain and shape

        [Fact]
        public void BlackAndWhiteAreaGivesADarkAreasPixelCount()
        {
            // The dark box is 7 × 6 = 42 pixels; MinSize 1 keeps any region.
            IAlgorithmTool tool = Run("BlackAndWhiteArea", Holes(Box(9, 20, 16, 26)),
                new Dictionary<string, object> { ["DetectType"] = 1, ["MinSize"] = 1 }, Whole);

            Assert.Equal(42, Output(tool, "Size"));
            // Areas reads as left 9, top 20, width 7, height 6 and the 42 pixels of the box.
            Assert.Equal("9,20,7,6,42", tool.OutputProperties["Areas"].Value);
        }

        [Fact]
        public void DetectAreaWithBoardGivesTheAreaInsideTheBorder()
        {
            // The bright box is 20 × 16 = 320 pixels.
            IAlgorithmTool tool = Run("DetectAreaWithBoard", Scene(Box(10, 12, 30, 28)), null, Whole);

            Assert.Equal(320, Output(tool, "AreaSize"));
            Assert.Equal(20, Output(tool, "AreaWidth"));
            Assert.Equal(16, Output(tool, "AreaHeight"));
        }

        [Fact]
        public void LoopWidthOfARingIsTheDrawnWidth()
        {
            // The ring lies between radius 8 and 14, so its drawn width is 6; the ranges allow one
            // pixel for rasterisation.
            Func<int, int, bool> outer = Disc(20, 20, 14), inner = Disc(20, 20, 8);

            IAlgorithmTool tool = Run("LoopWidth", Scene((x, y) => outer(x, y) && !inner(x, y)), null, Whole);

            Assert.InRange(Output(tool, "SmallestWidth"), 5, 7);
            Assert.InRange(Output(tool, "BiggestWidth"), 5, 7);
        }

        [Fact]
        public void ConcaveOnConvexPathFindsTheDentWhereItWasDrawn()
        {
            // The square spans 6 to 34. The notch cuts x 17 to 23 out of its top edge, 7 rows deep
            // (y 6 to 13). The path is a square inside the part, spanning 14 to 25.
            Func<int, int, bool> square = Box(6, 6, 34, 34), notch = Box(17, 6, 23, 13);
            var path = new SetPolygonRoi { Points = new[] { new PointF(14, 14), new PointF(25, 14), new PointF(25, 25), new PointF(14, 25) } };

            IAlgorithmTool tool = Add("ConcaveOnConvexPath", Scene((x, y) => square(x, y) && !notch(x, y)), path, Rect(38, 38, 2, 2));
            // The input is set after Add, before either run.
            tool.InputProperties["ExpandOrShrinkLength"].Value = 16;

            // Detection runs it outside edit mode before any edit.
            var detected = tool.Run();
            Assert.True(detected.Success, detected.Message);
            // In edit mode, as the editor runs it: only then does the tool make its comparison outline.
            var result = tool.Run(true);

            Assert.True(result.Success, result.Message);
            Assert.Equal(1, Output(tool, "Count"));
            Assert.InRange(Output(tool, "FlawMaxHeight"), 6, 8);
            // FlawInfo is comma-separated text; its first two fields must fall on the notch.
            float[] dent = tool.OutputProperties["FlawInfo"].Value.ToString().Split(',').Select(float.Parse).ToArray();
            Assert.InRange(dent[0], 16, 23);
            Assert.InRange(dent[1], 11, 14);
        }

        [Fact]
        public void LoopWidthWithoutALoopGivesItsNgMessage()
        {
            // A flat Scene has no loop to measure.
            Ng("没有检测到区域", "LoopWidth", Scene(), Whole);
        }

        #endregion

        #region Others

        [Fact]
        public void CreatingMaskIsWhiteInsideItsRegionAndBlackOutside()
        {
            // The region spans 15 to 25; the disc at (5, 5) lies outside it.
            IAlgorithmTool tool = GraspToolTests.Run(Add("CreatingMask", Scene(Disc(5, 5, 3)), Rect(20, 20, 10, 10)));

            byte[,] mask = PreprocessorTests.Read(tool.Image);
            // The mask is indexed [x, y]. The points (16, 16) and (24, 24) are inside the region.
            // The point (5, 5) is black though the disc is bright there, so the mask follows the
            // region, not the image.
            Assert.Equal(new byte[] { 255, 255, 0, 0 }, new[] { mask[16, 16], mask[24, 24], mask[5, 5], mask[32, 20] });
        }

        [Fact]
        public void PinDetectionGivesThePinsAndTheirSpacing()
        {
            // The pins are 3 wide, with left edges at 4, 12, 22 and 30, the third one row lower.
            IAlgorithmTool tool = Run("PinDetection", Scene(Box(4, 15, 7, 21), Box(12, 15, 15, 21), Box(22, 16, 25, 22), Box(30, 15, 33, 21)), null, Whole);

            Assert.Equal(4, Output(tool, "Count"));
            // The widths are the gaps between the left edges: 12 − 4 = 8, 22 − 12 = 10 and 30 − 22
            // = 8.
            Assert.Equal("8.0000,10.0000,8.0000", tool.OutputProperties["Widths"].Value);
            Assert.InRange(Output(tool, "MaxError"), 0.5, 1);
        }

        [Fact]
        public void SectorSpreadUnrollsADiscsEdgeIntoARow()
        {
            // The annulus from radius 4 to 18 is unrolled around the disc's centre.
            IAlgorithmTool tool = GraspToolTests.Run(Add("SectorSpread", Scene(Disc(20, 20, 12)),
                new GraspCircleRoi { Location = new PointF(20, 20), InnerRadius = 4, OuterRadius = 18 }));

            byte[,] strip = PreprocessorTests.Read(tool.Image);
            // The strip is 113 wide, about 2π × 18 ≈ 113.1, and 15 high, that is 18 − 4 + 1.
            Assert.Equal(new[] { 113, 15 }, new[] { strip.GetLength(0), strip.GetLength(1) });
            // Row r − 4 holds radius r. Radius 8 lies inside the disc of radius 12 and is bright;
            // radius 15 lies outside and is dark, all the way round.
            Assert.All(Enumerable.Range(0, 113), x => Assert.Equal(new[] { Bright, Dark }, new int[] { strip[x, 8 - 4], strip[x, 15 - 4] }));
        }

        [Fact]
        public void CircularDegreeOfADiscIsSmall()
        {
            IAlgorithmTool tool = Run("CircularDegree", Scene(Disc(20, 21, 10)), null, Whole);

            // Precision 0 compares the centre rounded to whole pixels.
            Assert.Equal(20, Output(tool, "CenterX"), 0);
            Assert.Equal(21, Output(tool, "CenterY"), 0);
            Assert.InRange(Output(tool, "OuterRadius"), 9.5, 11);
            Assert.InRange(Output(tool, "CircularDegree"), 0, 1.5);
        }

        [Fact]
        public void CircularDegreeWithoutACircleGivesItsNgMessage()
        {
            // A flat Scene has no circle.
            Ng("没有检测到圆", "CircularDegree", Scene(), Whole);
        }

        #endregion
    }
}
