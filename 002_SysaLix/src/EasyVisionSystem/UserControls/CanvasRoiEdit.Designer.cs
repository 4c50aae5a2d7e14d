using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Notification;
using SysaLix.EasyVisionSystem.Notification;
using SysaLix.EVSLib.Message;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SysaLix.EVSCore.Common.Property;

namespace SysaLix.EasyVisionSystem.UserControls
{
    public class CanvasRoiEdit : DevExpress.XtraEditors.XtraUserControl
    {
        private IRoiData _clonedRoiData;//用于算法ROI属性修改取消后的状态恢复
        public IAlgorithmTool AlgorithmTool { get; set; }
        public CanvasToolInfo RoiDataInfo { get; set; }
        private Dictionary<string, DevExpress.XtraEditors.BaseEdit> _roiPropertyEditors = new Dictionary<string, DevExpress.XtraEditors.BaseEdit>();
        private List<EventSubscribeResponse> _eventSubcribes = new List<EventSubscribeResponse>();
        public CanvasRoiEdit(IAlgorithmTool algorithmTool)
        {
            AlgorithmTool = algorithmTool;
            InitializeComponent();

            if (this.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null
                || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }
            InitMyComponent();
        }

        private void InitMyComponent()
        {
            //订阅事件
            EventNotificationCenter.Subcribe<CanvasRoiPropertiesChangeEventNotificationData>(OnCanvasRoiPropertiesChangedHandler, ref _eventSubcribes, true);

            //注册控件事件
            this.btnPreview.Click += BtnPreview_Click;
            this.btnOK.Click += BtnOK_Click;
            this.btnCancel.Click += BtnCancel_Click;
        }

        //当控件被销毁是
        protected override void OnHandleDestroyed(EventArgs e)
        {
            //取消订阅
            EventNotificationCenter.UnSubscribe(_eventSubcribes.ToArray());

            //取消注册控件事件
            this.btnPreview.Click -= BtnPreview_Click;
            this.btnOK.Click -= BtnOK_Click;
            this.btnCancel.Click -= BtnCancel_Click;

            base.OnHandleDestroyed(e);
        }
        private void OnCanvasRoiPropertiesChangedHandler(CanvasRoiPropertiesChangeEventNotificationData eventData)
        {
            if (!this.IsHandleCreated || !this.Visible) return;
            var canvasToolInfo = eventData.CanvasToolInfo;
            if (canvasToolInfo?.RoiData == null) return;
            if (canvasToolInfo.Id != RoiDataInfo.Id) return;
            var roiDataProperties = canvasToolInfo.RoiData.GetType().GetProperties();

            foreach (var roiDataProperty in roiDataProperties)
            {
                var roiPropertyEditorName = roiDataProperty.Name;
                if (_roiPropertyEditors.ContainsKey(roiPropertyEditorName))
                {
                    _roiPropertyEditors[roiPropertyEditorName].EditValue = roiDataProperty.GetValue(canvasToolInfo.RoiData);
                }
            }
        }

        #region ROI属性
        private InputProperty[] GetRoiProperties(IRoiData roiData, string roiId)
        {
            switch (roiData)
            {
                case GraspLineRoi _:
                case GraspPointRoi _:
                case GraspRectRoi _:
                case SetRectRoi rectRoi:
                    return new InputProperty[]
                    {
                        new InputProperty(){Code = "Width",Group = roiId,Name = "矩形宽" ,ValueType = PropertyValueType.Float,Description = "用于显示矩形宽",DefaultValue = 50f, IsRoiProperty = true, RoiPropertyName = "Width"},
                        new InputProperty(){Code = "Height",Group = roiId,Name = "矩形高" ,ValueType = PropertyValueType.Float,Description = "用于显示矩形高",DefaultValue = 50f,IsRoiProperty = true, RoiPropertyName = "Height" },
                        new InputProperty(){Code = "CenterX",Name = "中心点X" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示矩形中心点X坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterX"},
                        new InputProperty(){Code = "CenterY",Name = "中心点Y" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示矩形中心点Y坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterY"},
                        new InputProperty(){Code = "Angle",Name = "旋转角度" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示矩形旋转角度",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "Angle"},
                    };
                case SetCircleRoi circleRoi:
                    return new InputProperty[]
                    {
                        new InputProperty(){Code = "Radius",Name = "圆半径" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示圆半径",DefaultValue = 50f ,IsRoiProperty = true, RoiPropertyName = "Radius"},
                        new InputProperty(){Code = "CenterX",Name = "圆心X" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示圆心X坐标",DefaultValue = 0f ,IsRoiProperty = true, RoiPropertyName = "CenterX"},
                        new InputProperty(){Code = "CenterY",Name = "圆心Y" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示圆心Y坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterY"},
                    };
                case SetEllipseRoi ellipseRoi:
                    return new InputProperty[]
                    {
                        new InputProperty(){Code = "Radius1",Name = "半径1" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示椭圆宽",DefaultValue = 50f ,IsRoiProperty = true, RoiPropertyName = "Radius1"},
                        new InputProperty(){Code = "Radius2",Name = "半径2" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示椭圆高",DefaultValue = 50f,IsRoiProperty = true, RoiPropertyName = "Radius2" },
                        new InputProperty(){Code = "CenterX",Name = "中心点X" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示椭圆点X坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterX"},
                        new InputProperty(){Code = "CenterY",Name = "中心点Y" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示椭圆点Y坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterY"},
                        new InputProperty(){Code = "Angle",Name = "旋转角度" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示椭圆旋转角度",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "Angle"},
                    };
                case SetSectorRoi sectorRoi:
                    return new InputProperty[]
                    {
                        new InputProperty(){Code = "CenterX",Name = "中心点X" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示扇区点X坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterX"},
                        new InputProperty(){Code = "CenterY",Name = "中心点Y" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示扇区点Y坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterY"},
                        new InputProperty(){Code = "OuterRadius",Name = "外半径" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示扇区外半径",DefaultValue = 100f ,IsRoiProperty = true, RoiPropertyName = "OuterRadius"},
                        new InputProperty(){Code = "InnerRadius",Name = "内半径" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示扇区内半径",DefaultValue = 50f,IsRoiProperty = true, RoiPropertyName = "InnerRadius"},
                        new InputProperty(){Code = "StartAngle",Name = "开始角度" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示扇区开始角度",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "StartAngle"},
                        new InputProperty(){Code = "EndAngle",Name = "结束角度" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示扇区结束角度",DefaultValue = 90f,IsRoiProperty = true, RoiPropertyName = "EndAngle"},
                    };
                case SetRingRoi ringRoi:
                    return new InputProperty[]
                    {
                        new InputProperty(){Code = "InnerRadius",Name = "内圆半径" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示内圆半径",DefaultValue = 50f,IsRoiProperty = true, RoiPropertyName = "InnerRadius"},
                        new InputProperty(){Code = "OuterRadius",Name = "外圆半径" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示外圆半径",DefaultValue = 100f,IsRoiProperty = true, RoiPropertyName ="OuterRadius"},
                        new InputProperty(){Code = "CenterX",Name = "圆心X" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示圆心X坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterX"},
                        new InputProperty(){Code = "CenterY",Name = "圆心Y" ,Group = roiId,ValueType = PropertyValueType.Float,Description = "用于显示圆心Y坐标",DefaultValue = 0f,IsRoiProperty = true, RoiPropertyName = "CenterY"}                   };
                default:
                    return new InputProperty[0];
            }
        }

        private object GetRoiDataValue(InputProperty prop, IRoiData roiData)
        {
            try
            {
                var propInfo = roiData.GetType().GetProperty(prop.RoiPropertyName);
                if (propInfo == null)
                {
                    return prop.DefaultValue;
                }

                object value = propInfo.GetValue(roiData, null);
                if (value == null)
                {
                    return prop.DefaultValue;
                }

                // 根据输入属性类型转换类型
                switch (prop.ValueType)
                {
                    case PropertyValueType.Int:
                        return int.Parse(value.ToString());
                    case PropertyValueType.Double:
                        return double.Parse(value.ToString());
                    case PropertyValueType.Bool:
                        return bool.Parse(value.ToString());
                    case PropertyValueType.Float:
                        return float.Parse(value.ToString());
                    default:
                        return value.ToString();
                }
            }
            catch
            {
                return prop.DefaultValue;
            }
        }

        private bool SetRoiDataValue(string name, object value, IRoiData roiData)
        {
            try
            {
                var propInfo = roiData.GetType().GetProperty(name);
                if (propInfo == null)
                {
                    return false;
                }

                object convertedValue = Convert.ChangeType(value, propInfo.PropertyType);
                propInfo.SetValue(roiData, convertedValue, null);

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
        #region 初始化ROI条件输入控件


        public void InitRoiConditionControls(CanvasToolInfo canvasToolInfo)
        {
            if (canvasToolInfo?.RoiData == null) return;
            RoiDataInfo = canvasToolInfo;
            _clonedRoiData = RoiDataInfo.RoiData.SerializingClone();
            this.layoutRoiControl.SuspendLayout();
            this.layoutRoiControlGroup.BeginUpdate();
            this.layoutRoiControlGroup.Clear();
            _roiPropertyEditors.Clear();
            var conditionProperties = new List<InputProperty>();
            var roiProperties = GetRoiProperties(RoiDataInfo.RoiData, canvasToolInfo.Id);
            conditionProperties.AddRange(roiProperties);

            if (conditionProperties.Count == 0)
            {
                this.layoutRoiControlGroup.EndUpdate();
                this.layoutRoiControl.ResumeLayout(false);
                return;
            }

            //分组条件
            foreach (var conditionProperty in conditionProperties.GroupBy(x => x.Group).OrderBy(o =>o.Key))
            {
                var groupControl = layoutRoiControlGroup;

                var groupCode = conditionProperty.Key;
                if (!string.IsNullOrWhiteSpace(groupCode))
                {
                    groupControl = layoutRoiControlGroup.AddGroup(RoiDataInfo.RoiData.DisplayName);
                    groupControl.ExpandButtonVisible = true;
                    groupControl.Tag = groupCode;
                }

                foreach (var groupProperty in conditionProperty)
                {
                    CreateToolConditionEditorControl(groupControl,
                        groupProperty.RoiPropertyName,
                        groupProperty.Name,
                        groupProperty.ValueType,
                        GetRoiDataValue(groupProperty, RoiDataInfo.RoiData));
                }

                var lineSplitItem = new DevExpress.XtraLayout.SimpleSeparator()
                {
                    Name = $"simpleSeparator{conditionProperty.Key}",
                    Text = $"{conditionProperty.Key}ROI属性条件分割线",
                    Tag = conditionProperty.Key,
                };
                layoutRoiControlGroup.Add(lineSplitItem);
            }
            this.layoutRoiControlGroup.EndUpdate();
            this.layoutRoiControl.ResumeLayout(false);
        }

        private DevExpress.XtraLayout.LayoutControlItem CreateToolConditionEditorControl(DevExpress.XtraLayout.LayoutControlGroup groupControl, string code, string name, PropertyValueType type, object value)
        {
            DevExpress.XtraEditors.BaseEdit editorControl;
            switch (type)
            {
                case PropertyValueType.Int:
                    editorControl = new DevExpress.XtraEditors.SpinEdit() { Properties = { IsFloatValue = false, Increment = 1, MinValue = 0 } };
                    break;
                case PropertyValueType.Float:
                case PropertyValueType.Double:
                    editorControl = new DevExpress.XtraEditors.TextEdit() { Properties = { Mask = { EditMask = "f4", MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric } } };
                    break;
                case PropertyValueType.Bool:
                    editorControl = new DevExpress.XtraEditors.ToggleSwitch() { Properties = { OnText = "是", OffText = "否" } };
                    break;
                default:
                    editorControl = new DevExpress.XtraEditors.TextEdit();
                    break;
            }

            editorControl.EditValue = value;
            editorControl.Properties.AutoHeight = false;
            editorControl.Tag = code;
            editorControl.StyleController = layoutRoiControl;
            editorControl.EditValueChanged += EditorControl_EditValueChanged;

            var layoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem.Control = editorControl;
            layoutControlItem.CustomizationFormText = editorControl.Name;
            layoutControlItem.Location = new Point(0, 0);
            layoutControlItem.MaxSize = new Size(0, 40);
            layoutControlItem.MinSize = new Size(100, 40);
            layoutControlItem.Tag = code;
            layoutControlItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 0, 5);
            layoutControlItem.Text = name;
            layoutControlItem.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            layoutControlItem.TextSize = new Size(100, 15);
            layoutControlItem.TextToControlDistance = 20;

            groupControl.Add(layoutControlItem);
            {
                _roiPropertyEditors.Add(code, editorControl);
            }
            return layoutControlItem;
        }

        private void EditorControl_EditValueChanged(object sender, EventArgs e)
        {
            if (!(sender is DevExpress.XtraEditors.BaseEdit editor))
                return;

            var editorValue = editor.EditValue;
            var editorName = editor.Name;
            var editorTag = editor.Tag.ToString();

            if (_roiPropertyEditors.ContainsKey(editorTag))
            {
                //修改ROI属性
                if (SetRoiDataValue(editorTag, editorValue, RoiDataInfo.RoiData))
                {
                    //更新ROI属性值成功,发布ROI属性值改变事件,更新画布的ROI
                    EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData()
                    {
                        CanvasToolInfo = RoiDataInfo
                    });
                }
                else
                {
                    MessageCenter.Instance.Error("更新ROI属性值失败!");
                }
            }
        }
        #endregion
        private void BtnPreview_Click(object sender, EventArgs e)
        {

        }

        public void BtnOK_Click(object sender, EventArgs e)
        {
            //隐藏控件
            HideModal();

        }

        public void BtnCancel_Click(object sender, EventArgs e)
        {
            //隐藏控件
            HideModal();

            //还原算法工具ROI数据
            if (AlgorithmTool is ICanvasToolRequired toolRequired)
            {
                var selectRoi = toolRequired.CanvasTools.Find(x => x.Id == RoiDataInfo.Id);
                if (selectRoi != null)
                {
                    selectRoi.RoiData = _clonedRoiData;
                }
            }

            //发布ROI属性值改变事件,更新画布的ROI
            EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData()
            {
                CanvasToolInfo = RoiDataInfo
            });
        }
        #region 编辑器界面控制

        public void ShowModal()
        {
            this.BringToFront();
            this.Visible = true;
            this.Dock = DockStyle.Fill;
        }

        public void HideModal()
        {
            this.SendToBack();
            this.Visible = false;
            this.Dock = DockStyle.None;
        }
        #endregion

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CanvasRoiEdit));
            this.smallIcoList = new DevExpress.Utils.ImageCollection(this.components);
            this.pnlMain = new DevExpress.XtraEditors.PanelControl();
            this.layoutRoiControl = new DevExpress.XtraLayout.LayoutControl();
            this.layoutRoiControlGroup = new DevExpress.XtraLayout.LayoutControlGroup();
            this.pnlBottomButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnPreview = new DevExpress.XtraEditors.SimpleButton();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.pnlTopTitle = new DevExpress.XtraEditors.PanelControl();
            this.labSearchRoiTitle = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.smallIcoList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlMain)).BeginInit();
            this.pnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutRoiControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutRoiControlGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).BeginInit();
            this.pnlBottomButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTopTitle)).BeginInit();
            this.pnlTopTitle.SuspendLayout();
            this.SuspendLayout();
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
            // pnlMain
            // 
            this.pnlMain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.pnlMain.Controls.Add(this.layoutRoiControl);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(5, 43);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new System.Windows.Forms.Padding(5);
            this.pnlMain.Size = new System.Drawing.Size(325, 340);
            this.pnlMain.TabIndex = 22;
            // 
            // layoutRoiControl
            // 
            this.layoutRoiControl.AllowCustomization = false;
            this.layoutRoiControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutRoiControl.Location = new System.Drawing.Point(7, 7);
            this.layoutRoiControl.Name = "layoutRoiControl";
            this.layoutRoiControl.Root = this.layoutRoiControlGroup;
            this.layoutRoiControl.Size = new System.Drawing.Size(311, 326);
            this.layoutRoiControl.TabIndex = 0;
            this.layoutRoiControl.Text = "layoutControl1";
            // 
            // layoutRoiControlGroup
            // 
            this.layoutRoiControlGroup.CustomizationFormText = "layoutRoiControlGroup";
            this.layoutRoiControlGroup.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutRoiControlGroup.GroupBordersVisible = false;
            this.layoutRoiControlGroup.Name = "layoutRoiControlGroup";
            this.layoutRoiControlGroup.Size = new System.Drawing.Size(311, 326);
            this.layoutRoiControlGroup.TextVisible = false;
            // 
            // pnlBottomButtons
            // 
            this.pnlBottomButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.pnlBottomButtons.Controls.Add(this.btnPreview);
            this.pnlBottomButtons.Controls.Add(this.btnOK);
            this.pnlBottomButtons.Controls.Add(this.btnCancel);
            this.pnlBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomButtons.Location = new System.Drawing.Point(5, 383);
            this.pnlBottomButtons.Name = "pnlBottomButtons";
            this.pnlBottomButtons.Padding = new System.Windows.Forms.Padding(5);
            this.pnlBottomButtons.Size = new System.Drawing.Size(325, 43);
            this.pnlBottomButtons.TabIndex = 24;
            // 
            // btnPreview
            // 
            this.btnPreview.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnPreview.ImageOptions.ImageIndex = 4;
            this.btnPreview.ImageOptions.ImageList = this.smallIcoList;
            this.btnPreview.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnPreview.Location = new System.Drawing.Point(7, 7);
            this.btnPreview.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(72, 29);
            this.btnPreview.TabIndex = 6;
            this.btnPreview.Text = "预览";
            this.btnPreview.Visible = false;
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
            this.btnOK.ImageOptions.ImageList = this.smallIcoList;
            this.btnOK.Location = new System.Drawing.Point(165, 7);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(73, 29);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "确定";
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Location = new System.Drawing.Point(238, 7);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 29);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            // 
            // pnlTopTitle
            // 
            this.pnlTopTitle.Controls.Add(this.labSearchRoiTitle);
            this.pnlTopTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTopTitle.Location = new System.Drawing.Point(5, 5);
            this.pnlTopTitle.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTopTitle.Name = "pnlTopTitle";
            this.pnlTopTitle.Size = new System.Drawing.Size(325, 38);
            this.pnlTopTitle.TabIndex = 25;
            // 
            // labSearchRoiTitle
            // 
            this.labSearchRoiTitle.Appearance.BackColor = System.Drawing.Color.Brown;
            this.labSearchRoiTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labSearchRoiTitle.Appearance.ForeColor = System.Drawing.Color.White;
            this.labSearchRoiTitle.Appearance.Options.UseBackColor = true;
            this.labSearchRoiTitle.Appearance.Options.UseFont = true;
            this.labSearchRoiTitle.Appearance.Options.UseForeColor = true;
            this.labSearchRoiTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labSearchRoiTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labSearchRoiTitle.Location = new System.Drawing.Point(2, 2);
            this.labSearchRoiTitle.Margin = new System.Windows.Forms.Padding(0);
            this.labSearchRoiTitle.Name = "labSearchRoiTitle";
            this.labSearchRoiTitle.Padding = new System.Windows.Forms.Padding(10, 5, 5, 5);
            this.labSearchRoiTitle.Size = new System.Drawing.Size(321, 33);
            this.labSearchRoiTitle.TabIndex = 0;
            this.labSearchRoiTitle.Text = "ROI属性设置";
            // 
            // CanvasRoiEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlTopTitle);
            this.Controls.Add(this.pnlBottomButtons);
            this.Name = "CanvasRoiEdit";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(335, 431);
            ((System.ComponentModel.ISupportInitialize)(this.smallIcoList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlMain)).EndInit();
            this.pnlMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutRoiControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutRoiControlGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).EndInit();
            this.pnlBottomButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlTopTitle)).EndInit();
            this.pnlTopTitle.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.ComponentModel.IContainer components;
        private DevExpress.Utils.ImageCollection smallIcoList;
        private DevExpress.XtraEditors.PanelControl pnlMain;
        private DevExpress.XtraEditors.PanelControl pnlBottomButtons;
        private DevExpress.XtraEditors.SimpleButton btnPreview;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.PanelControl pnlTopTitle;
        private DevExpress.XtraEditors.LabelControl labSearchRoiTitle;
        private DevExpress.XtraLayout.LayoutControl layoutRoiControl;
        private DevExpress.XtraLayout.LayoutControlGroup layoutRoiControlGroup;
    }
}
