/*
 * Lets the user view, add, redraw, edit and delete the regions of interest held by an algorithm
 * tool, shown as detect, search and mask rows in a layout panel. The constructor calls
 * InitMyComponent, which subscribes to canvas drawing events, builds the shape lists and the three
 * edit panels, and then calls InitRoiFormControls. InitRoiFormControls snapshots CanvasTools into
 * _canvasTools and builds one combo-box row per active region. Picking a shape publishes a
 * draw-begin event, and the drawn result comes back through OnRoiToolDrawFinishedHandler, which
 * saves it into CanvasTools and adds a row when it is new. Cancel puts the snapshot back, and
 * HideModal sends a refresh when the set of detect regions changed.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using SysaLix.EasyVisionSystem.AppCode;
using SysaLix.EasyVisionSystem.Notification;
using SysaLix.EasyVisionSystem.VisionForm;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSLib.Message;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem.UserControls
{
    public partial class CanvasRoiManager : XtraUserControl
    {
        /// <summary>
        /// The tool whose CanvasTools list this panel reads and changes. It is also passed to each
        /// edit panel and attached to every draw event this control publishes.
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }

        /// <summary>
        /// Null when the tool does not implement ICanvasToolRequired. SaveCanvasToolRoiData and
        /// RemoveCanvasToolRoiData use it without a null check, so they rely on the tool
        /// implementing it.
        /// </summary>
        public ICanvasToolRequired CanvasAlgorithmTool => AlgorithmTool as ICanvasToolRequired;

        public Control AttachedToControl { get; set; }

        /// <summary>
        /// The image passed to the connected-area edit panel and used as the source for the
        /// magic-stick polygon when a connected-area draw finishes.
        /// </summary>
        public Bitmap Image { get; set; }

        /// <summary>
        /// Read-only shape list. It includes the grasp, point and line types, so a row can show the
        /// type of any existing region. It is used for search rows and for detect rows when the
        /// tool does not allow changing them.
        /// </summary>
        private List<ImageComboBoxItem> _defaultRoiTypeImageComboBoxListItem;

        /// <summary>
        /// Shapes the user may choose for new or redrawn regions. It feeds both add buttons, the
        /// mask rows, and the detect rows when changes are allowed.
        /// </summary>
        private List<ImageComboBoxItem> _roiTypeImageComboBoxListItem;

        /// <summary>
        /// Snapshot taken by InitRoiFormControls. Cancel compares CanvasTools against it by Id and
        /// then puts it back into CanvasTools.
        /// </summary>
        private List<CanvasToolInfo> _canvasTools;

        /// <summary>
        /// Copied from the tool's CanNotChangeRoi counterpart, CanChangeRoi. It decides whether
        /// detect rows get the edit button, the editable shape list, and a non-read-only combo.
        /// </summary>
        private bool userCanChangeDetectRoi;

        /// <summary>
        /// True when the tool implements IDynamicCanvasToolInfo. It shows the detect add toolbar
        /// and gives detect rows a delete button.
        /// </summary>
        private bool userCanAddDetectRoi;

        /// <summary>
        /// The rows created per mode, each tagged with its region Id. SelectLayoutRoiItem scans
        /// them to toggle the select glyph, and RemoveCanvasToolRoiData looks a row up here to take
        /// it out.
        /// </summary>
        private Dictionary<CanvasToolMode, List<LayoutControlItem>> _layoutControlItems = new Dictionary<CanvasToolMode, List<LayoutControlItem>>();

        private Dictionary<string, ImageComboBoxEdit> _roiImageComboBoxEditors = new Dictionary<string, ImageComboBoxEdit>();

        /// <summary>
        /// Filled by each Subcribe call and handed back as a whole to UnSubscribe when the handle
        /// is destroyed.
        /// </summary>
        private List<EventSubscribeResponse> _eventSubcribes = new List<EventSubscribeResponse>();

        private const int LayoutRoiItemCheckedImageIndex = 4;

        private const int LayoutRoiItemNotCheckedImageIndex = -1;

        private CanvasConnectedAreaRoiEdit _connectedAreaRoiEditModal;

        private CanvasPolyRoiEdit _polyRoiEditModal;

        private CanvasRoiEdit _roiEditModal;

        /// <summary>
        /// The row combo whose shape was changed while its redraw is in progress. The draw-finished
        /// handler and the draw-cancel handler read it and clear it when they end.
        /// </summary>
        private ImageComboBoxEdit _currentChangedEditor;

        /// <summary>
        /// Set when a detect region is added or removed through the dynamic tool. HideModal uses it
        /// to decide whether to send the refresh notification, then clears it.
        /// </summary>
        private bool _isChangeDetectRois;

        /// <summary>
        /// AlgorithmTool and AttachedToControl are assigned before InitializeComponent, so they are
        /// already set when the later setup reads them.
        /// </summary>
        public CanvasRoiManager(IAlgorithmTool algorithmTool, Control attachedToControl = null)
        {
            AlgorithmTool = algorithmTool;
            AttachedToControl = attachedToControl;
            InitializeComponent();
            // Under the designer, setup stops here. This keeps the designer from subscribing to
            // events or reading a tool that may be null.
            if (GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null ||
                (LicenseManager.UsageMode == LicenseUsageMode.Designtime))
            {
                //如果是控件设计模式，则返回
                return;
            }

            InitMyComponent();
        }

        private void InitMyComponent()
        {
            this.btnOK.Click += btnOK_Click;
            this.btnCancel.Click += btnCancel_Click;

            // These three handlers deliver drawing results and cancellations from the canvas back
            // to this panel. Their subscriptions are collected in _eventSubcribes so
            // OnHandleDestroyed can remove them.
            EventNotificationCenter.Subcribe<RoiToolDrawFinishedEventNotificationData>(OnRoiToolDrawFinishedHandler, ref _eventSubcribes);
            EventNotificationCenter.Subcribe<CanvasRoiPropertiesChangeEventNotificationData>(OnCanvasRoiPropertiesChangeHandler, ref _eventSubcribes);
            EventNotificationCenter.Subcribe<RoiToolDrawCancelEventNotificationData>(OnCanvasOverlayAfterCancelHandler, ref _eventSubcribes);

            _defaultRoiTypeImageComboBoxListItem = new List<ImageComboBoxItem>();
            _defaultRoiTypeImageComboBoxListItem.AddRange(new ImageComboBoxItem[] {
                new ImageComboBoxItem("抓线", CanvasToolType.LineGrasp.ToString(), 5),
                new ImageComboBoxItem("抓点", CanvasToolType.PointGrasp.ToString(), 4),
                new ImageComboBoxItem("抓圆", CanvasToolType.CircleGrasp.ToString(), 1),
                new ImageComboBoxItem("矩形", CanvasToolType.Rectangle.ToString(), 0),
                new ImageComboBoxItem("矩形遮罩", CanvasToolType.RectangleMask.ToString(), 0),
                new ImageComboBoxItem("旋转矩形", CanvasToolType.RotatedRectangle.ToString(), 8),
                new ImageComboBoxItem("圆", CanvasToolType.Circle.ToString(), 1),
                new ImageComboBoxItem("椭圆", CanvasToolType.Ellipse.ToString(), 6),
                new ImageComboBoxItem("扇区", CanvasToolType.Sector.ToString(), 2),
                new ImageComboBoxItem("圆环", CanvasToolType.Ring.ToString(), 7),
                new ImageComboBoxItem("多边形", CanvasToolType.Polygon.ToString(), 3),
                new ImageComboBoxItem("点", CanvasToolType.Point.ToString(), 4),
                new ImageComboBoxItem("线", CanvasToolType.Line.ToString(), 5),
            });

            _roiTypeImageComboBoxListItem = new List<ImageComboBoxItem>();
            _roiTypeImageComboBoxListItem.AddRange(new ImageComboBoxItem[] {
                new ImageComboBoxItem("矩形", CanvasToolType.Rectangle.ToString(), 0),
                new ImageComboBoxItem("旋转矩形", CanvasToolType.RotatedRectangle.ToString(), 8),
                new ImageComboBoxItem("圆", CanvasToolType.Circle.ToString(), 1),
                new ImageComboBoxItem("椭圆", CanvasToolType.Ellipse.ToString(), 6),
                new ImageComboBoxItem("扇区", CanvasToolType.Sector.ToString(), 2),
                new ImageComboBoxItem("圆环", CanvasToolType.Ring.ToString(), 7),
                new ImageComboBoxItem("多边形", CanvasToolType.Polygon.ToString(), 3),
                new ImageComboBoxItem("连通区域", CanvasToolType.ConnectedArea.ToString(), 3),
            });

            // The three edit panels are created hidden and undocked as children of panlMain.
            // CmbRoiList_ButtonClick shows the one that matches the region's shape.
            _connectedAreaRoiEditModal = new CanvasConnectedAreaRoiEdit(AlgorithmTool)
            {
                Visible = false,
                Dock = DockStyle.None,
                Size = new Size(200, 200)
            };

            _polyRoiEditModal = new CanvasPolyRoiEdit(AlgorithmTool)
            {
                Visible = false,
                Dock = DockStyle.None,
                Size = new Size(200, 200)
            };

            _roiEditModal = new CanvasRoiEdit(AlgorithmTool)
            {
                Visible = false,
                Dock = DockStyle.None,
                Size = new Size(200, 200)
            };

            panlMain.Controls.Add(_connectedAreaRoiEditModal);
            panlMain.Controls.Add(_polyRoiEditModal);
            panlMain.Controls.Add(_roiEditModal);

            // The mask add toolbar stays hidden unless the tool is an AbstractAlgorithmCanvasTool
            // that reports SupportMaskRoi. Only in that case does it get the shape items and
            // images.
            layoutControlItemShieldTool.Visibility = LayoutVisibility.Never;
            if (AlgorithmTool is AbstractAlgorithmCanvasTool algorithmCanvasTool &&
                algorithmCanvasTool.SupportMaskRoi)
            {
                layoutControlItemShieldTool.Visibility = LayoutVisibility.Always;
                this.cmbAddShieldRoi.Properties.Items.AddRange(this._roiTypeImageComboBoxListItem);
                this.cmbAddShieldRoi.Properties.SmallImages = this.imageRoiCollection;
                // DropDownRows equals the item count, which is 8 for this list, so every shape
                // shows without scrolling.
                this.cmbAddShieldRoi.Properties.DropDownRows = _roiTypeImageComboBoxListItem.Count;
            }

            // The detect add toolbar is shown only for tools whose detect regions can be added and
            // removed at run time.
            layoutControlItemDetectTool.Visibility = LayoutVisibility.Never;
            this.userCanAddDetectRoi = AlgorithmTool is IDynamicCanvasToolInfo;
            if (userCanAddDetectRoi)
            {
                layoutControlItemDetectTool.Visibility = LayoutVisibility.Always;
                this.cmbAddDetectRoi.Properties.Items.AddRange(this._roiTypeImageComboBoxListItem);
                this.cmbAddDetectRoi.Properties.SmallImages = this.imageRoiCollection;
                this.cmbAddDetectRoi.Properties.DropDownRows = _roiTypeImageComboBoxListItem.Count;
            }

            InitRoiFormControls();
        }

        /// <summary>
        /// Rebuilds all three row groups from the tool's current regions and retakes the
        /// _canvasTools snapshot. After a second call, Cancel restores to the state at that call
        /// and not to the first one. It does nothing when the tool lacks ICanvasToolRequired.
        /// </summary>
        public void InitRoiFormControls()
        {
            if (!(AlgorithmTool is ICanvasToolRequired canvasAlgorithmTool))
                return;

            // Taken before any change, so btnCancel_Click can work out which detect regions were
            // added or removed and put the old list back.
            _canvasTools = canvasAlgorithmTool.CanvasTools.SerializingClone();

            userCanChangeDetectRoi = canvasAlgorithmTool.CanChangeRoi;

            var canvasToolInfos = new List<CanvasToolInfo>();
            // Only regions with IsActived set get a row. Inactive ones remain in CanvasTools and
            // in the snapshot but do not appear in the UI.
            foreach (var canvasTool in canvasAlgorithmTool.CanvasTools)
            {
                if (canvasTool.IsActived)
                {
                    canvasToolInfos.Add(canvasTool);
                }
            }
            //添加检测ROI条件
            this.layoutGroupDetectRoi.BeginUpdate();
            // Clear empties the group, and the per-mode list in _layoutControlItems is replaced as
            // well. Repeated calls therefore rebuild the rows instead of adding duplicates.
            this.layoutGroupDetectRoi.Clear();
            int detectRoiCount = 1;
            // When detect regions may not be changed, the combo gets the read-only list and is
            // itself read-only, so it can still show types such as LineGrasp that are not in the
            // selectable list.
            var cmbTypeDataSource = userCanChangeDetectRoi ? _roiTypeImageComboBoxListItem : _defaultRoiTypeImageComboBoxListItem;
            this._layoutControlItems[CanvasToolMode.RectangleForDetect] = new List<LayoutControlItem>();
            foreach (var roiInfo in canvasToolInfos.Where(x => x.RoiMode == CanvasToolMode.RectangleForDetect))
            {
                // Buttons appear in tag order. Select is always present, edit only when changes
                // are allowed, and delete only when the tool can add and remove detect regions.
                List<string> levelButtonTags = new List<string> { "select" };
                if (userCanChangeDetectRoi)
                {
                    levelButtonTags.Add("edit");
                }
                if (userCanAddDetectRoi)
                {
                    levelButtonTags.Add("delete");
                }

                var layoutControlItem = CreateLayoutControlItem(detectRoiCount, roiInfo, cmbTypeDataSource, !userCanChangeDetectRoi, levelButtonTags.ToArray());
                this.layoutGroupDetectRoi.AddItem(layoutControlItem);
                this._layoutControlItems[CanvasToolMode.RectangleForDetect].Add(layoutControlItem);
                detectRoiCount++;
            }
            this.layoutGroupDetectRoi.EndUpdate();

            //添加搜索ROI条件
            this.layoutGroupSearchRoi.BeginUpdate();
            this.layoutGroupSearchRoi.Clear();
            int searchRoiCount = 1;
            this._layoutControlItems[CanvasToolMode.RectangleForSearch] = new List<LayoutControlItem>();
            foreach (var roiInfo in canvasToolInfos.Where(x => x.RoiMode == CanvasToolMode.RectangleForSearch))
            {
                // Search rows are always read-only with select and edit buttons. They can be
                // inspected and edited but not redrawn as another shape or deleted.
                var levelButtonTags = new string[] { "select", "edit" };
                var layoutControlItem = CreateLayoutControlItem(searchRoiCount, roiInfo, _defaultRoiTypeImageComboBoxListItem, isReadOnly: true, buttonTags: levelButtonTags);
                this.layoutGroupSearchRoi.AddItem(layoutControlItem);
                this._layoutControlItems[CanvasToolMode.RectangleForSearch].Add(layoutControlItem);
                searchRoiCount++;
            }
            this.layoutGroupSearchRoi.EndUpdate();

            //添加屏蔽区域ROI条件
            this.layoutGroupShieldRoi.BeginUpdate();
            this.layoutGroupShieldRoi.Clear();
            int shieldRoiCount = 1;
            this._layoutControlItems[CanvasToolMode.RectangleForMask] = new List<LayoutControlItem>();
            foreach (var roiInfo in canvasToolInfos.Where(x => x.RoiMode == CanvasToolMode.RectangleForMask))
            {
                // Mask rows are fully editable, with the selectable shape list and all three
                // buttons.
                var levelButtonTags = new string[] { "select", "edit", "delete" };
                var layoutControlItem = CreateLayoutControlItem(shieldRoiCount, roiInfo, _roiTypeImageComboBoxListItem, buttonTags: levelButtonTags);
                this.layoutGroupShieldRoi.AddItem(layoutControlItem);
                this._layoutControlItems[CanvasToolMode.RectangleForMask].Add(layoutControlItem);
                shieldRoiCount++;
            }
            this.layoutGroupShieldRoi.EndUpdate();
        }

        /// <summary>
        /// Builds one row: a shape combo inside a layout item. The combo's Tag holds the
        /// CanvasToolInfo, which the combo handlers read. The layout item's Tag holds the Id, which
        /// SelectLayoutRoiItem and RemoveCanvasToolRoiData compare against. Both names embed the
        /// Id.
        /// </summary>
        private LayoutControlItem CreateLayoutControlItem(int roiIndex, CanvasToolInfo canvasToolInfo, List<ImageComboBoxItem> roiEditBoxItems, bool isReadOnly = false, params string[] buttonTags)
        {
            string roiName = GetCanvasToolModeName(canvasToolInfo, roiIndex);

            ImageComboBoxEdit cmbRoi = new ImageComboBoxEdit();
            cmbRoi.Location = new System.Drawing.Point(99, 39);
            cmbRoi.Name = "cmbRoiEditor_" + canvasToolInfo.Id;
            cmbRoi.Properties.AutoHeight = false;
            cmbRoi.Properties.SmallImages = this.imageRoiCollection;
            cmbRoi.Properties.Items.AddRange(roiEditBoxItems);
            cmbRoi.Properties.DropDownRows = roiEditBoxItems.Count;
            // A read-only combo cannot raise a shape change, so CmbRoiList_SelectedIndexChanged is
            // reached only from editable rows.
            cmbRoi.Properties.ReadOnly = isReadOnly;
            cmbRoi.StyleController = this.layoutControlRoiContainer;
            cmbRoi.Tag = canvasToolInfo;
            // The initial value is assigned before the SelectedIndexChanged handler is attached,
            // so filling the row does not start a drawing.
            cmbRoi.EditValue = canvasToolInfo.CanvasToolType.ToString();
            cmbRoi.Properties.Buttons.AddRange(CreateEditorButton(buttonTags));

            cmbRoi.SelectedIndexChanged += CmbRoiList_SelectedIndexChanged;
            cmbRoi.ButtonClick += CmbRoiList_ButtonClick;

            LayoutControlItem layoutControlItem = new LayoutControlItem()
            {
                Control = cmbRoi,
                MaxSize = new Size(0, 35),
                MinSize = new Size(0, 35),
                Name = "layoutControlItemRoi_" + canvasToolInfo.Id,
                SizeConstraintsType = SizeConstraintsType.Custom,
                CustomizationFormText = roiName,
                Text = roiName,
                OptionsToolTip = { ToolTip = roiName + " " + canvasToolInfo.Name, ToolTipIconType = DevExpress.Utils.ToolTipIconType.Information, },
                TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize,
                TextSize = new Size(80, 14),
                TextToControlDistance = 5,
                Tag = canvasToolInfo.Id,//主键Id存入Tag方便编辑修改
                ImageIndex = LayoutRoiItemNotCheckedImageIndex
            };
            return layoutControlItem;
        }

        /// <summary>
        /// Detect and search rows are labelled with the region's DisplayName. Mask and result rows
        /// are labelled with a fixed word plus the index, so the index passed in matters only for
        /// them; for example, index 3 on a mask row gives the mask label followed by 3.
        /// </summary>
        private string GetCanvasToolModeName(CanvasToolInfo canvasTool, int index)
        {
            string roiName = canvasTool.RoiData.DisplayName;
            switch (canvasTool.RoiMode)
            {
                case CanvasToolMode.RectangleForMask:
                    roiName = $"屏蔽区域{index}";
                    break;
                case CanvasToolMode.RectangleForResult:
                    roiName = $"结果区域{index}";
                    break;
            }
            return roiName;
        }

        /// <summary>
        /// Turns tags into glyph buttons in the given order. Tags other than edit, delete and
        /// select are skipped, and a null array gives no buttons. The tag string is stored on each
        /// button as its Tag, and that is what CmbRoiList_ButtonClick and SelectLayoutRoiItem match
        /// on.
        /// </summary>
        private DevExpress.XtraEditors.Controls.EditorButton[] CreateEditorButton(params string[] editorTags)
        {
            List<DevExpress.XtraEditors.Controls.EditorButton> editorButtons = new List<DevExpress.XtraEditors.Controls.EditorButton>();
            foreach (var tag in editorTags ?? new string[0])
            {
                switch (tag)
                {
                    case "edit":
                        editorButtons.Add(new DevExpress.XtraEditors.Controls.EditorButton(
                            DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph,
                            string.Empty, 26, true, true, false, DevExpress.Utils.HorzAlignment.Far, EVSFormLib.Properties.Resources.edit_24_24, DevExpress.Utils.KeyShortcut.Empty, null,
                            "编辑ROI", "edit"));
                        break;

                    case "delete":
                        editorButtons.Add(new DevExpress.XtraEditors.Controls.EditorButton(
                            DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph,
                            string.Empty, 26, true, true, false, DevExpress.Utils.HorzAlignment.Far, EVSFormLib.Properties.Resources.delete_24_24, DevExpress.Utils.KeyShortcut.Empty, null,
                            "删除ROI", "delete"));
                        break;

                    case "select":
                        editorButtons.Add(new DevExpress.XtraEditors.Controls.EditorButton(
                            DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph,
                            string.Empty, -1, true, true, true, DevExpress.Utils.HorzAlignment.Far, EVSFormLib.Properties.Resources.nocheck_24, DevExpress.Utils.KeyShortcut.Empty, null,
                            "选中ROI", "select"));
                        break;

                    default:
                        break;
                }
            }

            return editorButtons.ToArray();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Removes every subscription so the notification center stops calling into this control
        /// once it is gone, and releases two of the edit panels.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            EventNotificationCenter.UnSubscribe(_eventSubcribes.ToArray());

            this.btnOK.Click -= btnOK_Click;
            this.btnCancel.Click -= btnCancel_Click;

            _polyRoiEditModal?.Dispose();
            _roiEditModal?.Dispose();
            base.OnHandleDestroyed(e);
        }

        #region  ========================ROI编辑器事件========================

        /// <summary>
        /// Handles the row buttons by their tag. Edit opens the panel for the region's shape and
        /// then marks the row as selected. Delete removes the region and its row. Select only marks
        /// the row and announces the region. Buttons without a tag, such as the drop-down arrow,
        /// are ignored.
        /// </summary>
        private void CmbRoiList_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (e.Button.Tag == null)
                return;

            if (!(sender is ImageComboBoxEdit cmbReader))
                return;

            string type = e.Button.Tag.ToString();
            CanvasToolInfo canvasToolInfo = cmbReader.Tag as CanvasToolInfo;
            if (canvasToolInfo == null)
                return;

            if (type.Equals("edit"))
            {
                // Connected-area regions need the image to regrow their polygon, polygons use the
                // point-grid panel, and every other shape uses the general panel.
                if (canvasToolInfo.CanvasToolType == CanvasToolType.ConnectedArea)
                {
                    _connectedAreaRoiEditModal.InitData(canvasToolInfo, Image);
                    _connectedAreaRoiEditModal.ShowModal();
                }
                else if (canvasToolInfo.CanvasToolType == CanvasToolType.Polygon)
                {
                    _polyRoiEditModal.InitGridData(canvasToolInfo);
                    _polyRoiEditModal.ShowModal();
                }
                else
                {
                    _roiEditModal.InitRoiConditionControls(canvasToolInfo);
                    _roiEditModal.ShowModal();
                }

                // The row is marked and the region is announced right after the panel is opened,
                // so the canvas can show the region that is being edited.
                SelectLayoutRoiItem(canvasToolInfo.Id);
                EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData() { CanvasToolInfo = canvasToolInfo });
            }
            else if (type == "delete")
            {
                RemoveCanvasToolRoiData(canvasToolInfo.Id);
            }
            else if (type == "select")
            {
                SelectLayoutRoiItem(canvasToolInfo.Id);
                EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData() { CanvasToolInfo = canvasToolInfo });
            }
        }

        /// <summary>
        /// Runs when the user picks another shape on an existing row, and starts a redraw of that
        /// region. The fresh info copies the old Id so that SaveCanvasToolRoiData replaces the
        /// entry at the same index instead of adding a new region.
        /// </summary>
        private void CmbRoiList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!(sender is ImageComboBoxEdit cmbReader))
                return;

            if (!(cmbReader.Tag is CanvasToolInfo canvasToolInfo))
                return;

            // A value that does not parse as a CanvasToolType stops the redraw before anything is
            // published.
            if (!Enum.TryParse(cmbReader.EditValue.ToString(), out CanvasToolType canvasToolType))
            {
                return;
            }

            CanvasToolInfo newCanvasToolInfo = CreateRoiToolInfos(canvasToolType, canvasToolInfo.RoiMode);
            newCanvasToolInfo.Id = canvasToolInfo.Id;

            // Remembered so that the finish handler can store the new info on this combo, and the
            // cancel handler can set the combo back to its old shape.
            _currentChangedEditor = cmbReader;
            SetDrawingOverlayVisible(true);
            EventNotificationCenter.Publish(new RoiToolDrawBeginEventNotificationData() { AlgorithmTool = AlgorithmTool, NewToolInfo = newCanvasToolInfo });
        }

        /// <summary>
        /// Shared by both add toolbars. The combo's Tag, set in the designer, is parsed as the mode
        /// of the new region, and the chosen item's value is parsed as its shape. If either does
        /// not parse, nothing is drawn.
        /// </summary>
        private void CmbAddRoi_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!(sender is ImageComboBoxEdit cmbReader) ||
                !(cmbReader.SelectedItem is ImageComboBoxItem comboBoxItem))
                return;

            if (!Enum.TryParse(cmbReader.Tag?.ToString(), out CanvasToolMode canvasToolMode))
                return;

            if (!Enum.TryParse(comboBoxItem.Value?.ToString(), out CanvasToolType canvasToolType))
                return;

            // The new info is published without an Id copied from an existing region, so on finish
            // it does not match any entry and is added as a new region with a new row.
            CanvasToolInfo canvasToolInfo = CreateRoiToolInfos(canvasToolType, canvasToolMode);

            SetDrawingOverlayVisible(true);
            EventNotificationCenter.Publish(new RoiToolDrawBeginEventNotificationData() { AlgorithmTool = AlgorithmTool, NewToolInfo = canvasToolInfo });

            // Resetting the selection lets the same shape be picked again next time. The handler
            // raised by this reset returns early because SelectedItem is then null.
            cmbReader.SelectedIndex = -1;
        }

        #endregion ========================ROI编辑器事件========================

        #region  ========================ROI工具栏按钮事件========================

        /// <summary>
        /// CheckIsOnDraw returns false, so OK always goes on to hide the panel. Changes were
        /// already written into CanvasTools as each drawing finished.
        /// </summary>
        public void btnOK_Click(object sender, EventArgs e)
        {
            if (CheckIsOnDraw())
                return;

            HideModal();
        }

        /// <summary>
        /// Undoes the session against the snapshot. For example, with snapshot detect Ids {A,B} and
        /// current {A,C}, C is removed and B is re-added through the dynamic tool, and then the
        /// whole list is replaced by the snapshot. The rows themselves are not rebuilt here.
        /// </summary>
        public void btnCancel_Click(object sender, EventArgs e)
        {
            if (CheckIsOnDraw())
                return;

            //恢复修改内容
            if (AlgorithmTool is ICanvasToolRequired canvasAlgorithmTool)
            {
                if (AlgorithmTool is IDynamicCanvasToolInfo dynamicCanvasTool)
                {
                    // Each query is turned into a list first, so the dynamic tool calls cannot
                    // change the sequence while it is being enumerated.
                    foreach (var added in canvasAlgorithmTool.CanvasTools.Where(x => x.RoiMode == CanvasToolMode.RectangleForDetect && !_canvasTools.Any(y => y.Id == x.Id)).ToList())
                        dynamicCanvasTool.RemoveCanvasToolInfo(added);
                    foreach (var removed in _canvasTools.Where(x => x.RoiMode == CanvasToolMode.RectangleForDetect && !canvasAlgorithmTool.CanvasTools.Any(y => y.Id == x.Id)).ToList())
                        dynamicCanvasTool.AddCanvasToolInfo(removed);
                }
                canvasAlgorithmTool.CanvasTools.Clear();
                canvasAlgorithmTool.CanvasTools.AddRange(_canvasTools);
            }
            // The panel is hidden after the restore. HideModal also sends the pending
            // detect-region refresh.
            HideModal();
            // Published without a region, so listeners get a change notice that names no
            // particular region.
            EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData { });
        }


        #endregion ========================ROI工具栏按钮事件========================

        #region  ========================订阅消息========================

        /// <summary>
        /// Keeps the row checkmarks in step with the region selected on the canvas. A null region
        /// clears every checkmark.
        /// </summary>
        private void OnCanvasRoiPropertiesChangeHandler(CanvasRoiPropertiesChangeEventNotificationData eventData)
        {
            if (!this.IsHandleCreated)
                return;

            var currentRoiId = eventData.CanvasToolInfo?.Id;
            SelectLayoutRoiItem(currentRoiId);
        }

        private void OnRoiToolSelectedHandler(RoiToolSelectedEventNotificationData eventData)
        {
            if (!this.IsHandleCreated)
                return;
        }

        /// <summary>
        /// The canvas drawing was abandoned, so the changed row combo is set back to the shape
        /// stored in its Tag. The handler is detached during the change so that setting the value
        /// does not start another redraw.
        /// </summary>
        private void OnCanvasOverlayAfterCancelHandler(RoiToolDrawCancelEventNotificationData eventData)
        {
            if (_currentChangedEditor != null)
            {
                if (_currentChangedEditor.Tag is CanvasToolInfo canvasToolInfo)
                {
                    _currentChangedEditor.SelectedIndexChanged -= CmbRoiList_SelectedIndexChanged;
                    _currentChangedEditor.EditValue = canvasToolInfo.CanvasToolType.ToString();
                    _currentChangedEditor.SelectedIndexChanged += CmbRoiList_SelectedIndexChanged;
                    _currentChangedEditor = null;
                }
            }
        }

        /// <summary>
        /// Receives a finished drawing. It turns a connected-area seed into a polygon, stores the
        /// info on the row being redrawn, saves it into the tool, and checks its row. The finally
        /// block hides the drawing overlay in every case, including the early return and errors,
        /// which are reported through MessageCenter.
        /// </summary>
        private void OnRoiToolDrawFinishedHandler(RoiToolDrawFinishedEventNotificationData eventData)
        {
            try
            {
                if (!this.IsHandleCreated)
                    return;

                CanvasToolInfo canvasRoiData = eventData.CanvasToolInfo;

                //特殊处理魔棒工具抓取出来的多边形后处理边缘避免ROI太紧边框抓线不到
                if (canvasRoiData.CanvasToolType == CanvasToolType.ConnectedArea)
                {
                    // The drawn location is the seed point of the connected area. It is truncated
                    // to whole pixels before being passed to the magic-stick call.
                    var p = canvasRoiData.RoiData.Location;
                    Point location = new Point((int)p.X, (int)p.Y);
                    var connectParams = canvasRoiData.ConnectedAreaParams;
                    EVSArithmCaller.EVSArithm.Instance.createPolyByMagicStick(Image, location, connectParams.GrayTolerance, 0, false, connectParams.PointsInterval, connectParams.MergeError, out Point[] polyPoints);
                    polyPoints = EVSArithmCaller.EVSArithm.Instance.removePolyVerts(polyPoints, connectParams.MergeError);
                    PointF[] resultPoly = new PointF[] { };
                    // If no vertices are found, the region keeps an empty point array.
                    if (polyPoints.Length > 0)
                    {
                        resultPoly = polyPoints.Select(x => new PointF(x.X, x.Y)).ToArray();
                        // A non-zero offset grows the polygon about the centre of its bounding
                        // box. For example, points (10,20), (30,20) and (30,60) give the centre
                        // (20,40).
                        if (connectParams.Offset != 0)
                        {
                            float minX = resultPoly.Min(x => x.X);
                            float maxX = resultPoly.Max(x => x.X);
                            float minY = resultPoly.Min(x => x.Y);
                            float maxY = resultPoly.Max(x => x.Y);
                            EVSArithmCaller.EVSArithm.Instance.expandPoly(resultPoly, new PointF((minX + maxX) / 2, (minY + maxY) / 2), connectParams.Offset);
                        }
                    }

                    (canvasRoiData.RoiData as EVSCore.GraspRoi.SetPolygonRoi).Points = resultPoly;
                    // The parameters are rebuilt with the truncated seed location, so a later edit
                    // starts from the same point that produced this polygon.
                    canvasRoiData.ConnectedAreaParams = new ConnectedAreaParams(location, connectParams.GrayTolerance, connectParams.PointsInterval, connectParams.MergeError, connectParams.Offset);
                }

                // Only set during a redraw of an existing row. The combo then takes the new info
                // as its Tag, so later button clicks act on the saved region and not the old one.
                if (_currentChangedEditor != null)
                {
                    _currentChangedEditor.EditValue = canvasRoiData.CanvasToolType.ToString();
                    _currentChangedEditor.Tag = canvasRoiData;
                    _currentChangedEditor = null;
                }

                //保存绘制数据到canvas工具中
                SaveCanvasToolRoiData(canvasRoiData);

                // Runs after saving, so a newly added row already exists in _layoutControlItems
                // and receives the checkmark.
                SelectLayoutRoiItem(canvasRoiData.Id);
            }
            catch (Exception e)
            {
                MessageCenter.Instance.Error("绘制ROI出错：" + e.Message);
            }
            finally
            {
                SetDrawingOverlayVisible(false);
            }
        }

        /// <summary>
        /// Sets the checked glyph on the select button of the row whose Tag equals roiId and the
        /// unchecked glyph on every other row, across all modes. A null or blank id clears them
        /// all.
        /// </summary>
        private void SelectLayoutRoiItem(string roiId)
        {
            foreach (var control in _layoutControlItems.SelectMany(x => x.Value))
            {
                var roiIsCurrentSelected = !string.IsNullOrWhiteSpace(roiId) && control.Tag.ToString() == roiId;

                if (control.Control is ImageComboBoxEdit comboBoxEdit)
                {
                    var editButton = comboBoxEdit.Properties.Buttons.Cast<EditorButton>().FirstOrDefault(x => x.Tag?.ToString() == "select");
                    if (editButton != null)
                    {
                        editButton.Image = roiIsCurrentSelected ? EVSFormLib.Properties.Resources.check_24 : EVSFormLib.Properties.Resources.nocheck_24;
                    }
                }
            }
        }

        /// <summary>
        /// 设置取canvas工具绘制状态的显示隐藏
        /// </summary>
        /// <param name="visible"></param>
        private void SetDrawingOverlayVisible(bool visible)
        {
            // Published to every listener together with the owning tool, so the canvas can tell
            // which tool's drawing overlay should be shown or hidden.
            EventNotificationCenter.Publish(new RoiToolDrawOverlayVisibleChangedEventNotificationData() { AlgorithmTool = AlgorithmTool, Visible = visible });
        }

        #endregion ========================订阅消息========================

        #region  ========================私有方法========================

        /// <summary>
        /// Gives the mode word used in a new region's default display name. Modes that are not
        /// listed fall back to the detect word.
        /// </summary>
        private string GetRoiModeName(CanvasToolMode roiMode)
        {
            string roiModeName = "检测";
            switch (roiMode)
            {
                case CanvasToolMode.RectangleForDetect:
                    roiModeName = "检测";
                    break;

                case CanvasToolMode.RectangleForMask:
                    roiModeName = "屏蔽";
                    break;

                case CanvasToolMode.RectangleForSearch:
                    roiModeName = "搜索";
                    break;

                case CanvasToolMode.RectangleForResult:
                    roiModeName = "检测结果";
                    break;

                default:
                    break;
            }
            return roiModeName;
        }

        /// <summary>
        /// 创建图像采集工具ROI初始化数据
        /// </summary>
        /// <param name="canvasToolType"></param>
        /// <returns></returns>
        private CanvasToolInfo CreateRoiToolInfos(CanvasToolType canvasToolType, CanvasToolMode roiMode)
        {
            // Builds an empty region of the given shape and mode, with a display name made of the
            // shape word, the mode word and a region word. It sets no Id. Rotated rectangles share
            // the rectangle data type. Shapes without a case, such as the grasp, point and line
            // types, give null.
            CanvasToolInfo canvasToolInfo = null;
            var roiModeName = GetRoiModeName(roiMode);
            switch (canvasToolType)
            {
                case CanvasToolType.Rectangle:
                    canvasToolInfo = new CanvasToolInfo
                    {
                        CanvasToolType = CanvasToolType.Rectangle,
                        RoiData = new EVSCore.GraspRoi.SetRectRoi() { DisplayName = "矩形" + roiModeName + "区域" },
                        RoiMode = roiMode
                    };
                    break;

                case CanvasToolType.RotatedRectangle:
                    canvasToolInfo = new CanvasToolInfo
                    {
                        CanvasToolType = CanvasToolType.RotatedRectangle,
                        RoiData = new EVSCore.GraspRoi.SetRectRoi() { DisplayName = "旋转矩形" + roiModeName + "区域" },
                        RoiMode = roiMode
                    };
                    break;

                case CanvasToolType.Circle:
                    canvasToolInfo = new CanvasToolInfo
                    {
                        CanvasToolType = CanvasToolType.Circle,
                        RoiData = new EVSCore.GraspRoi.SetCircleRoi() { DisplayName = "圆形" + roiModeName + "区域" },
                        RoiMode = roiMode
                    };
                    break;

                case CanvasToolType.Ellipse:
                    canvasToolInfo = new CanvasToolInfo
                    {
                        CanvasToolType = CanvasToolType.Ellipse,
                        RoiData = new EVSCore.GraspRoi.SetEllipseRoi() { DisplayName = "椭圆形" + roiModeName + "区域" },
                        RoiMode = roiMode
                    };
                    break;

                case CanvasToolType.Polygon:
                    canvasToolInfo = new CanvasToolInfo
                    {
                        CanvasToolType = CanvasToolType.Polygon,
                        RoiData = new EVSCore.GraspRoi.SetPolygonRoi() { DisplayName = "多边形" + roiModeName + "区域" },
                        RoiMode = roiMode
                    };
                    break;

                case CanvasToolType.Sector:
                    canvasToolInfo = new CanvasToolInfo
                    {
                        CanvasToolType = CanvasToolType.Sector,
                        RoiData = new EVSCore.GraspRoi.SetSectorRoi() { DisplayName = "扇形" + roiModeName + "区域" },
                        RoiMode = roiMode
                    };
                    break;

                case CanvasToolType.Ring:
                    canvasToolInfo = new CanvasToolInfo
                    {
                        CanvasToolType = CanvasToolType.Ring,
                        RoiData = new EVSCore.GraspRoi.SetRingRoi() { DisplayName = "圆环" + roiModeName + "区域" },
                        RoiMode = roiMode
                    };
                    break;

                case CanvasToolType.ConnectedArea:
                    canvasToolInfo = new CanvasToolInfo
                    {
                        CanvasToolType = CanvasToolType.ConnectedArea,
                        RoiData = new EVSCore.GraspRoi.SetPolygonRoi() { DisplayName = "连通" + roiModeName + "区域" },
                        RoiMode = roiMode,
                        ConnectedAreaParams = new ConnectedAreaParams()
                    };
                    break;

                default:
                    break;
            }
            return canvasToolInfo;
        }

        private bool CheckIsOnDraw()
        {
            // Returns false, so OK and Cancel never stop here.
            return false;
        }

        /// <summary>
        /// 保存Canvas工具绘制出的ROI数据到算法工具
        /// </summary>
        /// <param name="canvasRoiData"></param>
        private void SaveCanvasToolRoiData(CanvasToolInfo canvasRoiData)
        {
            // Matches on Id. A match is replaced in place, which is how redraws of existing rows
            // are saved. No match means a new region.
            bool isNewRoi = false;
            int index = CanvasAlgorithmTool.CanvasTools.FindIndex(x => x.Id == canvasRoiData.Id);
            if (index >= 0)
            {
                CanvasAlgorithmTool.CanvasTools[index] = canvasRoiData;
            }
            else
            {
                // New detect regions on a dynamic tool go through AddCanvasToolInfo rather than a
                // direct list add, and the flag makes HideModal send the refresh later.
                if (canvasRoiData.RoiMode == CanvasToolMode.RectangleForDetect &&
                    this.AlgorithmTool is IDynamicCanvasToolInfo dynamicCanvasTool)
                {
                    dynamicCanvasTool.AddCanvasToolInfo(canvasRoiData);

                    _isChangeDetectRois = true;
                }
                else
                {
                    CanvasAlgorithmTool.CanvasTools.Add(canvasRoiData);
                }

                isNewRoi = true;
            }

            // Only new regions need a row. Replaced regions already have one, and their combo Tag
            // was updated by the finish handler.
            if (isNewRoi)
            {
                //添加布局控件参数界面
                AddCanvasToolRoiLayoutControlItem(canvasRoiData);
            }
        }

        /// <summary>
        /// 移除Canvas工具绘制出的ROI
        /// </summary>
        /// <param name="canvasToolId"></param>
        private bool RemoveCanvasToolRoiData(string canvasToolId)
        {
            // Returns false and leaves the UI unchanged when the Id is not in CanvasTools.
            var roiData = CanvasAlgorithmTool.CanvasTools.FirstOrDefault(x => x.Id == canvasToolId);
            if (roiData == null)
                return false;

            bool isSuccess = false;
            if (roiData.RoiMode == CanvasToolMode.RectangleForDetect &&
                this.AlgorithmTool is IDynamicCanvasToolInfo dynamicCanvasTool)
            {
                // The flag takes the removal result, so a failed removal does not trigger a
                // refresh.
                _isChangeDetectRois = isSuccess = dynamicCanvasTool.RemoveCanvasToolInfo(roiData);
            }
            else
            {
                isSuccess = CanvasAlgorithmTool.CanvasTools.Remove(roiData);
            }

            if (isSuccess)
            {
                //移除ROI检测条件的UI布局组件
                var controlItem = _layoutControlItems[roiData.RoiMode].FirstOrDefault(x => x.Tag?.ToString() == canvasToolId);
                if (controlItem != null)
                {
                    _layoutControlItems[roiData.RoiMode].Remove(controlItem);
                    //移除layoutControlRoiContainer中相应的控件
                    layoutControlRoiContainer.SuspendLayout();
                    DevLayoutControlRemoveItem.RemoveLayoutItem(layoutControlRoiContainer, controlItem);
                    layoutControlRoiContainer.ResumeLayout(false);
                }

                // After a delete, the last remaining region of any mode becomes the selected one
                // and is announced. If none remains, the checkmarks are left as they are.
                var lastRoiData = CanvasAlgorithmTool.CanvasTools.LastOrDefault();
                if (lastRoiData != null)
                {
                    SelectLayoutRoiItem(lastRoiData.Id);
                    EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData() { CanvasToolInfo = lastRoiData });
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 在界面添加 Canvas工具绘制出的ROI对应的布局控件
        /// </summary>
        /// <param name="canvasToolInfo"></param>
        private bool AddCanvasToolRoiLayoutControlItem(CanvasToolInfo canvasToolInfo)
        {
            // Adds the row for a newly saved region, using the same list, read-only and button
            // rules as InitRoiFormControls. Regions of other modes, such as search, get no row,
            // and the method always returns true.
            if (canvasToolInfo.RoiMode == CanvasToolMode.RectangleForDetect)
            {
                var cmbTypeDataSource = userCanChangeDetectRoi ? _roiTypeImageComboBoxListItem : _defaultRoiTypeImageComboBoxListItem;
                List<string> levelButtonTags = new List<string> { "select" };
                if (userCanChangeDetectRoi)
                {
                    levelButtonTags.Add("edit");
                }
                if (userCanAddDetectRoi)
                {
                    levelButtonTags.Add("delete");
                }

                // The detect index does not reach the label, because detect rows are named from
                // DisplayName.
                var layoutControlItem = CreateLayoutControlItem(this.layoutGroupDetectRoi.Items.Count, canvasToolInfo, cmbTypeDataSource, !userCanChangeDetectRoi, levelButtonTags.ToArray());
                this.layoutGroupDetectRoi.BeginUpdate();
                this.layoutGroupDetectRoi.AddItem(layoutControlItem);
                this._layoutControlItems[CanvasToolMode.RectangleForDetect].Add(layoutControlItem);
                this.layoutGroupDetectRoi.EndUpdate();
            }
            else if (canvasToolInfo.RoiMode == CanvasToolMode.RectangleForMask)
            {
                var levelButtonTags = new string[] { "select", "edit", "delete" };
                // Count plus one numbers the new mask row after the existing ones; with two mask
                // rows it is labelled 3.
                var layoutControlItem = CreateLayoutControlItem(this.layoutGroupShieldRoi.Items.Count + 1, canvasToolInfo, _roiTypeImageComboBoxListItem, buttonTags: levelButtonTags);
                this.layoutGroupShieldRoi.BeginUpdate();
                this.layoutGroupShieldRoi.AddItem(layoutControlItem);
                this._layoutControlItems[CanvasToolMode.RectangleForMask].Add(layoutControlItem);
                this.layoutGroupShieldRoi.EndUpdate();
            }
            return true;
        }

        public void ShowModal()
        {
            this.BringToFront();
            this.Visible = true;
            // Docking to fill makes the panel cover its parent while it is in front.
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Hides the panel and undocks it. When detect regions were added or removed, it sends one
        /// refresh and clears the flag, so the next hide sends none unless more changes happen.
        /// </summary>
        public void HideModal()
        {
            this.SendToBack();
            this.Visible = false;
            this.Dock = DockStyle.None;

            if (_isChangeDetectRois)
            {
                _isChangeDetectRois = false;
                //刷新ROI
                EventNotificationCenter.Send(new ToolInputConditionRefreshEventNotificationData() { RoiIndex = 0 /*通用标识识*/ });
            }
        }

        private void CanvasRoiManager_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape goes through the Cancel button, so it follows the same restore path as
            // clicking Cancel.
            if (e.KeyCode == Keys.Escape)
            {
                btnCancel.PerformClick();
            }
        }

        #endregion ========================私有方法========================

        /// <summary>
        /// 确认弹出的窗口设置
        /// </summary>
        /// <returns></returns>
        public bool ConfirmPopupUI()
        {
            // The edit panels are checked in a fixed order, and OK is applied only to the first
            // visible one. True means an open panel was confirmed. False means none was open.
            if (_connectedAreaRoiEditModal.Visible)
            {
                _connectedAreaRoiEditModal.BtnOK_Click(null, EventArgs.Empty);
                return true;
            }
            else if (_polyRoiEditModal.Visible)
            {
                _polyRoiEditModal.BtnOK_Click(null, EventArgs.Empty);
                return true;
            }
            else if (_roiEditModal.Visible)
            {
                _roiEditModal.BtnOK_Click(null, EventArgs.Empty);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 取消/关闭弹出的窗口设置
        /// </summary>
        /// <returns></returns>
        public bool CancelPopupUI()
        {
            // Mirrors ConfirmPopupUI but cancels the first visible edit panel. False means none
            // was open.
            if (_connectedAreaRoiEditModal.Visible)
            {
                _connectedAreaRoiEditModal.BtnCancel_Click(null, EventArgs.Empty);
                return true;
            }
            else if (_polyRoiEditModal.Visible)
            {
                _polyRoiEditModal.BtnCancel_Click(null, EventArgs.Empty);
                return true;
            }
            else if (_roiEditModal.Visible)
            {
                _roiEditModal.BtnCancel_Click(null, EventArgs.Empty);
                return true;
            }

            return false;
        }
    }
}
