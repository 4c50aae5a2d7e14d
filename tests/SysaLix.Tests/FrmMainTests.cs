using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SysaLix.EasyVisionSystem;
using SysaLix.EVSLib.Settings;
using Xunit;

namespace SysaLix.Tests
{
    [Collection("Screens")]
    public class FrmMainTests
    {
        [Fact]
        public void ShowsTheCurrentProjectWithItsFlowsAndTools()
        {
            var factory = PreprocessorTests.Factory;
            string baseDir = Path.Combine(Path.GetTempPath(), "SysaLixTests", Guid.NewGuid().ToString("N"));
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
                var tree = (TreeView)typeof(FrmMain).GetField("treeFlows", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                var flowNode = Assert.Single(tree.Nodes.Cast<TreeNode>());
                Assert.Same(flow, flowNode.Tag);
                Assert.Same(tool, Assert.Single(flowNode.Nodes.Cast<TreeNode>()).Tag);
            }
        }
    }
}
