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

        [Fact]
        public void EdgePositionFindsAGrayStepFromBelow() =>
            Assert.InRange(Run("EdgePosition", "Image_Position_Y", Scene(Box(0, 120, 200, 200)), Rect(100, 100, 60, 80)), 119, 120);

        [Fact]
        public void EdgePositionInATurnedRegionGivesTheEdgeInTheImage() =>
            Assert.InRange(Run("EdgePosition", "Image_Position_X", Scene(Box(120, 0, 200, 200)), Rect(100, 100, 60, 80, 90)), 119, 120);

        /// <summary>Bright right of the line through (100, 100) at 60° to the horizontal.</summary>
        private static Bitmap Slanted => Scene((x, y) => x - 100 > (y - 100) / Math.Tan(Math.PI / 3));

        [Fact]
        public void EdgeSlopeByHeadTailMeasures60Degrees() =>
            Assert.InRange(Run("EdgeSlopeByHeadTail", "Angle", Slanted, Rect(100, 100, 100, 100)), 59, 61);

        [Fact]
        public void EdgeSlopeMeasures60Degrees() =>
            Assert.InRange(Run("EdgeSlope", "Angle", Slanted, new GraspLineRoi { Location = new PointF(100, 100), Width = 60, Height = 80 }), 59, 61);

        [Fact]
        public void Edge2CircumferenceFindsTheSidesOfEachSpoke()
        {
            IAlgorithmTool tool = GraspToolTests.Run(Create("Edge2Circumference", Scene(Spokes()), Sector(30, 70)));

            Assert.Equal(8, Convert.ToInt32(tool.OutputProperties["Count"].Value));
            Assert.InRange(float.Parse(tool.OutputProperties["Angles"].Value.ToString().Split(',')[0]), 9, 11);
        }

        [Fact]
        public void TipFindsTheTipOfABulge() =>
            Assert.InRange(Run("Tip", "Tip_Max_X", Scene(Bulge(80, 100, 20)), new GraspLineRoi { Location = new PointF(90, 100), Width = 40, Height = 60 }), 98, 100);

        [Fact]
        public void TransformedPointIsThePointWithoutCorrection()
        {
            IAlgorithmTool tool = Create("TransformedPoint", Scene(), new SetCrossRoi { Location = new PointF(30, 40) });
            tool.InputProperties["UseInputData"].Value = true;
            tool.InputProperties["X"].Value = 70;

            Assert.Equal(70, Output(GraspToolTests.Run(tool), "Transformed_X"));
        }

        [Fact]
        public void PositionToolSaysWhenItFindsNoEdge() => Ng("未检测到边缘", "EdgePosition", Scene(), Rect(100, 100, 60, 80));

        #endregion

        #region coordinate system

        [Fact]
        public void CoordinateSystemWith2LinesHasItsOriginAtTheCorner() =>
            Assert.InRange(Run("CoordinateSystemWith2Lines", "Origin_X", Scene(Box(60, 60, 140, 140)), Line(100, 60, 90), Line(60, 100)), 59, 60);

        [Fact]
        public void CoordinateSystemToolSaysWhenItFindsNoLine() =>
            Ng("抓边1失败：检测到的边缘点不足，无法拟合直线", "CoordinateSystemWith2Lines", Scene(), Line(100, 60, 90), Line(60, 100));

        #endregion
    }
}
