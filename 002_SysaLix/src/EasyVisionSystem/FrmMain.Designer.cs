namespace SysaLix.EasyVisionSystem
{
    partial class FrmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeFlows = new System.Windows.Forms.TreeView();
            this.pnlTopButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnAddTool = new DevExpress.XtraEditors.SimpleButton();
            this.btnEditTool = new DevExpress.XtraEditors.SimpleButton();
            this.btnDeleteTool = new DevExpress.XtraEditors.SimpleButton();
            this.btnFileOutput = new DevExpress.XtraEditors.SimpleButton();
            this.btnDetect = new DevExpress.XtraEditors.SimpleButton();
            this.lblResult = new DevExpress.XtraEditors.LabelControl();
            this.pnlTopButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeFlows
            // 
            this.treeFlows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeFlows.HideSelection = false;
            this.treeFlows.Name = "treeFlows";
            // 
            // pnlTopButtons
            // 
            this.pnlTopButtons.Controls.Add(this.btnFileOutput);
            this.pnlTopButtons.Controls.Add(this.lblResult);
            this.pnlTopButtons.Controls.Add(this.btnDetect);
            this.pnlTopButtons.Controls.Add(this.btnDeleteTool);
            this.pnlTopButtons.Controls.Add(this.btnEditTool);
            this.pnlTopButtons.Controls.Add(this.btnAddTool);
            this.pnlTopButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopButtons.Height = 40;
            this.pnlTopButtons.Name = "pnlTopButtons";
            // 
            // btnAddTool
            // 
            this.btnAddTool.Location = new System.Drawing.Point(8, 6);
            this.btnAddTool.Name = "btnAddTool";
            this.btnAddTool.Size = new System.Drawing.Size(100, 28);
            this.btnAddTool.Text = "添加工具";
            // 
            // btnEditTool
            // 
            this.btnEditTool.Location = new System.Drawing.Point(116, 6);
            this.btnEditTool.Name = "btnEditTool";
            this.btnEditTool.Size = new System.Drawing.Size(100, 28);
            this.btnEditTool.Text = "编辑工具";
            // 
            // btnDeleteTool
            // 
            this.btnDeleteTool.Location = new System.Drawing.Point(224, 6);
            this.btnDeleteTool.Name = "btnDeleteTool";
            this.btnDeleteTool.Size = new System.Drawing.Size(100, 28);
            this.btnDeleteTool.Text = "删除工具";
            // 
            // btnFileOutput
            // 
            this.btnFileOutput.Location = new System.Drawing.Point(332, 6);
            this.btnFileOutput.Name = "btnFileOutput";
            this.btnFileOutput.Size = new System.Drawing.Size(100, 28);
            this.btnFileOutput.Text = "文件输出";
            // 
            // btnDetect
            // 
            this.btnDetect.Location = new System.Drawing.Point(440, 6);
            this.btnDetect.Name = "btnDetect";
            this.btnDetect.Size = new System.Drawing.Size(100, 28);
            this.btnDetect.Text = "开始检测";
            // 
            // lblResult
            // 
            this.lblResult.AutoSize = true;
            this.lblResult.Location = new System.Drawing.Point(548, 12);
            this.lblResult.Name = "lblResult";
            // 
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.treeFlows);
            this.Controls.Add(this.pnlTopButtons);
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.pnlTopButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView treeFlows;
        private DevExpress.XtraEditors.PanelControl pnlTopButtons;
        private DevExpress.XtraEditors.SimpleButton btnAddTool;
        private DevExpress.XtraEditors.SimpleButton btnEditTool;
        private DevExpress.XtraEditors.SimpleButton btnDeleteTool;
        private DevExpress.XtraEditors.SimpleButton btnFileOutput;
        private DevExpress.XtraEditors.SimpleButton btnDetect;
        private DevExpress.XtraEditors.LabelControl lblResult;
    }
}
