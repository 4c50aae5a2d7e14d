namespace SysaLix.EasyVisionSystem.UserControls
{
    partial class LorvilorScrollableControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.PopupMenu canvasRightMenu;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barBtnLoad;
        private DevExpress.XtraBars.BarButtonItem barBtnZoomFit;
        private DevExpress.XtraBars.BarButtonItem barBtnRedraw;
        private DevExpress.XtraBars.BarLinkContainerItem barLinkShieldRoi;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.Utils.ImageCollection imageRoiCollection;
        private DevExpress.XtraBars.BarEditItem cmbAddShieldRoiItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox cmbAddShieldRoi;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem4;
        private DevExpress.XtraBars.BarButtonItem barButtonItem5;
        private DevExpress.XtraBars.BarButtonItem barButtonItem6;
        private DevExpress.XtraBars.BarButtonItem barButtonItem7;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LorvilorScrollableControl));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.canvasRightMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barBtnLoad = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnZoomFit = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnRedraw = new DevExpress.XtraBars.BarButtonItem();
            this.barLinkShieldRoi = new DevExpress.XtraBars.BarLinkContainerItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.imageRoiCollection = new DevExpress.Utils.ImageCollection(this.components);
            this.cmbAddShieldRoiItem = new DevExpress.XtraBars.BarEditItem();
            this.cmbAddShieldRoi = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem5 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem6 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem7 = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.canvasRightMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageRoiCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbAddShieldRoi)).BeginInit();
            this.SuspendLayout();
            // 
            // canvasRightMenu
            // 
            this.canvasRightMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnLoad),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnZoomFit),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnRedraw),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem1)});
            this.canvasRightMenu.Manager = this.barManager1;
            this.canvasRightMenu.Name = "canvasRightMenu";
            // 
            // barBtnLoad
            // 
            this.barBtnLoad.Caption = "加载图像";
            this.barBtnLoad.Glyph = ((System.Drawing.Image)(resources.GetObject("barBtnLoad.Glyph")));
            this.barBtnLoad.Id = 0;
            this.barBtnLoad.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barBtnLoad.LargeGlyph")));
            this.barBtnLoad.Name = "barBtnLoad";
            this.barBtnLoad.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarBtnLoad_ItemClick);
            // 
            // barBtnZoomFit
            // 
            this.barBtnZoomFit.Caption = "自适应图像";
            this.barBtnZoomFit.Glyph = ((System.Drawing.Image)(resources.GetObject("barBtnZoomFit.Glyph")));
            this.barBtnZoomFit.Id = 1;
            this.barBtnZoomFit.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barBtnZoomFit.LargeGlyph")));
            this.barBtnZoomFit.Name = "barBtnZoomFit";
            this.barBtnZoomFit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarBtnZoomFit_ItemClick);
            // 
            // barBtnRedraw
            // 
            this.barBtnRedraw.Caption = "重新绘制";
            this.barBtnRedraw.Glyph = ((System.Drawing.Image)(resources.GetObject("barBtnRedraw.Glyph")));
            this.barBtnRedraw.Id = 2;
            this.barBtnRedraw.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barBtnRedraw.LargeGlyph")));
            this.barBtnRedraw.Name = "barBtnRedraw";
            this.barBtnRedraw.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarBtnRedraw_ItemClick);
            // 
            // barLinkShieldRoi
            // 
            this.barLinkShieldRoi.Caption = "添加屏蔽区域";
            this.barLinkShieldRoi.Glyph = ((System.Drawing.Image)(resources.GetObject("barLinkShieldRoi.Glyph")));
            this.barLinkShieldRoi.Id = 3;
            this.barLinkShieldRoi.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barLinkShieldRoi.LargeGlyph")));
            this.barLinkShieldRoi.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem1),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem2)});
            this.barLinkShieldRoi.Name = "barLinkShieldRoi";
            this.barLinkShieldRoi.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barLinkShieldRoi.ShowMenuCaption = true;
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "矩形";
            this.barButtonItem1.Id = 4;
            this.barButtonItem1.ImageIndex = 0;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "多边形";
            this.barButtonItem2.Id = 5;
            this.barButtonItem2.ImageIndex = 3;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.imageRoiCollection;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barBtnLoad,
            this.barBtnZoomFit,
            this.barBtnRedraw,
            this.barLinkShieldRoi,
            this.barButtonItem1,
            this.barButtonItem2,
            this.cmbAddShieldRoiItem,
            this.barButtonItem3,
            this.barSubItem1,
            this.barButtonItem4,
            this.barButtonItem5,
            this.barButtonItem6,
            this.barButtonItem7});
            this.barManager1.MaxItemId = 13;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.cmbAddShieldRoi});
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(0, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 0);
            this.barDockControlBottom.Size = new System.Drawing.Size(0, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 0);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(0, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 0);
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
            // cmbAddShieldRoiItem
            // 
            this.cmbAddShieldRoiItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
            this.cmbAddShieldRoiItem.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.False;
            this.cmbAddShieldRoiItem.AutoFillWidth = true;
            this.cmbAddShieldRoiItem.Caption = "爽肤水";
            this.cmbAddShieldRoiItem.Edit = this.cmbAddShieldRoi;
            this.cmbAddShieldRoiItem.Id = 6;
            this.cmbAddShieldRoiItem.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("cmbAddShieldRoiItem.LargeGlyph")));
            this.cmbAddShieldRoiItem.Name = "cmbAddShieldRoiItem";
            this.cmbAddShieldRoiItem.Width = 0;
            // 
            // cmbAddShieldRoi
            // 
            this.cmbAddShieldRoi.AutoHeight = false;
            this.cmbAddShieldRoi.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "添加检测区域", -1, true, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("cmbAddShieldRoi.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true)});
            this.cmbAddShieldRoi.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cmbAddShieldRoi.Name = "cmbAddShieldRoi";
            this.cmbAddShieldRoi.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "barButtonItem3";
            this.barButtonItem3.Id = 7;
            this.barButtonItem3.Name = "barButtonItem3";
            // 
            // barSubItem1
            // 
            this.barSubItem1.Caption = "添加屏蔽区域";
            this.barSubItem1.Glyph = ((System.Drawing.Image)(resources.GetObject("barSubItem1.Glyph")));
            this.barSubItem1.Id = 8;
            this.barSubItem1.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barSubItem1.LargeGlyph")));
            this.barSubItem1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem4),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem5),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem6),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem7)});
            this.barSubItem1.Name = "barSubItem1";
            this.barSubItem1.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "矩形";
            this.barButtonItem4.Id = 9;
            this.barButtonItem4.ImageIndex = 0;
            this.barButtonItem4.Name = "barButtonItem4";
            // 
            // barButtonItem5
            // 
            this.barButtonItem5.Caption = "旋转矩形";
            this.barButtonItem5.Id = 10;
            this.barButtonItem5.ImageIndex = 8;
            this.barButtonItem5.Name = "barButtonItem5";
            // 
            // barButtonItem6
            // 
            this.barButtonItem6.Caption = "圆";
            this.barButtonItem6.Id = 11;
            this.barButtonItem6.ImageIndex = 1;
            this.barButtonItem6.Name = "barButtonItem6";
            // 
            // barButtonItem7
            // 
            this.barButtonItem7.Caption = "多边形";
            this.barButtonItem7.Id = 12;
            this.barButtonItem7.ImageIndex = 3;
            this.barButtonItem7.Name = "barButtonItem7";
            // 
            // LorvilorScrollableControl
            // 
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            ((System.ComponentModel.ISupportInitialize)(this.canvasRightMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageRoiCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbAddShieldRoi)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
