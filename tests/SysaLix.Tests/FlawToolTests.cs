using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The stain and flaw tools of the plug-in (瑕疵的总面积, 重复模式瑕疵检测, 划痕检测, 细节比对),
    /// created by the factory by their code and run on images drawn here: each finds the flaw
    /// where it was drawn and nothing on the same image without it.
    /// </summary>
    [Collection("Plugin")]
    public class FlawToolTests
    {
        private static SetRectRoi Rect(float cx, float cy, float w, float h) => new SetRectRoi { Location = new PointF(cx, cy), Width = w, Height = h };

        private static IAlgorithmTool Tool(string code, Dictionary<string, object> inputs, params IRoiData[] regions)
        {
            IAlgorithmTool tool = PreprocessorTests.Factory.GetAlgorithm(code);
            ((ICanvasToolRequired)tool).CanvasTools = regions.Select(r => new CanvasToolInfo(r, Guid.NewGuid().ToString())).ToList();
            foreach (var input in inputs)
            {
                tool.InputProperties[input.Key].Value = input.Value;
            }
            return tool;
        }

        /// <summary>Runs the tool on the image; the centres of the shapes it hands out.</summary>
        private static PointF[] Run(IAlgorithmTool tool, Bitmap image, bool editMode = false)
        {
            tool.SetImage(image);
            var result = tool.Run(editMode);
            Assert.True(result.Success, result.Message);
            return ((ICanvasToolRequired)tool).OutputRoiData.OfType<RenderShape>().Select(s => s.Location).ToArray();
        }

        private static void Near(PointF expected, PointF actual, float tolerance = 3)
        {
            Assert.True(Math.Abs(expected.X - actual.X) <= tolerance && Math.Abs(expected.Y - actual.Y) <= tolerance,
                $"expected near {expected}, found {actual}");
        }

        [Fact]
        public void TotalStainAreaFindsADarkStain()
        {
            IAlgorithmTool tool = Tool("TotalStainArea", new Dictionary<string, object> { ["MinSize"] = 5 }, Rect(20, 20, 36, 36));
            Func<int, int, int> stain = (x, y) => x >= 20 && x < 25 && y >= 12 && y < 17 ? 40 : 100;

            PointF[] found = Run(tool, PreprocessorTests.Gray(stain));

            Assert.Equal(1, Convert.ToInt32(tool.OutputProperties["Count"].Value));
            Assert.InRange(Convert.ToInt32(tool.OutputProperties["Size"].Value), 16, 36);
            Near(new PointF(22, 14), found.Single());

            Run(tool, PreprocessorTests.Gray((x, y) => 100));
            Assert.Null(tool.OutputProperties["Count"].Value);
        }

        [Fact]
        public void DetectFlawWithRepeatPatternFindsTheBrokenCopy()
        {
            // Squares of 5 px every 10 px; the one at (50, 20) is missing in the broken image.
            Func<int, int, int> pattern = (x, y) => x % 10 < 5 && y % 10 < 5 ? 120 : 40;
            Func<int, int, int> broken = (x, y) => x >= 50 && x < 55 && y >= 20 && y < 25 ? 40 : pattern(x, y);
            var inputs = new Dictionary<string, object> { ["MinSize"] = 10, ["AccelerateDegree"] = 0 };
            IAlgorithmTool tool = Tool("DetectFlawWithRepeatPattern", inputs, Rect(50, 50, 90, 90), Rect(50, 50, 90, 90));

            PointF[] found = Run(tool, PreprocessorTests.Gray(broken, 100));

            Assert.Equal(1, Convert.ToInt32(tool.OutputProperties["Count"].Value));
            Near(new PointF(52, 22), found.Single());

            Run(tool, PreprocessorTests.Gray(pattern, 100));
            Assert.Null(tool.OutputProperties["Count"].Value);
        }

        [Fact]
        public void FindScratchFindsADiagonalScratch()
        {
            var inputs = new Dictionary<string, object> { ["MinSize"] = 10, ["ProbeLength"] = 20 };
            IAlgorithmTool tool = Tool("FindScratch", inputs, Rect(20, 20, 40, 40));
            Func<int, int, int> scratch = (x, y) => x == y && x >= 8 && x < 32 ? 170 : 100;

            PointF[] found = Run(tool, PreprocessorTests.Gray(scratch));

            Assert.Equal(1, Convert.ToInt32(tool.OutputProperties["Count"].Value));
            Near(new PointF(20, 20), found.Single());

            Run(tool, PreprocessorTests.Gray((x, y) => 100));
            Assert.Null(tool.OutputProperties["Count"].Value);
        }

        [Fact]
        public void DetailComparisonFindsTheDetailThatDiffersFromTheReference()
        {
            // Four dark 6×6 squares; the current image lacks the one at the bottom right.
            Func<int, int, int> reference = (x, y) => x % 18 >= 8 && x % 18 < 14 && y % 18 >= 8 && y % 18 < 14 ? 40 : 150;
            Func<int, int, int> lacking = (x, y) => x >= 26 && y >= 26 ? 150 : reference(x, y);
            IAlgorithmTool tool = Tool("DetailComparison", new Dictionary<string, object>(), Rect(20, 20, 36, 36));
            tool.DetectionReferenceImage = new ReferenceImage { BitmapImage = PreprocessorTests.Gray(reference) };

            PointF[] found = Run(tool, PreprocessorTests.Gray(lacking), true);

            Assert.All(found, f => Near(new PointF(28, 28), f, 10));
            string worst = tool.OutputProperties["Flaws"].Value.ToString().Split(';').Last();
            Near(new PointF(28, 28), new PointF(float.Parse(worst.Split(',')[0]), float.Parse(worst.Split(',')[1])), 4);

            Run(tool, PreprocessorTests.Gray(reference), true);
            Assert.Null(tool.OutputProperties["Count"].Value);
        }

        [Fact]
        public void DetailComparisonWithoutReferenceImageSaysSo()
        {
            IAlgorithmTool tool = Tool("DetailComparison", new Dictionary<string, object>(), Rect(20, 20, 36, 36));
            tool.SetImage(PreprocessorTests.Gray((x, y) => 100));

            var result = tool.Run(true);

            Assert.False(result.Success);
            Assert.Equal("缺少基准图像", result.Message);
        }
    }
}
