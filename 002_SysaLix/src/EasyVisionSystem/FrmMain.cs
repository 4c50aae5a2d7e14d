using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using System;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// The main window: the current project with its CCD flows and their tools, and the tool
    /// commands that open the screens.
    /// </summary>
    public partial class FrmMain : RibbonForm
    {
        public FrmMain()
        {
            InitializeComponent();
            btnAddTool.Click += BtnAddTool_Click;
            btnDeleteTool.Click += BtnDeleteTool_Click;
            btnFileOutput.Click += BtnFileOutput_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            RenderProject();
            base.OnLoad(e);
        }

        /// <summary>
        /// One root node a flow (Tag = the flow), one child node a tool (Tag = the tool).
        /// </summary>
        public void RenderProject()
        {
            var project = ProjectManager.CurrentProject;
            Text = $"EasyVisionSystem - {project?.Name}";
            treeFlows.BeginUpdate();
            treeFlows.Nodes.Clear();
            foreach (var flow in project?.ImageProcessFlowMap.Values ?? Enumerable.Empty<ImageProcessFlowConfig>())
            {
                var flowNode = treeFlows.Nodes.Add($"CCD{flow.ReadableIndex}");
                flowNode.Tag = flow;
                foreach (var tool in flow.AlgorithmTools.Values.OrderBy(x => x.DisplaySequence))
                {
                    flowNode.Nodes.Add(new TreeNode($"{tool.Id} {tool.Name}") { Tag = tool });
                }
            }
            treeFlows.ExpandAll();
            treeFlows.EndUpdate();
        }

        /// <summary>
        /// The flow of the selected node, or the first flow.
        /// </summary>
        private ImageProcessFlowConfig SelectedFlow =>
            (treeFlows.SelectedNode?.Tag as ImageProcessFlowConfig)
            ?? (treeFlows.SelectedNode?.Parent?.Tag as ImageProcessFlowConfig)
            ?? ProjectManager.CurrentProject?.ImageProcessFlowMap.Values.FirstOrDefault();

        private void BtnAddTool_Click(object sender, EventArgs e)
        {
            var flow = SelectedFlow;
            if (flow == null) return;
            using (var frm = new FrmSelectAlgorithmTool())
            {
                if (frm.ShowDialog(this) != DialogResult.OK) return;
                AddTool(flow, frm.AddAlgorithmToolInfo);
            }
        }

        private IAlgorithmTool AddTool(ImageProcessFlowConfig flow, AlgorithmToolInfo toolInfo)
        {
            var tool = flow.CreateAlgorithmTool(toolInfo);
            if (tool == null) return null;
            tool.CcdIndex = flow.Index;
            flow.AddOrUpdateAlgorithmTool(tool);
            RenderProject();
            return tool;
        }

        private void BtnDeleteTool_Click(object sender, EventArgs e)
        {
            if (!(treeFlows.SelectedNode?.Tag is IAlgorithmTool tool)) return;
            if (XtraMessageBox.Show($"删除工具 {tool.Name}?", Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) return;
            ProjectManager.CurrentProject.GetImageProcessFlow(tool.CcdIndex)?.RemoveAlgorithmTool(tool.Id);
            RenderProject();
        }

        /// <summary>
        /// The file-output setting of the current project; its OK saves it.
        /// </summary>
        private void BtnFileOutput_Click(object sender, EventArgs e)
        {
            if (ProjectManager.CurrentProject == null) return;
            using (var frm = new FrmFileOutputSetting())
            {
                frm.ShowDialog(this);
            }
        }
    }
}
