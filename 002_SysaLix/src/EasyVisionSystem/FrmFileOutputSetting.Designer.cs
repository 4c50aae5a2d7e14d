namespace SysaLix.EasyVisionSystem
{
    partial class FrmFileOutputSetting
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmFileOutputSetting));
            this.pnlBottomButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.groupMainContainer = new DevExpress.XtraEditors.GroupControl();
            this.treeList = new DevExpress.XtraTreeList.TreeList();
            this.colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colExecuteOutput = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.txtName = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colSequence = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.spnEditSequence = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.chkEditExecuteOutput = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.pnlTopTitle = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.spnDecimalPlaceNumber = new DevExpress.XtraEditors.SpinEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.ckbExecuteOutput = new DevExpress.XtraEditors.CheckEdit();
            this.btnCollapse = new DevExpress.XtraEditors.SimpleButton();
            this.smallIcoList = new DevExpress.Utils.ImageCollection(this.components);
            this.btnExpand = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.chkSaveFilePerSN = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).BeginInit();
            this.pnlBottomButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupMainContainer)).BeginInit();
            this.groupMainContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnEditSequence)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditExecuteOutput)).BeginInit();
            this.pnlTopTitle.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spnDecimalPlaceNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ckbExecuteOutput.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallIcoList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveFilePerSN.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlBottomButtons
            // 
            this.pnlBottomButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlBottomButtons.Controls.Add(this.labelControl1);
            this.pnlBottomButtons.Controls.Add(this.btnOK);
            this.pnlBottomButtons.Controls.Add(this.btnCancel);
            this.pnlBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomButtons.Location = new System.Drawing.Point(0, 627);
            this.pnlBottomButtons.Name = "pnlBottomButtons";
            this.pnlBottomButtons.Padding = new System.Windows.Forms.Padding(5);
            this.pnlBottomButtons.Size = new System.Drawing.Size(699, 48);
            this.pnlBottomButtons.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Appearance.BackColor = System.Drawing.Color.Firebrick;
            this.btnOK.Appearance.BackColor2 = System.Drawing.Color.Brown;
            this.btnOK.Appearance.BorderColor = System.Drawing.Color.Brown;
            this.btnOK.Appearance.ForeColor = System.Drawing.Color.White;
            this.btnOK.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
            this.btnOK.Appearance.Options.UseBackColor = true;
            this.btnOK.Appearance.Options.UseBorderColor = true;
            this.btnOK.Appearance.Options.UseForeColor = true;
            this.btnOK.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnOK.Location = new System.Drawing.Point(464, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(101, 38);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Appearance.BackColor = System.Drawing.Color.Firebrick;
            this.btnCancel.Appearance.BackColor2 = System.Drawing.Color.Brown;
            this.btnCancel.Appearance.BorderColor = System.Drawing.Color.Brown;
            this.btnCancel.Appearance.ForeColor = System.Drawing.Color.White;
            this.btnCancel.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
            this.btnCancel.Appearance.Options.UseBackColor = true;
            this.btnCancel.Appearance.Options.UseBorderColor = true;
            this.btnCancel.Appearance.Options.UseForeColor = true;
            this.btnCancel.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(584, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(101, 38);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "取消";
            // 
            // groupMainContainer
            // 
            this.groupMainContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.groupMainContainer.CaptionImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("groupMainContainer.CaptionImageOptions.Image")));
            this.groupMainContainer.CaptionImageOptions.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.groupMainContainer.Controls.Add(this.treeList);
            this.groupMainContainer.Controls.Add(this.pnlTopTitle);
            this.groupMainContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupMainContainer.Location = new System.Drawing.Point(0, 0);
            this.groupMainContainer.Name = "groupMainContainer";
            this.groupMainContainer.Size = new System.Drawing.Size(699, 627);
            this.groupMainContainer.TabIndex = 3;
            this.groupMainContainer.Text = "文件输出设置";
            // 
            // treeList
            // 
            this.treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colName,
            this.colExecuteOutput,
            this.colSequence});
            this.treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeList.KeyFieldName = "Id";
            this.treeList.Location = new System.Drawing.Point(2, 68);
            this.treeList.Name = "treeList";
            this.treeList.OptionsBehavior.AllowRecursiveNodeChecking = true;
            this.treeList.OptionsBehavior.PopulateServiceColumns = true;
            this.treeList.OptionsMenu.EnableColumnMenu = false;
            this.treeList.OptionsView.CheckBoxStyle = DevExpress.XtraTreeList.DefaultNodeCheckBoxStyle.Check;
            this.treeList.ParentFieldName = "ParentId";
            this.treeList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.txtName,
            this.chkEditExecuteOutput,
            this.spnEditSequence});
            this.treeList.Size = new System.Drawing.Size(695, 557);
            this.treeList.TabIndex = 57;
            this.treeList.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.treeList_AfterCheckNode);
            this.treeList.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeList_ShowingEditor);
            // 
            // colName
            // 
            this.colName.AppearanceHeader.Options.UseTextOptions = true;
            this.colName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colName.Caption = "对象";
            this.colName.FieldName = "Name";
            this.colName.MinWidth = 32;
            this.colName.Name = "colName";
            this.colName.OptionsColumn.AllowEdit = false;
            this.colName.OptionsColumn.AllowSort = false;
            this.colName.OptionsColumn.ReadOnly = true;
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            this.colName.Width = 124;
            // 
            // colExecuteOutput
            // 
            this.colExecuteOutput.AppearanceCell.Options.UseTextOptions = true;
            this.colExecuteOutput.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colExecuteOutput.AppearanceHeader.Options.UseTextOptions = true;
            this.colExecuteOutput.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colExecuteOutput.Caption = "标题";
            this.colExecuteOutput.ColumnEdit = this.txtName;
            this.colExecuteOutput.FieldName = "Title";
            this.colExecuteOutput.Name = "colExecuteOutput";
            this.colExecuteOutput.OptionsColumn.AllowSort = false;
            this.colExecuteOutput.Visible = true;
            this.colExecuteOutput.VisibleIndex = 1;
            this.colExecuteOutput.Width = 124;
            // 
            // txtName
            // 
            this.txtName.AutoHeight = false;
            this.txtName.Name = "txtName";
            // 
            // colSequence
            // 
            this.colSequence.AppearanceCell.Options.UseTextOptions = true;
            this.colSequence.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSequence.AppearanceHeader.Options.UseTextOptions = true;
            this.colSequence.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSequence.Caption = "顺序";
            this.colSequence.ColumnEdit = this.spnEditSequence;
            this.colSequence.FieldName = "Sequence";
            this.colSequence.Name = "colSequence";
            this.colSequence.OptionsColumn.AllowSort = false;
            this.colSequence.Visible = true;
            this.colSequence.VisibleIndex = 2;
            this.colSequence.Width = 124;
            // 
            // spnEditSequence
            // 
            this.spnEditSequence.AutoHeight = false;
            this.spnEditSequence.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnEditSequence.IsFloatValue = false;
            this.spnEditSequence.Mask.EditMask = "N00";
            this.spnEditSequence.MaxValue = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.spnEditSequence.Name = "spnEditSequence";
            // 
            // chkEditExecuteOutput
            // 
            this.chkEditExecuteOutput.AutoHeight = false;
            this.chkEditExecuteOutput.Caption = "Check";
            this.chkEditExecuteOutput.Name = "chkEditExecuteOutput";
            // 
            // pnlTopTitle
            // 
            this.pnlTopTitle.Controls.Add(this.panel1);
            this.pnlTopTitle.Controls.Add(this.btnCollapse);
            this.pnlTopTitle.Controls.Add(this.btnExpand);
            this.pnlTopTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopTitle.Location = new System.Drawing.Point(2, 33);
            this.pnlTopTitle.Name = "pnlTopTitle";
            this.pnlTopTitle.Size = new System.Drawing.Size(695, 35);
            this.pnlTopTitle.TabIndex = 58;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Brown;
            this.panel1.Controls.Add(this.chkSaveFilePerSN);
            this.panel1.Controls.Add(this.spnDecimalPlaceNumber);
            this.panel1.Controls.Add(this.labelControl2);
            this.panel1.Controls.Add(this.ckbExecuteOutput);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(623, 35);
            this.panel1.TabIndex = 3;
            // 
            // spnDecimalPlaceNumber
            // 
            this.spnDecimalPlaceNumber.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spnDecimalPlaceNumber.Location = new System.Drawing.Point(567, 8);
            this.spnDecimalPlaceNumber.Name = "spnDecimalPlaceNumber";
            this.spnDecimalPlaceNumber.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spnDecimalPlaceNumber.Properties.IsFloatValue = false;
            this.spnDecimalPlaceNumber.Properties.Mask.EditMask = "N00";
            this.spnDecimalPlaceNumber.Properties.MaxLength = 1;
            this.spnDecimalPlaceNumber.Properties.MaxValue = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.spnDecimalPlaceNumber.Size = new System.Drawing.Size(41, 20);
            this.spnDecimalPlaceNumber.TabIndex = 7;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(453, 11);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(108, 14);
            this.labelControl2.TabIndex = 6;
            this.labelControl2.Text = "数值对象的小数位数";
            // 
            // ckbExecuteOutput
            // 
            this.ckbExecuteOutput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.ckbExecuteOutput.Location = new System.Drawing.Point(15, 8);
            this.ckbExecuteOutput.Name = "ckbExecuteOutput";
            this.ckbExecuteOutput.Properties.Appearance.BackColor = System.Drawing.Color.Brown;
            this.ckbExecuteOutput.Properties.Appearance.Options.UseBackColor = true;
            this.ckbExecuteOutput.Properties.Caption = "执行文件输出";
            this.ckbExecuteOutput.Size = new System.Drawing.Size(94, 20);
            this.ckbExecuteOutput.TabIndex = 3;
            // 
            // btnCollapse
            // 
            this.btnCollapse.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCollapse.ImageOptions.ImageIndex = 0;
            this.btnCollapse.ImageOptions.ImageList = this.smallIcoList;
            this.btnCollapse.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopLeft;
            this.btnCollapse.Location = new System.Drawing.Point(623, 0);
            this.btnCollapse.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.btnCollapse.Name = "btnCollapse";
            this.btnCollapse.Size = new System.Drawing.Size(38, 35);
            this.btnCollapse.TabIndex = 1;
            this.btnCollapse.Click += new System.EventHandler(this.btnCollapse_Click);
            // 
            // smallIcoList
            // 
            this.smallIcoList.ImageSize = new System.Drawing.Size(18, 18);
            this.smallIcoList.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("smallIcoList.ImageStream")));
            this.smallIcoList.Images.SetKeyName(0, "collapse.png");
            this.smallIcoList.Images.SetKeyName(1, "expand.png");
            // 
            // btnExpand
            // 
            this.btnExpand.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnExpand.ImageOptions.ImageIndex = 1;
            this.btnExpand.ImageOptions.ImageList = this.smallIcoList;
            this.btnExpand.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopLeft;
            this.btnExpand.Location = new System.Drawing.Point(661, 0);
            this.btnExpand.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.btnExpand.Name = "btnExpand";
            this.btnExpand.Size = new System.Drawing.Size(34, 35);
            this.btnExpand.TabIndex = 2;
            this.btnExpand.Click += new System.EventHandler(this.btnExpand_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl1.Location = new System.Drawing.Point(17, 17);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(312, 14);
            this.labelControl1.TabIndex = 6;
            this.labelControl1.Text = "输出设置只会保存叶子节点的值，非叶子节点的值不会保存";
            // 
            // chkSaveFilePerSN
            // 
            this.chkSaveFilePerSN.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.chkSaveFilePerSN.Location = new System.Drawing.Point(132, 7);
            this.chkSaveFilePerSN.Name = "chkSaveFilePerSN";
            this.chkSaveFilePerSN.Properties.Appearance.BackColor = System.Drawing.Color.Brown;
            this.chkSaveFilePerSN.Properties.Appearance.Options.UseBackColor = true;
            this.chkSaveFilePerSN.Properties.Caption = "每个工件单独输出一个文件";
            this.chkSaveFilePerSN.Size = new System.Drawing.Size(172, 20);
            this.chkSaveFilePerSN.TabIndex = 8;
            // 
            // FrmFileOutputSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(699, 675);
            this.Controls.Add(this.groupMainContainer);
            this.Controls.Add(this.pnlBottomButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmFileOutputSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FrmBase";
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).EndInit();
            this.pnlBottomButtons.ResumeLayout(false);
            this.pnlBottomButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupMainContainer)).EndInit();
            this.groupMainContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnEditSequence)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditExecuteOutput)).EndInit();
            this.pnlTopTitle.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spnDecimalPlaceNumber.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ckbExecuteOutput.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallIcoList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSaveFilePerSN.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.PanelControl pnlBottomButtons;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.GroupControl groupMainContainer;
        private DevExpress.Utils.ImageCollection smallIcoList;
        private DevExpress.XtraEditors.CheckEdit ckbExecuteOutput;
        private DevExpress.XtraEditors.SimpleButton btnCollapse;
        private DevExpress.XtraEditors.SimpleButton btnExpand;
        private DevExpress.XtraTreeList.TreeList treeList;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit txtName;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit chkEditExecuteOutput;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spnEditSequence;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colExecuteOutput;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colSequence;
        private System.Windows.Forms.Panel pnlTopTitle;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraEditors.SpinEdit spnDecimalPlaceNumber;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.CheckEdit chkSaveFilePerSN;
    }
}
