/*
 * A DevExpress panel that edits how an algorithm tool picks up a colour and talks to the image
 * view through EventNotificationCenter. The constructor builds the layout, then loads the tool's
 * ColorPickUpInfo into the controls and subscribes to pick-finished notifications. Pressing the
 * pick button publishes BeginPickColor with the current method, range and sensitivity; changing
 * the sensitivity spin publishes PickColorInfoChanged. A PickColorFinished notification refreshes
 * the controls. OK stores the tool in the current project's process flow for its CcdIndex, and
 * destroying the handle removes the subscriptions and event handlers.
 */
using System;
using System.Windows.Forms;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSLib.Settings;
using DevExpress.XtraEditors;
using System.Collections.Generic;
using SysaLix.EVSCore.Common;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// 颜色抽取面板
    /// </summary>
    public class ColorPickerModal : XtraUserControl
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollablePreProcessor;
        private DevExpress.XtraEditors.PanelControl pnlBottomButtons;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.PanelControl pnlTopTitle;
        private DevExpress.XtraEditors.LabelControl labSearchRoiTitle;
        private DevExpress.Utils.ImageCollection smallIcoList;
        private DevExpress.XtraLayout.LayoutControl layoutControlColorPicContainer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupMainContainer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupColorPicWayContainer;
        private DevExpress.XtraLayout.LayoutControlGroup layoutGroupColorPicRegionContainer;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItemBottom;
        private DevExpress.Utils.ImageCollection imageRoiCollection;
        private DevExpress.XtraEditors.ComboBoxEdit cmbColorPicWay;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemColorWay;
        private DevExpress.XtraEditors.ColorEdit colorPicked;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemColor;
        private DevExpress.XtraEditors.SimpleButton btnPicColor;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemPicBtn;
        private DevExpress.XtraEditors.TextEdit txtColorHSV;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemColorHSV;
        private DevExpress.XtraEditors.TrackBarControl BarColorSens;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemSens;
        private DevExpress.XtraEditors.SpinEdit SpinColorSensNum;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemSensNum;
        private DevExpress.XtraEditors.TrackBarControl BarColorRange;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemColorRange;

        /// <summary>
        /// Read for its ColorPickUpInfo when the form loads, sent with every published
        /// notification, and passed to AddOrUpdateAlgorithmTool on OK.
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }

        public Control AttachedToControl { get; set; }
        
        public ColorPickerModal(IAlgorithmTool algorithmTool, Control attachedToControl = null)
        {
            AlgorithmTool = algorithmTool;
            AttachedToControl = attachedToControl;

            InitializeComponent();

            // In the designer, this returns before the notification subscription and handler
            // wiring, so the design surface never touches AlgorithmTool.
            if (GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null || System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
                return;

            InitMyComponent();
        }
        public bool IsOnPickingColor { get; set; }
        /// <summary>
        /// Filled through the ref argument of Subcribe and handed back as an array to UnSubscribe
        /// when the handle is destroyed.
        /// </summary>
        List<EventSubscribeResponse> _eventSubcribes = new List<EventSubscribeResponse>();
        void InitMyComponent()
        {
            // A null tool or null ColorPickUpInfo leaves the designer defaults in place, because
            // UpdateFormContorl returns early on null.
            UpdateFormContorl(AlgorithmTool?.ColorPickUpInfo);
            EventNotificationCenter.Subcribe<EasyVisionSystem.Notification.PickColorFinishedEventNotificationData>(OnImagePickedColorFinishedHandler, ref _eventSubcribes, true);
            btnPicColor.Click += BtnPicColor_Click;
            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;
            BarColorSens.EditValueChanged += BarColorControl_EditValueChanged;
            SpinColorSensNum.EditValueChanged += SpinColorControl_EditValueChanged;
            cmbColorPicWay.SelectedIndexChanged += CmbColorPicWay_SelectedIndexChanged;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            EventNotificationCenter.UnSubscribe(_eventSubcribes.ToArray());
            btnPicColor.Click -= BtnPicColor_Click;
            btnOK.Click -= btnOK_Click;
            btnCancel.Click -= btnCancel_Click;
            BarColorSens.EditValueChanged -= BarColorControl_EditValueChanged;
            SpinColorSensNum.EditValueChanged -= SpinColorControl_EditValueChanged;
            cmbColorPicWay.SelectedIndexChanged -= CmbColorPicWay_SelectedIndexChanged;
            base.OnHandleDestroyed(e);
        }
        void UpdateFormContorl(IColorPickUpInfo colorPickUpInfo)
        {
            if (colorPickUpInfo == null) return;
            // Setting the index raises CmbColorPicWay_SelectedIndexChanged, which enables or
            // disables the sensitivity controls to match the loaded method.
            cmbColorPicWay.SelectedIndex = colorPickUpInfo.ProcessType;
            colorPicked.Color = colorPickUpInfo.PickUpPointRGB;
            var hsv = colorPickUpInfo.PickUpPointRGB.ToHSV();
            txtColorHSV.Text = $"({hsv.Hue:f2}, {hsv.Saturation:f2}, {hsv.Value:f2})";
            // Sensitivity is stored as a fraction and shown against the spin's MaxValue of 100, so
            // a stored 0.35 appears as 35 on both the bar and the spin.
            BarColorSens.EditValue = SpinColorSensNum.EditValue = colorPickUpInfo.Sensitivity * (float)SpinColorSensNum.Properties.MaxValue;
            BarColorRange.EditValue = colorPickUpInfo.Range;
        }
        void OnImagePickedColorFinishedHandler(EasyVisionSystem.Notification.PickColorFinishedEventNotificationData args)
        {
            // The subscription stays live while the panel is hidden, so notifications that arrive
            // while it is invisible or that carry no pick info are ignored.
            if (!Visible || args?.ColorPickInfo == null) return;
            UpdateFormContorl(args.ColorPickInfo);
        }
        /// <summary>
        /// 重新处理颜色抽取
        /// </summary>
        void RetryPickColor()
        {
            // Index 0 is the "无" entry, meaning no method is chosen, so nothing is published.
            if (!Visible || cmbColorPicWay.SelectedIndex == 0)
            {
                return;
            }
            var colorPickCondition = new ColorPickUpInfo()
            {
                ProcessType = cmbColorPicWay.SelectedIndex,
                Range = Convert.ToInt32(BarColorRange.EditValue),
                Sensitivity = float.Parse(SpinColorSensNum.EditValue.ToString()) / (float)SpinColorSensNum.Properties.MaxValue
            };
            EventNotificationCenter.Publish(new EasyVisionSystem.Notification.ColorPickEventNotificationData() { AlgorithmTool = AlgorithmTool, ColorPickInfo = colorPickCondition, EventType = EasyVisionSystem.Notification.ColorPickEventType.PickColorInfoChanged });
        }
        /// <summary>
        /// Barcontrol and Spincontroller 联动处理
        /// </summary>
        private void SpinColorControl_EditValueChanged(object sender, EventArgs e)
        {
            var spin = sender as SpinEdit;
            if (spin != null)
            {
                var val = spin.EditValue.ParseInt();

                // Both sensitivity controls carry Tag "1". A bar move sets the spin, and the
                // spin's own handler mirrors the value back and republishes the pick settings.
                if (spin.Tag.ToString() == "1")
                {
                    //主控
                    BarColorSens.Value = val;
                    RetryPickColor();
                }
            }
        }

        private void BarColorControl_EditValueChanged(object sender, EventArgs e)
        {
            var track = sender as TrackBarControl;
            if (track != null)
            {
                var val = track.EditValue.ParseInt();

                if (track.Tag.ToString() == "1")
                {
                    //主控
                    SpinColorSensNum.Value = val;
                }
            }
        }

        private void CmbColorPicWay_SelectedIndexChanged(object sender, EventArgs e)
        {
            int colorWay = cmbColorPicWay.SelectedIndex;
            //使用彩色二值化抽取模式时  可操作敏感度设置
            BarColorSens.Enabled = SpinColorSensNum.Enabled = (colorWay == 1);
        }

        private void BtnPicColor_Click(object sender, EventArgs e)
        {
            // Index 0 (none) and -1 (no selection) both block picking.
            if (cmbColorPicWay.SelectedIndex <= 0)
            {
                XtraMessageBox.Show("请选择抽取方法!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Set when a pick begins. Unlike RetryPickColor, this path does not check Visible and
            // publishes BeginPickColor instead.
            IsOnPickingColor = true;
            var colorPickCondition = new ColorPickUpInfo()
            {
                ProcessType = cmbColorPicWay.SelectedIndex,
                Range = Convert.ToInt32(BarColorRange.EditValue),
                Sensitivity = float.Parse(SpinColorSensNum.EditValue.ToString()) / (float)SpinColorSensNum.Properties.MaxValue
            };
            EventNotificationCenter.Publish(new EasyVisionSystem.Notification.ColorPickEventNotificationData() { AlgorithmTool = AlgorithmTool, ColorPickInfo = colorPickCondition, EventType = EasyVisionSystem.Notification.ColorPickEventType.BeginPickColor });
        }

        private void ResetFormContorl()
        {
            cmbColorPicWay.SelectedIndex = 0;
            colorPicked.Color = System.Drawing.Color.Empty;
            txtColorHSV.Text = string.Empty;
            // Sets both bars to 0. The spin is not set directly here, but the sensitivity bar's
            // change handler sets it to 0 as well.
            BarColorRange.EditValue = 0;
            BarColorSens.EditValue = 0;
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            // When "无" is chosen, OK clears the tool's pick-up settings and blanks the form before
            // the tool is stored.
            if (cmbColorPicWay.SelectedIndex == 0)
            {
                AlgorithmTool.ColorPickUpInfo = null;
                ResetFormContorl();
            }
            // The flow is looked up by the tool's CcdIndex. OK saves the tool object as it stands;
            // it does not copy the form's values into it.
            ProjectManager.CurrentProject.GetImageProcessFlow(AlgorithmTool.CcdIndex).AddOrUpdateAlgorithmTool(AlgorithmTool);
            HideModal();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            HideModal();
        }

        public void ShowModal()
        {
            // Bringing the panel to the front and filling the parent lets it cover whatever it
            // sits over. HideModal undoes each of these steps.
            BringToFront();
            Visible = true;
            Dock = DockStyle.Fill;
        }

        public void HideModal()
        {
            SendToBack();
            Visible = false;
            Dock = DockStyle.None;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The sensitivity bar runs from 0 to 100 (Maximum 100), and the spin's MaxValue of 100 is
        /// the divisor that maps its value to a fraction. The range bar's layout item has
        /// Visibility Never, so that bar is hidden, but its EditValue is still read as Range.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Repository.TrackBarLabel rangeLabel0 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel rangeLabel10 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel sensLabel0 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel sensLabel20 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel sensLabel40 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel sensLabel60 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel sensLabel80 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel sensLabel100 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorPickerModal));
            this.xtraScrollablePreProcessor = new DevExpress.XtraEditors.XtraScrollableControl();
            this.layoutControlColorPicContainer = new DevExpress.XtraLayout.LayoutControl();
            this.BarColorRange = new DevExpress.XtraEditors.TrackBarControl();
            this.SpinColorSensNum = new DevExpress.XtraEditors.SpinEdit();
            this.BarColorSens = new DevExpress.XtraEditors.TrackBarControl();
            this.txtColorHSV = new DevExpress.XtraEditors.TextEdit();
            this.btnPicColor = new DevExpress.XtraEditors.SimpleButton();
            this.colorPicked = new DevExpress.XtraEditors.ColorEdit();
            this.cmbColorPicWay = new DevExpress.XtraEditors.ComboBoxEdit();
            this.layoutGroupMainContainer = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutGroupColorPicWayContainer = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemColorWay = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemColor = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemPicBtn = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemColorHSV = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemColorRange = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutGroupColorPicRegionContainer = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItemBottom = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItemSens = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemSensNum = new DevExpress.XtraLayout.LayoutControlItem();
            this.smallIcoList = new DevExpress.Utils.ImageCollection(this.components);
            this.imageRoiCollection = new DevExpress.Utils.ImageCollection(this.components);
            this.pnlBottomButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.pnlTopTitle = new DevExpress.XtraEditors.PanelControl();
            this.labSearchRoiTitle = new DevExpress.XtraEditors.LabelControl();
            this.xtraScrollablePreProcessor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlColorPicContainer)).BeginInit();
            this.layoutControlColorPicContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.BarColorRange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarColorRange.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SpinColorSensNum.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarColorSens)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarColorSens.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtColorHSV.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorPicked.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbColorPicWay.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupMainContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupColorPicWayContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemColorWay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPicBtn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemColorHSV)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemColorRange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupColorPicRegionContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemBottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemSens)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemSensNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallIcoList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageRoiCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).BeginInit();
            this.pnlBottomButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTopTitle)).BeginInit();
            this.pnlTopTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // xtraScrollablePreProcessor
            // 
            this.xtraScrollablePreProcessor.Controls.Add(this.layoutControlColorPicContainer);
            this.xtraScrollablePreProcessor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraScrollablePreProcessor.Location = new System.Drawing.Point(1, 36);
            this.xtraScrollablePreProcessor.Margin = new System.Windows.Forms.Padding(0);
            this.xtraScrollablePreProcessor.Name = "xtraScrollablePreProcessor";
            this.xtraScrollablePreProcessor.Padding = new System.Windows.Forms.Padding(6);
            this.xtraScrollablePreProcessor.Size = new System.Drawing.Size(366, 440);
            this.xtraScrollablePreProcessor.TabIndex = 6;
            // 
            // layoutControlColorPicContainer
            // 
            this.layoutControlColorPicContainer.AllowCustomizationMenu = false;
            this.layoutControlColorPicContainer.Appearance.ControlFocused.BorderColor = System.Drawing.Color.Maroon;
            this.layoutControlColorPicContainer.Appearance.ControlFocused.Options.UseBorderColor = true;
            this.layoutControlColorPicContainer.Controls.Add(this.BarColorRange);
            this.layoutControlColorPicContainer.Controls.Add(this.SpinColorSensNum);
            this.layoutControlColorPicContainer.Controls.Add(this.BarColorSens);
            this.layoutControlColorPicContainer.Controls.Add(this.txtColorHSV);
            this.layoutControlColorPicContainer.Controls.Add(this.btnPicColor);
            this.layoutControlColorPicContainer.Controls.Add(this.colorPicked);
            this.layoutControlColorPicContainer.Controls.Add(this.cmbColorPicWay);
            this.layoutControlColorPicContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControlColorPicContainer.Location = new System.Drawing.Point(6, 6);
            this.layoutControlColorPicContainer.Name = "layoutControlColorPicContainer";
            this.layoutControlColorPicContainer.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(522, 310, 250, 350);
            this.layoutControlColorPicContainer.Root = this.layoutGroupMainContainer;
            this.layoutControlColorPicContainer.Size = new System.Drawing.Size(354, 428);
            this.layoutControlColorPicContainer.TabIndex = 9;
            this.layoutControlColorPicContainer.Text = "检测条件布局容器";
            // 
            // BarColorRange
            // 
            this.BarColorRange.EditValue = null;
            this.BarColorRange.Location = new System.Drawing.Point(242, 74);
            this.BarColorRange.Name = "BarColorRange";
            this.BarColorRange.Properties.AutoSize = false;
            this.BarColorRange.Properties.LabelAppearance.Options.UseTextOptions = true;
            this.BarColorRange.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            rangeLabel0.Label = "0";
            rangeLabel10.Label = "10";
            rangeLabel10.Value = 10;
            this.BarColorRange.Properties.Labels.AddRange(new DevExpress.XtraEditors.Repository.TrackBarLabel[] {
            rangeLabel0,
            rangeLabel10});
            this.BarColorRange.Properties.ShowLabels = true;
            this.BarColorRange.Properties.ShowValueToolTip = true;
            this.BarColorRange.Size = new System.Drawing.Size(98, 56);
            this.BarColorRange.StyleController = this.layoutControlColorPicContainer;
            this.BarColorRange.TabIndex = 33;
            this.BarColorRange.Tag = "2";
            this.BarColorRange.ToolTip = "抽取范围设定(0-10)";
            // 
            // SpinColorSensNum
            // 
            this.SpinColorSensNum.EditValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.SpinColorSensNum.Location = new System.Drawing.Point(294, 226);
            this.SpinColorSensNum.Name = "SpinColorSensNum";
            this.SpinColorSensNum.Properties.AutoHeight = false;
            this.SpinColorSensNum.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.SpinColorSensNum.Properties.IsFloatValue = false;
            this.SpinColorSensNum.Properties.Mask.EditMask = "N00";
            this.SpinColorSensNum.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.SpinColorSensNum.Size = new System.Drawing.Size(46, 40);
            this.SpinColorSensNum.StyleController = this.layoutControlColorPicContainer;
            this.SpinColorSensNum.TabIndex = 31;
            this.SpinColorSensNum.Tag = "1";
            // 
            // BarColorSens
            // 
            this.BarColorSens.EditValue = 1;
            this.BarColorSens.Location = new System.Drawing.Point(99, 218);
            this.BarColorSens.Name = "BarColorSens";
            this.BarColorSens.Properties.LabelAppearance.Options.UseTextOptions = true;
            this.BarColorSens.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            sensLabel0.Label = "0";
            sensLabel20.Label = "20";
            sensLabel20.Value = 20;
            sensLabel40.Label = "40";
            sensLabel40.Value = 40;
            sensLabel60.Label = "60";
            sensLabel60.Value = 60;
            sensLabel80.Label = "80";
            sensLabel80.Value = 80;
            sensLabel100.Label = "100";
            sensLabel100.Value = 100;
            this.BarColorSens.Properties.Labels.AddRange(new DevExpress.XtraEditors.Repository.TrackBarLabel[] {
            sensLabel0,
            sensLabel20,
            sensLabel40,
            sensLabel60,
            sensLabel80,
            sensLabel100});
            this.BarColorSens.Properties.LargeChange = 10;
            this.BarColorSens.Properties.Maximum = 100;
            this.BarColorSens.Properties.ShowLabels = true;
            this.BarColorSens.Properties.ShowValueToolTip = true;
            this.BarColorSens.Size = new System.Drawing.Size(191, 73);
            this.BarColorSens.StyleController = this.layoutControlColorPicContainer;
            this.BarColorSens.TabIndex = 29;
            this.BarColorSens.Tag = "1";
            this.BarColorSens.Value = 1;
            // 
            // txtColorHSV
            // 
            this.txtColorHSV.EditValue = "";
            this.txtColorHSV.Location = new System.Drawing.Point(99, 134);
            this.txtColorHSV.Name = "txtColorHSV";
            this.txtColorHSV.Properties.AllowFocused = false;
            this.txtColorHSV.Properties.AutoHeight = false;
            this.txtColorHSV.Properties.NullText = "(—, —, —)";
            this.txtColorHSV.Properties.ReadOnly = true;
            this.txtColorHSV.Size = new System.Drawing.Size(241, 31);
            this.txtColorHSV.StyleController = this.layoutControlColorPicContainer;
            this.txtColorHSV.TabIndex = 28;
            // 
            // btnPicColor
            // 
            this.btnPicColor.Appearance.BackColor = System.Drawing.Color.Brown;
            this.btnPicColor.Appearance.BackColor2 = System.Drawing.Color.Brown;
            this.btnPicColor.Appearance.BorderColor = System.Drawing.Color.Brown;
            this.btnPicColor.Appearance.ForeColor = System.Drawing.Color.White;
            this.btnPicColor.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal;
            this.btnPicColor.Appearance.Options.UseBackColor = true;
            this.btnPicColor.Appearance.Options.UseBorderColor = true;
            this.btnPicColor.Appearance.Options.UseForeColor = true;
            this.btnPicColor.Location = new System.Drawing.Point(112, 79);
            this.btnPicColor.Name = "btnPicColor";
            this.btnPicColor.Size = new System.Drawing.Size(86, 46);
            this.btnPicColor.StyleController = this.layoutControlColorPicContainer;
            this.btnPicColor.TabIndex = 27;
            this.btnPicColor.Text = "抽取";
            // 
            // colorPicked
            // 
            this.colorPicked.EditValue = System.Drawing.Color.Empty;
            this.colorPicked.Location = new System.Drawing.Point(14, 74);
            this.colorPicked.Name = "colorPicked";
            this.colorPicked.Properties.Appearance.ForeColor = System.Drawing.Color.White;
            this.colorPicked.Properties.Appearance.Options.UseForeColor = true;
            this.colorPicked.Properties.AutoHeight = false;
            this.colorPicked.Properties.ColorAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colorPicked.Properties.ShowColorDialog = false;
            this.colorPicked.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            this.colorPicked.Size = new System.Drawing.Size(84, 56);
            this.colorPicked.StyleController = this.layoutControlColorPicContainer;
            this.colorPicked.TabIndex = 24;
            // 
            // cmbColorPicWay
            // 
            this.cmbColorPicWay.EditValue = "无";
            this.cmbColorPicWay.Location = new System.Drawing.Point(99, 39);
            this.cmbColorPicWay.Name = "cmbColorPicWay";
            this.cmbColorPicWay.Properties.AutoHeight = false;
            this.cmbColorPicWay.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbColorPicWay.Properties.Items.AddRange(new object[] {
            "无",
            "彩色二值化",
            "彩色浓度",
            "灰度"});
            this.cmbColorPicWay.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbColorPicWay.Size = new System.Drawing.Size(241, 31);
            this.cmbColorPicWay.StyleController = this.layoutControlColorPicContainer;
            this.cmbColorPicWay.TabIndex = 22;
            // 
            // layoutGroupMainContainer
            // 
            this.layoutGroupMainContainer.AppearanceGroup.BorderColor = System.Drawing.Color.Brown;
            this.layoutGroupMainContainer.AppearanceGroup.Options.UseBorderColor = true;
            this.layoutGroupMainContainer.CustomizationFormText = "选择的预处理工具";
            this.layoutGroupMainContainer.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutGroupMainContainer.GroupBordersVisible = false;
            this.layoutGroupMainContainer.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutGroupColorPicWayContainer,
            this.layoutGroupColorPicRegionContainer});
            this.layoutGroupMainContainer.Location = new System.Drawing.Point(0, 0);
            this.layoutGroupMainContainer.Name = "Root";
            this.layoutGroupMainContainer.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutGroupMainContainer.Size = new System.Drawing.Size(354, 428);
            this.layoutGroupMainContainer.Text = "选择的预处理工具";
            this.layoutGroupMainContainer.TextLocation = DevExpress.Utils.Locations.Default;
            // 
            // layoutGroupColorPicWayContainer
            // 
            this.layoutGroupColorPicWayContainer.CaptionImage = ((System.Drawing.Image)(resources.GetObject("layoutGroupColorPicWayContainer.CaptionImage")));
            this.layoutGroupColorPicWayContainer.CustomizationFormText = "检测区域";
            this.layoutGroupColorPicWayContainer.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemColorWay,
            this.layoutControlItemColor,
            this.layoutControlItemPicBtn,
            this.layoutControlItemColorHSV,
            this.layoutControlItemColorRange});
            this.layoutGroupColorPicWayContainer.Location = new System.Drawing.Point(0, 0);
            this.layoutGroupColorPicWayContainer.Name = "layoutGroupColorPicWayContainer";
            this.layoutGroupColorPicWayContainer.Size = new System.Drawing.Size(354, 179);
            this.layoutGroupColorPicWayContainer.Text = "颜色抽取方法";
            // 
            // layoutControlItemColorWay
            // 
            this.layoutControlItemColorWay.Control = this.cmbColorPicWay;
            this.layoutControlItemColorWay.CustomizationFormText = "抽取方法";
            this.layoutControlItemColorWay.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemColorWay.MaxSize = new System.Drawing.Size(0, 35);
            this.layoutControlItemColorWay.MinSize = new System.Drawing.Size(159, 35);
            this.layoutControlItemColorWay.Name = "layoutControlItemColorWay";
            this.layoutControlItemColorWay.Size = new System.Drawing.Size(330, 35);
            this.layoutControlItemColorWay.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemColorWay.Text = "抽取方法";
            this.layoutControlItemColorWay.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.layoutControlItemColorWay.TextSize = new System.Drawing.Size(80, 20);
            this.layoutControlItemColorWay.TextToControlDistance = 5;
            // 
            // layoutControlItemColor
            // 
            this.layoutControlItemColor.Control = this.colorPicked;
            this.layoutControlItemColor.CustomizationFormText = "抽取的颜色RGB";
            this.layoutControlItemColor.Location = new System.Drawing.Point(0, 35);
            this.layoutControlItemColor.MaxSize = new System.Drawing.Size(88, 0);
            this.layoutControlItemColor.MinSize = new System.Drawing.Size(88, 50);
            this.layoutControlItemColor.Name = "layoutControlItemColor";
            this.layoutControlItemColor.Size = new System.Drawing.Size(88, 60);
            this.layoutControlItemColor.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemColor.Text = "抽取的颜色RGB";
            this.layoutControlItemColor.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemColor.TextToControlDistance = 0;
            this.layoutControlItemColor.TextVisible = false;
            // 
            // layoutControlItemPicBtn
            // 
            this.layoutControlItemPicBtn.Control = this.btnPicColor;
            this.layoutControlItemPicBtn.CustomizationFormText = "抽取按钮";
            this.layoutControlItemPicBtn.Location = new System.Drawing.Point(88, 35);
            this.layoutControlItemPicBtn.MaxSize = new System.Drawing.Size(100, 75);
            this.layoutControlItemPicBtn.MinSize = new System.Drawing.Size(50, 60);
            this.layoutControlItemPicBtn.Name = "layoutControlItemPicBtn";
            this.layoutControlItemPicBtn.Size = new System.Drawing.Size(100, 60);
            this.layoutControlItemPicBtn.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemPicBtn.Spacing = new DevExpress.XtraLayout.Utils.Padding(10, 0, 5, 5);
            this.layoutControlItemPicBtn.Text = "抽取按钮";
            this.layoutControlItemPicBtn.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemPicBtn.TextToControlDistance = 0;
            this.layoutControlItemPicBtn.TextVisible = false;
            // 
            // layoutControlItemColorHSV
            // 
            this.layoutControlItemColorHSV.Control = this.txtColorHSV;
            this.layoutControlItemColorHSV.CustomizationFormText = "H.S.V";
            this.layoutControlItemColorHSV.Location = new System.Drawing.Point(0, 95);
            this.layoutControlItemColorHSV.MaxSize = new System.Drawing.Size(0, 35);
            this.layoutControlItemColorHSV.MinSize = new System.Drawing.Size(159, 35);
            this.layoutControlItemColorHSV.Name = "layoutControlItemColorHSV";
            this.layoutControlItemColorHSV.Size = new System.Drawing.Size(330, 35);
            this.layoutControlItemColorHSV.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemColorHSV.Text = "H.S.V";
            this.layoutControlItemColorHSV.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.layoutControlItemColorHSV.TextSize = new System.Drawing.Size(80, 20);
            this.layoutControlItemColorHSV.TextToControlDistance = 5;
            // 
            // layoutControlItemColorRange
            // 
            this.layoutControlItemColorRange.Control = this.BarColorRange;
            this.layoutControlItemColorRange.CustomizationFormText = "范围";
            this.layoutControlItemColorRange.Location = new System.Drawing.Point(188, 35);
            this.layoutControlItemColorRange.MaxSize = new System.Drawing.Size(0, 60);
            this.layoutControlItemColorRange.MinSize = new System.Drawing.Size(134, 60);
            this.layoutControlItemColorRange.Name = "layoutControlItemColorRange";
            this.layoutControlItemColorRange.Size = new System.Drawing.Size(142, 60);
            this.layoutControlItemColorRange.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemColorRange.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 0, 0, 0);
            this.layoutControlItemColorRange.Text = "范围";
            this.layoutControlItemColorRange.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.layoutControlItemColorRange.TextSize = new System.Drawing.Size(35, 0);
            this.layoutControlItemColorRange.TextToControlDistance = 0;
            this.layoutControlItemColorRange.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // layoutGroupColorPicRegionContainer
            // 
            this.layoutGroupColorPicRegionContainer.CaptionImage = ((System.Drawing.Image)(resources.GetObject("layoutGroupColorPicRegionContainer.CaptionImage")));
            this.layoutGroupColorPicRegionContainer.CustomizationFormText = "屏蔽区域";
            this.layoutGroupColorPicRegionContainer.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItemBottom,
            this.layoutControlItemSens,
            this.layoutControlItemSensNum});
            this.layoutGroupColorPicRegionContainer.Location = new System.Drawing.Point(0, 179);
            this.layoutGroupColorPicRegionContainer.Name = "layoutGroupColorPicRegionContainer";
            this.layoutGroupColorPicRegionContainer.Size = new System.Drawing.Size(354, 249);
            this.layoutGroupColorPicRegionContainer.Text = "颜色抽取参数";
            // 
            // emptySpaceItemBottom
            // 
            this.emptySpaceItemBottom.AllowHotTrack = false;
            this.emptySpaceItemBottom.CustomizationFormText = "底部空白占位符";
            this.emptySpaceItemBottom.Location = new System.Drawing.Point(0, 60);
            this.emptySpaceItemBottom.Name = "emptySpaceItemBottom";
            this.emptySpaceItemBottom.Size = new System.Drawing.Size(330, 140);
            this.emptySpaceItemBottom.Text = "底部空白占位符";
            this.emptySpaceItemBottom.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItemSens
            // 
            this.layoutControlItemSens.Control = this.BarColorSens;
            this.layoutControlItemSens.CustomizationFormText = "敏感度（%）";
            this.layoutControlItemSens.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemSens.MaxSize = new System.Drawing.Size(0, 60);
            this.layoutControlItemSens.MinSize = new System.Drawing.Size(157, 60);
            this.layoutControlItemSens.Name = "layoutControlItemSens";
            this.layoutControlItemSens.Size = new System.Drawing.Size(280, 60);
            this.layoutControlItemSens.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemSens.Text = "敏感度（%）";
            this.layoutControlItemSens.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.layoutControlItemSens.TextSize = new System.Drawing.Size(80, 20);
            this.layoutControlItemSens.TextToControlDistance = 5;
            // 
            // layoutControlItemSensNum
            // 
            this.layoutControlItemSensNum.Control = this.SpinColorSensNum;
            this.layoutControlItemSensNum.CustomizationFormText = "敏感度值";
            this.layoutControlItemSensNum.Location = new System.Drawing.Point(280, 0);
            this.layoutControlItemSensNum.MaxSize = new System.Drawing.Size(50, 60);
            this.layoutControlItemSensNum.MinSize = new System.Drawing.Size(50, 60);
            this.layoutControlItemSensNum.Name = "layoutControlItemSensNum";
            this.layoutControlItemSensNum.Size = new System.Drawing.Size(50, 60);
            this.layoutControlItemSensNum.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItemSensNum.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 8, 8);
            this.layoutControlItemSensNum.Text = "敏感度值";
            this.layoutControlItemSensNum.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemSensNum.TextToControlDistance = 0;
            this.layoutControlItemSensNum.TextVisible = false;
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
            // imageRoiCollection
            // 
            this.imageRoiCollection.ImageSize = new System.Drawing.Size(24, 24);
            this.imageRoiCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageRoiCollection.ImageStream")));
            this.imageRoiCollection.Images.SetKeyName(0, "rect.png");
            this.imageRoiCollection.Images.SetKeyName(1, "cirle.png");
            this.imageRoiCollection.Images.SetKeyName(2, "arc.png");
            this.imageRoiCollection.Images.SetKeyName(3, "line.png");
            this.imageRoiCollection.Images.SetKeyName(4, "cross.png");
            this.imageRoiCollection.Images.SetKeyName(5, "poly.png");
            this.imageRoiCollection.Images.SetKeyName(6, "point.png");
            // 
            // pnlBottomButtons
            // 
            this.pnlBottomButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlBottomButtons.Controls.Add(this.btnOK);
            this.pnlBottomButtons.Controls.Add(this.btnCancel);
            this.pnlBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomButtons.Location = new System.Drawing.Point(1, 476);
            this.pnlBottomButtons.Name = "pnlBottomButtons";
            this.pnlBottomButtons.Padding = new System.Windows.Forms.Padding(5);
            this.pnlBottomButtons.Size = new System.Drawing.Size(366, 40);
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
            this.btnOK.Location = new System.Drawing.Point(201, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 30);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "确定";
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Location = new System.Drawing.Point(281, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 30);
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
            this.pnlTopTitle.Size = new System.Drawing.Size(366, 35);
            this.pnlTopTitle.TabIndex = 3;
            // 
            // labSearchRoiTitle
            // 
            this.labSearchRoiTitle.Appearance.BackColor = System.Drawing.Color.Brown;
            this.labSearchRoiTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labSearchRoiTitle.Appearance.ForeColor = System.Drawing.Color.White;
            this.labSearchRoiTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labSearchRoiTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labSearchRoiTitle.Location = new System.Drawing.Point(2, 2);
            this.labSearchRoiTitle.Margin = new System.Windows.Forms.Padding(0);
            this.labSearchRoiTitle.Name = "labSearchRoiTitle";
            this.labSearchRoiTitle.Padding = new System.Windows.Forms.Padding(10, 5, 5, 5);
            this.labSearchRoiTitle.Size = new System.Drawing.Size(362, 31);
            this.labSearchRoiTitle.TabIndex = 0;
            this.labSearchRoiTitle.Text = "颜色拾取设置";
            // 
            // ColorPickerModal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.xtraScrollablePreProcessor);
            this.Controls.Add(this.pnlTopTitle);
            this.Controls.Add(this.pnlBottomButtons);
            this.Name = "ColorPickerModal";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(368, 517);
            this.xtraScrollablePreProcessor.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlColorPicContainer)).EndInit();
            this.layoutControlColorPicContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.BarColorRange.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarColorRange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SpinColorSensNum.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarColorSens.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BarColorSens)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtColorHSV.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorPicked.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbColorPicWay.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupMainContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupColorPicWayContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemColorWay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPicBtn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemColorHSV)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemColorRange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupColorPicRegionContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemBottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemSens)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemSensNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smallIcoList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageRoiCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).EndInit();
            this.pnlBottomButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlTopTitle)).EndInit();
            this.pnlTopTitle.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
