/*
 * Checks the main window against static `ProjectManager` state. The first test starts a fresh
 * default project in a new temporary folder, adds a grasp-line tool to its first flow, shows the
 * form and reads the private flow tree by reflection. The second opens the tool editor from that
 * tree, changes a threshold and cancels, then reads the stored tool back from the project.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SysaLix.EasyVisionSystem;
using SysaLix.EVSLib.Settings;
using Xunit;

namespace SysaLix.Tests
{
    /// <summary>
    /// Test classes in one xUnit collection never run in parallel, so these screens do not race on
    /// `ProjectManager`.
    /// </summary>
    [Collection("Screens")]
    public class FrmMainTests
    {
        [Fact]
        public void ShowsTheCurrentProjectWithItsFlowsAndTools()
        {
            var factory = PreprocessorTests.Factory;
            // A new GUID folder per run means the project starts with no files from earlier runs.
            string baseDir = Path.Combine(Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N"));
            // Clears the project that earlier tests left in the static `ProjectManager`.
            ProjectManager.CurrentProject = null;
            // The first start: the default project with one flow.
            ProjectManager.Init(baseDir);
            ProjectManager.Load(null);
            var flow = ProjectManager.CurrentProject.GetImageProcessFlow(0);
            var tool = flow.CreateAlgorithmTool(factory.AlgorithmToolInfos.First(x => x.Code == "GraspLine"));
            flow.AddOrUpdateAlgorithmTool(tool);

            using (var form = new FrmMain())
            {
                form.Show();
                Application.DoEvents();

                Assert.Contains(ProjectManager.CurrentProject.Name, form.Text);
                // `treeFlows` is a private field, so renaming it breaks this lookup.
                var tree = (TreeView)typeof(FrmMain).GetField("treeFlows", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                var flowNode = Assert.Single(tree.Nodes.Cast<TreeNode>());
                // `Assert.Same` requires each node's `Tag` to be the very flow object, and at 39
                // the very tool object.
                Assert.Same(flow, flowNode.Tag);
                Assert.Same(tool, Assert.Single(flowNode.Nodes.Cast<TreeNode>()).Tag);
            }
        }

        [Fact]
        public void CancelInTheToolEditorLeavesTheStoredToolAsItWas()
        {
            var tool = FrmEditAlgorithmToolTests.NewGraspLineTool(false);
            using (var form = new FrmMain())
            {
                form.Show();
                Application.DoEvents();
                var tree = FrmEditAlgorithmToolTests.Field<TreeView>(form, "treeFlows");
                // Selects the first tool under the first flow, which the edit button acts on.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                // 编辑工具: 浓淡差 30 → 77, then 取消.
                FrmEditAlgorithmToolTests.Answer(FrmEditAlgorithmToolTests.Field<SimpleButton>(form, "btnEditTool").PerformClick, editor =>
                {
                    FrmEditAlgorithmToolTests.Editor(editor, "ContrastThreshold_0").EditValue = 77;
                    FrmEditAlgorithmToolTests.Field<SimpleButton>(editor, "btnCancel").PerformClick();
                });

                // Reads the value back from the project, not from the `tool` variable, so the
                // check covers what is stored.
                var stored = ProjectManager.CurrentProject.GetImageProcessFlow(0).GetAlgorithmTool(tool.Id);
                Assert.Equal(30, Convert.ToInt32(stored.InputProperties["ContrastThreshold_0"].Value));
            }
        }
    }
}
