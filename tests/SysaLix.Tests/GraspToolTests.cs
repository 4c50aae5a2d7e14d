using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The grasp tools of the plug-in (抓边, 抓点, 抓圆), created by the factory by their code and
    /// run on a 40×40 image drawn here, with their region set over the shape.
    /// </summary>
    [Collection("Plugin")]
    public class GraspToolTests
    {
        /// <summary>Dark left of x = 22, bright from there: the edge lies at x = 21.5.</summary>
        private static int VerticalEdge(int x, int y) => x < 22 ? 30 : 220;

        /// <summary>A bright disc of radius 12 around (20, 20) on a dark background.</summary>
        private static int Disc(int x, int y) => (x - 20) * (x - 20) + (y - 20) * (y - 20) <= 144 ? 220 : 30;

        /// <summary>
        /// The tool of that code as 添加工具 adds it (the factory, with the regions the tool starts
        /// with), its own regions redrawn in order onto the given ones (a grasp region as itself, a
        /// plain region in any plain shape the ROI manager draws), and its image set.
        /// </summary>
        internal static IAlgorithmTool Add(string code, Bitmap image, params IRoiData[] rois) => Add(PreprocessorTests.Factory.GetAlgorithm(code), image, rois);

        /// <summary>The tool as Add(code, …) gives it, made elsewhere (by a flow, as 添加工具 makes it).</summary>
        internal static IAlgorithmTool Add(IAlgorithmTool tool, Bitmap image, params IRoiData[] rois)
        {
            string code = tool.GetType().Name;
            List<CanvasToolInfo> own = ((ICanvasToolRequired)tool).CanvasTools;
            for (int i = 0; i < rois.Length; i++)
            {
                Assert.True(i < own.Count, $"{code} starts with {own.Count} regions, not {rois.Length}");
                Type drawn = rois[i].GetType(), held = own[i].RoiData.GetType();
                Assert.True(drawn == held || !drawn.Name.StartsWith("Grasp") && !held.Name.StartsWith("Grasp"), $"{code} region {i} is a {held.Name}, not a {drawn.Name}");
                own[i].RoiData = rois[i];
            }
            tool.SetImage(image);
            return tool;
        }

        /// <summary>Runs the tool, which must succeed.</summary>
        internal static IAlgorithmTool Run(IAlgorithmTool tool)
        {
            var result = tool.Run();

            Assert.True(result.Success, result.Message);
            return tool;
        }

        private static IAlgorithmTool Run(string code, IRoiData roi, Func<int, int, int> image) => Run(Add(code, PreprocessorTests.Gray(image), roi));

        internal static double Output(IAlgorithmTool tool, string code) => Convert.ToDouble(tool.OutputProperties[code].Value);

        [Fact]
        public void GraspLineFindsAVerticalEdge()
        {
            IAlgorithmTool tool = Run("GraspLine", new GraspLineRoi { Location = new PointF(20, 20), Width = 30, Height = 30 }, VerticalEdge);

            Assert.InRange(Output(tool, "Point_1_X"), 20.5, 22.5);
            Assert.InRange(Output(tool, "Point_2_X"), 20.5, 22.5);
            Assert.InRange(Math.Abs(Output(tool, "Angle")), 89, 91);
            Assert.Equal(20, Convert.ToInt32(tool.OutputProperties["PointNumber"].Value));
            Assert.InRange(Convert.ToDouble(tool.OutputProperties["MaxDistance"].Value ?? double.NaN), 0, 1);
        }

        [Fact]
        public void GraspPointFindsAPointOnTheEdge()
        {
            IAlgorithmTool tool = Run("GraspPoint", new GraspPointRoi { Location = new PointF(20, 20), Width = 30, Height = 10 }, VerticalEdge);

            Assert.InRange(Output(tool, "MiddlePoint_X"), 20.5, 22.5);
            Assert.InRange(Output(tool, "MiddlePoint_Y"), 15, 25);
            Assert.InRange(Output(tool, "AveragePoint_X"), 20.5, 22.5);
            Assert.InRange(Output(tool, "AveragePoint_Y"), 19, 21);
        }

        [Fact]
        public void GraspCircleFindsADisc()
        {
            IAlgorithmTool tool = Run("GraspCircle", new GraspCircleRoi { Location = new PointF(20, 20), InnerRadius = 5, OuterRadius = 18 }, Disc);

            Assert.InRange(Output(tool, "CenterX"), 19, 21);
            Assert.InRange(Output(tool, "CenterY"), 19, 21);
            Assert.InRange(Output(tool, "Radius"), 11.5, 13.5);
            Assert.Equal(2 * Output(tool, "Radius"), Output(tool, "Diameter"), 3);
        }
    }
}
