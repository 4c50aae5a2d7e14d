/*
 * Opens an editing dialog for one algorithm tool. The tool's image inputs (registration, source,
 * position, coordinate-system, datum-plane and mask images) are chosen through popup thumbnail
 * lists. The constructor stores the tool and its CCD index, builds the designer controls, and then
 * calls InitMyComponent. InitMyComponent subscribes to notifications, wires button and list
 * handlers, hosts a ToolCanvas plus hidden ROI-manager and colour-picker panels, renders each
 * image picker and the tool's own settings, and records the tool's ROI data. OnHandleDestroyed
 * reverses this: it drops the subscriptions, detaches handlers, disposes the child panels, and
 * releases the tool's working images.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraDataLayout;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using SysaLix.AppUtils;
using SysaLix.EasyVisionSystem.Notification;
using SysaLix.EasyVisionSystem.UserControls;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSLib;
using SysaLix.EVSLib.Settings;
using SysaLix.PluginCore.Json;
using SysaLix.PluginCore.Plugin;

#endregion

namespace SysaLix.EasyVisionSystem
{
    public partial class FrmEditAlgorithmTool : RibbonForm
    {
        private readonly Dictionary<string, BaseEdit> _algorithmToolOutPutValueEditors = new Dictionary<string, BaseEdit>();

        /// <summary>
        /// Thumbnail list behind the registration-image popup, created in InitMyComponent with
        /// 80x60 entries and bound to registerImageListBox.
        /// </summary>
        private ImageCollection baseImagesList;

        /// <summary>
        /// Filled by each EventNotificationCenter.Subcribe call, which takes it by ref. The whole
        /// list is passed to UnSubscribe when the handle is destroyed, so every subscription made
        /// in InitMyComponent is released together.
        /// </summary>
        private List<EventSubscribeResponse> _eventSubcribes = new List<EventSubscribeResponse>();

        /// <summary>
        /// Hidden colour-extraction panel placed in the split container's second panel; it is
        /// disposed with the dialog.
        /// </summary>
        private ColorPickerModal _colorPickerModalForm;

        /// <summary>
        /// Optional registration form passed to the constructor; it is null when the caller omits
        /// it.
        /// </summary>
        private readonly Form             _frmReferenceImageRegister;
        /// <summary>
        /// Canvas overlay created as the last step of InitMyComponent; its AfterCancelHandler is
        /// routed to OnCanvasOverlayAfterCancelHandler.
        /// </summary>
        private          FrmCanvasOverlay _canvasOverlay;

        /// <summary>
        /// Holds the SerializingClone result of the RoiData of every canvas tool in RoiData mode,
        /// taken when the dialog opens.
        /// </summary>
        private readonly List<IRoiData> _roiList = new List<IRoiData>();
        /// <summary>
        /// While true, pressing the mouse on the top bar no longer drags the window.
        /// </summary>
        private          bool           _isRightFormVisible;

        /// <summary>
        ///     位置矫正用到的图片集
        /// </summary>
        private ImageCollection positionImagesList;

        /// <summary>
        ///     坐标系矫正用到的图片集
        /// </summary>
        private ImageCollection coordinateSystemImagesList;

        /// <summary>
        ///     基准平面矫正用到的图片集
        /// </summary>
        private ImageCollection datumPlaneImagesList;

        /// <summary>
        ///     工具掩码用到的图片集
        /// </summary>
        private ImageCollection maskImagesList;
        /// <summary>
        /// Canvas that shows the tool's image. It is created in InitMyComponent, which runs in the
        /// constructor, so it exists by the time OnLoad fits the image.
        /// </summary>
        private          ToolCanvas _ccdCanvasTool;
        /// <summary>
        /// Preprocessor popup; on handle destruction it is disposed and set to null.
        /// </summary>
        private          FrmPopupPreprocessor popupPreProcessorForm;
        /// <summary>
        /// ROI manager panel for the tool, added hidden and undocked to the split container's
        /// second panel.
        /// </summary>
        private SysaLix.EasyVisionSystem.UserControls.CanvasRoiManager _searchRoiManagerForm;

        /// <summary>
        ///     源图片用到的图片集
        /// </summary>
        private ImageCollection sourceImagesList;

        /// <summary>
        /// The controls declared from here on are used by InitMyComponent, so the constructor calls
        /// InitializeComponent before it.
        /// </summary>
        private IContainer components;
        private GroupControl groupMainContainer;
        private SplitContainerControl splitContainerControl1;
        private LayoutControl layoutTopTips;
        private LayoutControlGroup layoutTopTipsGroup;
        private DataLayoutControl dataLayoutControl1;
        private PictureEdit imageToolDemo;
        private MemoEdit labToolDesc;
        private LayoutControlGroup Root;
        private SimpleLabelItem labToolName;
        private LayoutControlItem layoutControlItem2;
        private LayoutControlItem layoutControlItem3;
        private LayoutControlItem layoutControlItem1;
        private PanelControl pnlMain;
        private LayoutControl layoutFormContainer;
        private PopupContainerEdit cmbCoordinateSystemImages;
        private PopupContainerControl popBaseImages;
        private ImageListBoxControl registerImageListBox;
        private PanelControl pnlTopBar;
        private LabelControl popTopLableTitle;
        private PanelControl pnlBottomButtons;
        private SimpleButton btnAddRegisterImg;
        private SimpleButton btnCancelRegisterImg;
        private XtraScrollableControl layoutSettingContainer;
        private TextEdit txtToolName;
        private LayoutControlGroup layoutFormGroup;
        private LayoutControlGroup layoutGroupTop;
        private LayoutControlItem txtToolID;
        private LayoutControlItem lytItmCoordinateSystemImages;
        private LayoutControlGroup layoutGroupMain;
        private LayoutControlItem layoutSettingScrollCtrl;
        private SimpleSeparator simpleSeparator1;
        private PanelControl pnlBottom1;
        private SimpleButton btnOK;
        private SimpleButton btnCancel;
        private PanelControl pnlBottom2;
        private SimpleButton btnBaseImageRegister;
        private SimpleButton btnRunDetect;
        private SimpleButton btnForRunDetect;
        private GalleryControl galleryExcuteBars;
        private GalleryControlClient galleryControlClient1;
        private PanelControl pnlCameraContainer;
        private LabelControl labSelectedRoiName;
        private PopupContainerEdit cmbPositionImages;
        private LayoutControlItem layoutControlPositionImages;
        private PopupContainerControl popPositionImages;
        private ImageListBoxControl positionImageListBox;
        private PanelControl panelControl1;
        private LabelControl labelControl1;
        private PanelControl panelControl2;
        private SimpleButton btnAddPositionImg;
        private SimpleButton btnCancelPositionImg;
        private PopupContainerEdit cmbRegisterImages;
        private LayoutControlItem lytItmReferenceImages;
        private PopupContainerControl popCoordinateSystemImages;
        private ImageListBoxControl coordinateSystemImageListBox;
        private PanelControl panelControl3;
        private LabelControl labelControl2;
        private PanelControl panelControl4;
        private SimpleButton btnAddCoordinateSystemImg;
        private SimpleButton btnCancelCoordinateSystemImg;
        private LayoutControl layoutConditionContainer;
        private LayoutControlGroup layoutControlGroup1;
        private TabbedControlGroup tabbedControlGroup1;
        private LayoutControlGroup layoutConditionGroup1;
        private LayoutControlGroup layoutConditionGroup2;
        private LayoutControl layoutCheckCondition;
        private LayoutControlGroup layoutCheckConditionGroup;
        private LayoutControlItem layoutCheckConditionItem;
        private LayoutControl layoutInputCondition;
        private LayoutControlGroup layoutInputConditionGroup;
        private LayoutControlItem layoutInputConditionItem;
        private PanelControl pnlTopBars;
        private LabelControl closeLabel;
        private LabelControl fullScreenLabel;
        private LabelControl labelFormTile;
        private ImageCollection imageCollection1;
        private PopupContainerControl popDatumPlaneImages;
        private ImageListBoxControl datumPlaneImageListBox;
        private PanelControl panelControl5;
        private LabelControl labelControl3;
        private PanelControl panelControl6;
        private SimpleButton btnAddDatumPlaneImg;
        private SimpleButton btnCancelDatumPlaneImg;
        private LayoutControlItem lytItmDatumPlaneImages;
        private PopupContainerEdit cmbDatumPlaneImages;
        private SimpleButton btnSaveImage;
        private SaveFileDialog saveFileDialog;
        private SimpleButton btnClearDatumPlaneImg;
        private SimpleButton btnClearCoordinateSystemImg;
        private SimpleButton btnClearPositionImg;
        private SimpleButton btnClearRegisterImg;
        private PopupContainerEdit cmbSourceImages;
        private LayoutControlItem layoutControlItem4;
        private PopupContainerControl popSourceImages;
        private ImageListBoxControl sourceImageListBox;
        private PanelControl panelControl7;
        private LabelControl labelControl4;
        private PanelControl panelControl8;
        private SimpleButton btnClearSourceImage;
        private SimpleButton btnAddSourceImage;
        private SimpleButton btnCancelSourceImage;
        private PanelControl plResult;
        private LabelControl lcBeforeRun;
        private LabelControl lTotalTime;
        private LabelControl labelControl7;
        private LabelControl lResult;
        private LabelControl lcResult;
        private LabelControl lTime;
        private LabelControl labelControl12;
        private LabelControl lBeforeRun;
        private PopupContainerEdit cmbMaskImages;
        private PopupContainerControl popDatumPlaneImages1;
        private ImageListBoxControl datumPlaneImageListBox1;
        private PanelControl panelControl51;
        private LabelControl labelControl31;
        private PanelControl panelControl61;
        private SimpleButton btnClearDatumPlaneImg1;
        private SimpleButton btnAddDatumPlaneImg1;
        private SimpleButton btnCancelDatumPlaneImg1;
        private LayoutControlItem lytItmMaskImages;
        private PopupContainerControl popMaskImages;
        private ImageListBoxControl maskImageListBox;
        private PanelControl panelControl18;
        private LabelControl labelControl5;
        private PanelControl panelControl10;
        private SimpleButton btnClearMaskImage;
        private SimpleButton btnAddMaskImage;
        private SimpleButton btnCancelMaskImage;
        private LabelControl labPointColor;

        /// <summary>
        /// The algorithmTool argument is read at once for its CcdIndex, so it cannot be null.
        /// AlgorithmTool is assigned before either initializer runs, because InitMyComponent reads
        /// it throughout.
        /// </summary>
        public FrmEditAlgorithmTool(IAlgorithmTool algorithmTool, Form referenceImageRegisterForm = null)
        {
            CCDIndex = algorithmTool.CcdIndex;
            AlgorithmTool = algorithmTool; 

            _frmReferenceImageRegister = referenceImageRegisterForm;

            // Runs before InitMyComponent, which subscribes handlers to these controls, resizes
            // them and adds children to them.
            InitializeComponent();

            InitMyComponent();
        }

        /// <summary>
        /// Copied from the tool's CcdIndex once, at construction.
        /// </summary>
        public int CCDIndex { get; set; }

        public IAlgorithmTool AlgorithmTool { get; set; }

        #region Events

        /// <summary>
        /// Fits the image to the canvas when the form loads and its final size is known.
        /// InitMyComponent has already refreshed the canvas image offsets by this point.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            _ccdCanvasTool.AutoFitImage();

            base.OnLoad(e);
        }

        /// <summary>
        /// Popups are hidden whenever the window moves, before the base handler raises
        /// LocationChanged.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            HidePopupForms();

            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Teardown counterpart of InitMyComponent. The notification subscriptions are removed
        /// first, so no notification handler can reach the form while its children are being
        /// disposed.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // 删除订阅
            EventNotificationCenter.UnSubscribe(_eventSubcribes.ToArray());

            // Detaches the gallery handler and the registration, position, coordinate-system and
            // datum-plane list and button handlers that InitMyComponent attached.
            this.galleryExcuteBars.Gallery.ItemClick -= Gallery_ItemClick;
            this.registerImageListBox.MouseDoubleClick -= RegisterImageListBox_MouseDoubleClick;
            this.btnAddRegisterImg.Click -= BtnAddRegisterImg_Click;
            this.btnCancelRegisterImg.Click -= BtnCacelRegisterImg_Click;
            this.btnBaseImageRegister.Click -= BtnBaseImageRegister_Click;

            this.positionImageListBox.MouseDoubleClick -= PositionImageListBox_MouseDoubleClick;
            this.btnAddPositionImg.Click -= BtnAddPositionImg_Click;
            this.btnCancelPositionImg.Click -= BtnCancelPositionImg_Click;

            this.coordinateSystemImageListBox.MouseDoubleClick -= CoordinateSystemImageListBox_MouseDoubleClick;
            this.btnAddCoordinateSystemImg.Click -= BtnAddCoordinateSystemImg_Click;
            this.btnCancelCoordinateSystemImg.Click -= BtnCancelCoordinateSystemImg_Click;

            this.datumPlaneImageListBox.MouseDoubleClick -= DatumPlaneImageListBox_MouseDoubleClick;
            this.btnAddDatumPlaneImg.Click -= BtnAddDatumPlaneImg_Click;
            this.btnCancelDatumPlaneImg.Click -= BtnCancelDatumPlaneImg_Click;

            // The colour picker, ROI manager, preprocessor popup and overlay are each disposed
            // only if they were created, as the null-conditional calls show.
            _colorPickerModalForm?.Dispose();

            _searchRoiManagerForm?.Dispose();

            popupPreProcessorForm?.Dispose();
            popupPreProcessorForm = null;

            this._canvasOverlay?.Dispose();

            // The tool's working images are disposed together with the dialog and cleared, so
            // that the tool reads as not run when it is opened again.
            AlgorithmTool.DisposeImage();
            // The preprocessed image is disposed and the reference cleared, so a later reopening
            // does not find a disposed bitmap on the tool.
            AlgorithmTool.PreprocessedImage?.Dispose();
            AlgorithmTool.PreprocessedImage = null;
            // Removes Prop_VisibilityChanged from the Property of each input property, so those
            // properties keep no handler pointing at this closed form.
            foreach (var prop in AlgorithmTool.InputProperties)
                prop.Value.Property.VisibilityChanged -= Prop_VisibilityChanged;

            base.OnHandleDestroyed(e);
        }

        #endregion

        /// <summary>
        /// Runs once from the constructor, after InitializeComponent. The order matters. The canvas
        /// is created before the Render calls and the final RefreshCanvasImage, and the overlay and
        /// ROI snapshot are taken only after the settings form is rendered.
        /// </summary>
        private void InitMyComponent()
        {
            #region OnStart

            // Lets the borderless window be dragged by its top bar through
            // WinFormUtil.DragMoveEventHandler, using the form's handle.
            this.pnlTopBars.MouseDown += (sender, args) =>
            {
                // Dragging is skipped while the right-side form is shown.
                if (_isRightFormVisible) return;

                WinFormUtil.DragMoveEventHandler(this.Handle, args);
            };
            #endregion

            #region Event Subscribe
            // 框选ROI工具更改事件
            EventNotificationCenter.Subcribe<RoiToolSelectedEventNotificationData>(OnRoiToolSelectedHandler, ref _eventSubcribes);

            // 工具输入条件刷新事件
            EventNotificationCenter.Subcribe<ToolInputConditionRefreshEventNotificationData>(OnToolInputConditionRefreshHandler, ref _eventSubcribes);

            // 取点颜色事件
            EventNotificationCenter.Subcribe<PointColorEventNotificationData>(OnPointColorHandler, ref _eventSubcribes);

            // ROI 绘制工具栏显示设置事件
            EventNotificationCenter.Subcribe<RoiToolDrawOverlayVisibleChangedEventNotificationData>(OnDrawOverlayVisibleChangedHandler, ref _eventSubcribes);
            #endregion

            #region 视觉快捷工具按钮点击事件绑定
            // Quick-tool gallery clicks go to Gallery_ItemClick, which is detached again in
            // OnHandleDestroyed.
            this.galleryExcuteBars.Gallery.ItemClick += Gallery_ItemClick;
            #endregion

            #region 工具窗体按钮
            // OK, Cancel, run and for-run buttons are wired here.
            this.btnOK.Click += BtnOK_Click;
            this.btnCancel.Click += BtnCancel_Click;
            this.btnRunDetect.Click += BtnRunDetect_Click;
            this.btnForRunDetect.Click += BtnForRunDetect_Click;
            #endregion

            // 重置输出的ROI数据
            if (AlgorithmTool is AbstractAlgorithmCanvasTool canvasTool)
                canvasTool.ResetOutputRoiData();


            #region 基准图片弹窗菜单
            // Every image popup in this method uses the same layout, a 280x350 popup holding an
            // ImageCollection of 80x60 thumbnails bound to its list box. Double-clicking an entry
            // loads that image, and the add and cancel buttons act on the popup.
            this.popBaseImages.Size = new Size(280, 350);

            baseImagesList = new ImageCollection {ImageSize = new Size(80, 60)};
            this.registerImageListBox.ImageList = baseImagesList;

            // 注册双击加载领域图片
            this.registerImageListBox.MouseDoubleClick += RegisterImageListBox_MouseDoubleClick;
            this.btnAddRegisterImg.Click += BtnAddRegisterImg_Click;
            this.btnCancelRegisterImg.Click += BtnCacelRegisterImg_Click;
            // The registration button belongs to this popup group and is detached along with it on
            // teardown.
            this.btnBaseImageRegister.Click += BtnBaseImageRegister_Click;
            #endregion

            #region 主图像源弹窗菜单
            this.popSourceImages.Size = new Size(280, 350);

            sourceImagesList = new ImageCollection {ImageSize = new Size(80, 60)};
            this.sourceImageListBox.ImageList = sourceImagesList;

            // 注册双击加载领域图片
            this.sourceImageListBox.MouseDoubleClick += SourceImageListBox_MouseDoubleClick;
            this.btnAddSourceImage.Click += BtnAddSourceImage_Click;
            this.btnCancelSourceImage.Click += BtnCancelSourceImage_Click;

            // ToolInfo is cast directly to PluginInfo, so a ToolInfo of any other type throws
            // InvalidCastException here. When the category code is "PositionAdjustment", the
            // coordinate-system image picker is disabled.
            if (((PluginInfo)AlgorithmTool.ToolInfo).CategoryCode == "PositionAdjustment")
            {
                this.cmbCoordinateSystemImages.Enabled = false;
            }
            #endregion

            #region 位置矫正弹窗菜单
            this.popPositionImages.Size = new Size(280, 350);

            positionImagesList = new ImageCollection {ImageSize = new Size(80, 60)};
            this.positionImageListBox.ImageList = positionImagesList;

            // 注册双击加载领域图片
            this.positionImageListBox.MouseDoubleClick += PositionImageListBox_MouseDoubleClick;
            this.btnAddPositionImg.Click += BtnAddPositionImg_Click;
            this.btnCancelPositionImg.Click += BtnCancelPositionImg_Click;
            #endregion

            #region 坐标系弹窗菜单
            // 坐标系矫正工具隐藏坐标系关联的弹窗设置
            if (AlgorithmTool is AbstractCoordinateSystemAlgorithmTool)
                this.lytItmCoordinateSystemImages.Visibility = LayoutVisibility.Never;

            this.popCoordinateSystemImages.Size = new Size(280, 350);

            coordinateSystemImagesList = new ImageCollection {ImageSize = new Size(80, 60)};
            this.coordinateSystemImageListBox.ImageList = coordinateSystemImagesList;

            // 注册双击加载领域图片
            this.coordinateSystemImageListBox.MouseDoubleClick += CoordinateSystemImageListBox_MouseDoubleClick;
            this.btnAddCoordinateSystemImg.Click += BtnAddCoordinateSystemImg_Click;
            this.btnCancelCoordinateSystemImg.Click += BtnCancelCoordinateSystemImg_Click;
            #endregion

            #region 基准面关联弹窗菜单
            // The datum-plane picker shows only for 3D tools that are not datum-plane tools
            // themselves. For example, a 3D measuring tool shows it, a 2D tool hides it, and an
            // AbstractDatumPlaneAlgorithmTool hides it.
            if (!(AlgorithmTool is I3DAlgorithmTool) || AlgorithmTool is AbstractDatumPlaneAlgorithmTool)
                this.lytItmDatumPlaneImages.Visibility = LayoutVisibility.Never;

            this.popDatumPlaneImages.Size = new Size(280, 350);

            datumPlaneImagesList = new ImageCollection {ImageSize = new Size(80, 60)};
            this.datumPlaneImageListBox.ImageList = datumPlaneImagesList;

            // 注册双击加载领域图片
            this.datumPlaneImageListBox.MouseDoubleClick += DatumPlaneImageListBox_MouseDoubleClick;
            this.btnAddDatumPlaneImg.Click += BtnAddDatumPlaneImg_Click;
            this.btnCancelDatumPlaneImg.Click += BtnCancelDatumPlaneImg_Click;
            #endregion

            #region 掩码弹窗菜单
            this.popMaskImages.Size = new Size(280, 350);

            maskImagesList = new ImageCollection {ImageSize = new Size(80, 60)};
            this.maskImageListBox.ImageList = maskImagesList;

            // 注册双击加载领域图片
            this.maskImageListBox.MouseDoubleClick += MaskImageListBox_MouseDoubleClick;
            this.btnAddMaskImage.Click += BtnAddMaskImage_Click;
            this.btnCancelMaskImage.Click += BtnCancelMaskImage_Click;
            // The mask picker is enabled only when a tool is present and reports SupportMaskImage.
            // Otherwise it stays visible but disabled.
            this.cmbMaskImages.Enabled = (AlgorithmTool != null && AlgorithmTool.SupportMaskImage);
            #endregion

            #region On Ccd Canvas
            // The canvas is built around the edited tool and fills the camera panel. Mask regions
            // are drawn in the colour from the application settings.
            _ccdCanvasTool = new ToolCanvas(this.AlgorithmTool)
            {
                Dock = DockStyle.Fill,
                Color4MaskRegion = AppSetting.Instance.Color4MaskRegion
            };
            this.pnlCameraContainer.Controls.Add(_ccdCanvasTool);
            #endregion

            #region 内容弹窗(ROI 和 颜色提取工具弹窗菜单)

            // Created hidden and undocked, so it takes no space in the layout until it is shown.
            _searchRoiManagerForm = new SysaLix.EasyVisionSystem.UserControls.CanvasRoiManager(AlgorithmTool)
            {
                Visible = false,
                Dock = DockStyle.None
            };
            this.splitContainerControl1.Panel2.Controls.Add(_searchRoiManagerForm);

            // The tool's Id is part of the control name, so each tool's colour picker has its own
            // name.
            this._colorPickerModalForm = new ColorPickerModal(AlgorithmTool)
            {
                Name = $"ColorPickerModal_{AlgorithmTool.Id}",
                Visible = false,
                Dock = DockStyle.None
            };
            this.splitContainerControl1.Panel2.Controls.Add(_colorPickerModalForm);
            #endregion

            #region 初始化顶部提醒文本
            // The header reads "<category name> - <tool name>". The category is looked up through
            // AlgorithmCategoryMgr.Default.Get and its Name is read directly.
            this.labToolName.Text =
                AlgorithmCategoryMgr.Default.Get(AlgorithmTool.CategoryCode).Name + " - " + AlgorithmTool.Name;
            // The description comes from the first tool info whose Code equals the tool's Code. If
            // none matches, the result is null and the memo text is set to null.
            var item =
                PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>().AlgorithmToolInfos.FirstOrDefault(
                    x => x.Code == AlgorithmTool.Code);
            this.labToolDesc.Text = item?.Description;
            this.labSelectedRoiName.Text = string.Empty;
            // The ROI-name and point-colour labels take the run button's fore colour, so these
            // labels match the button theme.
            this.labSelectedRoiName.ForeColor = this.btnRunDetect.ForeColor;
            this.labPointColor.ForeColor = this.labSelectedRoiName.ForeColor;


            // Only LabelControl children of the result panel are recoloured; any other child
            // control keeps its colour.
            foreach (var control in this.plResult.Controls)
            {
                if (control is LabelControl lab)
                    lab.ForeColor = this.btnRunDetect.ForeColor;
            }
            #endregion

            #region 渲染业务配置界面控件
            // 渲染注册图片选项
            RenderCcdBaseImageControls();

            // 渲染掩码图片选项
            RenderMaskImageControls();

            // 渲染主图源
            RenderSourceImageControls();

            // 渲染位置矫正图片选项
            RenderPositionCorrectImageControls();

            // 渲染坐标系图片选项
            RenderCoordinateSystemImageControls();

            // 渲染基准面图片选项
            RenderDatumPlaneImageControls();

            // 渲染具体视觉工具的配置界面
            RenderToolSettingForm();

            // 设置选中上次编辑
            SetGalleryItemChecked();

            // 计算原始图像偏移量，否则初始化位置不正确
            _ccdCanvasTool.RefreshCanvasImage();
            #endregion

            // 初始化画布覆盖层
            _canvasOverlay = new FrmCanvasOverlay();
            // The overlay's cancel event is handled by OnCanvasOverlayAfterCancelHandler for as
            // long as this form exists.
            _canvasOverlay.AfterCancelHandler += OnCanvasOverlayAfterCancelHandler;

            // 初始化AlgorithmTool绘制的Roi数据
            if (AlgorithmTool is ICanvasToolRequired toolRequired)
            {
                // Only canvas tools whose RoiMode is RoiData contribute. For example, a tool with
                // three canvas tools of which two are in RoiData mode adds two entries to
                // _roiList.
                foreach (var data in toolRequired.CanvasTools.Where(x => x.RoiMode == CanvasToolMode.RoiData).Select(x => x.RoiData))
                {
                    _roiList.Add(data.SerializingClone());
                }
            }
        }
    }
}
