namespace SysaLix.EasyVisionSystem
{
    partial class FrmPopupPreprocessor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPopupPreprocessor));
            this.xtraScrollablePreProcessor = new DevExpress.XtraEditors.XtraScrollableControl();
            this.layoutPreProcessorContainer = new DevExpress.XtraLayout.LayoutControl();
            this.layoutPreProcessorGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.pnlBottomButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnPreview = new DevExpress.XtraEditors.SimpleButton();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.popPretreatmentMenus = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.gridPreProcessor = new DevExpress.XtraGrid.GridControl();
            this.layoutPreProcessList = new DevExpress.XtraGrid.Views.Layout.LayoutView();
            this.layoutViewColName = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.layoutViewField_layoutViewColumn3 = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            this.layoutViewColDesc = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.labPreProcessorDesc = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.layoutViewField_layoutViewColumn1 = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            this.layoutViewColPic = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.picPreProcessor = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.layoutViewField_layoutViewColumn2 = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            this.layoutViewColSequence = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.layoutViewField_layoutViewColumn1_1 = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            this.layoutViewCard1 = new DevExpress.XtraGrid.Views.Layout.LayoutViewCard();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.txtPreprocessor = new DevExpress.XtraEditors.TextEdit();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.lab4Preprocessor = new DevExpress.XtraEditors.LabelControl();
            this.pnlYCLMenuBottom = new DevExpress.XtraEditors.PanelControl();
            this.btnAddYClMenu = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancelYCLMenu = new DevExpress.XtraEditors.SimpleButton();
            this.labPreProcessMenuTitle = new DevExpress.XtraEditors.LabelControl();
            this.pnlTopTitle = new DevExpress.XtraEditors.PanelControl();
            this.btnAddYCL = new DevExpress.XtraEditors.SimpleButton();
            this.labPreProcessTitle = new DevExpress.XtraEditors.LabelControl();
            this.groupMain = new DevExpress.XtraEditors.GroupControl();
            this.imglstUp = new DevExpress.Utils.ImageCollection(this.components);
            this.imglstDown = new DevExpress.Utils.ImageCollection(this.components);
            this.imglstDelete = new DevExpress.Utils.ImageCollection(this.components);
            this.xtraScrollablePreProcessor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutPreProcessorContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutPreProcessorGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).BeginInit();
            this.pnlBottomButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popPretreatmentMenus)).BeginInit();
            this.popPretreatmentMenus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPreProcessor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutPreProcessList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labPreProcessorDesc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPreProcessor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn1_1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewCard1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPreprocessor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlYCLMenuBottom)).BeginInit();
            this.pnlYCLMenuBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTopTitle)).BeginInit();
            this.pnlTopTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupMain)).BeginInit();
            this.groupMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imglstUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imglstDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imglstDelete)).BeginInit();
            this.SuspendLayout();
            // 
            // xtraScrollablePreProcessor
            // 
            this.xtraScrollablePreProcessor.Controls.Add(this.layoutPreProcessorContainer);
            this.xtraScrollablePreProcessor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraScrollablePreProcessor.Location = new System.Drawing.Point(0, 35);
            this.xtraScrollablePreProcessor.Margin = new System.Windows.Forms.Padding(0);
            this.xtraScrollablePreProcessor.Name = "xtraScrollablePreProcessor";
            this.xtraScrollablePreProcessor.Padding = new System.Windows.Forms.Padding(6);
            this.xtraScrollablePreProcessor.Size = new System.Drawing.Size(330, 381);
            this.xtraScrollablePreProcessor.TabIndex = 6;
            // 
            // layoutPreProcessorContainer
            // 
            this.layoutPreProcessorContainer.AllowCustomization = false;
            this.layoutPreProcessorContainer.Appearance.ControlFocused.BorderColor = System.Drawing.Color.Maroon;
            this.layoutPreProcessorContainer.Appearance.ControlFocused.Options.UseBorderColor = true;
            this.layoutPreProcessorContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutPreProcessorContainer.Location = new System.Drawing.Point(6, 6);
            this.layoutPreProcessorContainer.Name = "layoutPreProcessorContainer";
            this.layoutPreProcessorContainer.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(522, 307, 250, 350);
            this.layoutPreProcessorContainer.Root = this.layoutPreProcessorGroup;
            this.layoutPreProcessorContainer.Size = new System.Drawing.Size(318, 369);
            this.layoutPreProcessorContainer.TabIndex = 9;
            this.layoutPreProcessorContainer.Text = "检测条件布局容器";
            // 
            // layoutPreProcessorGroup
            // 
            this.layoutPreProcessorGroup.AppearanceGroup.BorderColor = System.Drawing.Color.Brown;
            this.layoutPreProcessorGroup.AppearanceGroup.Options.UseBorderColor = true;
            this.layoutPreProcessorGroup.CustomizationFormText = "选择的预处理工具";
            this.layoutPreProcessorGroup.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutPreProcessorGroup.GroupBordersVisible = false;
            this.layoutPreProcessorGroup.Name = "Root";
            this.layoutPreProcessorGroup.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutPreProcessorGroup.Size = new System.Drawing.Size(318, 369);
            this.layoutPreProcessorGroup.Text = "选择的预处理工具";
            this.layoutPreProcessorGroup.TextLocation = DevExpress.Utils.Locations.Default;
            // 
            // pnlBottomButtons
            // 
            this.pnlBottomButtons.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.pnlBottomButtons.Appearance.Options.UseBackColor = true;
            this.pnlBottomButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlBottomButtons.Controls.Add(this.btnPreview);
            this.pnlBottomButtons.Controls.Add(this.btnOK);
            this.pnlBottomButtons.Controls.Add(this.btnCancel);
            this.pnlBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomButtons.Location = new System.Drawing.Point(0, 416);
            this.pnlBottomButtons.Name = "pnlBottomButtons";
            this.pnlBottomButtons.Padding = new System.Windows.Forms.Padding(5);
            this.pnlBottomButtons.Size = new System.Drawing.Size(330, 40);
            this.pnlBottomButtons.TabIndex = 5;
            // 
            // btnPreview
            // 
            this.btnPreview.Appearance.BackColor = System.Drawing.Color.Brown;
            this.btnPreview.Appearance.BackColor2 = System.Drawing.Color.Brown;
            this.btnPreview.Appearance.BorderColor = System.Drawing.Color.Brown;
            this.btnPreview.Appearance.ForeColor = System.Drawing.Color.White;
            this.btnPreview.Appearance.Options.UseBackColor = true;
            this.btnPreview.Appearance.Options.UseBorderColor = true;
            this.btnPreview.Appearance.Options.UseForeColor = true;
            this.btnPreview.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnPreview.Location = new System.Drawing.Point(5, 5);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(80, 30);
            this.btnPreview.TabIndex = 6;
            this.btnPreview.Text = "预览";
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // btnOK
            // 
            this.btnOK.Appearance.BackColor = System.Drawing.Color.Brown;
            this.btnOK.Appearance.BackColor2 = System.Drawing.Color.Brown;
            this.btnOK.Appearance.BorderColor = System.Drawing.Color.Brown;
            this.btnOK.Appearance.ForeColor = System.Drawing.Color.White;
            this.btnOK.Appearance.Options.UseBackColor = true;
            this.btnOK.Appearance.Options.UseBorderColor = true;
            this.btnOK.Appearance.Options.UseForeColor = true;
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnOK.Location = new System.Drawing.Point(165, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 30);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "确定";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Location = new System.Drawing.Point(245, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 30);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            // 
            // popPretreatmentMenus
            // 
            this.popPretreatmentMenus.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popPretreatmentMenus.CloseOnLostFocus = false;
            this.popPretreatmentMenus.Controls.Add(this.gridPreProcessor);
            this.popPretreatmentMenus.Controls.Add(this.panelControl1);
            this.popPretreatmentMenus.Controls.Add(this.pnlYCLMenuBottom);
            this.popPretreatmentMenus.Controls.Add(this.labPreProcessMenuTitle);
            this.popPretreatmentMenus.Location = new System.Drawing.Point(342, 20);
            this.popPretreatmentMenus.Manager = this.barManager1;
            this.popPretreatmentMenus.Name = "popPretreatmentMenus";
            this.popPretreatmentMenus.Size = new System.Drawing.Size(285, 368);
            this.popPretreatmentMenus.TabIndex = 14;
            this.popPretreatmentMenus.Visible = false;
            // 
            // gridPreProcessor
            // 
            this.gridPreProcessor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPreProcessor.Location = new System.Drawing.Point(0, 73);
            this.gridPreProcessor.MainView = this.layoutPreProcessList;
            this.gridPreProcessor.Name = "gridPreProcessor";
            this.gridPreProcessor.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.labPreProcessorDesc,
            this.picPreProcessor});
            this.gridPreProcessor.Size = new System.Drawing.Size(285, 255);
            this.gridPreProcessor.TabIndex = 0;
            this.gridPreProcessor.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.layoutPreProcessList});
            // 
            // layoutPreProcessList
            // 
            this.layoutPreProcessList.Appearance.Card.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.layoutPreProcessList.Appearance.Card.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.layoutPreProcessList.Appearance.Card.Options.UseBackColor = true;
            this.layoutPreProcessList.Appearance.CardCaption.Options.UseTextOptions = true;
            this.layoutPreProcessList.Appearance.CardCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.layoutPreProcessList.Appearance.FocusedCardCaption.BorderColor = System.Drawing.Color.Maroon;
            this.layoutPreProcessList.Appearance.FocusedCardCaption.Options.UseBorderColor = true;
            this.layoutPreProcessList.Appearance.SelectedCardCaption.BorderColor = System.Drawing.Color.Maroon;
            this.layoutPreProcessList.Appearance.SelectedCardCaption.Options.UseBorderColor = true;
            this.layoutPreProcessList.Appearance.SelectionFrame.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.layoutPreProcessList.Appearance.SelectionFrame.BorderColor = System.Drawing.Color.Maroon;
            this.layoutPreProcessList.Appearance.SelectionFrame.Options.UseBackColor = true;
            this.layoutPreProcessList.Appearance.SelectionFrame.Options.UseBorderColor = true;
            this.layoutPreProcessList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.layoutPreProcessList.CardCaptionFormat = "预处理:{Name}";
            this.layoutPreProcessList.CardHorzInterval = 0;
            this.layoutPreProcessList.CardMinSize = new System.Drawing.Size(268, 135);
            this.layoutPreProcessList.Columns.AddRange(new DevExpress.XtraGrid.Columns.LayoutViewColumn[] {
            this.layoutViewColName,
            this.layoutViewColDesc,
            this.layoutViewColPic,
            this.layoutViewColSequence});
            this.layoutPreProcessList.GridControl = this.gridPreProcessor;
            this.layoutPreProcessList.HiddenItems.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutViewField_layoutViewColumn1_1});
            this.layoutPreProcessList.Name = "layoutPreProcessList";
            this.layoutPreProcessList.OptionsBehavior.AutoFocusNewCard = true;
            this.layoutPreProcessList.OptionsBehavior.AutoSelectAllInEditor = false;
            this.layoutPreProcessList.OptionsBehavior.Editable = false;
            this.layoutPreProcessList.OptionsHeaderPanel.EnableCustomizeButton = false;
            this.layoutPreProcessList.OptionsSelection.MultiSelect = true;
            this.layoutPreProcessList.OptionsView.CardsAlignment = DevExpress.XtraGrid.Views.Layout.CardsAlignment.Near;
            this.layoutPreProcessList.OptionsView.ShowCardCaption = false;
            this.layoutPreProcessList.OptionsView.ShowCardExpandButton = false;
            this.layoutPreProcessList.OptionsView.ShowCardFieldBorders = true;
            this.layoutPreProcessList.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.layoutPreProcessList.OptionsView.ShowHeaderPanel = false;
            this.layoutPreProcessList.OptionsView.ViewMode = DevExpress.XtraGrid.Views.Layout.LayoutViewMode.Column;
            this.layoutPreProcessList.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.layoutViewColSequence, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.layoutPreProcessList.TemplateCard = this.layoutViewCard1;
            this.layoutPreProcessList.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.layoutPreProcessList_SelectionChanged);
            // 
            // layoutViewColName
            // 
            this.layoutViewColName.AppearanceCell.BackColor = System.Drawing.Color.IndianRed;
            this.layoutViewColName.AppearanceCell.BackColor2 = System.Drawing.Color.Brown;
            this.layoutViewColName.AppearanceCell.BorderColor = System.Drawing.SystemColors.Control;
            this.layoutViewColName.AppearanceCell.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.layoutViewColName.AppearanceCell.Options.UseBorderColor = true;
            this.layoutViewColName.AppearanceHeader.BorderColor = System.Drawing.Color.White;
            this.layoutViewColName.AppearanceHeader.Options.UseBorderColor = true;
            this.layoutViewColName.Caption = "预处理";
            this.layoutViewColName.FieldName = "Name";
            this.layoutViewColName.LayoutViewField = this.layoutViewField_layoutViewColumn3;
            this.layoutViewColName.Name = "layoutViewColName";
            this.layoutViewColName.OptionsColumn.AllowEdit = false;
            this.layoutViewColName.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.layoutViewColName.OptionsColumn.ReadOnly = true;
            this.layoutViewColName.OptionsFilter.AllowFilter = false;
            // 
            // layoutViewField_layoutViewColumn3
            // 
            this.layoutViewField_layoutViewColumn3.EditorPreferredWidth = 199;
            this.layoutViewField_layoutViewColumn3.ImageOptions.ImageIndex = 5;
            this.layoutViewField_layoutViewColumn3.Location = new System.Drawing.Point(0, 0);
            this.layoutViewField_layoutViewColumn3.MaxSize = new System.Drawing.Size(0, 35);
            this.layoutViewField_layoutViewColumn3.MinSize = new System.Drawing.Size(93, 35);
            this.layoutViewField_layoutViewColumn3.Name = "layoutViewField_layoutViewColumn3";
            this.layoutViewField_layoutViewColumn3.Size = new System.Drawing.Size(93, 35);
            this.layoutViewField_layoutViewColumn3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutViewField_layoutViewColumn3.TextSize = new System.Drawing.Size(40, 14);
            // 
            // layoutViewColDesc
            // 
            this.layoutViewColDesc.Caption = "预处理描述";
            this.layoutViewColDesc.ColumnEdit = this.labPreProcessorDesc;
            this.layoutViewColDesc.FieldName = "Description";
            this.layoutViewColDesc.LayoutViewField = this.layoutViewField_layoutViewColumn1;
            this.layoutViewColDesc.Name = "layoutViewColDesc";
            this.layoutViewColDesc.OptionsColumn.AllowEdit = false;
            this.layoutViewColDesc.OptionsColumn.AllowFocus = false;
            this.layoutViewColDesc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.layoutViewColDesc.OptionsColumn.ReadOnly = true;
            this.layoutViewColDesc.OptionsFilter.AllowFilter = false;
            // 
            // labPreProcessorDesc
            // 
            this.labPreProcessorDesc.AllowFocused = false;
            this.labPreProcessorDesc.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.labPreProcessorDesc.Name = "labPreProcessorDesc";
            this.labPreProcessorDesc.ReadOnly = true;
            this.labPreProcessorDesc.ScrollBars = System.Windows.Forms.ScrollBars.None;
            // 
            // layoutViewField_layoutViewColumn1
            // 
            this.layoutViewField_layoutViewColumn1.EditorPreferredWidth = 119;
            this.layoutViewField_layoutViewColumn1.Location = new System.Drawing.Point(0, 35);
            this.layoutViewField_layoutViewColumn1.MaxSize = new System.Drawing.Size(0, 80);
            this.layoutViewField_layoutViewColumn1.MinSize = new System.Drawing.Size(24, 80);
            this.layoutViewField_layoutViewColumn1.Name = "layoutViewField_layoutViewColumn1";
            this.layoutViewField_layoutViewColumn1.Size = new System.Drawing.Size(46, 80);
            this.layoutViewField_layoutViewColumn1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutViewField_layoutViewColumn1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutViewField_layoutViewColumn1.TextVisible = false;
            // 
            // layoutViewColPic
            // 
            this.layoutViewColPic.Caption = "预处理图片";
            this.layoutViewColPic.ColumnEdit = this.picPreProcessor;
            this.layoutViewColPic.FieldName = "Icon";
            this.layoutViewColPic.LayoutViewField = this.layoutViewField_layoutViewColumn2;
            this.layoutViewColPic.Name = "layoutViewColPic";
            this.layoutViewColPic.OptionsColumn.AllowEdit = false;
            this.layoutViewColPic.OptionsColumn.AllowFocus = false;
            this.layoutViewColPic.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.layoutViewColPic.OptionsColumn.ReadOnly = true;
            this.layoutViewColPic.OptionsFilter.AllowFilter = false;
            // 
            // picPreProcessor
            // 
            this.picPreProcessor.AllowFocused = false;
            this.picPreProcessor.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picPreProcessor.Name = "picPreProcessor";
            this.picPreProcessor.NullText = "暂无示例图片";
            this.picPreProcessor.ShowZoomSubMenu = DevExpress.Utils.DefaultBoolean.False;
            this.picPreProcessor.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            // 
            // layoutViewField_layoutViewColumn2
            // 
            this.layoutViewField_layoutViewColumn2.EditorPreferredWidth = 121;
            this.layoutViewField_layoutViewColumn2.Location = new System.Drawing.Point(46, 35);
            this.layoutViewField_layoutViewColumn2.MaxSize = new System.Drawing.Size(0, 80);
            this.layoutViewField_layoutViewColumn2.MinSize = new System.Drawing.Size(24, 80);
            this.layoutViewField_layoutViewColumn2.Name = "layoutViewField_layoutViewColumn2";
            this.layoutViewField_layoutViewColumn2.Size = new System.Drawing.Size(47, 80);
            this.layoutViewField_layoutViewColumn2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutViewField_layoutViewColumn2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutViewField_layoutViewColumn2.TextVisible = false;
            // 
            // layoutViewColSequence
            // 
            this.layoutViewColSequence.Caption = "排序序号";
            this.layoutViewColSequence.FieldName = "Sequence";
            this.layoutViewColSequence.LayoutViewField = this.layoutViewField_layoutViewColumn1_1;
            this.layoutViewColSequence.Name = "layoutViewColSequence";
            // 
            // layoutViewField_layoutViewColumn1_1
            // 
            this.layoutViewField_layoutViewColumn1_1.EditorPreferredWidth = 10;
            this.layoutViewField_layoutViewColumn1_1.Location = new System.Drawing.Point(0, 115);
            this.layoutViewField_layoutViewColumn1_1.Name = "layoutViewField_layoutViewColumn1_1";
            this.layoutViewField_layoutViewColumn1_1.Size = new System.Drawing.Size(93, 20);
            this.layoutViewField_layoutViewColumn1_1.TextSize = new System.Drawing.Size(64, 20);
            // 
            // layoutViewCard1
            // 
            this.layoutViewCard1.CustomizationFormText = "TemplateCard";
            this.layoutViewCard1.GroupBordersVisible = false;
            this.layoutViewCard1.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.layoutViewCard1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutViewField_layoutViewColumn2,
            this.layoutViewField_layoutViewColumn1,
            this.layoutViewField_layoutViewColumn3});
            this.layoutViewCard1.Name = "layoutViewTemplateCard";
            this.layoutViewCard1.OptionsItemText.TextToControlDistance = 5;
            this.layoutViewCard1.Text = "TemplateCard";
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.txtPreprocessor);
            this.panelControl1.Controls.Add(this.lab4Preprocessor);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 35);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(285, 38);
            this.panelControl1.TabIndex = 6;
            // 
            // txtPreprocessor
            // 
            this.txtPreprocessor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtPreprocessor.Location = new System.Drawing.Point(82, 2);
            this.txtPreprocessor.MaximumSize = new System.Drawing.Size(0, 30);
            this.txtPreprocessor.MenuManager = this.barManager1;
            this.txtPreprocessor.MinimumSize = new System.Drawing.Size(0, 30);
            this.txtPreprocessor.Name = "txtPreprocessor";
            this.txtPreprocessor.Size = new System.Drawing.Size(201, 30);
            this.txtPreprocessor.TabIndex = 7;
            this.txtPreprocessor.TextChanged += new System.EventHandler(this.txtPreprocessor_TextChanged);
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(636, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 456);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(636, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 456);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(636, 0);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 456);
            // 
            // lab4Preprocessor
            // 
            this.lab4Preprocessor.Appearance.ForeColor = System.Drawing.Color.White;
            this.lab4Preprocessor.Appearance.Options.UseForeColor = true;
            this.lab4Preprocessor.Dock = System.Windows.Forms.DockStyle.Left;
            this.lab4Preprocessor.Location = new System.Drawing.Point(2, 2);
            this.lab4Preprocessor.MaximumSize = new System.Drawing.Size(0, 30);
            this.lab4Preprocessor.MinimumSize = new System.Drawing.Size(0, 30);
            this.lab4Preprocessor.Name = "lab4Preprocessor";
            this.lab4Preprocessor.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lab4Preprocessor.Size = new System.Drawing.Size(80, 30);
            this.lab4Preprocessor.TabIndex = 6;
            this.lab4Preprocessor.Text = "预处理工具";
            // 
            // pnlYCLMenuBottom
            // 
            this.pnlYCLMenuBottom.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.pnlYCLMenuBottom.Appearance.Options.UseBackColor = true;
            this.pnlYCLMenuBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlYCLMenuBottom.Controls.Add(this.btnAddYClMenu);
            this.pnlYCLMenuBottom.Controls.Add(this.btnCancelYCLMenu);
            this.pnlYCLMenuBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlYCLMenuBottom.Location = new System.Drawing.Point(0, 328);
            this.pnlYCLMenuBottom.Name = "pnlYCLMenuBottom";
            this.pnlYCLMenuBottom.Padding = new System.Windows.Forms.Padding(5);
            this.pnlYCLMenuBottom.Size = new System.Drawing.Size(285, 40);
            this.pnlYCLMenuBottom.TabIndex = 4;
            // 
            // btnAddYClMenu
            // 
            this.btnAddYClMenu.Appearance.BackColor = System.Drawing.Color.Brown;
            this.btnAddYClMenu.Appearance.BackColor2 = System.Drawing.Color.Brown;
            this.btnAddYClMenu.Appearance.BorderColor = System.Drawing.Color.Brown;
            this.btnAddYClMenu.Appearance.ForeColor = System.Drawing.Color.White;
            this.btnAddYClMenu.Appearance.Options.UseBackColor = true;
            this.btnAddYClMenu.Appearance.Options.UseBorderColor = true;
            this.btnAddYClMenu.Appearance.Options.UseForeColor = true;
            this.btnAddYClMenu.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnAddYClMenu.Location = new System.Drawing.Point(120, 5);
            this.btnAddYClMenu.Name = "btnAddYClMenu";
            this.btnAddYClMenu.Size = new System.Drawing.Size(80, 30);
            this.btnAddYClMenu.TabIndex = 5;
            this.btnAddYClMenu.Text = "追加";
            // 
            // btnCancelYCLMenu
            // 
            this.btnCancelYCLMenu.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancelYCLMenu.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancelYCLMenu.Location = new System.Drawing.Point(200, 5);
            this.btnCancelYCLMenu.Name = "btnCancelYCLMenu";
            this.btnCancelYCLMenu.Size = new System.Drawing.Size(80, 30);
            this.btnCancelYCLMenu.TabIndex = 4;
            this.btnCancelYCLMenu.Text = "取消";
            // 
            // labPreProcessMenuTitle
            // 
            this.labPreProcessMenuTitle.Appearance.BackColor = System.Drawing.Color.Brown;
            this.labPreProcessMenuTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labPreProcessMenuTitle.Appearance.ForeColor = System.Drawing.Color.White;
            this.labPreProcessMenuTitle.Appearance.Options.UseBackColor = true;
            this.labPreProcessMenuTitle.Appearance.Options.UseFont = true;
            this.labPreProcessMenuTitle.Appearance.Options.UseForeColor = true;
            this.labPreProcessMenuTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labPreProcessMenuTitle.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.labPreProcessMenuTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labPreProcessMenuTitle.Location = new System.Drawing.Point(0, 0);
            this.labPreProcessMenuTitle.Name = "labPreProcessMenuTitle";
            this.labPreProcessMenuTitle.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.labPreProcessMenuTitle.Size = new System.Drawing.Size(285, 35);
            this.labPreProcessMenuTitle.TabIndex = 1;
            this.labPreProcessMenuTitle.Text = "预处理工具追加";
            // 
            // pnlTopTitle
            // 
            this.pnlTopTitle.Controls.Add(this.btnAddYCL);
            this.pnlTopTitle.Controls.Add(this.labPreProcessTitle);
            this.pnlTopTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTopTitle.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTopTitle.Name = "pnlTopTitle";
            this.pnlTopTitle.Size = new System.Drawing.Size(330, 35);
            this.pnlTopTitle.TabIndex = 3;
            // 
            // btnAddYCL
            // 
            this.btnAddYCL.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnAddYCL.ImageOptions.ImageIndex = 0;
            this.btnAddYCL.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.btnAddYCL.Location = new System.Drawing.Point(263, 2);
            this.btnAddYCL.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.btnAddYCL.Name = "btnAddYCL";
            this.btnAddYCL.Size = new System.Drawing.Size(65, 31);
            this.btnAddYCL.TabIndex = 4;
            this.btnAddYCL.Text = "追加";
            // 
            // labPreProcessTitle
            // 
            this.labPreProcessTitle.Appearance.BackColor = System.Drawing.Color.Brown;
            this.labPreProcessTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labPreProcessTitle.Appearance.ForeColor = System.Drawing.Color.White;
            this.labPreProcessTitle.Appearance.Options.UseBackColor = true;
            this.labPreProcessTitle.Appearance.Options.UseFont = true;
            this.labPreProcessTitle.Appearance.Options.UseForeColor = true;
            this.labPreProcessTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labPreProcessTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labPreProcessTitle.Location = new System.Drawing.Point(2, 2);
            this.labPreProcessTitle.Margin = new System.Windows.Forms.Padding(0);
            this.labPreProcessTitle.Name = "labPreProcessTitle";
            this.labPreProcessTitle.Padding = new System.Windows.Forms.Padding(10, 5, 5, 5);
            this.labPreProcessTitle.Size = new System.Drawing.Size(326, 31);
            this.labPreProcessTitle.TabIndex = 0;
            this.labPreProcessTitle.Text = "预处理工具";
            // 
            // groupMain
            // 
            this.groupMain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.groupMain.Controls.Add(this.xtraScrollablePreProcessor);
            this.groupMain.Controls.Add(this.pnlTopTitle);
            this.groupMain.Controls.Add(this.pnlBottomButtons);
            this.groupMain.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupMain.Location = new System.Drawing.Point(0, 0);
            this.groupMain.Margin = new System.Windows.Forms.Padding(0);
            this.groupMain.Name = "groupMain";
            this.groupMain.ShowCaption = false;
            this.groupMain.Size = new System.Drawing.Size(330, 456);
            this.groupMain.TabIndex = 8;
            this.groupMain.Text = "主容器";
            // 
            // imglstUp
            // 
            this.imglstUp.ImageSize = new System.Drawing.Size(24, 24);
            this.imglstUp.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imglstUp.ImageStream")));
            this.imglstUp.Images.SetKeyName(0, "上箭头_32_32.png");
            this.imglstUp.Images.SetKeyName(1, "上箭头_32_32.png");
            this.imglstUp.Images.SetKeyName(2, "上箭头_32_32.png");
            // 
            // imglstDown
            // 
            this.imglstDown.ImageSize = new System.Drawing.Size(24, 24);
            this.imglstDown.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imglstDown.ImageStream")));
            this.imglstDown.Images.SetKeyName(0, "下箭头_32_32.png");
            this.imglstDown.Images.SetKeyName(1, "下箭头_32_32.png");
            this.imglstDown.Images.SetKeyName(2, "下箭头_32_32.png");
            // 
            // imglstDelete
            // 
            this.imglstDelete.ImageSize = new System.Drawing.Size(24, 24);
            this.imglstDelete.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imglstDelete.ImageStream")));
            this.imglstDelete.Images.SetKeyName(0, "delete_24_24.png");
            this.imglstDelete.Images.SetKeyName(1, "delete_24_24.png");
            this.imglstDelete.Images.SetKeyName(2, "delete_24_24.png");
            // 
            // FrmPopupPreprocessor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(636, 456);
            this.Controls.Add(this.popPretreatmentMenus);
            this.Controls.Add(this.groupMain);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FrmPopupPreprocessor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "PopupForm";
            this.Shown += new System.EventHandler(this.PopupPreprocessor_Shown);
            this.xtraScrollablePreProcessor.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutPreProcessorContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutPreProcessorGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).EndInit();
            this.pnlBottomButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popPretreatmentMenus)).EndInit();
            this.popPretreatmentMenus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridPreProcessor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutPreProcessList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labPreProcessorDesc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPreProcessor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn1_1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewCard1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPreprocessor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlYCLMenuBottom)).EndInit();
            this.pnlYCLMenuBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlTopTitle)).EndInit();
            this.pnlTopTitle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupMain)).EndInit();
            this.groupMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imglstUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imglstDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imglstDelete)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollablePreProcessor;
        private DevExpress.XtraLayout.LayoutControl layoutPreProcessorContainer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutPreProcessorGroup;
        private DevExpress.XtraEditors.PanelControl pnlBottomButtons;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.PanelControl pnlTopTitle;
        private DevExpress.XtraEditors.SimpleButton btnAddYCL;
        private DevExpress.XtraEditors.LabelControl labPreProcessTitle;
        private DevExpress.XtraEditors.GroupControl groupMain;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.PopupControlContainer popPretreatmentMenus;
        private DevExpress.XtraEditors.PanelControl pnlYCLMenuBottom;
        private DevExpress.XtraEditors.SimpleButton btnAddYClMenu;
        private DevExpress.XtraEditors.SimpleButton btnCancelYCLMenu;
        private DevExpress.XtraEditors.LabelControl labPreProcessMenuTitle;
        private DevExpress.XtraEditors.SimpleButton btnPreview;
        private DevExpress.XtraGrid.GridControl gridPreProcessor;
        private DevExpress.XtraGrid.Views.Layout.LayoutView layoutPreProcessList;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColName;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumn3;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColDesc;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit labPreProcessorDesc;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumn1;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColPic;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit picPreProcessor;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumn2;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewCard layoutViewCard1;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColSequence;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumn1_1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.LabelControl lab4Preprocessor;
        private DevExpress.XtraEditors.TextEdit txtPreprocessor;
        private DevExpress.Utils.ImageCollection imglstUp;
        private DevExpress.Utils.ImageCollection imglstDown;
        private DevExpress.Utils.ImageCollection imglstDelete;
    }
}
