/*
 * Tests the geometric measuring tools on synthetic 200×200 scenes. Shape predicates (Box, Disc,
 * Bulge, Wedge, Spokes) are combined by Scene into bright-on-dark bitmaps, and region factories
 * (Line, Point, Circle, Rect, Sector) place grasp regions over the edges those shapes produce.
 * Each test builds a tool by its code through Add, giving an image and regions in the order the
 * tool reads them. It then either runs the tool and reads one named output, checked against a
 * range worked out from the drawn geometry, or expects a failure message through Ng. The Drawn
 * table pairs codes with a fitting image and regions so that one theory runs each listed tool as
 * it is added.
 */
using System;
using System.Collections.Generic;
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

        /// <summary>
        /// The angle is passed through to the region; EdgeWidthWithAngle uses 30 so that the
        /// rectangle lies across a band tilted by 30°.
        /// </summary>
        internal static SetRectRoi Rect(float x, float y, float width, float height, float angle = 0) =>
            new SetRectRoi { Location = new PointF(x, y), Width = width, Height = height, Angle = angle };

        /// <summary>
        /// The centre is fixed at (100, 100), where the ring and spoke scenes are centred. The
        /// default 0..360 covers a whole ring, and start and end pick a part, as the turned-sector
        /// theory does with 180 and with 0..180.
        /// </summary>
        internal static SetSectorRoi Sector(float rIn, float rOut, float start = 0, float end = 360) =>
            new SetSectorRoi { Location = new PointF(100, 100), InnerRadius = rIn, OuterRadius = rOut, StartAngle = start, EndAngle = end };

        /// <summary>
        /// Builds the tool from code, image and regions, then reads one output through the overload
        /// below; the regions must come in the tool's own order, e.g. Left before Top for
        /// Intersection4Lines.
        /// </summary>
        internal static double Run(string code, string output, Bitmap image, params IRoiData[] rois) => Run(Add(code, image, rois), output);

        /// <summary>Runs the tool, which must succeed, and gives that output.</summary>
        internal static double Run(IAlgorithmTool tool, string output) => Output(GraspToolTests.Run(tool), output);

        /// <summary>
        /// Same shortcut for the failing case: builds the tool, then hands it to the overload that
        /// checks the message.
        /// </summary>
        internal static void Ng(string message, string code, Bitmap image, params IRoiData[] rois) => Ng(message, Add(code, image, rois));

        /// <summary>Runs a tool that must fail with its own message for a harmless mistake.</summary>
        internal static void Ng(string message, IAlgorithmTool tool)
        {
            // Calls the tool's own Run rather than the succeeding helper, so that the failed
            // result comes back for inspection.
            var result = tool.Run();

            // Both the flag and the exact text are checked, so a failure for another reason, with
            // other text, does not pass.
            Assert.False(result.Success);
            // The expected message is compared verbatim, so any change to the tool's wording
            // breaks these tests.
            Assert.Equal(message, result.Message);
        }

        /// <summary>Edges of Box(60, 60, 140, 140): left, right, top, bottom.</summary>
        private static Bitmap Square => Scene(Box(60, 60, 140, 140));

        /// <summary>
        /// Scans left to right across the square's left edge at x = 59.5; the 40-wide region spans
        /// x 40..80, leaving 20 px on either side of the edge.
        /// </summary>
        private static GraspLineRoi Left => Line(60, 100);

        /// <summary>
        /// The right edge of the square lies at x = 139.5, in the middle of this region's span of
        /// 120..160.
        /// </summary>
        private static GraspLineRoi Right => Line(140, 100);

        /// <summary>
        /// An angle of 90 scans top to bottom, across the top edge at y = 59.5.
        /// </summary>
        private static GraspLineRoi Top => Line(100, 60, 90);

        /// <summary>
        /// Crosses the bottom edge at y = 139.5, again scanning downwards.
        /// </summary>
        private static GraspLineRoi Bottom => Line(100, 140, 90);

        #endregion

        #region lines and angles

        /// <summary>
        /// The bright part lies under the wedge line: a flat edge near y = 99.5 for x ≤ 100, then
        /// the edge rising at 30° to the right.
        /// </summary>
        private static Bitmap Wedged => Scene(Wedge());

        /// <summary>The flat edge and the edge at 30° of the wedge.</summary>
        private static GraspLineRoi Flat => Line(60, 100, 90);

        /// <summary>
        /// At x = 150 the slope lies at y = 100 − 50·tan 30° ≈ 100 − 28.9 = 71.1, so a region
        /// centred at y = 71 and scanning downwards sits on the sloped edge.
        /// </summary>
        private static GraspLineRoi Slope => Line(150, 71, 90);

        /// <summary>
        /// The flat and sloped edges meet at 30°; the range of ±1° allows for the pixel steps of
        /// the drawn slope.
        /// </summary>
        [Fact]
        public void Angle4LinesMeasures30Degrees() => Assert.InRange(Run("Angle4Lines", "AngleBetweenEdges", Wedged, Flat, Slope), 29, 31);

        /// <summary>
        /// Same two edges and the same output name as Angle4Lines, read from another tool.
        /// </summary>
        [Fact]
        public void CenterLine4LinesByEdgesMeasures30Degrees() =>
            Assert.InRange(Run("CenterLine4LinesByEdges", "AngleBetweenEdges", Wedged, Flat, Slope), 29, 31);

        /// <summary>
        /// Two points on the flat edge, at x = 40 and 80. Two more on the slope, at x = 130 (y ≈
        /// 100 − 30·0.577 ≈ 82.7) and x = 170 (y ≈ 59.6). Each region is centred near its edge and
        /// scans downwards.
        /// </summary>
        [Fact]
        public void CenterLine4LinesByCrossesMeasures30Degrees() => Assert.InRange(Run(Add("CenterLine4LinesByCrosses", Wedged,
            Point(40, 100, 90), Point(80, 100, 90), Point(130, 83, 90), Point(170, 60, 90)), "AngleBetweenEdges"), 29, 31);

        /// <summary>
        /// The two slope points alone span the 30° edge; this tool's output is named Angle.
        /// </summary>
        [Fact]
        public void LineByCross2CrossMeasures30Degrees() =>
            Assert.InRange(Run("LineByCross2Cross", "Angle", Wedged, Point(130, 83, 90), Point(170, 60, 90)), 29, 31);

        /// <summary>
        /// An angle of 270 scans bottom to top over the same slope, from the bright side to the
        /// dark one, and the expected result is still about 30°.
        /// </summary>
        [Fact]
        public void GraspLine4MeasurementMeasures30Degrees() => Assert.InRange(Run("GraspLine4Measurement", "Angle", Wedged, Line(150, 71, 270)), 29, 31);

        #endregion

        #region intersections and centres

        /// <summary>
        /// The left and top edges meet at the corner (59.5, 59.5); the range 59..60 holds it.
        /// </summary>
        [Fact]
        public void Intersection4LinesFindsACorner() => Assert.InRange(Run("Intersection4Lines", "Intersection_X", Square, Left, Top), 59, 60);

        /// <summary>
        /// The four sides are given as left, top, right, bottom; with edges at 59.5 and 139.5, the
        /// centre x is 99.5.
        /// </summary>
        [Fact]
        public void CenterPoint4QuadrangleFindsTheCentre() =>
            Assert.InRange(Run(Add("CenterPoint4Quadrangle", Square, Left, Top, Right, Bottom), "Intersection_X"), 99, 100);

        /// <summary>
        /// The edge points on row 100 lie at x = 59.5 and 139.5, so their midpoint is x = 99.5.
        /// </summary>
        [Fact]
        public void CenterPoint4Cross2CrossFindsTheMiddle() =>
            Assert.InRange(Run("CenterPoint4Cross2Cross", "Intersection_X", Square, Point(60, 100), Point(140, 100)), 99, 100);

        /// <summary>
        /// The point found on the top edge is about (100, 59.5); its foot on the right line x =
        /// 139.5 has x = 139.5.
        /// </summary>
        [Fact]
        public void Pedal4Cross2LineFindsTheFoot() => Assert.InRange(Run("Pedal4Cross2Line", "Pedal_X", Square, Point(100, 60, 90), Right), 139, 140);

        /// <summary>
        /// The triangle's corners lie near (59.5, 59.5), (59.5, 180) and (180, 59.5), and Line(120,
        /// 120) crosses the diagonal x + y ≈ 240. The mean x of the corners is about 99.7, inside
        /// 99..101.
        /// </summary>
        [Fact]
        public void CenterPoint4TriangleFindsTheCentre() => Assert.InRange(Run(Add("CenterPoint4Triangle",
            Scene((x, y) => x >= 60 && y >= 60 && x + y < 240), Left, Top, Line(120, 120)), "Intersection_X"), 99, 101);

        #endregion

        #region distances

        /// <summary>
        /// The edge points lie at x = 59.5 and 139.5, so 139.5 − 59.5 = 80.
        /// </summary>
        [Fact]
        public void Distance4Cross2CrossMeasures80() => Assert.InRange(Run("Distance4Cross2Cross", "Distance", Square, Point(60, 100), Point(140, 100)), 79, 81);

        /// <summary>
        /// From the left-edge point at x = 59.5 to the right line at x = 139.5 the distance is 80.
        /// </summary>
        [Fact]
        public void Distance4Cross2LineMeasures80() => Assert.InRange(Run("Distance4Cross2Line", "Distance", Square, Point(60, 100), Right), 79, 81);

        /// <summary>
        /// The two left-edge points at y = 80 and 120 have their centre at (59.5, 100), which lies
        /// 80 from the right line.
        /// </summary>
        [Fact]
        public void Distance4CrossCenter2LineMeasures80() =>
            Assert.InRange(Run(Add("Distance4CrossCenter2Line", Square, Point(60, 80), Point(60, 120), Right), "Distance"), 79, 81);

        /// <summary>
        /// The contrast of the scene is 220 − 30 = 190, below the threshold of 255 set here. The
        /// expected distance of 80 therefore relies on the smart grasp not using that threshold.
        /// </summary>
        [Fact]
        public void Distance4CrossCenter2LineWithTheSmartGraspSetsItsOwnThreshold()
        {
            // The regions are two points on the left edge and the right line, as in
            // Distance4CrossCenter2LineMeasures80.
            IAlgorithmTool tool = Add("Distance4CrossCenter2Line", Square, Point(60, 80), Point(60, 120), Right);
            // Switches on the property named with _2.
            tool.InputProperties["SmartGraspLine_2"].Value = true;
            // A threshold no edge of this scene reaches, since its largest step is 190.
            tool.InputProperties["ContrastThreshold_2"].Value = 255;

            // Written out in full because the tool is changed after Add; the Run(code, …) shortcut
            // would build and run it in one go.
            Assert.InRange(Output(GraspToolTests.Run(tool), "Distance"), 79, 81);
        }

        /// <summary>
        /// Left, top and bottom regions on the square, whose sides are 80 long; the expected 80 is
        /// that side length.
        /// </summary>
        [Fact]
        public void Distance4Cross2Line2Measures80() => Assert.InRange(Run(Add("Distance4Cross2Line2", Square, Left, Top, Bottom), "Distance"), 79, 81);

        /// <summary>
        /// The left and right edges are parallel and lie 139.5 − 59.5 = 80 apart.
        /// </summary>
        [Fact]
        public void Distance4Line2LineMeasures80() => Assert.InRange(Run("Distance4Line2Line", "Distance", Square, Left, Right), 79, 81);

        /// <summary>
        /// Same pair of edges; the distance taken between their centres is also 80.
        /// </summary>
        [Fact]
        public void Distance4Line2LineCenterMeasures80() => Assert.InRange(Run("Distance4Line2LineCenter", "Distance", Square, Left, Right), 79, 81);

        /// <summary>
        /// The horizontal distance between the two vertical edges is 80.
        /// </summary>
        [Fact]
        public void Distance4Line2LineHorizonMeasures80() => Assert.InRange(Run(Add("Distance4Line2LineHorizon", Square, Left, Right), "Distance"), 79, 81);

        /// <summary>
        /// The top and bottom edges at y = 59.5 and 139.5 are 80 apart vertically.
        /// </summary>
        [Fact]
        public void Distance4Line2LineVerticalMeasures80() => Assert.InRange(Run(Add("Distance4Line2LineVertical", Square, Top, Bottom), "Distance"), 79, 81);

        /// <summary>The regions of n pairs of lines, each pair the given two.</summary>
        private static IRoiData[] Pairs(int n, IRoiData first, IRoiData second) => Enumerable.Repeat(new[] { first, second }, n).SelectMany(pair => pair).ToArray();

        /// <summary>
        /// Pairs(2, Left, Right) yields Left, Right, Left, Right; Distance2 is read, the second
        /// pair's value.
        /// </summary>
        [Fact]
        public void Distance4Line2Line2MeasuresEachPair() => Assert.InRange(Run("Distance4Line2Line2", "Distance2", Square, Pairs(2, Left, Right)), 79, 81);

        /// <summary>
        /// Eight regions, four pairs of left and right; Distance4 is the fourth pair's result.
        /// </summary>
        [Fact]
        public void Distance4Line2Line4MeasuresEachPair() => Assert.InRange(Run("Distance4Line2Line4", "Distance4", Square, Pairs(4, Left, Right)), 79, 81);

        /// <summary>
        /// Sixteen regions, eight pairs of top and bottom, so Distance8 also measures 80
        /// vertically.
        /// </summary>
        [Fact]
        public void Distance4Line2Line8MeasuresEachPair() => Assert.InRange(Run("Distance4Line2Line8", "Distance8", Square, Pairs(8, Top, Bottom)), 79, 81);

        /// <summary>
        /// The extra box from x = 180 gives an edge at 179.5; the square's centre x of 99.5 lies 80
        /// from it.
        /// </summary>
        [Fact]
        public void Distance4QuadrangleCenter2LineMeasures80() => Assert.InRange(Run("Distance4QuadrangleCenter2Line", "Distance",
            Scene(Box(60, 60, 140, 140), Box(180, 0, 200, 200)), Left, Top, Right, Bottom, Line(180, 100)), 79, 81);

        /// <summary>
        /// From the square's centre (99.5, 99.5) to the disc centre (170, 170) is 70.5 on each
        /// axis, and √2·70.5 ≈ 99.7, inside 98..100.
        /// </summary>
        [Fact]
        public void Distance4QuadrangleCenter2CircleMeasures99() => Assert.InRange(Run(Add("Distance4QuadrangleCenter2Circle",
            Scene(Box(60, 60, 140, 140), Disc(170, 170, 20)), Left, Top, Right, Bottom, Circle(170, 170, 20)), "Distance"), 98, 100);

        /// <summary>
        /// Boxes x 20..80 and 120..180 have centres at x = 49.5 and 149.5 on the same row, 100
        /// apart. Their regions come as left, top, right, bottom, first box then second.
        /// </summary>
        [Fact]
        public void Distance4QuadrangleCentersMeasures100() => Assert.InRange(Run("Distance4QuadrangleCenters", "Distance",
            Scene(Box(20, 60, 80, 140), Box(120, 60, 180, 140)), Line(20, 100), Line(50, 60, 90), Line(80, 100), Line(50, 140, 90),
            Line(120, 100), Line(150, 60, 90), Line(180, 100), Line(150, 140, 90)), 99, 101);

        /// <summary>Discs of radius 25 around (60, 60) and (60, 140); bright right of x = 149.5.</summary>
        private static Bitmap Discs => Scene(Disc(60, 60, 25), Disc(60, 140, 25), Box(150, 0, 200, 200));

        /// <summary>
        /// Circle regions of radius 25 ± 15 fit both disc borders; the centres (60, 60) and (60,
        /// 140) are 80 apart.
        /// </summary>
        [Fact]
        public void Distance4Circle2CircleMeasures80() =>
            Assert.InRange(Run("Distance4Circle2Circle", "Distance", Discs, Circle(60, 60, 25), Circle(60, 140, 25)), 79, 81);

        /// <summary>
        /// From the centre x = 60 to the edge at 149.5 is 89.5, inside 89..90.
        /// </summary>
        [Fact]
        public void Distance4Circle2LineMeasures89() => Assert.InRange(Run(Add("Distance4Circle2Line", Discs, Circle(60, 60, 25), Line(150, 100)), "Distance"), 89, 90);

        /// <summary>
        /// Both centres lie at x = 60, so either one or their midpoint is 89.5 from the edge at
        /// 149.5.
        /// </summary>
        [Fact]
        public void Distance4CircleCenters2LineMeasures89() =>
            Assert.InRange(Run(Add("Distance4CircleCenters2Line", Discs, Circle(60, 60, 25), Circle(60, 140, 25), Line(150, 100)), "Distance"), 89, 90);

        /// <summary>
        /// The point on the edge at (149.5, 60) lies 89.5 from the circle centre (60, 60) on the
        /// same row.
        /// </summary>
        [Fact]
        public void Distance4Cross2CircleMeasures89() => Assert.InRange(Run(Add("Distance4Cross2Circle", Discs, Point(150, 60), Circle(60, 60, 25)), "Distance"), 89, 90);

        /// <summary>
        /// The circle centres project onto the line x = 149.5 at y = 60 and 140, so the feet are 80
        /// apart.
        /// </summary>
        [Fact]
        public void CalcDistanceAMeasuresBetweenTheFeet() =>
            Assert.InRange(Run("CalcDistanceA", "DistanceA", Discs, Line(150, 100), Circle(60, 60, 25), Circle(60, 140, 25)), 79, 81);

        /// <summary>
        /// Bulges with tips at (99.5, 60) and (109.5, 140), a disc around (160, 60) and an edge at
        /// x = 139.5 above y = 30.
        /// </summary>
        private static Bitmap Bulges => Scene(Bulge(80, 60, 20), Bulge(80, 140, 30), Disc(160, 60, 20), Box(140, 0, 200, 30));

        /// <summary>
        /// Spans x 70..110 and y 30..90, holding the whole upper bulge of Bulge(80, 60, 20), whose
        /// edge runs from x = 79.5 up to its tip at 99.5.
        /// </summary>
        private static GraspLineRoi UpperCurve => new GraspLineRoi { Location = new PointF(90, 60), Width = 40, Height = 60 };

        /// <summary>
        /// The range 60..62.5 fits the distance from the disc centre to the tip: 160 − 99.5 = 60.5.
        /// The disc's border near x = 139.5 would give 40 instead.
        /// </summary>
        [Fact]
        public void Distance4Circle2CurveTipMeasuresToTheTip() =>
            Assert.InRange(Run(Add("Distance4Circle2CurveTip", Bulges, Circle(160, 60, 20), UpperCurve), "Distance"), 60, 62.5);

        /// <summary>
        /// The tips lie at x = 99.5 and 109.5, so DistanceH is 10. The second region spans x
        /// 70..120 so that it holds the longer bulge.
        /// </summary>
        [Fact]
        public void Distance4CurveTipsMeasuresBetweenTheTips() => Assert.InRange(Run("Distance4CurveTips", "DistanceH", Bulges,
            UpperCurve, new GraspLineRoi { Location = new PointF(95, 140), Width = 50, Height = 60 }), 9, 11);

        /// <summary>
        /// Line(140, 15) crosses the edge x = 139.5 of the box above y = 30; from the tip at 99.5
        /// that is 40.
        /// </summary>
        [Fact]
        public void Distance4Curve2LineMeasuresFromTheTip() => Assert.InRange(Run("Distance4Curve2Line", "MinDistance", Bulges, UpperCurve, Line(140, 15)), 39.5, 42);

        #endregion

        #region circles

        /// <summary>A ring between the radii 30 and 50 around (100, 100).</summary>
        private static Bitmap Ring => Scene((x, y) => Disc(100, 100, 50)(x, y) && !Disc(100, 100, 30)(x, y));

        /// <summary>
        /// The outer border lies about 50.5 from the centre. The ring 35..65 of this region
        /// excludes the inner border at about 30.5.
        /// </summary>
        [Fact]
        public void GraspCircle4MeasurementMeasuresRadius50() => Assert.InRange(Run("GraspCircle4Measurement", "Radius", Ring, Circle(100, 100, 50)), 49.5, 51);

        /// <summary>
        /// Points on the outer border at the left, top (scanning down) and right; three points fix
        /// one circle of radius about 50.
        /// </summary>
        [Fact]
        public void GraspCircleBy3CrossesMeasuresRadius50() =>
            Assert.InRange(Run(Add("GraspCircleBy3Crosses", Ring, Point(50, 100), Point(100, 50, 90), Point(150, 100)), "Radius"), 49.5, 51);

        /// <summary>
        /// Both borders are centred at (100, 100), so their centres differ by almost 0.
        /// </summary>
        [Fact]
        public void CircularConcentricityOfARingIsNought() =>
            Assert.InRange(Run("CircularConcentricity", "Distance", Ring, Circle(100, 100, 30), Circle(100, 100, 50)), 0, 0.5);

        /// <summary>
        /// Each ring sees one border only (15..45 the inner one, 35..65 the outer one); 50 − 30 =
        /// 20.
        /// </summary>
        [Fact]
        public void Distance4ConcentricCirclesMeasures20() =>
            Assert.InRange(Run("Distance4ConcentricCircles", "Distance", Ring, Circle(100, 100, 30), Circle(100, 100, 50)), 19, 21);

        /// <summary>
        /// The outer radius is read from the second circle, the one of radius 50.
        /// </summary>
        [Fact]
        public void RingRadiusMeasuresRadius50() => Assert.InRange(Run("RingRadius", "OuterRadius", Ring, Circle(100, 100, 30), Circle(100, 100, 50)), 49.5, 51);

        /// <summary>
        /// Scene() with no shapes draws every pixel dark, so the circle region finds no edge
        /// points.
        /// </summary>
        [Fact]
        public void CircleToolSaysWhenItFindsNoCircle() =>
            Ng("抓圆1失败：检测到的边缘点不足，无法拟合圆", "GraspCircle4Measurement", Scene(), Circle(100, 100, 50));

        #endregion

        #region widths

        /// <summary>
        /// The band holds rows 80..119, so its edges lie at 79.5 and 119.5, 40 apart; the 60-high
        /// region spans rows 70..130.
        /// </summary>
        [Fact]
        public void EdgeWidthMeasures40() => Assert.InRange(Run(Add("EdgeWidth", Scene(Box(0, 80, 200, 120)), Rect(100, 100, 120, 60)), "Width"), 39.5, 40.5);

        /// <summary>
        /// The bright band holds the points less than 20 from a line through (100, 100), measured
        /// along 30°, so it is 40 wide. The region is turned by the same 30° to lie across it.
        /// </summary>
        [Fact]
        public void EdgeWidthWithAngleMeasures40AcrossABandAt30Degrees() => Assert.InRange(Run(Add("EdgeWidthWithAngle",
            Scene((x, y) => Math.Abs((x - 100) * Math.Cos(Math.PI / 6) + (y - 100) * Math.Sin(Math.PI / 6)) < 20), Rect(100, 100, 80, 30, 30)), "Width"), 39, 41);

        /// <summary>
        /// The sector 30..70 holds both borders of the ring between radii 40 and 60, 20 apart.
        /// </summary>
        [Fact]
        public void EdgeWidth4CircleMeasures20() => Assert.InRange(Run(Add("EdgeWidth4Circle",
            Scene((x, y) => Disc(100, 100, 60)(x, y) && !Disc(100, 100, 40)(x, y)), Sector(30, 70)), "Width"), 19, 21);

        /// <summary>Bars 20, 30 and 20 high whose centres are 55 and 60 apart.</summary>
        private static Bitmap Bars => Scene(Box(0, 40, 200, 60), Box(0, 100, 200, 130), Box(0, 160, 200, 180));

        /// <summary>
        /// Bars of rows 40..59, 100..129 and 160..179 fall inside the region's rows 20..200; the
        /// widest one is 30 high.
        /// </summary>
        [Fact]
        public void EdgeIntervalMeasuresTheBars() => Assert.InRange(Run("EdgeInterval", "MaxWidth", Bars, Rect(100, 110, 40, 180)), 29.5, 30.5);

        /// <summary>
        /// The bar centres lie at 49.5, 114.5 and 169.5, so they are 65 and 55 apart; MinWidth is
        /// the smaller, 55.
        /// </summary>
        [Fact]
        public void EdgePitchMeasuresBetweenTheBars() => Assert.InRange(Run(Add("EdgePitch", Bars, Rect(100, 110, 40, 180)), "MinWidth"), 54.5, 55.5);

        /// <summary>
        /// Each spoke is 20° wide; at the sector's middle radius of 50 that is 20·π/180·50 ≈ 17.5
        /// px, with ±1 allowed.
        /// </summary>
        [Fact]
        public void EdgeInterval4CircleMeasuresTheSpokes() => Assert.InRange(Run("EdgeInterval4Circle", "MaxWidth", Scene(Spokes()), Sector(30, 70)),
            20 * Math.PI / 180 * 50 - 1, 20 * Math.PI / 180 * 50 + 1);

        /// <summary>
        /// Spokes repeat every 90°, so the average angle between them is about 90.
        /// </summary>
        [Fact]
        public void EdgePitch4CircleMeasuresBetweenTheSpokes() => Assert.InRange(Run(Add("EdgePitch4Circle", Scene(Spokes()), Sector(30, 70)), "AvgAngle"), 89, 91);

        /// <summary>
        /// A sector over the blank upper half, turned onto the drawn lower half by a position
        /// correction of 180°, measures there what the sector drawn there measures.
        /// </summary>
        [Theory]
        [InlineData("EdgeWidth4Circle", "Point_1_Y")]
        [InlineData("EdgeInterval4Circle", "MaxWidth")]
        [InlineData("EdgePitch4Circle", "AvgAngle")]
        public void CircleEdgeToolsSearchTheirSectorWhereTheCorrectionTurnsIt(string code, string output)
        {
            // Only rows below y = 100 are drawn: the ring between 40 and 60 for EdgeWidth4Circle,
            // the spokes for the other two.
            Bitmap lowerHalf = Scene((x, y) => y > 100 && (code == "EdgeWidth4Circle" ? Disc(100, 100, 60)(x, y) && !Disc(100, 100, 40)(x, y) : Spokes()(x, y)));
            // The sector runs from 180 to 360 and lies over the blank half. The matrix maps (x, y)
            // to (200 − x, 200 − y), a half turn about (100, 100), which moves the sector onto the
            // drawn half; TransformRoi needs the cast to the canvas tool.
            IAlgorithmTool turned = Add(code, lowerHalf, Sector(30, 70, 180));
            ((AbstractAlgorithmCanvasTool)turned).TransformRoi(new PositionCorrectionInfo { TransformMatrix = new float[] { -1, 0, 0, 0, -1, 0, 200, 200, 1 } });
            // Reference value: the same tool with a 0..180 sector laid directly on the drawn half.
            double drawn = Run(Add(code, lowerHalf, Sector(30, 70, 0, 180)), output);

            // The turned tool must measure within 1 of the reference, showing it searched where
            // the correction moved its sector.
            Assert.InRange(Run(turned, output), drawn - 1, drawn + 1);
        }

        [Fact]
        public void EdgePeekGoesFromTheOutermostToTheInnermostPeaks()
        {
            // A box of rows 60..139 with a tab of rows 50..59 on top; the 140-high region spans
            // rows 30..170. The outermost edges lie at 49.5 and 139.5, the inner top edge at 59.5.
            IAlgorithmTool tool = GraspToolTests.Run(Add("EdgePeek", Scene(Box(40, 60, 160, 140), Box(90, 50, 110, 60)), Rect(100, 100, 140, 140)));

            // From the tab's top at 49.5 to the bottom at 139.5 is 90.
            Assert.InRange(Output(tool, "MaxWidth"), 89.5, 90.5);
            // From the box's own top at 59.5 to the bottom at 139.5 is 80.
            Assert.InRange(Output(tool, "MinWidth"), 79.5, 80.5);
        }

        /// <summary>
        /// An empty scene has no edges, so the width tool has nothing to measure.
        /// </summary>
        [Fact]
        public void WidthToolSaysWhenItFindsNoEdge() => Ng("未找到边缘点", Add("EdgeWidth", Scene(), Rect(100, 100, 120, 60)));

        #endregion

        #region as 添加工具 adds them

        /// <summary>Per tool: a fitting image and the shapes its own regions are dragged onto, in their order.</summary>
        private static readonly Dictionary<string, Func<(Bitmap Image, IRoiData[] Rois)>> Drawn = new Dictionary<string, Func<(Bitmap, IRoiData[])>>
        {
            // Each entry is a function, so its image and regions are built anew whenever a test
            // case calls it. Regions are listed in the order the tool reads them.
            ["GraspLine4Measurement"] = () => (Wedged, new IRoiData[] { Slope }),
            ["Angle4Lines"] = () => (Wedged, new IRoiData[] { Flat, Slope }),
            ["CenterLine4LinesByEdges"] = () => (Wedged, new IRoiData[] { Flat, Slope }),
            ["LineByCross2Cross"] = () => (Wedged, new IRoiData[] { Point(130, 83, 90), Point(170, 60, 90) }),
            ["Intersection4Lines"] = () => (Square, new IRoiData[] { Left, Top }),
            ["Distance4Line2Line"] = () => (Square, new IRoiData[] { Left, Right }),
            ["Distance4Line2LineCenter"] = () => (Square, new IRoiData[] { Left, Right }),
            ["Distance4QuadrangleCenters"] = () => (Scene(Box(20, 60, 80, 140), Box(120, 60, 180, 140)), new IRoiData[] { Line(20, 100), Line(50, 60, 90),
                Line(80, 100), Line(50, 140, 90), Line(120, 100), Line(150, 60, 90), Line(180, 100), Line(150, 140, 90) }),
            ["CenterPoint4Cross2Cross"] = () => (Square, new IRoiData[] { Point(60, 100), Point(140, 100) }),
            ["Distance4Cross2Cross"] = () => (Square, new IRoiData[] { Point(60, 100), Point(140, 100) }),
            ["Distance4QuadrangleCenter2Line"] = () => (Scene(Box(60, 60, 140, 140), Box(180, 0, 200, 200)), new IRoiData[] { Left, Top, Right, Bottom, Line(180, 100) }),
            ["Distance4Cross2Line"] = () => (Square, new IRoiData[] { Point(60, 100), Right }),
            ["Pedal4Cross2Line"] = () => (Square, new IRoiData[] { Point(100, 60, 90), Right }),
            ["Distance4Circle2Circle"] = () => (Discs, new IRoiData[] { Circle(60, 60, 25), Circle(60, 140, 25) }),
            ["CalcDistanceA"] = () => (Discs, new IRoiData[] { Line(150, 100), Circle(60, 60, 25), Circle(60, 140, 25) }),
            ["Distance4CurveTips"] = () => (Bulges, new IRoiData[] { UpperCurve, new GraspLineRoi { Location = new PointF(95, 140), Width = 50, Height = 60 } }),
            ["Distance4Curve2Line"] = () => (Bulges, new IRoiData[] { UpperCurve, Line(140, 15) }),
            ["GraspCircle4Measurement"] = () => (Ring, new IRoiData[] { Circle(100, 100, 50) }),
            ["CircleStripMinMaxWidth"] = () => (Ring, new IRoiData[] { Circle(100, 100, 40) }),
            ["CircularConcentricity"] = () => (Ring, new IRoiData[] { Circle(100, 100, 30), Circle(100, 100, 50) }),
            ["Distance4ConcentricCircles"] = () => (Ring, new IRoiData[] { Circle(100, 100, 30), Circle(100, 100, 50) }),
            ["RingRadius"] = () => (Ring, new IRoiData[] { Circle(100, 100, 30), Circle(100, 100, 50) }),
            ["CircularDegree"] = () => (Scene(Disc(100, 100, 40)), new IRoiData[] { Rect(100, 100, 120, 120) }),
            ["PinDetection"] = () => (Scene(Box(40, 90, 50, 110), Box(90, 90, 100, 110), Box(140, 90, 150, 110)), new IRoiData[] { Rect(100, 100, 160, 60) }),
            ["EdgeInterval"] = () => (Bars, new IRoiData[] { Rect(100, 110, 40, 180) }),
            ["EdgeInterval4Circle"] = () => (Scene(Spokes()), new IRoiData[] { Sector(30, 70) }),
            ["Distance4CircleCenters2Line"] = () => (Discs, new IRoiData[] { Circle(60, 60, 25), Circle(60, 140, 25), Line(150, 100) }),
            ["Distance4Circle2Line"] = () => (Discs, new IRoiData[] { Circle(60, 60, 25), Line(150, 100) }),
            ["Distance4Cross2Circle"] = () => (Discs, new IRoiData[] { Point(150, 60), Circle(60, 60, 25) }),
            ["Distance4Circle2CurveTip"] = () => (Bulges, new IRoiData[] { Circle(160, 60, 20), UpperCurve }),
            ["Distance4Line2LineHorizon"] = () => (Square, new IRoiData[] { Left, Right }),
            ["Distance4Line2LineVertical"] = () => (Square, new IRoiData[] { Top, Bottom }),
            ["Distance4Cross2Line2"] = () => (Square, new IRoiData[] { Left, Top, Bottom }),
            ["Distance4CrossCenter2Line"] = () => (Square, new IRoiData[] { Point(60, 80), Point(60, 120), Right }),
            ["Distance4QuadrangleCenter2Circle"] = () => (Scene(Box(60, 60, 140, 140), Disc(170, 170, 20)), new IRoiData[] { Left, Top, Right, Bottom, Circle(170, 170, 20) }),
            ["CenterPoint4Quadrangle"] = () => (Square, new IRoiData[] { Left, Top, Right, Bottom }),
            ["CenterPoint4Triangle"] = () => (Scene((x, y) => x >= 60 && y >= 60 && x + y < 240), new IRoiData[] { Left, Top, Line(120, 120) }),
            ["CenterLine4LinesByCrosses"] = () => (Wedged, new IRoiData[] { Point(40, 100, 90), Point(80, 100, 90), Point(130, 83, 90), Point(170, 60, 90) }),
            ["GraspCircleBy3Crosses"] = () => (Ring, new IRoiData[] { Point(50, 100), Point(100, 50, 90), Point(150, 100) }),
            ["TrendEdgeWidth4Convex"] = () => (Discs, new IRoiData[] { Circle(60, 60, 25) }),
            ["EdgeWidth4Circle"] = () => (Ring, new IRoiData[] { Sector(20, 60) }),
            ["EdgePitch4Circle"] = () => (Scene(Spokes()), new IRoiData[] { Sector(30, 70) }),
            ["EdgePitch"] = () => (Bars, new IRoiData[] { Rect(100, 110, 40, 180) }),
            ["EdgeWidth"] = () => (Square, new IRoiData[] { Rect(100, 100, 40, 120) }),
            ["EdgeWidthWithAngle"] = () => (Square, new IRoiData[] { Rect(100, 100, 120, 40) }),
            ["EdgePeek"] = () => (Square, new IRoiData[] { Rect(100, 100, 40, 120) }),
            ["TrendEdgeWidth"] = () => (Square, new IRoiData[] { Rect(100, 100, 40, 120) }),
            ["CreatingMask"] = () => (Square, new IRoiData[] { Rect(100, 100, 40, 120) }),
            ["PreprocessorTool"] = () => (Square, new IRoiData[0]),
        };

        /// <summary>
        /// MemberData needs object arrays; one case per key, so a new entry in Drawn becomes a new
        /// test case.
        /// </summary>
        public static IEnumerable<object[]> DrawnCodes => Drawn.Keys.Select(code => new object[] { code });

        /// <summary>A tool as 添加工具 adds it runs once its own regions are dragged onto the part.</summary>
        [Theory]
        [MemberData(nameof(DrawnCodes))]
        public void AddedToolRunsOnItsOwnRegions(string code)
        {
            // Builds this code's image and regions.
            var (image, rois) = Drawn[code]();

            // No output is checked; the case rests on the run itself with the regions in the
            // listed order.
            GraspToolTests.Run(Add(code, image, rois));
        }

        #endregion
    }
}
