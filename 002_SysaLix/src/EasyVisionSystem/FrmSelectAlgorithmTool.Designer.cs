namespace SysaLix.EasyVisionSystem
{
    partial class FrmSelectAlgorithmTool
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSelectAlgorithmTool));
            DevExpress.Skins.SkinPaddingEdges skinPaddingEdges1 = new DevExpress.Skins.SkinPaddingEdges();
            this.pnlBottomButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.groupMainContainer = new DevExpress.XtraEditors.GroupControl();
            this.pnlToolsContainer = new DevExpress.XtraEditors.PanelControl();
            this.galleryBottom = new DevExpress.XtraBars.Ribbon.GalleryControl();
            this.galleryControlClient2 = new DevExpress.XtraBars.Ribbon.GalleryControlClient();
            this.spliterArrowDown = new DevExpress.XtraEditors.SimpleButton();
            this.galleryTop = new DevExpress.XtraBars.Ribbon.GalleryControl();
            this.galleryControlClient1 = new DevExpress.XtraBars.Ribbon.GalleryControlClient();
            this.layoutToolTipContainer = new DevExpress.XtraLayout.LayoutControl();
            this.toolDemoPicture = new DevExpress.XtraEditors.PictureEdit();
            this.txtToolDesc = new DevExpress.XtraEditors.MemoEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutGroupDemo = new DevExpress.XtraLayout.LayoutControlGroup();
            this.labelDemoName = new DevExpress.XtraLayout.SimpleLabelItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.labelToolName = new DevExpress.XtraLayout.SimpleLabelItem();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).BeginInit();
            this.pnlBottomButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupMainContainer)).BeginInit();
            this.groupMainContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlToolsContainer)).BeginInit();
            this.pnlToolsContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.galleryBottom)).BeginInit();
            this.galleryBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.galleryTop)).BeginInit();
            this.galleryTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutToolTipContainer)).BeginInit();
            this.layoutToolTipContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toolDemoPicture.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtToolDesc.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupDemo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelDemoName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelToolName)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlBottomButtons
            // 
            this.pnlBottomButtons.Appearance.BackColor = System.Drawing.Color.White;
            this.pnlBottomButtons.Appearance.Options.UseBackColor = true;
            this.pnlBottomButtons.Controls.Add(this.btnOK);
            this.pnlBottomButtons.Controls.Add(this.btnCancel);
            this.pnlBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomButtons.Location = new System.Drawing.Point(0, 665);
            this.pnlBottomButtons.Name = "pnlBottomButtons";
            this.pnlBottomButtons.Padding = new System.Windows.Forms.Padding(5);
            this.pnlBottomButtons.Size = new System.Drawing.Size(990, 48);
            this.pnlBottomButtons.TabIndex = 1;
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
            this.btnOK.Location = new System.Drawing.Point(765, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 35);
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
            this.btnCancel.Location = new System.Drawing.Point(884, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 35);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "取消";
            // 
            // groupMainContainer
            // 
            this.groupMainContainer.CaptionImage = ((System.Drawing.Image)(resources.GetObject("groupMainContainer.CaptionImage")));
            this.groupMainContainer.CaptionImagePadding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.groupMainContainer.Controls.Add(this.pnlToolsContainer);
            this.groupMainContainer.Controls.Add(this.layoutToolTipContainer);
            this.groupMainContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupMainContainer.Location = new System.Drawing.Point(0, 0);
            this.groupMainContainer.LookAndFeel.SkinName = "DevExpress Dark Style";
            this.groupMainContainer.Name = "groupMainContainer";
            this.groupMainContainer.Padding = new System.Windows.Forms.Padding(12);
            this.groupMainContainer.Size = new System.Drawing.Size(990, 665);
            this.groupMainContainer.TabIndex = 0;
            this.groupMainContainer.Text = "工具一览";
            // 
            // pnlToolsContainer
            // 
            this.pnlToolsContainer.Controls.Add(this.galleryBottom);
            this.pnlToolsContainer.Controls.Add(this.spliterArrowDown);
            this.pnlToolsContainer.Controls.Add(this.galleryTop);
            this.pnlToolsContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlToolsContainer.Location = new System.Drawing.Point(14, 52);
            this.pnlToolsContainer.Name = "pnlToolsContainer";
            this.pnlToolsContainer.Size = new System.Drawing.Size(658, 599);
            this.pnlToolsContainer.TabIndex = 3;
            // 
            // galleryBottom
            // 
            this.galleryBottom.Controls.Add(this.galleryControlClient2);
            this.galleryBottom.DesignGalleryGroupIndex = 0;
            this.galleryBottom.DesignGalleryItemIndex = 0;
            this.galleryBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.galleryBottom.Gallery.AllowFilter = false;
            this.galleryBottom.Gallery.DistanceBetweenItems = 10;
            this.galleryBottom.Gallery.HoverImageSize = new System.Drawing.Size(90, 80);
            this.galleryBottom.Gallery.ImageSize = new System.Drawing.Size(80, 70);
            this.galleryBottom.Gallery.ItemCheckMode = DevExpress.XtraBars.Ribbon.Gallery.ItemCheckMode.SingleCheckInGroup;
            this.galleryBottom.Gallery.ItemImageLayout = DevExpress.Utils.Drawing.ImageLayoutMode.ZoomInside;
            this.galleryBottom.Gallery.MaxItemWidth = 130;
            this.galleryBottom.Gallery.RowCount = 4;
            this.galleryBottom.Gallery.ShowItemText = true;
            this.galleryBottom.Gallery.ShowScrollBar = DevExpress.XtraBars.Ribbon.Gallery.ShowScrollBar.Auto;
            this.galleryBottom.Gallery.Tag = "Tools";
            this.galleryBottom.Location = new System.Drawing.Point(2, 308);
            this.galleryBottom.Name = "galleryBottom";
            this.galleryBottom.Size = new System.Drawing.Size(654, 289);
            this.galleryBottom.TabIndex = 0;
            this.galleryBottom.Tag = "Tools";
            this.galleryBottom.Text = "galleryBottom";
            // 
            // galleryControlClient2
            // 
            this.galleryControlClient2.GalleryControl = this.galleryBottom;
            this.galleryControlClient2.Location = new System.Drawing.Point(2, 2);
            this.galleryControlClient2.Size = new System.Drawing.Size(650, 285);
            // 
            // spliterArrowDown
            // 
            this.spliterArrowDown.Dock = System.Windows.Forms.DockStyle.Top;
            this.spliterArrowDown.Image = ((System.Drawing.Image)(resources.GetObject("spliterArrowDown.Image")));
            this.spliterArrowDown.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.spliterArrowDown.Location = new System.Drawing.Point(2, 290);
            this.spliterArrowDown.Name = "spliterArrowDown";
            this.spliterArrowDown.Size = new System.Drawing.Size(654, 18);
            this.spliterArrowDown.TabIndex = 0;
            // 
            // galleryTop
            // 
            this.galleryTop.Controls.Add(this.galleryControlClient1);
            this.galleryTop.DesignGalleryGroupIndex = 0;
            this.galleryTop.DesignGalleryItemIndex = 0;
            this.galleryTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.galleryTop.Gallery.AllowFilter = false;
            this.galleryTop.Gallery.AllowHoverImages = true;
            this.galleryTop.Gallery.AutoFitColumns = false;
            this.galleryTop.Gallery.ColumnCount = 6;
            this.galleryTop.Gallery.DistanceBetweenItems = 10;
            this.galleryTop.Gallery.HoverImageSize = new System.Drawing.Size(90, 90);
            this.galleryTop.Gallery.ImageSize = new System.Drawing.Size(80, 80);
            this.galleryTop.Gallery.ItemCheckMode = DevExpress.XtraBars.Ribbon.Gallery.ItemCheckMode.SingleCheck;
            this.galleryTop.Gallery.ItemImageLayout = DevExpress.Utils.Drawing.ImageLayoutMode.ZoomInside;
            skinPaddingEdges1.Bottom = 10;
            this.galleryTop.Gallery.ItemImagePadding = skinPaddingEdges1;
            this.galleryTop.Gallery.ItemSize = new System.Drawing.Size(120, 0);
            this.galleryTop.Gallery.MaxItemWidth = 140;
            this.galleryTop.Gallery.ShowItemText = true;
            this.galleryTop.Gallery.ShowScrollBar = DevExpress.XtraBars.Ribbon.Gallery.ShowScrollBar.Auto;
            this.galleryTop.Gallery.Tag = "Categorys";
            this.galleryTop.Location = new System.Drawing.Point(2, 2);
            this.galleryTop.Name = "galleryTop";
            this.galleryTop.Size = new System.Drawing.Size(654, 288);
            this.galleryTop.TabIndex = 0;
            this.galleryTop.Tag = "Categorys";
            this.galleryTop.Text = "galleryTop";
            // 
            // galleryControlClient1
            // 
            this.galleryControlClient1.GalleryControl = this.galleryTop;
            this.galleryControlClient1.Location = new System.Drawing.Point(2, 2);
            this.galleryControlClient1.Size = new System.Drawing.Size(650, 284);
            // 
            // layoutToolTipContainer
            // 
            this.layoutToolTipContainer.AllowCustomizationMenu = false;
            this.layoutToolTipContainer.Controls.Add(this.toolDemoPicture);
            this.layoutToolTipContainer.Controls.Add(this.txtToolDesc);
            this.layoutToolTipContainer.Dock = System.Windows.Forms.DockStyle.Right;
            this.layoutToolTipContainer.Location = new System.Drawing.Point(672, 52);
            this.layoutToolTipContainer.Name = "layoutToolTipContainer";
            this.layoutToolTipContainer.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1055, 429, 250, 350);
            this.layoutToolTipContainer.Root = this.layoutControlGroup1;
            this.layoutToolTipContainer.Size = new System.Drawing.Size(304, 599);
            this.layoutToolTipContainer.TabIndex = 4;
            this.layoutToolTipContainer.Text = "layoutControl1";
            // 
            // toolDemoPicture
            // 
            this.toolDemoPicture.Location = new System.Drawing.Point(14, 297);
            this.toolDemoPicture.Name = "toolDemoPicture";
            this.toolDemoPicture.Properties.NullText = "没有案例图片";
            this.toolDemoPicture.Properties.ShowMenu = false;
            this.toolDemoPicture.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            this.toolDemoPicture.Size = new System.Drawing.Size(276, 288);
            this.toolDemoPicture.StyleController = this.layoutToolTipContainer;
            this.toolDemoPicture.TabIndex = 5;
            // 
            // txtToolDesc
            // 
            this.txtToolDesc.EditValue = "算法工具描述信息";
            this.txtToolDesc.Location = new System.Drawing.Point(2, 37);
            this.txtToolDesc.Name = "txtToolDesc";
            this.txtToolDesc.Properties.AllowMouseWheel = false;
            this.txtToolDesc.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtToolDesc.Properties.ReadOnly = true;
            this.txtToolDesc.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtToolDesc.Size = new System.Drawing.Size(300, 196);
            this.txtToolDesc.StyleController = this.layoutToolTipContainer;
            this.txtToolDesc.TabIndex = 4;
            this.txtToolDesc.UseOptimizedRendering = true;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.AppearanceGroup.BorderColor = System.Drawing.Color.White;
            this.layoutControlGroup1.AppearanceGroup.Options.UseBorderColor = true;
            this.layoutControlGroup1.CustomizationFormText = "Root";
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutGroupDemo,
            this.layoutControlItem1,
            this.labelToolName});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(304, 599);
            this.layoutControlGroup1.Text = "Root";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutGroupDemo
            // 
            this.layoutGroupDemo.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.layoutGroupDemo.AppearanceGroup.Options.UseFont = true;
            this.layoutGroupDemo.CustomizationFormText = "[应用实例]";
            this.layoutGroupDemo.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.labelDemoName,
            this.layoutControlItem2});
            this.layoutGroupDemo.Location = new System.Drawing.Point(0, 235);
            this.layoutGroupDemo.Name = "layoutGroupDemo";
            this.layoutGroupDemo.Size = new System.Drawing.Size(304, 364);
            this.layoutGroupDemo.Text = "[应用实例]";
            // 
            // labelDemoName
            // 
            this.labelDemoName.AllowHotTrack = false;
            this.labelDemoName.CustomizationFormText = "算法工具案例图片说明";
            this.labelDemoName.Location = new System.Drawing.Point(0, 0);
            this.labelDemoName.MaxSize = new System.Drawing.Size(0, 28);
            this.labelDemoName.MinSize = new System.Drawing.Size(119, 28);
            this.labelDemoName.Name = "labelDemoName";
            this.labelDemoName.Size = new System.Drawing.Size(280, 28);
            this.labelDemoName.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.labelDemoName.Text = "算法工具案例图片说明";
            this.labelDemoName.TextSize = new System.Drawing.Size(120, 14);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.toolDemoPicture;
            this.layoutControlItem2.CustomizationFormText = "layoutControlItem2";
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 28);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(280, 292);
            this.layoutControlItem2.Text = "layoutControlItem2";
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextToControlDistance = 0;
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.txtToolDesc;
            this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 35);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(0, 240);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(123, 200);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(304, 200);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.Text = "layoutControlItem1";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextToControlDistance = 0;
            this.layoutControlItem1.TextVisible = false;
            // 
            // labelToolName
            // 
            this.labelToolName.AllowHotTrack = false;
            this.labelToolName.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelToolName.AppearanceItemCaption.Options.UseFont = true;
            this.labelToolName.CustomizationFormText = "算法工具名称";
            this.labelToolName.Location = new System.Drawing.Point(0, 0);
            this.labelToolName.MaxSize = new System.Drawing.Size(0, 35);
            this.labelToolName.MinSize = new System.Drawing.Size(76, 35);
            this.labelToolName.Name = "labelToolName";
            this.labelToolName.Padding = new DevExpress.XtraLayout.Utils.Padding(10, 2, 2, 2);
            this.labelToolName.Size = new System.Drawing.Size(304, 35);
            this.labelToolName.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.labelToolName.Text = "算法工具名称";
            this.labelToolName.TextSize = new System.Drawing.Size(120, 14);
            // 
            // FrmSelectAlgorithmTool
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(990, 713);
            this.Controls.Add(this.groupMainContainer);
            this.Controls.Add(this.pnlBottomButtons);
            this.Name = "FrmSelectAlgorithmTool";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FrmTool";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).EndInit();
            this.pnlBottomButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupMainContainer)).EndInit();
            this.groupMainContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlToolsContainer)).EndInit();
            this.pnlToolsContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.galleryBottom)).EndInit();
            this.galleryBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.galleryTop)).EndInit();
            this.galleryTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutToolTipContainer)).EndInit();
            this.layoutToolTipContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.toolDemoPicture.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtToolDesc.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupDemo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelDemoName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelToolName)).EndInit();
            this.ResumeLayout(false);
        }

        protected DevExpress.XtraEditors.GroupControl groupMainContainer;
        private DevExpress.XtraBars.Ribbon.GalleryControl galleryTop;
        private DevExpress.XtraBars.Ribbon.GalleryControlClient galleryControlClient1;
        private DevExpress.XtraBars.Ribbon.GalleryControl galleryBottom;
        private DevExpress.XtraBars.Ribbon.GalleryControlClient galleryControlClient2;
        private DevExpress.XtraEditors.PanelControl pnlToolsContainer;
        private DevExpress.XtraEditors.SimpleButton spliterArrowDown;
        private DevExpress.XtraLayout.LayoutControl layoutToolTipContainer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.SimpleLabelItem labelToolName;
        private DevExpress.XtraEditors.MemoEdit txtToolDesc;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupDemo;
        private DevExpress.XtraLayout.SimpleLabelItem labelDemoName;
        private DevExpress.XtraEditors.PictureEdit toolDemoPicture;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.PanelControl pnlBottomButtons;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
    }
}
