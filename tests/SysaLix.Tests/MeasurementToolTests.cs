using System;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using Xunit;
using static SysaLix.Tests.GraspToolTests;

namespace SysaLix.Tests
{
    /// <summary>
    /// The geometric measuring tools of the plug-in (lines and angles, intersections and centres,
    /// distances, circles, widths), created by the factory by their code and run on 200×200 images
    /// of bright shapes drawn here, with their regions laid over the shapes' edges.
    /// </summary>
    [Collection("Plugin")]
    public class MeasurementToolTests
    {
        #region shapes and regions

        /// <summary>Bright (220) where a shape holds, dark (30) elsewhere, 200×200.</summary>
        internal static Bitmap Scene(params Func<int, int, bool>[] shapes) =>
            PreprocessorTests.Gray((x, y) => shapes.Any(shape => shape(x, y)) ? 220 : 30, 200);

        /// <summary>x0 ≤ x &lt; x1, y0 ≤ y &lt; y1: its edges lie at x0 − 0.5, x1 − 0.5, y0 − 0.5, y1 − 0.5.</summary>
        internal static Func<int, int, bool> Box(int x0, int y0, int x1, int y1) => (x, y) => x >= x0 && x < x1 && y >= y0 && y < y1;

        /// <summary>A disc; its border lies about r + 0.5 from the centre.</summary>
        internal static Func<int, int, bool> Disc(int cx, int cy, int r) => (x, y) => (x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r;

        /// <summary>Left of x0, with a triangular bulge of height h to the right centred at row cy: its tip lies at x0 + h − 0.5.</summary>
        internal static Func<int, int, bool> Bulge(int x0, int cy, int h) => (x, y) => x < x0 + Math.Max(0, h - Math.Abs(y - cy));

        /// <summary>Below y = 100 left of x = 100, below the line rising from (100, 100) at 30° right of it.</summary>
        internal static Func<int, int, bool> Wedge() => (x, y) => y >= 100 - Math.Max(0, x - 100) * Math.Tan(Math.PI / 6);

        /// <summary>Bright spokes from (100, 100) between the angles 10°–30°, 100°–120°, 190°–210° and 280°–300°.</summary>
        internal static Func<int, int, bool> Spokes() => (x, y) => (Math.Atan2(y - 100, x - 100) * 180 / Math.PI + 360 - 10) % 90 < 20;

        /// <summary>A line-grasp region 40×40 around (x, y), scanning along angle (0 left→right, 90 top→bottom).</summary>
        internal static GraspLineRoi Line(float x, float y, float angle = 0) =>
            new GraspLineRoi { Location = new PointF(x, y), Width = 40, Height = 40, Angle = angle };

        /// <summary>A point-grasp region 40 long and 10 across around (x, y), scanning along angle.</summary>
        internal static GraspPointRoi Point(float x, float y, float angle = 0) =>
            new GraspPointRoi { Location = new PointF(x, y), Width = 40, Height = 10, Angle = angle };

        /// <summary>A circle-grasp ring of radius r ± 15 around (x, y).</summary>
        internal static GraspCircleRoi Circle(float x, float y, float r) =>
            new GraspCircleRoi { Location = new PointF(x, y), InnerRadius = r - 15, OuterRadius = r + 15 };

        internal static SetRectRoi Rect(float x, float y, float width, float height, float angle = 0) =>
            new SetRectRoi { Location = new PointF(x, y), Width = width, Height = height, Angle = angle };

        internal static SetSectorRoi Sector(float rIn, float rOut) =>
            new SetSectorRoi { Location = new PointF(100, 100), InnerRadius = rIn, OuterRadius = rOut };

        internal static double Run(string code, string output, Bitmap image, params IRoiData[] rois) =>
            Output(GraspToolTests.Run(Create(code, image, rois)), output);

        /// <summary>Runs a tool that must fail with its own message for a harmless mistake.</summary>
        internal static void Ng(string message, string code, Bitmap image, params IRoiData[] rois)
        {
            var result = Create(code, image, rois).Run();

            Assert.False(result.Success);
            Assert.Equal(message, result.Message);
        }

        /// <summary>Edges of Box(60, 60, 140, 140): left, right, top, bottom.</summary>
        private static Bitmap Square => Scene(Box(60, 60, 140, 140));

        private static GraspLineRoi Left => Line(60, 100);

        private static GraspLineRoi Right => Line(140, 100);

        private static GraspLineRoi Top => Line(100, 60, 90);

        private static GraspLineRoi Bottom => Line(100, 140, 90);

        #endregion

        #region lines and angles

        [Fact]
        public void LineAngleToolsMeasureTwoLinesAt30Degrees()
        {
            Bitmap wedge = Scene(Wedge());
            GraspLineRoi flat = Line(60, 100, 90), slope = Line(150, 71, 90);

            Assert.InRange(Run("Angle4Lines", "AngleBetweenEdges", wedge, flat, slope), 29, 31);
            Assert.InRange(Run("CenterLine4LinesByEdges", "AngleBetweenEdges", wedge, flat, slope), 29, 31);
            Assert.InRange(Run("CenterLine4LinesByCrosses", "AngleBetweenEdges", wedge,
                Point(40, 100, 90), Point(80, 100, 90), Point(130, 83, 90), Point(170, 60, 90)), 29, 31);
            Assert.InRange(Run("LineByCross2Cross", "Angle", wedge, Point(130, 83, 90), Point(170, 60, 90)), 29, 31);
            Assert.InRange(Run("GraspLine4Measurement", "Angle", wedge, Line(150, 71, 270)), 29, 31);
        }

        [Fact]
        public void LineAngleToolSaysWhenItFindsNoLine()
        {
            Ng("抓边1失败：检测到的边缘点不足，无法拟合直线", "Angle4Lines", Scene(), Line(60, 100, 90), Line(150, 71, 90));
        }

        #endregion

        #region intersections and centres

        [Fact]
        public void IntersectionAndCentreToolsFindThePointsOfASquare()
        {
            Bitmap square = Square;

            Assert.InRange(Run("Intersection4Lines", "Intersection_X", square, Left, Top), 59, 60);
            Assert.InRange(Run("CenterPoint4Quadrangle", "Intersection_X", square, Left, Top, Right, Bottom), 99, 100);
            Assert.InRange(Run("CenterPoint4Cross2Cross", "Intersection_X", square, Point(60, 100), Point(140, 100)), 99, 100);
            Assert.InRange(Run("Pedal4Cross2Line", "Pedal_X", square, Point(100, 60, 90), Right), 139, 140);
            Assert.InRange(Run("CenterPoint4Triangle", "Intersection_X", Scene((x, y) => x >= 60 && y >= 60 && x + y < 240),
                Left, Top, Line(120, 120)), 99, 101);
        }

        [Fact]
        public void IntersectionToolSaysWhenItFindsNoLine()
        {
            Ng("抓边1失败：检测到的边缘点不足，无法拟合直线", "Intersection4Lines", Scene(), Left, Top);
        }

        #endregion

        #region distances

        [Fact]
        public void DistanceToolsMeasureTheSidesOfASquare()
        {
            Bitmap square = Square;

            Assert.InRange(Run("Distance4Cross2Cross", "Distance", square, Point(60, 100), Point(140, 100)), 79, 81);
            Assert.InRange(Run("Distance4Cross2Line", "Distance", square, Point(60, 100), Right), 79, 81);
            Assert.InRange(Run("Distance4CrossCenter2Line", "Distance", square, Point(60, 80), Point(60, 120), Right), 79, 81);
            Assert.InRange(Run("Distance4Cross2Line2", "Distance", square, Left, Top, Bottom), 79, 81);
            Assert.InRange(Run("Distance4Line2Line", "Distance", square, Left, Right), 79, 81);
            Assert.InRange(Run("Distance4Line2LineCenter", "Distance", square, Left, Right), 79, 81);
            Assert.InRange(Run("Distance4Line2LineHorizon", "Distance", square, Left, Right), 79, 81);
            Assert.InRange(Run("Distance4Line2LineVertical", "Distance", square, Top, Bottom), 79, 81);
        }

        [Fact]
        public void PairedLineToolsMeasureEveryPair()
        {
            Bitmap square = Square;

            Assert.InRange(Run("Distance4Line2Line2", "Distance2", square, Left, Right, Top, Bottom), 79, 81);
            Assert.InRange(Run("Distance4Line2Line4", "Distance4", square, Enumerable.Repeat(new[] { Left, Right }, 4).SelectMany(pair => pair).ToArray()), 79, 81);
            Assert.InRange(Run("Distance4Line2Line8", "Distance8", square, Enumerable.Repeat(new[] { Top, Bottom }, 8).SelectMany(pair => pair).ToArray()), 79, 81);
        }

        [Fact]
        public void QuadrangleCentreToolsMeasureFromTheCentreOfASquare()
        {
            Assert.InRange(Run("Distance4QuadrangleCenter2Line", "Distance", Scene(Box(60, 60, 140, 140), Box(180, 0, 200, 200)),
                Left, Top, Right, Bottom, Line(180, 100)), 79, 81);
            Assert.InRange(Run("Distance4QuadrangleCenter2Circle", "Distance", Scene(Box(60, 60, 140, 140), Disc(170, 170, 20)),
                Left, Top, Right, Bottom, Circle(170, 170, 20)), 98, 100);
            Assert.InRange(Run("Distance4QuadrangleCenters", "Distance", Scene(Box(20, 60, 80, 140), Box(120, 60, 180, 140)),
                Line(20, 100), Line(50, 60, 90), Line(80, 100), Line(50, 140, 90),
                Line(120, 100), Line(150, 60, 90), Line(180, 100), Line(150, 140, 90)), 99, 101);
        }

        [Fact]
        public void CircleDistanceToolsMeasureFromTheCentres()
        {
            Bitmap discs = Scene(Disc(60, 60, 25), Disc(60, 140, 25), Box(150, 0, 200, 200));

            Assert.InRange(Run("Distance4Circle2Circle", "Distance", discs, Circle(60, 60, 25), Circle(60, 140, 25)), 79, 81);
            Assert.InRange(Run("Distance4Circle2Line", "Distance", discs, Circle(60, 60, 25), Line(150, 100)), 89, 90);
            Assert.InRange(Run("Distance4CircleCenters2Line", "Distance", discs, Circle(60, 60, 25), Circle(60, 140, 25), Line(150, 100)), 89, 90);
            Assert.InRange(Run("Distance4Cross2Circle", "Distance", discs, Point(150, 60), Circle(60, 60, 25)), 89, 90);
            Assert.InRange(Run("CalcDistanceA", "DistanceA", discs, Line(150, 100), Circle(60, 60, 25), Circle(60, 140, 25)), 79, 81);
        }

        [Fact]
        public void CurveToolsMeasureToTheTips()
        {
            Bitmap bulges = Scene(Bulge(80, 60, 20), Bulge(80, 140, 30), Disc(160, 60, 20), Box(140, 0, 200, 30));
            var upper = new GraspLineRoi { Location = new PointF(90, 60), Width = 40, Height = 60 };
            var lower = new GraspLineRoi { Location = new PointF(95, 140), Width = 50, Height = 60 };

            Assert.InRange(Run("Distance4Circle2CurveTip", "Distance", bulges, Circle(160, 60, 20), upper), 60, 62.5);
            Assert.InRange(Run("Distance4CurveTips", "DistanceH", bulges, upper, lower), 9, 11);
            Assert.InRange(Run("Distance4Curve2Line", "MinDistance", bulges, upper, Line(140, 15)), 39.5, 42);
        }

        [Fact]
        public void DistanceToolSaysWhenItFindsNoLine()
        {
            Ng("抓边1失败：检测到的边缘点不足，无法拟合直线", "Distance4Line2Line", Scene(), Left, Right);
        }

        #endregion

        #region circles

        [Fact]
        public void CircleToolsMeasureARingOfRadii30And50()
        {
            Bitmap ring = Scene((x, y) => Disc(100, 100, 50)(x, y) && !Disc(100, 100, 30)(x, y));
            GraspCircleRoi inner = Circle(100, 100, 30), outer = Circle(100, 100, 50);

            Assert.InRange(Run("GraspCircle4Measurement", "Radius", ring, outer), 49.5, 51);
            Assert.InRange(Run("GraspCircleBy3Crosses", "Radius", ring, Point(50, 100), Point(100, 50, 90), Point(150, 100)), 49.5, 51);
            Assert.InRange(Run("CircularConcentricity", "Distance", ring, inner, outer), 0, 0.5);
            Assert.InRange(Run("Distance4ConcentricCircles", "Distance", ring, inner, outer), 19, 21);
            Assert.InRange(Run("RingRadius", "OuterRadius", ring, inner, outer), 49.5, 51);
        }

        [Fact]
        public void CircleToolSaysWhenItFindsNoCircle()
        {
            Ng("抓圆1失败：检测到的边缘点不足，无法拟合圆", "GraspCircle4Measurement", Scene(), Circle(100, 100, 50));
        }

        #endregion

        #region widths

        [Fact]
        public void WidthToolsMeasureTheWidthBetweenTwoEdges()
        {
            Assert.InRange(Run("EdgeWidth", "Width", Scene(Box(0, 80, 200, 120)), Rect(100, 100, 120, 60)), 39.5, 40.5);
            Assert.InRange(Run("EdgeWidthWithAngle", "Width", Scene((x, y) => Math.Abs((x - 100) * Math.Cos(Math.PI / 6) + (y - 100) * Math.Sin(Math.PI / 6)) < 20),
                Rect(100, 100, 80, 30, 30)), 39, 41);
            Assert.InRange(Run("EdgeWidth4Circle", "Width", Scene((x, y) => Disc(100, 100, 60)(x, y) && !Disc(100, 100, 40)(x, y)), Sector(30, 70)), 19, 21);
        }

        [Fact]
        public void PitchToolsMeasureTheGapsAndPitchesOfBars()
        {
            Bitmap bars = Scene(Box(0, 40, 200, 60), Box(0, 100, 200, 130), Box(0, 160, 200, 180));
            SetRectRoi across = Rect(100, 110, 40, 180);

            Assert.InRange(Run("EdgeInterval", "MaxWidth", bars, across), 29.5, 30.5);
            Assert.InRange(Run("EdgePitch", "MinWidth", bars, across), 54.5, 55.5);
            Assert.InRange(Run("EdgeInterval4Circle", "MaxWidth", Scene(Spokes()), Sector(30, 70)), 20 * Math.PI / 180 * 50 - 1, 20 * Math.PI / 180 * 50 + 1);
            Assert.InRange(Run("EdgePitch4Circle", "AvgAngle", Scene(Spokes()), Sector(30, 70)), 89, 91);
        }

        [Fact]
        public void PeakWidthGoesFromTheOutermostToTheInnermostPeaks()
        {
            IAlgorithmTool tool = GraspToolTests.Run(Create("EdgePeek", Scene(Box(40, 60, 160, 140), Box(90, 50, 110, 60)), Rect(100, 100, 140, 140)));

            Assert.InRange(Output(tool, "MaxWidth"), 89.5, 90.5);
            Assert.InRange(Output(tool, "MinWidth"), 79.5, 80.5);
        }

        [Fact]
        public void WidthToolSaysWhenItFindsNoEdge()
        {
            Ng("未找到边缘点", "EdgeWidth", Scene(), Rect(100, 100, 120, 60));
        }

        #endregion
    }
}
