using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using SysaLix.EasyVisionSystem.AppCode;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib;
using SysaLix.EVSLib.Notification;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// The main window: the current project with its CCD flows and their tools, and the tool
    /// commands that open the screens; those that change the project ask for the password first.
    /// </summary>
    public partial class FrmMain : RibbonForm
    {
        /// <summary>
        /// The last result of each CCD (true = NG) and the counts, as the render commands carry them.
        /// </summary>
        private readonly SortedDictionary<int, bool> _ccdResults = new SortedDictionary<int, bool>();
        private Statistics _statistics = new Statistics();
        private bool _camerasInitialized;
        private readonly TextBox txtMessages = new TextBox { Dock = DockStyle.Bottom, Height = 60, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, ForeColor = Color.Red };

        public FrmMain()
        {
            InitializeComponent();
            Controls.Add(txtMessages);
            btnAddTool.Click += BtnAddTool_Click;
            btnEditTool.Click += (sender, e) => EditTool(treeFlows.SelectedNode?.Tag as IAlgorithmTool);
            treeFlows.NodeMouseDoubleClick += (sender, e) => EditTool(e.Node.Tag as IAlgorithmTool);
            btnDeleteTool.Click += BtnDeleteTool_Click;
            btnFileOutput.Click += BtnFileOutput_Click;
            btnDetect.Click += BtnDetect_Click;
            KeyPreview = true;
            KeyUp += FrmMain_KeyUp;
            var subscriptions = new List<EventSubscribeResponse>();
            EventNotificationCenter.Subcribe<ImageProcessFlowResultRefreshNotificationData>(x => { _ccdResults[x.CcdIndex] = x.IsNg; RenderResult(); }, ref subscriptions, true);
            EventNotificationCenter.Subcribe<DetectRenderStatisticsNotificationData>(x => { _statistics = x.StatisticsInfo; RenderResult(); }, ref subscriptions, true);
            Disposed += (sender, e) =>
            {
                EventNotificationCenter.UnSubscribe(subscriptions.ToArray());
                if (MainDetectMgr.IsStarted) MainDetectMgr.Stop();
            };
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

        /// <summary>
        /// Starts detection (the cameras are set up before the first start) or stops it; the tool
        /// commands are off while it runs, as editing is refused then.
        /// </summary>
        private void BtnDetect_Click(object sender, EventArgs e)
        {
            if (MainDetectMgr.IsStarted)
            {
                MainDetectMgr.Stop();
            }
            else
            {
                if (!_camerasInitialized)
                {
                    UiInteractionMgr.InitCameras();
                    _camerasInitialized = true;
                }
                _ccdResults.Clear();
                if (!MainDetectMgr.Start())
                {
                    XtraMessageBox.Show("启动检测失败", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            AppSetting.Instance.RunMode = MainDetectMgr.IsStarted;
            btnDetect.Text = MainDetectMgr.IsStarted ? "停止检测" : "开始检测";
            btnAddTool.Enabled = btnEditTool.Enabled = btnDeleteTool.Enabled = btnFileOutput.Enabled = UiInteractionMgr.IsEditMode;
            // The detect key goes to the tree, not to a button it would press.
            treeFlows.Focus();
            RenderResult();
        }

        /// <summary>
        /// While detecting, the project's detect key triggers one capture of every CCD.
        /// </summary>
        private void FrmMain_KeyUp(object sender, KeyEventArgs e)
        {
            var keys = ProjectManager.CurrentProject.LoadSetting<ProjectSetting>(ProjectSettingType.Default).Keys4AutoDetect;
            if (!MainDetectMgr.IsStarted
                || !(e.KeyCode == Keys.Space && keys.HasFlag(Keys4AutoDetect.Space) || e.KeyCode == Keys.Enter && keys.HasFlag(Keys4AutoDetect.Enter)))
            {
                return;
            }
            foreach (var ccdIndex in ProjectManager.CurrentProject.ImageProcessFlowMap.Keys)
            {
                MainDetectMgr.Trigger(ccdIndex);
            }
            e.Handled = true;
        }

        /// <summary>Adds an error or warning of the message centre (MainWindowMessageProvider) to the window's message lines.</summary>
        public void ShowMessage(string text)
        {
            txtMessages.AppendText(text + Environment.NewLine);
        }

        private void RenderResult()
        {
            lblResult.Text = string.Join("  ", _ccdResults.Select(x => $"CCD{x.Key + 1}: {(x.Value ? "NG" : "OK")}"))
                + $"  总数: {_statistics.Total}  NG: {_statistics.NgCount}";
        }

        private void BtnAddTool_Click(object sender, EventArgs e)
        {
            var flow = SelectedFlow;
            if (flow == null || !UiInteractionMgr.HasPermission()) return;
            using (var frm = new FrmSelectAlgorithmTool())
            {
                if (frm.ShowDialog(this) != DialogResult.OK) return;
                EditTool(AddTool(flow, frm.AddAlgorithmToolInfo));
            }
        }

        /// <summary>
        /// Opens a copy of the tool in the editor; OK stores the copy in its flow, Cancel leaves the
        /// flow's tool as it was. Editing is refused while detecting, and without the password when
        /// one is due.
        /// </summary>
        private void EditTool(IAlgorithmTool tool)
        {
            if (tool == null || !UiInteractionMgr.IsEditMode || !UiInteractionMgr.HasPermission()) return;
            var flow = ProjectManager.CurrentProject.GetImageProcessFlow(tool.CcdIndex);
            var copy = (IAlgorithmTool)((ICloneable)tool).Clone();
            copy.Init(flow.AlgorithmTools.Values);
            copy.DetectionReferenceImage = tool.DetectionReferenceImage;
            using (var register = new FrmReferenceImageRegister(flow))
            using (var frm = new FrmEditAlgorithmTool(copy, register))
            {
                if (frm.ShowDialog(this) != DialogResult.OK) return;
            }
            flow.AddOrUpdateAlgorithmTool(copy);
            RenderProject();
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
            if (!(treeFlows.SelectedNode?.Tag is IAlgorithmTool tool) || !UiInteractionMgr.HasPermission()) return;
            if (XtraMessageBox.Show($"删除工具 {tool.Name}?", Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) return;
            ProjectManager.CurrentProject.GetImageProcessFlow(tool.CcdIndex)?.RemoveAlgorithmTool(tool.Id);
            RenderProject();
        }

        /// <summary>
        /// The file-output setting of the current project; its OK saves it.
        /// </summary>
        private void BtnFileOutput_Click(object sender, EventArgs e)
        {
            if (ProjectManager.CurrentProject == null || !UiInteractionMgr.HasPermission()) return;
            using (var frm = new FrmFileOutputSetting())
            {
                frm.ShowDialog(this);
            }
        }
    }
}
