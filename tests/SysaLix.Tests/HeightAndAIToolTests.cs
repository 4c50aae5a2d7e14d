using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using Xunit;
using static SysaLix.Tests.GraspToolTests;

namespace SysaLix.Tests
{
    /// <summary>
    /// The 3-D tools on 40×40 height maps drawn here (raw height = gray value; 0.1 mm per pixel,
    /// 0.01 mm per height step), the band-width tools and the AI flaw tool, each created by the
    /// plug-in's factory by its code and run as the program runs it.
    /// </summary>
    [Collection("Plugin")]
    public class HeightAndAIToolTests
    {
        /// <summary>The plane 40 + x + 2y with a block 50 high on x 28..36, y 4..12.</summary>
        private static int TiltedPlaneWithBlock(int x, int y) => 40 + x + 2 * y + (x >= 28 && x <= 36 && y >= 4 && y <= 12 ? 50 : 0);

        /// <summary>Height 40 left of x = 20, 90 from there on.</summary>
        private static int Step(int x, int y) => x < 20 ? 40 : 90;

        /// <summary>Centres of 5×5 regions on the plane, away from the block; no three first ones on a line.</summary>
        private static readonly PointF[] PlaneRegions =
        {
            new PointF(5.5f, 20.5f), new PointF(25.5f, 20.5f), new PointF(15.5f, 34.5f),
            new PointF(15.5f, 20.5f), new PointF(5.5f, 34.5f), new PointF(25.5f, 34.5f),
            new PointF(5.5f, 27.5f), new PointF(15.5f, 27.5f), new PointF(25.5f, 27.5f),
        };

        private static IRoiData Rect(PointF center, float width = 5, float height = 5) => new SetRectRoi { Location = center, Width = width, Height = height };

        private static IAlgorithmTool Tool(string code, Func<int, int, int> heights, params IRoiData[] rois)
        {
            IAlgorithmTool tool = GraspToolTests.Add(code, null, rois);
            tool.Id = code;
            if (heights != null)
            {
                tool.SetImage(new Image3D { Z3DImage = PreprocessorTests.Gray(heights) });
            }
            return tool;
        }

        private static IAlgorithmTool Run(IAlgorithmTool tool, params IAlgorithmTool[] others)
        {
            tool.Init(others.Concat(new[] { tool }));
            var result = tool.Run();
            Assert.True(result.Success, tool.Code + ": " + result.Message);
            return tool;
        }

        /// <summary>A datum-plane tool of code on heights, with 0.1 mm pixels and 0.01 mm height steps.</summary>
        private static IAlgorithmTool DatumPlane(string code, int regions, Func<int, int, int> heights)
        {
            IAlgorithmTool tool = Tool(code, heights, PlaneRegions.Take(regions).Select(x => Rect(x)).ToArray());
            tool.InputProperties["ResolutionX"].Value = 0.1;
            tool.InputProperties["ResolutionY"].Value = 0.1;
            tool.InputProperties["ResolutionZ"].Value = 0.01;
            return Run(tool);
        }

        private static IAlgorithmTool Measuring(string code, Func<int, int, int> heights, IAlgorithmTool datumPlane, params IRoiData[] rois)
        {
            IAlgorithmTool tool = Tool(code, heights, rois);
            tool.DatumPlaneAlgorithmToolId = datumPlane.Id;
            return tool;
        }


        [Fact]
        public void DatumPlaneToolsFitTheTiltedPlaneThroughTheirRegions()
        {
            foreach (var (code, regions) in new[] { ("Roi3BasedDatumPlane", 3), ("Roi6BasedDatumPlane", 6), ("Roi9BasedDatumPlane", 9) })
            {
                IAlgorithmTool tool = DatumPlane(code, regions, TiltedPlaneWithBlock);

                // z = 0.4 + 0.1·x + 0.2·y in mm.
                Assert.Equal(0.1, -Output(tool, "DatumPlan_A") / Output(tool, "DatumPlan_C"), 3);
                Assert.Equal(0.2, -Output(tool, "DatumPlan_B") / Output(tool, "DatumPlan_C"), 3);
                Assert.InRange(Output(tool, "Flatness"), 0, 0.001);
            }
        }

        [Fact]
        public void HeightToolsMeasureTheBlockOverTheDatumPlane()
        {
            IAlgorithmTool plane = DatumPlane("Roi6BasedDatumPlane", 6, TiltedPlaneWithBlock);
            IRoiData onBlock = Rect(new PointF(32.5f, 8.5f));

            IAlgorithmTool height = Run(Measuring("HeightOnDatumPlane", TiltedPlaneWithBlock, plane, onBlock), plane);
            // Beside the block where the plane is as high as under its middle (x + 2y = 48).
            IAlgorithmTool difference = Measuring("HeightDifference", TiltedPlaneWithBlock, plane, Rect(new PointF(16.5f, 16.5f)), onBlock);
            difference.InputProperties["ResolutionZ"].Value = 0.01;
            Run(difference, plane);

            Assert.Equal(0.5, Output(height, "AvgHeight"), 2);
            // The mean of the highest tenth (2 of 25 pixels) lies 0.06 and 0.05 mm above the middle.
            Assert.Equal(0.555, Output(height, "MaxHeight"), 3);
            Assert.Equal(0.5, Output(difference, "DeltaHeight"), 2);
        }

        [Fact]
        public void HeightToolsFailWithoutADatumPlaneOrA3DImage()
        {
            IAlgorithmTool noPlane = Tool("HeightOnDatumPlane", TiltedPlaneWithBlock, Rect(new PointF(32.5f, 8.5f)));
            IAlgorithmTool only2D = Tool("Roi3BasedDatumPlane", null, PlaneRegions.Take(3).Select(x => Rect(x)).ToArray());
            only2D.SetImage(PreprocessorTests.Gray(TiltedPlaneWithBlock));

            Assert.Equal("缺少基准平面", noPlane.Run().Message);
            Assert.Equal("缺少3D数据", only2D.Run().Message);
        }

        [Fact]
        public void Distance4R2PlaneMeasuresAStepByItsCornerOrItsCliffPoint()
        {
            IAlgorithmTool plane = DatumPlane("Roi3BasedDatumPlane", 3, Step);
            IAlgorithmTool corner = Measuring("Distance4R2Plane", Step, plane, Rect(new PointF(8, 20), 10, 30), Rect(new PointF(20, 20), 20, 30));
            IAlgorithmTool cliff = Measuring("Distance4R2Plane", Step, plane, Rect(new PointF(8, 20), 10, 30), Rect(new PointF(15, 20), 20, 30));
            cliff.InputProperties["HasRAngle"].Value = false;

            Assert.Equal(0.5, Output(Run(corner, plane), "Distance"), 3);
            Assert.Equal(0.5, Output(Run(cliff, plane), "Distance"), 3);
            // The cliff point is drawn at the first column of the upper level, x = 20.
            Assert.Equal(20, ((ICanvasToolRequired)cliff).OutputRoiData.OfType<RenderPoint>().Single().CenterX);
        }

        [Fact]
        public void WidthToolsFindTheNarrowestAndWidestPlaceOfABand()
        {
            // A bright ring between a circle of radius 6 around (18, 20) and one of 15 around
            // (20, 20): 7 wide on the left, 11 on the right.
            IAlgorithmTool ring = Tool("CircleStripMinMaxWidth", null, new GraspCircleRoi { Location = new PointF(20, 20), InnerRadius = 2, OuterRadius = 18 });
            ring.SetImage(PreprocessorTests.Gray((x, y) => (x - 18) * (x - 18) + (y - 20) * (y - 20) > 36 && (x - 20) * (x - 20) + (y - 20) * (y - 20) <= 225 ? 220 : 30));
            // A dark band about y = 20, 2·(4 + x/8) rows high, on a bright ground.
            IAlgorithmTool trend = Add("TrendEdgeWidth", null, Rect(new PointF(20, 20), 30, 36));
            trend.SetImage(PreprocessorTests.Gray((x, y) => Math.Abs(y - 19.5) < 4 + x / 8.0 ? 30 : 220));
            // A bright 20×10 rectangle.
            IAlgorithmTool convex = Add("TrendEdgeWidth4Convex", null, new GraspCircleRoi { Location = new PointF(20, 20), OuterRadius = 16 });
            convex.SetImage(PreprocessorTests.Gray((x, y) => x >= 10 && x < 30 && y >= 15 && y < 25 ? 220 : 30));

            Run(ring);
            Run(trend);
            Run(convex);

            Assert.InRange(Output(ring, "MinWidth"), 6, 8);
            Assert.InRange(Output(ring, "MaxWidth"), 10, 12);
            // In the image, the narrowest place starts at x = 11.5.
            Assert.InRange(Output(ring, "Min_Width_Point_1_X"), 11, 12);
            Assert.InRange(Output(trend, "MinWidth"), 9.5, 10.5);
            Assert.InRange(Output(trend, "MaxWidth"), 15.5, 16.5);
            Assert.InRange(Output(convex, "MinWidth"), 9, 11);
            Assert.InRange(Output(convex, "MaxWidth"), 19, 21);
        }

        [Fact]
        public void CircleStripMinMaxWidthFindsNoBandOnAFullDisc()
        {
            // The ring region sees one edge only, the border of a bright disc of radius 12.
            IAlgorithmTool disc = Tool("CircleStripMinMaxWidth", null, new GraspCircleRoi { Location = new PointF(20, 20), InnerRadius = 2, OuterRadius = 18 });
            disc.SetImage(PreprocessorTests.Gray((x, y) => (x - 20) * (x - 20) + (y - 20) * (y - 20) <= 144 ? 220 : 30));

            Assert.Equal("没有检测到两个边缘", disc.Run().Message);
        }

        [Fact]
        public void AIBasedFlawDetectionReportsTheDarkSpotAndNothingOnAPlainImage()
        {
            IAlgorithmTool spot = Add("AIBasedFlawDetection", PreprocessorTests.Gray((x, y) => x >= 25 && x < 29 && y >= 10 && y < 14 ? 0 : 200), Rect(new PointF(20, 20), 40, 40));
            IAlgorithmTool plain = Add("AIBasedFlawDetection", PreprocessorTests.Gray((x, y) => 200), Rect(new PointF(20, 20), 40, 40));

            Assert.True(spot.Run(true).Success);
            Assert.True(plain.Run(true).Success);

            Assert.Equal(1, Convert.ToInt32(spot.OutputProperties["Count"].Value));
            var flaw = ((ICanvasToolRequired)spot).OutputRoiData.OfType<RenderRectangle>().Single();
            Assert.Equal(new PointF(27, 12), flaw.Location);
            Assert.Equal(0, Convert.ToInt32(plain.OutputProperties["Count"].Value));
        }

        [Fact]
        public void AIBasedFlawDetectionFiltersByMinimumSizeAndLength()
        {
            // The 4×4 spot is 16 px², under 16.4 mm² at 1 mm per pixel.
            IAlgorithmTool spot = Tool("AIBasedFlawDetection", null, Rect(new PointF(20, 20), 40, 40));
            spot.SetImage(PreprocessorTests.Gray((x, y) => x >= 25 && x < 29 && y >= 10 && y < 14 ? 0 : 200));
            spot.InputProperties["MinSize"].Value = 16.4;
            // The 12×2 scratch is longer than 5 mm one way, which is enough.
            IAlgorithmTool scratch = Tool("AIBasedFlawDetection", null, Rect(new PointF(20, 20), 40, 40));
            scratch.SetImage(PreprocessorTests.Gray((x, y) => x >= 10 && x < 22 && y >= 10 && y < 12 ? 0 : 200));
            scratch.InputProperties["MinLength"].Value = 5;

            Assert.True(spot.Run(true).Success);
            Assert.True(scratch.Run(true).Success);
            Assert.Equal(0, Convert.ToInt32(spot.OutputProperties["Count"].Value));
            Assert.Equal(1, Convert.ToInt32(scratch.OutputProperties["Count"].Value));
        }
    }
}
