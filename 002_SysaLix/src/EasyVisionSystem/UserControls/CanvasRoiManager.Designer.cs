namespace SysaLix.EasyVisionSystem.UserControls
{
    partial class CanvasRoiManager
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject;

        private System.ComponentModel.ComponentResourceManager resources;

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
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions2 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject7 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions3 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject9 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject10 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject11 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject12 = new DevExpress.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CanvasRoiManager));
            this.xtraScrollablePreProcessor = new DevExpress.XtraEditors.XtraScrollableControl();
            this.layoutControlRoiContainer = new DevExpress.XtraLayout.LayoutControl();
            this.panelDetectToolBar = new DevExpress.XtraEditors.PanelControl();
            this.cmbAddDetectRoi = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.comboBoxEdit1 = new DevExpress.XtraEditors.ComboBoxEdit();
            this.panelSheildToolBar = new DevExpress.XtraEditors.PanelControl();
            this.cmbAddShieldRoi = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.smallIcoList = new DevExpress.Utils.ImageCollection(this.components);
            this.layoutGroupMainContainer = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutGroupSearchRoiContainer = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutGroupSearchRoi = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemTestSearch = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutGroupDetectRoiContainer = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemDetectTool = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutGroupDetectRoi = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutGroupShieldRoiContainer = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemShieldTool = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutGroupShieldRoi = new DevExpress.XtraLayout.LayoutControlGroup();
            this.imageRoiCollection = new DevExpress.Utils.ImageCollection(this.components);
            this.pnlBottomButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.pnlTopTitle = new DevExpress.XtraEditors.PanelControl();
            this.labSearchRoiTitle = new DevExpress.XtraEditors.LabelControl();
            this.panlMain = new DevExpress.XtraEditors.PanelControl();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.xtraScrollablePreProcessor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlRoiContainer)).BeginInit();
            this.layoutControlRoiContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelDetectToolBar)).BeginInit();
            this.panelDetectToolBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbAddDetectRoi.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelSheildToolBar)).BeginInit();
            this.panelSheildToolBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbAddShieldRoi.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallIcoList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupMainContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupSearchRoiContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupSearchRoi)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemTestSearch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupDetectRoiContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDetectTool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupDetectRoi)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupShieldRoiContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemShieldTool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupShieldRoi)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageRoiCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).BeginInit();
            this.pnlBottomButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTopTitle)).BeginInit();
            this.pnlTopTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panlMain)).BeginInit();
            this.panlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // xtraScrollablePreProcessor
            // 
            this.xtraScrollablePreProcessor.Controls.Add(this.layoutControlRoiContainer);
            this.xtraScrollablePreProcessor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraScrollablePreProcessor.Location = new System.Drawing.Point(2, 2);
            this.xtraScrollablePreProcessor.Margin = new System.Windows.Forms.Padding(0);
            this.xtraScrollablePreProcessor.Name = "xtraScrollablePreProcessor";
            this.xtraScrollablePreProcessor.Padding = new System.Windows.Forms.Padding(6);
            this.xtraScrollablePreProcessor.Size = new System.Drawing.Size(432, 531);
            this.xtraScrollablePreProcessor.TabIndex = 6;
            // 
            // layoutControlRoiContainer
            // 
            this.layoutControlRoiContainer.AllowCustomization = false;
            this.layoutControlRoiContainer.Appearance.ControlFocused.BorderColor = System.Drawing.Color.Maroon;
            this.layoutControlRoiContainer.Appearance.ControlFocused.Options.UseBorderColor = true;
            this.layoutControlRoiContainer.Controls.Add(this.panelDetectToolBar);
            this.layoutControlRoiContainer.Controls.Add(this.comboBoxEdit1);
            this.layoutControlRoiContainer.Controls.Add(this.panelSheildToolBar);
            this.layoutControlRoiContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControlRoiContainer.Images = this.smallIcoList;
            this.layoutControlRoiContainer.Location = new System.Drawing.Point(6, 6);
            this.layoutControlRoiContainer.Name = "layoutControlRoiContainer";
            this.layoutControlRoiContainer.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(430, 130, 370, 466);
            this.layoutControlRoiContainer.Root = this.layoutGroupMainContainer;
            this.layoutControlRoiContainer.Size = new System.Drawing.Size(420, 519);
            this.layoutControlRoiContainer.TabIndex = 9;
            this.layoutControlRoiContainer.Text = "检测条件布局容器";
            // 
            // panelDetectToolBar
            // 
            this.panelDetectToolBar.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.panelDetectToolBar.Controls.Add(this.cmbAddDetectRoi);
            this.panelDetectToolBar.Location = new System.Drawing.Point(5, 27);
            this.panelDetectToolBar.Name = "panelDetectToolBar";
            this.panelDetectToolBar.Padding = new System.Windows.Forms.Padding(1);
            this.panelDetectToolBar.Size = new System.Drawing.Size(410, 42);
            this.panelDetectToolBar.TabIndex = 22;
            // 
            // cmbAddDetectRoi
            // 
            this.cmbAddDetectRoi.Dock = System.Windows.Forms.DockStyle.Right;
            this.cmbAddDetectRoi.Location = new System.Drawing.Point(377, 3);
            this.cmbAddDetectRoi.Name = "cmbAddDetectRoi";
            this.cmbAddDetectRoi.Properties.AllowFocused = false;
            this.cmbAddDetectRoi.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            editorButtonImageOptions1.Image = global::SysaLix.EVSFormLib.Properties.Resources.add_24_24;
            this.cmbAddDetectRoi.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.cmbAddDetectRoi.Properties.DropDownRows = 8;
            this.cmbAddDetectRoi.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.cmbAddDetectRoi.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbAddDetectRoi.Size = new System.Drawing.Size(30, 30);
            this.cmbAddDetectRoi.TabIndex = 24;
            this.cmbAddDetectRoi.Tag = "Roi";
            this.cmbAddDetectRoi.SelectedIndexChanged += new System.EventHandler(this.CmbAddRoi_SelectedIndexChanged);
            // 
            // comboBoxEdit1
            // 
            this.comboBoxEdit1.Location = new System.Drawing.Point(139, 159);
            this.comboBoxEdit1.Name = "comboBoxEdit1";
            this.comboBoxEdit1.Properties.AutoHeight = false;
            this.comboBoxEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            editorButtonImageOptions2.Image = global::SysaLix.EVSFormLib.Properties.Resources.nocheck_24;
            this.comboBoxEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "select", -1, true, true, true, editorButtonImageOptions2, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject5, serializableAppearanceObject6, serializableAppearanceObject7, serializableAppearanceObject8, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.comboBoxEdit1.Size = new System.Drawing.Size(267, 36);
            this.comboBoxEdit1.StyleController = this.layoutControlRoiContainer;
            this.comboBoxEdit1.TabIndex = 22;
            // 
            // panelSheildToolBar
            // 
            this.panelSheildToolBar.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.panelSheildToolBar.Controls.Add(this.cmbAddShieldRoi);
            this.panelSheildToolBar.Location = new System.Drawing.Point(5, 236);
            this.panelSheildToolBar.Name = "panelSheildToolBar";
            this.panelSheildToolBar.Padding = new System.Windows.Forms.Padding(1);
            this.panelSheildToolBar.Size = new System.Drawing.Size(410, 42);
            this.panelSheildToolBar.TabIndex = 21;
            // 
            // cmbAddShieldRoi
            // 
            this.cmbAddShieldRoi.Dock = System.Windows.Forms.DockStyle.Right;
            this.cmbAddShieldRoi.Location = new System.Drawing.Point(377, 3);
            this.cmbAddShieldRoi.Name = "cmbAddShieldRoi";
            this.cmbAddShieldRoi.Properties.AllowFocused = false;
            this.cmbAddShieldRoi.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            editorButtonImageOptions3.Image = global::SysaLix.EVSFormLib.Properties.Resources.add_24_24;
            this.cmbAddShieldRoi.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions3, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject9, serializableAppearanceObject10, serializableAppearanceObject11, serializableAppearanceObject12, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.cmbAddShieldRoi.Properties.DropDownRows = 8;
            this.cmbAddShieldRoi.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.cmbAddShieldRoi.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbAddShieldRoi.Size = new System.Drawing.Size(30, 30);
            this.cmbAddShieldRoi.TabIndex = 24;
            this.cmbAddShieldRoi.Tag = "Mask";
            this.cmbAddShieldRoi.SelectedIndexChanged += new System.EventHandler(this.CmbAddRoi_SelectedIndexChanged);
            // 
            // smallIcoList
            // 
            this.smallIcoList.ImageSize = new System.Drawing.Size(18, 18);
            this.smallIcoList.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("smallIcoList.ImageStream")));
            this.smallIcoList.Images.SetKeyName(0, "add.png");
            this.smallIcoList.Images.SetKeyName(1, "arrow-down.png");
            this.smallIcoList.Images.SetKeyName(2, "arrow-up.png");
            this.smallIcoList.Images.SetKeyName(3, "删除.png");
            this.smallIcoList.Images.SetKeyName(4, "check-circle.png");
            this.smallIcoList.Images.SetKeyName(5, "check-diabled.png");
            // 
            // layoutGroupMainContainer
            // 
            this.layoutGroupMainContainer.AllowCustomizeChildren = false;
            this.layoutGroupMainContainer.AppearanceGroup.BorderColor = System.Drawing.Color.Brown;
            this.layoutGroupMainContainer.AppearanceGroup.Options.UseBorderColor = true;
            this.layoutGroupMainContainer.CustomizationFormText = "选择的预处理工具";
            this.layoutGroupMainContainer.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutGroupMainContainer.GroupBordersVisible = false;
            this.layoutGroupMainContainer.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutGroupSearchRoiContainer,
            this.layoutGroupDetectRoiContainer,
            this.layoutGroupShieldRoiContainer});
            this.layoutGroupMainContainer.Name = "layoutGroupMainContainer";
            this.layoutGroupMainContainer.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutGroupMainContainer.Size = new System.Drawing.Size(420, 519);
            this.layoutGroupMainContainer.Text = "选择的预处理工具";
            this.layoutGroupMainContainer.TextLocation = DevExpress.Utils.Locations.Default;
            // 
            // layoutGroupSearchRoiContainer
            // 
            this.layoutGroupSearchRoiContainer.CaptionImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("layoutGroupSearchRoiContainer.CaptionImageOptions.Image")));
            this.layoutGroupSearchRoiContainer.CustomizationFormText = "layoutControlGroup1";
            this.layoutGroupSearchRoiContainer.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutGroupSearchRoi});
            this.layoutGroupSearchRoiContainer.Location = new System.Drawing.Point(0, 123);
            this.layoutGroupSearchRoiContainer.Name = "layoutGroupSearchRoiContainer";
            this.layoutGroupSearchRoiContainer.Size = new System.Drawing.Size(420, 86);
            this.layoutGroupSearchRoiContainer.Text = "搜索区域";
            // 
            // layoutGroupSearchRoi
            // 
            this.layoutGroupSearchRoi.CustomizationFormText = "layoutGroupSearchRoi";
            this.layoutGroupSearchRoi.GroupBordersVisible = false;
            this.layoutGroupSearchRoi.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemTestSearch});
            this.layoutGroupSearchRoi.Location = new System.Drawing.Point(0, 0);
            this.layoutGroupSearchRoi.Name = "layoutGroupSearchRoi";
            this.layoutGroupSearchRoi.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutGroupSearchRoi.Size = new System.Drawing.Size(396, 40);
            // 
            // layoutControlItemTestSearch
            // 
            this.layoutControlItemTestSearch.AppearanceItemCaption.ForeColor = System.Drawing.SystemColors.Control;
            this.layoutControlItemTestSearch.AppearanceItemCaption.Options.UseForeColor = true;
            this.layoutControlItemTestSearch.Control = this.comboBoxEdit1;
            this.layoutControlItemTestSearch.CustomizationFormText = "搜索区域1";
            this.layoutControlItemTestSearch.ImageOptions.ImageIndex = 5;
            this.layoutControlItemTestSearch.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemTestSearch.MaxSize = new System.Drawing.Size(0, 40);
            this.layoutControlItemTestSearch.MinSize = new System.Drawing.Size(179, 40);
            this.layoutControlItemTestSearch.Name = "layoutControlItemTestSearch";
            this.layoutControlItemTestSearch.Size = new System.Drawing.Size(396, 40);
            this.layoutControlItemTestSearch.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemTestSearch.Text = "搜索区域1";
            this.layoutControlItemTestSearch.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.layoutControlItemTestSearch.TextSize = new System.Drawing.Size(120, 22);
            this.layoutControlItemTestSearch.TextToControlDistance = 5;
            // 
            // layoutGroupDetectRoiContainer
            // 
            this.layoutGroupDetectRoiContainer.CaptionImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("layoutGroupDetectRoiContainer.CaptionImageOptions.Image")));
            this.layoutGroupDetectRoiContainer.CustomizationFormText = "检测区域";
            this.layoutGroupDetectRoiContainer.ExpandOnDoubleClick = true;
            this.layoutGroupDetectRoiContainer.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemDetectTool,
            this.layoutGroupDetectRoi});
            this.layoutGroupDetectRoiContainer.Location = new System.Drawing.Point(0, 0);
            this.layoutGroupDetectRoiContainer.Name = "layoutGroupDetectRoiContainer";
            this.layoutGroupDetectRoiContainer.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutGroupDetectRoiContainer.Size = new System.Drawing.Size(420, 123);
            this.layoutGroupDetectRoiContainer.Text = "检测区域";
            // 
            // layoutControlItemDetectTool
            // 
            this.layoutControlItemDetectTool.Control = this.panelDetectToolBar;
            this.layoutControlItemDetectTool.CustomizationFormText = "检测区域工具条";
            this.layoutControlItemDetectTool.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemDetectTool.MaxSize = new System.Drawing.Size(0, 46);
            this.layoutControlItemDetectTool.MinSize = new System.Drawing.Size(191, 46);
            this.layoutControlItemDetectTool.Name = "layoutControlItemDetectTool";
            this.layoutControlItemDetectTool.Size = new System.Drawing.Size(414, 46);
            this.layoutControlItemDetectTool.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemDetectTool.Text = "检测区域工具条";
            this.layoutControlItemDetectTool.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemDetectTool.TextVisible = false;
            // 
            // layoutGroupDetectRoi
            // 
            this.layoutGroupDetectRoi.CustomizationFormText = "检测区域分组";
            this.layoutGroupDetectRoi.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem2});
            this.layoutGroupDetectRoi.Location = new System.Drawing.Point(0, 46);
            this.layoutGroupDetectRoi.Name = "layoutGroupDetectRoi";
            this.layoutGroupDetectRoi.Size = new System.Drawing.Size(414, 49);
            this.layoutGroupDetectRoi.Text = "检测区域分组";
            this.layoutGroupDetectRoi.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.CustomizationFormText = "emptySpaceItem2";
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(390, 25);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutGroupShieldRoiContainer
            // 
            this.layoutGroupShieldRoiContainer.CaptionImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("layoutGroupShieldRoiContainer.CaptionImageOptions.Image")));
            this.layoutGroupShieldRoiContainer.CustomizationFormText = "屏蔽区域";
            this.layoutGroupShieldRoiContainer.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemShieldTool,
            this.layoutGroupShieldRoi});
            this.layoutGroupShieldRoiContainer.Location = new System.Drawing.Point(0, 209);
            this.layoutGroupShieldRoiContainer.Name = "layoutGroupShieldRoiContainer";
            this.layoutGroupShieldRoiContainer.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutGroupShieldRoiContainer.Size = new System.Drawing.Size(420, 310);
            this.layoutGroupShieldRoiContainer.Text = "屏蔽区域";
            // 
            // layoutControlItemShieldTool
            // 
            this.layoutControlItemShieldTool.Control = this.panelSheildToolBar;
            this.layoutControlItemShieldTool.CustomizationFormText = "屏蔽区域工具条";
            this.layoutControlItemShieldTool.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemShieldTool.MaxSize = new System.Drawing.Size(0, 46);
            this.layoutControlItemShieldTool.MinSize = new System.Drawing.Size(104, 46);
            this.layoutControlItemShieldTool.Name = "layoutControlItemShieldTool";
            this.layoutControlItemShieldTool.Size = new System.Drawing.Size(414, 46);
            this.layoutControlItemShieldTool.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemShieldTool.Text = "屏蔽区域工具条";
            this.layoutControlItemShieldTool.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemShieldTool.TextVisible = false;
            // 
            // layoutGroupShieldRoi
            // 
            this.layoutGroupShieldRoi.CustomizationFormText = "屏蔽区域分组";
            this.layoutGroupShieldRoi.Location = new System.Drawing.Point(0, 46);
            this.layoutGroupShieldRoi.Name = "layoutGroupShieldRoi";
            this.layoutGroupShieldRoi.Size = new System.Drawing.Size(414, 236);
            this.layoutGroupShieldRoi.Text = "屏蔽区域分组";
            this.layoutGroupShieldRoi.TextVisible = false;
            // 
            // imageRoiCollection
            // 
            this.imageRoiCollection.ImageSize = new System.Drawing.Size(24, 24);
            this.imageRoiCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageRoiCollection.ImageStream")));
            this.imageRoiCollection.Images.SetKeyName(0, "rect.png");
            this.imageRoiCollection.Images.SetKeyName(1, "cirle.png");
            this.imageRoiCollection.Images.SetKeyName(2, "arc.png");
            this.imageRoiCollection.Images.SetKeyName(3, "poly.png");
            this.imageRoiCollection.Images.SetKeyName(4, "cross.png");
            this.imageRoiCollection.Images.SetKeyName(5, "line.png");
            this.imageRoiCollection.Images.SetKeyName(6, "ellipse.png");
            this.imageRoiCollection.Images.SetKeyName(7, "ring-o.png");
            this.imageRoiCollection.Images.SetKeyName(8, "rotate-rect.png");
            // 
            // pnlBottomButtons
            // 
            this.pnlBottomButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlBottomButtons.Controls.Add(this.btnOK);
            this.pnlBottomButtons.Controls.Add(this.btnCancel);
            this.pnlBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomButtons.Location = new System.Drawing.Point(1, 574);
            this.pnlBottomButtons.Name = "pnlBottomButtons";
            this.pnlBottomButtons.Padding = new System.Windows.Forms.Padding(5);
            this.pnlBottomButtons.Size = new System.Drawing.Size(436, 43);
            this.pnlBottomButtons.TabIndex = 5;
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
            this.btnOK.Location = new System.Drawing.Point(271, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 33);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "确定";
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Location = new System.Drawing.Point(351, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 33);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            // 
            // pnlTopTitle
            // 
            this.pnlTopTitle.Controls.Add(this.labSearchRoiTitle);
            this.pnlTopTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopTitle.Location = new System.Drawing.Point(1, 1);
            this.pnlTopTitle.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTopTitle.Name = "pnlTopTitle";
            this.pnlTopTitle.Size = new System.Drawing.Size(436, 38);
            this.pnlTopTitle.TabIndex = 3;
            // 
            // labSearchRoiTitle
            // 
            this.labSearchRoiTitle.Appearance.BackColor = System.Drawing.Color.Brown;
            this.labSearchRoiTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labSearchRoiTitle.Appearance.ForeColor = System.Drawing.Color.White;
            this.labSearchRoiTitle.Appearance.Options.UseBackColor = true;
            this.labSearchRoiTitle.Appearance.Options.UseFont = true;
            this.labSearchRoiTitle.Appearance.Options.UseForeColor = true;
            this.labSearchRoiTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labSearchRoiTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labSearchRoiTitle.Location = new System.Drawing.Point(2, 2);
            this.labSearchRoiTitle.Margin = new System.Windows.Forms.Padding(0);
            this.labSearchRoiTitle.Name = "labSearchRoiTitle";
            this.labSearchRoiTitle.Padding = new System.Windows.Forms.Padding(10, 5, 5, 5);
            this.labSearchRoiTitle.Size = new System.Drawing.Size(432, 33);
            this.labSearchRoiTitle.TabIndex = 0;
            this.labSearchRoiTitle.Text = "检测区域设置";
            // 
            // panlMain
            // 
            this.panlMain.Controls.Add(this.xtraScrollablePreProcessor);
            this.panlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panlMain.Location = new System.Drawing.Point(1, 39);
            this.panlMain.Name = "panlMain";
            this.panlMain.Size = new System.Drawing.Size(436, 535);
            this.panlMain.TabIndex = 7;
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.CustomizationFormText = "屏蔽区域分组";
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 40);
            this.layoutControlGroup2.Name = "layoutGroupShieldRoi";
            this.layoutControlGroup2.Size = new System.Drawing.Size(338, 215);
            this.layoutControlGroup2.Text = "屏蔽区域分组";
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.panelSheildToolBar;
            this.layoutControlItem1.CustomizationFormText = "屏蔽区域工具条";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(0, 40);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(104, 40);
            this.layoutControlItem1.Name = "layoutControlItem4Buttons";
            this.layoutControlItem1.Size = new System.Drawing.Size(414, 40);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.Text = "屏蔽区域工具条";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(84, 14);
            // 
            // CanvasRoiManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panlMain);
            this.Controls.Add(this.pnlTopTitle);
            this.Controls.Add(this.pnlBottomButtons);
            this.Name = "CanvasRoiManager";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(438, 618);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CanvasRoiManager_KeyUp);
            this.xtraScrollablePreProcessor.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlRoiContainer)).EndInit();
            this.layoutControlRoiContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelDetectToolBar)).EndInit();
            this.panelDetectToolBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cmbAddDetectRoi.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelSheildToolBar)).EndInit();
            this.panelSheildToolBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cmbAddShieldRoi.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallIcoList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupMainContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupSearchRoiContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupSearchRoi)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemTestSearch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupDetectRoiContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDetectTool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupDetectRoi)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupShieldRoiContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemShieldTool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupShieldRoi)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageRoiCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).EndInit();
            this.pnlBottomButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlTopTitle)).EndInit();
            this.pnlTopTitle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panlMain)).EndInit();
            this.panlMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollablePreProcessor;
        private DevExpress.XtraEditors.PanelControl pnlBottomButtons;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.PanelControl pnlTopTitle;
        private DevExpress.XtraEditors.LabelControl labSearchRoiTitle;
        private DevExpress.Utils.ImageCollection smallIcoList;
        private DevExpress.XtraLayout.LayoutControl layoutControlRoiContainer;
        private DevExpress.XtraEditors.PanelControl panelSheildToolBar;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupMainContainer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupDetectRoiContainer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupShieldRoiContainer;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemShieldTool;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupShieldRoi;
        private DevExpress.Utils.ImageCollection imageRoiCollection;
        private DevExpress.XtraEditors.PanelControl panlMain;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupSearchRoiContainer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupSearchRoi;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemTestSearch;
        private DevExpress.XtraEditors.ImageComboBoxEdit cmbAddShieldRoi;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.PanelControl panelDetectToolBar;
        private DevExpress.XtraEditors.ImageComboBoxEdit cmbAddDetectRoi;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemDetectTool;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupDetectRoi;
    }
}
