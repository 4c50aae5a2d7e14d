/*
 * Checks the position, angle and coordinate system tools by building each one by its code over a
 * drawn image and given regions, running it and reading named outputs or the result message.
 * Scenes, regions and the Add, Run and Output helpers come from the static imports of
 * GraspToolTests and MeasurementToolTests. Ranges in the assertions allow about a pixel or degree
 * either way.
 */
using System;
using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using Xunit;
using static SysaLix.Tests.GraspToolTests;
using static SysaLix.Tests.MeasurementToolTests;

namespace SysaLix.Tests
{
    /// <summary>
    /// The position and angle tools of the plug-in and its coordinate system tool, created by the
    /// factory by their code and run on 200×200 images drawn with the shapes of
    /// <see cref="MeasurementToolTests"/>.
    /// </summary>
    [Collection("Plugin")]
    public class PositionAngleToolTests
    {
        #region position and angle

        /// <summary>
        /// The bright box begins at row 120, so either pixel at the step (119 or 120) is accepted
        /// for Image_Position_Y.
        /// </summary>
        [Fact]
        public void EdgePositionFindsAGrayStepFromBelow() =>
            Assert.InRange(Output(GraspToolTests.Run(Add("EdgePosition", Scene(Box(0, 120, 200, 200)), Rect(100, 100, 60, 80))), "Image_Position_Y"), 119, 120);

        /// <summary>
        /// The region's fifth argument turns it by 90°, yet the output is still read as the image X
        /// of the box edge at column 120.
        /// </summary>
        [Fact]
        public void EdgePositionInATurnedRegionGivesTheEdgeInTheImage() =>
            Assert.InRange(Run("EdgePosition", "Image_Position_X", Scene(Box(120, 0, 200, 200)), Rect(100, 100, 60, 80, 90)), 119, 120);

        /// <summary>Bright right of the line through (100, 100) at 60° to the horizontal.</summary>
        private static Bitmap Slanted => Scene((x, y) => x - 100 > (y - 100) / Math.Tan(Math.PI / 3));

        /// <summary>
        /// Slanted's boundary rises at 60°: at y = 110 it lies at x ≈ 100 + 10 / tan 60° ≈ 105.8.
        /// </summary>
        [Fact]
        public void EdgeSlopeByHeadTailMeasures60Degrees() =>
            Assert.InRange(Output(GraspToolTests.Run(Add("EdgeSlopeByHeadTail", Slanted, Rect(100, 100, 100, 100))), "Angle"), 59, 61);

        /// <summary>
        /// EdgeSlope takes a line region rather than a rectangle, and its Angle must come out the
        /// same as the head-tail variant's.
        /// </summary>
        [Fact]
        public void EdgeSlopeMeasures60Degrees() =>
            Assert.InRange(Output(GraspToolTests.Run(Add("EdgeSlope", Slanted, new GraspLineRoi { Location = new PointF(100, 100), Width = 60, Height = 80 })), "Angle"), 59, 61);

        [Fact]
        public void Edge2CircumferenceFindsTheSidesOfEachSpoke()
        {
            IAlgorithmTool tool = GraspToolTests.Run(Add("Edge2Circumference", Scene(Spokes()), Sector(30, 70)));

            // Convert is used because the boxed type of Count is not fixed by the tool's output.
            Assert.Equal(8, Convert.ToInt32(tool.OutputProperties["Count"].Value));
            // Angles is one comma-separated string, and only its first entry (near 10) is checked.
            Assert.InRange(float.Parse(tool.OutputProperties["Angles"].Value.ToString().Split(',')[0]), 9, 11);
        }

        [Fact]
        public void TipFindsTheTipOfABulge() =>
            Assert.InRange(Run("Tip", "Tip_Max_X", Scene(Bulge(80, 100, 20)), Rect(90, 100, 40, 60)), 98, 100);

        [Fact]
        public void TransformedPointIsThePointWithoutCorrection()
        {
            // With UseInputData set, X comes from the input rather than from the cross at (30,
            // 40).
            IAlgorithmTool tool = Add("TransformedPoint", Scene(), new SetCrossRoi { Location = new PointF(30, 40) });
            tool.InputProperties["UseInputData"].Value = true;
            tool.InputProperties["X"].Value = 70;

            // A transformed X equal to the input 70 shows that no correction was applied.
            Assert.Equal(70, Output(GraspToolTests.Run(tool), "Transformed_X"));
        }

        /// <summary>
        /// Run is called on the tool itself so the failure message of a blank scene can be compared
        /// with the exact text.
        /// </summary>
        [Fact]
        public void PositionToolSaysWhenItFindsNoEdge() => Assert.Equal("未检测到边缘", Add("EdgePosition", Scene(), Rect(100, 100, 60, 80)).Run().Message);

        #endregion

        #region coordinate system

        /// <summary>
        /// The two lines meet at the box's corner at 60, so Origin_X may be 59 or 60.
        /// </summary>
        [Fact]
        public void CoordinateSystemWith2LinesHasItsOriginAtTheCorner() =>
            Assert.InRange(Output(GraspToolTests.Run(Add("CoordinateSystemWith2Lines", Scene(Box(60, 60, 140, 140)), Line(100, 60, 90), Line(60, 100))), "Origin_X"), 59, 60);

        [Fact]
        public void CoordinateSystemToolSaysWhenItFindsNoLine() =>
            Assert.Equal("抓边1失败：检测到的边缘点不足，无法拟合直线", Add("CoordinateSystemWith2Lines", Scene(), Line(100, 60, 90), Line(60, 100)).Run().Message);

        #endregion

        /// <summary>
        /// Each position tool (and the coordinate system tool) as 添加工具 adds it, its own regions
        /// dragged onto the part, runs: a class that starts without the regions its run reads fails.
        /// </summary>
        [Fact]
        public void EachPositionToolAsAddedRunsOnItsOwnRegions()
        {
            // Each entry pairs a tool code with an image that has the feature, plus the regions
            // placed on that feature.
            var tools = new (string Code, Bitmap Image, IRoiData[] Rois)[]
            {
                ("EdgePosition", Scene(Box(0, 120, 200, 200)), new IRoiData[] { Rect(100, 100, 60, 80) }),
                ("EdgeSlope", Slanted, new IRoiData[] { Line(100, 100) }),
                ("EdgeSlopeByHeadTail", Slanted, new IRoiData[] { Rect(100, 100, 100, 100) }),
                ("Edge2Circumference", Scene(Spokes()), new IRoiData[] { Sector(30, 70) }),
                ("GraspCircle", Scene(Disc(100, 100, 40)), new IRoiData[] { Circle(100, 100, 40) }),
                ("GraspPoint", Scene(Box(100, 0, 200, 200)), new IRoiData[] { Point(100, 100) }),
                ("Distance4Clusters", Scene(Disc(60, 60, 10), Disc(140, 140, 10)), new IRoiData[] { Rect(60, 60, 40, 40), Rect(140, 140, 40, 40) }),
                // Its point is not a shape the ROI manager draws: it is run where it starts.
                ("TransformedPoint", Scene(), new IRoiData[0]),
                ("CoordinateSystemWith2Lines", Scene(Box(60, 60, 140, 140)), new IRoiData[] { Line(100, 60, 90), Line(60, 100) }),
            };

            foreach (var (code, image, rois) in tools)
            {
                var result = Add(code, image, rois).Run();
                // The tool code and its message go into the assertion, so a failure shows which
                // tool failed and why.
                Assert.True(result.Success, code + ": " + result.Message);
            }
        }
    }
}
