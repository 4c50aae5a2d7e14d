/*
 * Builds a fresh project whose first flow holds two grasp-line tools and a calculation tool. The
 * line tools' Angle outputs are set directly to 30.5 and 12.25, and the calculation tool is made
 * to depend on both. Two tests run the calculation tool's Lua script: one with a sum, one with a
 * syntax error. A third drives the file-output screen by replaying check-box clicks. The last runs
 * the detection project's two parts with output pointed at a temporary folder and reads the CSV
 * while it is still open.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using SysaLix.EasyVisionSystem;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib.OutputSetting;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// The calculation tool's Lua scripts (through the native engine stand-in), the file-output
    /// setting screen and the file output, on a new project with two grasp tools and a calculation
    /// tool in its first flow.
    /// </summary>
    [Collection("Screens")]
    public class LuaAndFileOutputTests
    {
        private readonly ImageProcessFlowConfig _flow;
        private readonly IAlgorithmTool _line1;
        private readonly IAlgorithmTool _line2;
        /// <summary>
        /// Kept as its concrete type so the tests can set `Script` and call
        /// `SetAlgorithmToolsToDependOn`.
        /// </summary>
        private readonly AbstractMathematicalOperationToolAlgorithmTool _math;

        public LuaAndFileOutputTests()
        {
            var factory = PreprocessorTests.Factory;
            // Clears the project left by earlier tests, so `Load(null)` starts from a new one in a
            // new folder.
            ProjectManager.CurrentProject = null;
            ProjectManager.Init(Path.Combine(Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N")));
            ProjectManager.Load(null);
            _flow = ProjectManager.CurrentProject.GetImageProcessFlow(0);
            _line1 = AddTool("GraspLine");
            _line2 = AddTool("GraspLine");
            _math = (AbstractMathematicalOperationToolAlgorithmTool)AddTool("MathematicalOperations");
            // No image is run; the script and the output screen just read these set values.
            _line1.OutputProperties["Angle"].Value = 30.5;
            _line2.OutputProperties["Angle"].Value = 12.25;
            // Declares both line tools as inputs of the calculation tool.
            _math.SetAlgorithmToolsToDependOn(new[] { _line1, _line2 }.ToList());
            _math.Sequence = 7;
        }

        private IAlgorithmTool AddTool(string code)
        {
            var tool = _flow.CreateAlgorithmTool(PreprocessorTests.Factory.AlgorithmToolInfos.First(x => x.Code == code));
            _flow.AddOrUpdateAlgorithmTool(tool);
            return tool;
        }

        [Fact]
        public void ScriptAddsTwoToolsOutputsIntoItsAnswer()
        {
            // Variables are named "T", then the tool id, a dot and the output code, the same form
            // the file-output items use.
            _math.Script = $"local a = InputVariable(\"T{_line1.Id}.Angle\")\n" +
                           $"local b = InputVariable(\"T{_line2.Id}.Angle\")\n" +
                           $"OutputFloat(\"T{_math.Id}.ANS2\", a + b)";

            var result = _math.Run();

            Assert.True(result.Success, result.Message);
            // 30.5 + 12.25 = 42.75, compared to 3 decimals.
            Assert.Equal(42.75, Convert.ToDouble(_math.OutputProperties["ANS2"].Value), 3);
        }

        [Fact]
        public void ScriptWithASyntaxErrorGivesItsMessage()
        {
            // The doubled `=` cannot parse, and the result message carries the parser's text.
            _math.Script = "local a = = 1";

            var result = _math.Run();

            Assert.False(result.Success);
            Assert.Contains("unexpected symbol", result.Message);
        }

        /// <summary>What a mouse click on the node's check box does: the grid's rows are the nodes
        /// of the first two levels as the form shows them.</summary>
        private static void ClickCheckBox(TreeList tree, TreeListNode node)
        {
            // Rebuilds the grid's row order: each top node, then its children when it is expanded.
            // A node's index in this list is its grid row, and nodes deeper than two levels are
            // not found.
            var rows = tree.Nodes.Cast<TreeListNode>().SelectMany(x => new[] { x }.Concat(x.Expanded ? x.Nodes.Cast<TreeListNode>() : new TreeListNode[0])).ToList();
            var grid = tree.Controls.OfType<DataGridView>().Single();
            // Column 0 is treated as the check-box column; this replays a click on its content.
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, rows.IndexOf(node)) });
        }

        [Fact]
        public void FileOutputSettingListsTheToolsVariablesAndSavesTheCheckedOnesWithTheirTitles()
        {
            using (var form = new FrmFileOutputSetting())
            {
                form.Show();
                Application.DoEvents();

                var tree = FrmEditAlgorithmToolTests.Field<TreeList>(form, "treeList");
                FileOutputSettingItemDto Row(TreeListNode node) => (FileOutputSettingItemDto)tree.GetDataRecordByNode(node);
                // `ToDictionary` throws if two tool rows share an id.
                var toolNodes = tree.Nodes.Cast<TreeListNode>().ToDictionary(x => Row(x).Id);
                Assert.Equal(new[] { _line1, _line2, _math }.Select(x => "T" + x.Id), toolNodes.Keys);
                var line1 = toolNodes["T" + _line1.Id];
                Assert.Equal($"T{_line1.Id} {_line1.Name}", Row(line1).Title);
                // Each tool row lists one child per output property, in order, followed by an NG
                // row.
                Assert.Equal(_line1.GetOutputProperties().Select(x => $"T{_line1.Id}.{x.Code}").Concat(new[] { $"T{_line1.Id}.NG" }),
                    line1.Nodes.Cast<TreeListNode>().Select(x => Row(x).Id));

                var angle = line1.Nodes.Cast<TreeListNode>().Single(x => Row(x).Id == $"T{_line1.Id}.Angle");
                ClickCheckBox(tree, angle);
                // The title is edited on the row's data object, as typing in the grid would change
                // it.
                Row(angle).Title = "角度1";
                // The whole calculation tool: its answers and its NG node (titled by the tool, as NG is
                // written as text by default), never the tool node itself.
                ClickCheckBox(tree, toolNodes["T" + _math.Id]);
                // OK saves the checked rows into the project's file-output setting.
                FrmEditAlgorithmToolTests.Field<Button>(form, "btnOK").PerformClick();
            }

            var setting = ProjectManager.CurrentProject.LoadSetting<FileOutputSetting>(ProjectSettingType.FileOutputSetting, true);
            // Sorted by `Sequence`, the angle row comes first with its edited title. The
            // calculation tool's answers `ANS0` to `ANS2` are titled by their codes, and its NG
            // row by the tool.
            Assert.Equal(new[] { $"T{_line1.Id}.Angle:角度1", $"T{_math.Id}.ANS0:ANS0", $"T{_math.Id}.ANS1:ANS1", $"T{_math.Id}.ANS2:ANS2", $"T{_math.Id}.NG:T{_math.Id}" },
                setting.SettingItems.OrderBy(x => x.Sequence).Select(x => $"{x.PropertyName}:{x.Title}"));
        }

        [Fact]
        public void DetectionWritesEachPartsCheckedValuesToTheResultFile()
        {
            // Keeps the global output folder so the `finally` block at 699 can restore it.
            string folder = AppSetting.Instance.BaseDir4FileOutput;
            // A new empty folder, so the `SingleOrDefault` at 693 sees only this run's CSV.
            AppSetting.Instance.BaseDir4FileOutput = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N"))).FullName;
            // The detection tests' project: a part with an edge for its 抓边 tool, then one without.
            using (new DetectionTests())
            {
                // The flow must hold exactly one tool.
                string id = ProjectManager.CurrentProject.GetImageProcessFlow(0).AlgorithmTools.Keys.Single();
                // `Sequence` 2, 1, 3 orders the columns as angle, point count, NG, as in the
                // expected header. `DecimalPlaceNumber` 0 writes the angle as 90.
                ProjectManager.CurrentProject.SaveSetting(ProjectSettingType.FileOutputSetting, new FileOutputSetting
                {
                    DecimalPlaceNumber = 0,
                    SettingItems =
                    {
                        new FileOutputSettingItem { ExecuteOutput = true, PropertyName = $"T{id}.PointNumber", Title = "抓边点数", Sequence = 2 },
                        new FileOutputSettingItem { ExecuteOutput = true, PropertyName = $"T{id}.Angle", Title = "与水平线夹角", Sequence = 1 },
                        new FileOutputSettingItem { ExecuteOutput = true, PropertyName = $"T{id}.NG", Title = "T" + id, Sequence = 3 },
                    },
                });
                try
                {
                    DetectionTests.Detect(2);
                    string[] lines = null;
                    // Polls until the file has three lines: the header and one line per part. A
                    // missing file reads as no lines and keeps the wait going.
                    DetectionTests.WaitFor(() => (lines = ReadLines(Directory.GetFiles(AppSetting.Instance.BaseDir4FileOutput, "*.csv").SingleOrDefault())).Length == 3, "two parts not written");

                    // The first part gives 90, 20 and OK. The second, with no edge, leaves both
                    // values empty and gives NG.
                    Assert.Equal(new[] { $"与水平线夹角,抓边点数,T{id}", "90,20,OK", ",,NG" }, lines);
                }
                finally
                {
                    // Restores the global folder even when an assertion fails.
                    AppSetting.Instance.BaseDir4FileOutput = folder;
                }
            }
        }

        /// <summary>The file's lines, read while the file output keeps it open; none when there is no file.</summary>
        private static string[] ReadLines(string file)
        {
            if (file == null)
            {
                return new string[0];
            }
            // `FileShare.ReadWrite` lets the file open while the writer still holds it.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // `RemoveEmptyEntries` drops the empty piece after the final newline.
                return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
