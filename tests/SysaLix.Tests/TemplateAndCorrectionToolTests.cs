/*
 * Tests template-matching, counting and position-correction tools on 140×140 gray scenes drawn
 * from shape functions. Draw samples a shape through the inverse of a move, so the current image
 * shows the reference scene turned about From and then shifted so that From lands on To. Move
 * applies the same move forwards to a point, which gives where a region should end up. Tools come
 * from GraspToolTests.Add with their regions, and Tool attaches the reference image. The Templates
 * and Corrections tables give each code its move, its regions and how its outputs are read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSLib.Settings;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The template tools and the position-correction tools of the plug-in, created by the factory
    /// by their code, with a reference image and a current image of 140×140 drawn here: the part
    /// on the current image is the reference part moved (turned about From, then From put on To).
    /// </summary>
    [Collection("Plugin")]
    public class TemplateAndCorrectionToolTests
    {
        /// <summary>
        /// Side of every scene. The search rectangles Rect(70, 70, Size, Size) are centred on the
        /// image and therefore cover all of it.
        /// </summary>
        private const int Size = 140;

        /// <summary>
        /// Returns the gray level at a real-valued point, so Draw can sample it at rotated
        /// positions.
        /// </summary>
        private delegate int Shape(double x, double y);

        /// <summary>An L of bright bars with a gray square in its open corner, 28×28 around (0,0).</summary>
        private static int L(double u, double v) =>
            u < -4 || v < -4 ? 220 : u >= 4 && v >= 4 && u < 10 && v < 10 ? 130 : 40;

        /// <summary>L parts centred at (X,Y), each turned by A, on a dark background.</summary>
        private static Shape Parts(params (double X, double Y, double A)[] parts) => (x, y) =>
        {
            // The first part whose 28×28 square contains the point supplies the level, so where
            // parts overlap the earlier one wins.
            foreach (var p in parts)
            {
                // (u, v) is the point in the part's own frame: shifted by the part's centre and
                // turned by −A. For example, with A = 90 a point 10 px right of the centre gives r
                // = −π/2, u = 0 and v = −10.
                double r = -p.A * Math.PI / 180, u = (x - p.X) * Math.Cos(r) - (y - p.Y) * Math.Sin(r), v = (x - p.X) * Math.Sin(r) + (y - p.Y) * Math.Cos(r);
                if (u >= -14 && u < 14 && v >= -14 && v < 14)
                {
                    return L(u, v);
                }
            }
            // Outside every part the level is 40, the same as the dark level of the L.
            return 40;
        };

        /// <summary>
        /// A disc at level 220 on a 40 background. Points exactly on the rim count as inside.
        /// </summary>
        private static Shape Disc(double cx, double cy, double r) => (x, y) => (x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r ? 220 : 40;

        /// <summary>The shape moved: turned by angle about from, then from put on to.</summary>
        private static Bitmap Draw(Shape shape, double angle = 0, PointF from = default, PointF to = default)
        {
            // Each pixel undoes the move before sampling: subtract To, turn by −angle, add From.
            // For example, with angle 0, From (50,50) and To (62,57), pixel (62,57) samples the
            // shape at (50,50).
            double r = -angle * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
            return PreprocessorTests.Gray((x, y) =>
            {
                double u = x - to.X, v = y - to.Y;
                return shape(u * c - v * s + from.X, u * s + v * c + from.Y);
            }, Size);
        }

        /// <summary>
        /// The forward version of Draw's mapping: turn p by the angle about from, then shift from
        /// onto to. For example, region (60,45) with angle 0, from (50,50) and to (62,57) becomes
        /// (72,52).
        /// </summary>
        private static PointF Move(PointF p, double angle, PointF from, PointF to)
        {
            double r = angle * Math.PI / 180, u = p.X - from.X, v = p.Y - from.Y;
            return new PointF((float)(u * Math.Cos(r) - v * Math.Sin(r) + to.X), (float)(u * Math.Sin(r) + v * Math.Cos(r) + to.Y));
        }

        /// <summary>
        /// Location is the rectangle's centre, not a corner.
        /// </summary>
        private static SetRectRoi Rect(float cx, float cy, float w, float h) => new SetRectRoi { Location = new PointF(cx, cy), Width = w, Height = h };

        private static IAlgorithmTool Tool(string code, Bitmap reference, Bitmap image, params IRoiData[] rois)
        {
            IAlgorithmTool tool = GraspToolTests.Add(code, image, rois);
            // Passing null leaves DetectionReferenceImage unset, which
            // MissingReferenceImageGivesItsMessage relies on.
            tool.DetectionReferenceImage = reference == null ? null : new ReferenceImage { BitmapImage = reference };
            return tool;
        }

        /// <summary>
        /// Converts an output value of any numeric type to double.
        /// </summary>
        private static double Output(IAlgorithmTool tool, string code) => Convert.ToDouble(tool.OutputProperties[code].Value);

        /// <summary>
        /// PartAt is the From point of the first three rows of Corrections.
        /// </summary>
        private static readonly PointF PartAt = new PointF(50, 50);

        /// <summary>Per template tool: the part's turn, its regions (template and search) and how its outputs give the found centre.</summary>
        private static readonly Dictionary<string, (double Angle, IRoiData[] Rois, Func<IAlgorithmTool, PointF> Centre)> Templates =
            new Dictionary<string, (double, IRoiData[], Func<IAlgorithmTool, PointF>)>
            {
                // Most rows list a 36×36 template around the reference part, then the whole image
                // as the search region; SmallAngleTemplateMatchSimple lists the search region
                // first. For SmallAngleShadingPattern the centre is its offsets plus Size/2 = 70,
                // so the expected (80,74) needs offsets of (10,4).
                ["AllAngleShadingPattern"] = (60, new IRoiData[] { Rect(50, 50, 36, 36), Rect(70, 70, Size, Size) },
                    t => new PointF((float)Output(t, "Center_X"), (float)Output(t, "Center_Y"))),
                ["AllAngleTemplateMatchSimple"] = (-110, new IRoiData[] { Rect(50, 50, 36, 36), Rect(70, 70, Size, Size) },
                    t => new PointF((float)Output(t, "Center_X"), (float)Output(t, "Center_Y"))),
                ["SmallAngleShadingPattern"] = (5, new IRoiData[] { Rect(50, 50, 36, 36), Rect(70, 70, Size, Size) },
                    t => new PointF((float)Output(t, "Offset_X") + Size / 2, (float)Output(t, "Offset_Y") + Size / 2)),
                ["SmallAngleTemplateMatchSimple"] = (-6, new IRoiData[] { Rect(70, 70, Size, Size), Rect(50, 50, 36, 36) },
                    t => new PointF((float)Output(t, "Center_X"), (float)Output(t, "Center_Y"))),
            };

        [Theory]
        [InlineData("AllAngleShadingPattern")]
        [InlineData("AllAngleTemplateMatchSimple")]
        [InlineData("SmallAngleShadingPattern")]
        [InlineData("SmallAngleTemplateMatchSimple")]
        public void TemplateToolFindsThePartAtItsShiftAndTurn(string code)
        {
            var (angle, rois, centre) = Templates[code];
            // The part is moved from (50,50) to (80,74) and turned by the row's angle.
            var to = new PointF(80, 74);
            IAlgorithmTool tool = Tool(code, Draw(Parts((50, 50, 0))), Draw(Parts((to.X, to.Y, angle))), rois);
            // LoadTemplate is set before the first run, as in every template tool run in this
            // file.
            tool.InputProperties["LoadTemplate"].Value = true;

            var result = tool.Run(true);

            Assert.True(result.Success, result.Message);
            PointF found = centre(tool);
            // The found centre must lie within 2 px of To. The next checks require an angle within
            // 2 degrees of the drawn turn and a reliability above 0.8.
            Assert.InRange(found.X, to.X - 2, to.X + 2);
            Assert.InRange(found.Y, to.Y - 2, to.Y + 2);
            Assert.InRange(Output(tool, "Angle"), angle - 2, angle + 2);
            Assert.True(Output(tool, "Reliability") > 0.8);
        }

        [Fact]
        public void CuttingTheTemplateLeavesTheReferenceImageAsItWas()
        {
            var (angle, rois, _) = Templates["SmallAngleShadingPattern"];
            // Two identical drawings: one is handed to the tool as its reference, and the other is
            // kept for comparison.
            Bitmap reference = Draw(Parts((50, 50, 0))), drawn = Draw(Parts((50, 50, 0)));
            IAlgorithmTool tool = Tool("SmallAngleShadingPattern", reference, Draw(Parts((80, 74, angle))), rois);
            tool.InputProperties["LoadTemplate"].Value = true;

            Assert.True(tool.Run(true).Success);

            // Compares all 140×140 = 19,600 pixels, with x = i % Size and y = i / Size. A single
            // differing pixel makes the count non-zero.
            Assert.Equal(0, Enumerable.Range(0, Size * Size).Count(i => reference.GetPixel(i % Size, i / Size) != drawn.GetPixel(i % Size, i / Size)));
        }

        [Theory]
        [InlineData("CountByAllAngleShadingPattern")]
        [InlineData("CountBySmallAngleShadingPattern")]
        public void CountToolCountsTheThreeCopies(string code)
        {
            // The all-angle tool gets copies turned by ±90 degrees, and the small-angle tool
            // copies turned by ±3 degrees.
            double turn = code.Contains("AllAngle") ? 90 : 3;
            // Three copies of the part: two turned in opposite directions and one unturned. The
            // template rectangle surrounds the reference part at (35,35).
            IAlgorithmTool tool = Tool(code, Draw(Parts((35, 35, 0))), Draw(Parts((35, 105, turn), (105, 35, -turn), (100, 100, 0))),
                Rect(35, 35, 36, 36), Rect(70, 70, Size, Size));
            tool.InputProperties["LoadTemplate"].Value = true;

            var result = tool.Run(true);

            Assert.True(result.Success, result.Message);
            Assert.Equal(3, Convert.ToInt32(tool.OutputProperties["Count"].Value));
        }

        /// <summary>The template and count-folder tools as 添加工具 adds them run once their own regions (template, then search) are dragged onto the part.</summary>
        [Theory]
        [InlineData("SmallAngleShadingPattern", 2)]
        [InlineData("AllAngleShadingPattern", 2)]
        [InlineData("AllAngleTemplateMatchSimple", 2)]
        [InlineData("PositionCorrectionByAllAngleTemplateMatch", 2)]
        [InlineData("CountBySmallAngleShadingPattern", 2)]
        [InlineData("PositionCorrectionBySmallAngleTemplateMatch", 2)]
        [InlineData("CountByEdge", 1)]
        public void AddedTemplateOrCountToolRunsOnItsOwnRegions(string code, int regions)
        {
            Bitmap part = Draw(Parts((50, 50, 0)));
            // Take(regions) hands over the first one or two of the same rectangles, so CountByEdge
            // gets only the 36×36 one. The same image serves as both the current and the reference
            // image.
            IAlgorithmTool tool = GraspToolTests.Add(code, part, new IRoiData[] { Rect(50, 50, 36, 36), Rect(70, 70, Size, Size) }.Take(regions).ToArray());
            tool.DetectionReferenceImage = new ReferenceImage { BitmapImage = part };
            // Only tools that have a LoadTemplate input get it set.
            if (tool.InputProperties.ContainsKey("LoadTemplate"))
            {
                tool.InputProperties["LoadTemplate"].Value = true;
            }

            var result = tool.Run(true);

            Assert.True(result.Success, result.Message);
        }

        /// <summary>Per correction tool: the scene, the part's move (turn about From, From onto To), its regions and inputs.</summary>
        private static readonly Dictionary<string, (Shape Shape, double Angle, PointF From, PointF To, IRoiData[] Rois)> Corrections =
            new Dictionary<string, (Shape, double, PointF, PointF, IRoiData[])>
            {
                // Each row gives the scene, the angle, From, To and the regions. The first three
                // turn the L about PartAt and place it at (75,68). The double-template row turns
                // both of its parts about (70,70).
                ["PositionCorrectionByTemplateMatch"] = (Parts((50, 50, 0)), 30, PartAt, new PointF(75, 68),
                    new IRoiData[] { Rect(50, 50, 36, 36), Rect(70, 70, Size, Size) }),
                ["PositionCorrectionByAllAngleTemplateMatch"] = (Parts((50, 50, 0)), -75, PartAt, new PointF(75, 68),
                    new IRoiData[] { Rect(50, 50, 36, 36), Rect(70, 70, Size, Size) }),
                ["PositionCorrectionBySmallAngleTemplateMatch"] = (Parts((50, 50, 0)), 5, PartAt, new PointF(75, 68),
                    new IRoiData[] { Rect(50, 50, 36, 36), Rect(70, 70, Size, Size) }),
                ["PositionCorrectionByDoubleSmallAngleTemplateMatch"] = (Parts((35, 35, 0), (105, 95, 0)), 4, new PointF(70, 70), new PointF(76, 74),
                    new IRoiData[] { Rect(35, 35, 60, 60), Rect(35, 35, 36, 36), Rect(105, 95, 60, 60), Rect(105, 95, 36, 36) }),
                ["PositionCorrectionByBaryCenter"] = (Disc(50, 50, 12), 0, new PointF(50, 50), new PointF(62, 57),
                    new IRoiData[] { Rect(60, 60, 90, 90), Rect(60, 60, 90, 90) }),
                ["PositionCorrectionByCircle"] = (Disc(60, 60, 15), 0, new PointF(60, 60), new PointF(65, 57),
                    new IRoiData[] { new GraspCircleRoi { Location = new PointF(60, 60), InnerRadius = 3, OuterRadius = 28 } }),
                ["PositionCorrectionByEdge"] = ((x, y) => x >= 60 ? 220 : 40, 0, new PointF(60, 70), new PointF(68, 70),
                    new IRoiData[] { new GraspLineRoi { Location = new PointF(60, 70), Width = 40, Height = 40 } }),
                ["PositionCorrectionByEdgeAndAngle"] = ((x, y) => x >= 40 && x < 100 && y >= 40 && y < 100 ? 220 : 40, 8, new PointF(70, 70), new PointF(75, 73),
                    new IRoiData[]
                    {
                        new GraspLineRoi { Location = new PointF(40, 70), Width = 30, Height = 40 },
                        new GraspLineRoi { Location = new PointF(70, 40), Width = 30, Height = 40, Angle = 90 },
                    }),
            };

        /// <summary>
        /// The correction tool runs on the moved part, then a tool whose PositionCorrectionAlgorithmToolId
        /// names it runs as the flow runs it: its region is moved as the part was.
        /// </summary>
        [Theory]
        [InlineData("PositionCorrectionByTemplateMatch")]
        [InlineData("PositionCorrectionByAllAngleTemplateMatch")]
        [InlineData("PositionCorrectionBySmallAngleTemplateMatch")]
        [InlineData("PositionCorrectionByDoubleSmallAngleTemplateMatch")]
        [InlineData("PositionCorrectionByBaryCenter")]
        [InlineData("PositionCorrectionByCircle")]
        [InlineData("PositionCorrectionByEdge")]
        [InlineData("PositionCorrectionByEdgeAndAngle")]
        public void CorrectionMovesTheDependentToolsRegionOntoThePart(string code)
        {
            var (shape, angle, from, to, rois) = Corrections[code];
            // The corrector gets the moved scene as its current image and the unmoved scene as its
            // reference.
            Bitmap current = Draw(shape, angle, from, to);
            IAlgorithmTool corrector = Tool(code, Draw(shape), current, rois);
            // Fixed ids let the dependent name its corrector through
            // PositionCorrectionAlgorithmToolId.
            corrector.Id = "101";
            if (corrector.InputProperties.ContainsKey("LoadTemplate"))
            {
                corrector.InputProperties["LoadTemplate"].Value = true;
            }
            if (corrector.InputProperties.ContainsKey("AccelerateRatio"))
            {
                // Searched on the image halved: the shift found is doubled back.
                corrector.InputProperties["AccelerateRatio"].Value = 1;
            }
            // The dependent's region is centred at (60,45). For PositionCorrectionByEdge (angle 0,
            // From (60,70), To (68,70)) it must end up at (68,45).
            var region = new PointF(60, 45);
            // The dependent has no reference image and works on its own clone of the current
            // image.
            IAlgorithmTool dependent = Tool("GraspLine", null, (Bitmap)current.Clone(), new GraspLineRoi { Location = region, Width = 20, Height = 10 });
            dependent.Id = "102";
            dependent.PositionCorrectionAlgorithmToolId = corrector.Id;
            var flow = new[] { corrector, dependent };
            // Both tools are initialised with the same two-tool flow. The corrector runs first and
            // the dependent second, as the flow orders them.
            corrector.Init(flow);
            dependent.Init(flow);

            var result = corrector.Run(true);
            // The dependent's own result is not checked, only where its region ended up.
            dependent.Run();

            Assert.True(result.Success, result.Message);
            // AutoRoiData of the dependent's first canvas tool holds its region after the
            // correction.
            IRoiData moved = ((ICanvasToolRequired)dependent).CanvasTools[0].AutoRoiData;
            PointF expected = Move(region, angle, from, to);
            Assert.InRange(moved.CenterX, expected.X - 2, expected.X + 2);
            Assert.InRange(moved.CenterY, expected.Y - 2, expected.Y + 2);
            // The turn must match the drawn angle within 2 degrees, for example about 8 for
            // PositionCorrectionByEdgeAndAngle.
            Assert.InRange(moved.Angle, angle - 2, angle + 2);
        }

        [Fact]
        public void MissingReferenceImageGivesItsMessage()
        {
            Bitmap part = Draw(Parts((50, 50, 0)));
            IRoiData[] rois = { Rect(50, 50, 36, 36), Rect(70, 70, Size, Size) };

            // Neither tool gets a reference image, and both must fail with the same fixed message.
            var noReference = Tool("SmallAngleShadingPattern", null, part, rois).Run(true);
            var noCorrectionReference = Tool("PositionCorrectionBySmallAngleTemplateMatch", null, part, rois).Run(true);

            Assert.False(noReference.Success);
            Assert.Equal("缺少基准图像", noReference.Message);
            Assert.False(noCorrectionReference.Success);
            Assert.Equal("缺少基准图像", noCorrectionReference.Message);
        }

        [Fact]
        public void ProjectReloadsBothTemplateCorrectionToolsAsThemselves()
        {
            // A new folder under the temp path serves as the base for this project.
            ProjectManager.Init(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N")));
            var project = ProjectManager.Create();
            Assert.True(ProjectManager.Add(project));
            project.Save();
            var flow = project.GetImageProcessFlow(0);
            // The two codes have similar names, and each tool must reload as its own class, as
            // shown by its type name.
            var codes = new[] { "PositionCorrectionByTemplateMatch", "PositionCorrectionByAllAngleTemplateMatch" };
            var ids = codes.Select(code =>
            {
                // Reading the shared Factory property loads the plug-ins before the infos are
                // searched.
                var tool = flow.CreateAlgorithmTool(PreprocessorTests.Factory.AlgorithmToolInfos.First(x => x.Code == code));
                Assert.True(flow.AddOrUpdateAlgorithmTool(tool));
                return tool.Id;
            }).ToArray();

            // Clearing CurrentProject makes Load build a new project from the folder.
            ProjectManager.CurrentProject = null;
            ProjectManager.Load(project.Name);
            var loaded = ProjectManager.CurrentProject.GetImageProcessFlow(0);

            Assert.Equal(codes, ids.Select(id => loaded.GetAlgorithmTool(id).GetType().Name).ToArray());
            // Loading put the tools' variables into the shared Lua tree; other tests' tools take these ids.
            foreach (string id in ids)
            {
                // Each node is named "T" followed by the tool's id.
                SysaLix.EVSCore.ScriptLua.EVSDataMgr.RemoveLuaNode("T" + id);
            }
        }

        /// <summary>
        /// A correction tool as 添加工具 adds it, its own regions dragged onto those of its row in
        /// Corrections, registers its template and finds the moved part: a class that starts
        /// without the regions its run reads fails.
        /// </summary>
        [Theory]
        [InlineData("PositionCorrectionByTemplateMatch")]
        [InlineData("PositionCorrectionByDoubleSmallAngleTemplateMatch")]
        [InlineData("PositionCorrectionByBaryCenter")]
        [InlineData("PositionCorrectionByCircle")]
        [InlineData("PositionCorrectionByEdge")]
        [InlineData("PositionCorrectionByEdgeAndAngle")]
        public void CorrectionToolAsAddedRunsOnItsOwnRegions(string code)
        {
            var (shape, angle, from, to, rois) = Corrections[code];
            // The tool gets the moved scene and the row's regions, and its reference is the
            // unmoved scene.
            IAlgorithmTool tool = GraspToolTests.Add(code, Draw(shape, angle, from, to), rois);
            tool.DetectionReferenceImage = new ReferenceImage { BitmapImage = Draw(shape) };

            var result = tool.Run(true);

            Assert.True(result.Success, result.Message);
        }
    }
}
