/*
 * Builds the editing controls for one algorithm tool, reacts to notifications from the canvas and
 * the event center, and runs a single detection on the current image. Reference images from the
 * current project's flow for CCDIndex become 80x60 thumbnails in an image list, paired with a list
 * box whose selection follows the tool's DetectionReferenceImageCode. Output-condition editors are
 * placed in layout groups and stored in _algorithmToolOutPutValueEditors under keys of the form
 * "Code#Part", so other handlers can find them by key. Each editor is chosen by value type and is
 * read-only when no change handler is passed. BtnRunDetect_Click fetches the source image, sets
 * the pixel length, runs the tool, refreshes the editors and then shows OK/NG and the timings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraSplashScreen;
using SysaLix.EasyVisionSystem.Notification;
using SysaLix.EasyVisionSystem.UserControls;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib;
using SysaLix.EVSLib.Common;
using static SysaLix.EVSLib.Common.SystemEnums;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;

namespace SysaLix.EasyVisionSystem
{
    public partial class FrmEditAlgorithmTool : RibbonForm
    {
        #region 渲染编辑器控件

        /// <summary>
        /// 渲染基者图像控件
        /// </summary>
        private void RenderCcdBaseImageControls()
        {
            // 处理列表
            baseImagesList.Images.Clear();
            // The list box and the image list are cleared together, so the indexes the list box
            // stores always refer to thumbnails from this pass.
            registerImageListBox.Items.Clear();
            // Reference images are visited in the order of the flow's ReferenceImages dictionary
            // values, and that order becomes the list order.
            foreach (var referenceImage in ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex).ReferenceImages.Values)
            {
                Image imageThumbnailNail = null;
                // A 3D image is kept only if its BitmapImage is 16bpp grayscale. A 2D image must
                // pass Is8Or24Bitmap. Any other image is skipped and never gets a thumbnail or a
                // list entry.
                if (referenceImage.Is3DImage)
                {
                    if (referenceImage.BitmapImage.PixelFormat != PixelFormat.Format16bppGrayScale)
                    {
                        continue;
                    }
                    else
                    {
                        // The format is checked on BitmapImage, but the thumbnail is taken from
                        // DisplayImage. GetThumbnailImage needs an abort callback and a data
                        // pointer; here they are a lambda that always returns false and
                        // IntPtr.Zero.
                        imageThumbnailNail = referenceImage.DisplayImage.GetThumbnailImage(80, 60, () => false, IntPtr.Zero);
                    }
                }
                else if (!referenceImage.BitmapImage.Is8Or24Bitmap())
                {
                    continue;
                }
                else
                {
                    imageThumbnailNail = referenceImage.DisplayImage.GetThumbnailImage(80, 60, () => false, IntPtr.Zero);
                }
                if (imageThumbnailNail != null)
                {
                    // The thumbnail is stored under the image's Code as its key, so the next line
                    // can find its index by that key.
                    baseImagesList.Images.Add(imageThumbnailNail, referenceImage.Code);
                    // Keys.IndexOf returns the first matching key. If two reference images share a
                    // Code, both list entries point at the first thumbnail.
                    var imageIndex = baseImagesList.Images.Keys.IndexOf(referenceImage.Code);
                    // The list item's value is the image Code, which is what the selection step
                    // below and the reference-code lookup compare against.
                    registerImageListBox.Items.Add(referenceImage.Code, imageIndex);
                }
            }
            // When no image passed the format checks, the selection is left untouched.
            if (registerImageListBox.Items.Count > 0)
            {
                // With no reference code saved on the tool, nothing is selected. Otherwise the
                // item whose value equals the saved code is selected.
                if (string.IsNullOrWhiteSpace(AlgorithmTool.DetectionReferenceImageCode))
                {
                    registerImageListBox.SelectedIndex = -1;
                }
                else
                {
                    var key = AlgorithmTool.DetectionReferenceImageCode;
                    registerImageListBox.SelectedIndex = registerImageListBox.Items.IndexOf(key);
                }
            }
        }

        /// <summary>
        /// 设置项目选中状态
        /// </summary>
        private void SetGalleryItemChecked()
        {
            // Each gallery item's Tag picks which tool state its check mark shows. A null Tag
            // becomes 0 and falls to default, so that item's check state is left as it is. Tags
            // must be convertible by Convert.ToInt32.
            foreach (var galleryItem in galleryExcuteBars.Gallery.GetAllItems())
            {
                var tag = Convert.ToInt32(galleryItem.Tag ?? 0);
                switch (tag)
                {
                    case 1:    // 修改ROI
                        // The ROI item is checked only when the tool implements
                        // ICanvasToolRequired and reports CanChangeRoi. Tools without the
                        // interface always show it unchecked.
                        galleryItem.Checked = AlgorithmTool is ICanvasToolRequired ctr && ctr.CanChangeRoi;
                        break;
                    case 2:    // 拾取点颜色
                        galleryItem.Checked = AlgorithmTool.ColorPickUpInfo != null;
                        break;
                    case 3:    // 图像预处理
                        // The preprocessing item is checked as soon as at least one preprocessor
                        // is configured.
                        galleryItem.Checked = AlgorithmTool.Preprocessors.GetPreprocessors().Count > 0;
                        break;
                    default:
                        break;
                }
            }
            // Repaints the gallery so the check states set above become visible.
            galleryExcuteBars.Refresh();
        }

        /// <summary>
        /// 创建输出条件参数控件
        /// </summary>
        private void CreateOutputConditionEditorControl(LayoutControlGroup groupControl,
            OutputPropertyValue outputProperty)
        {
            // 检测条件执行前，需要先设置标准值，获取标准值的方式是算法检测条件执行后，拷贝修改后的输出条件值
            // 实现的方式可以是通过按钮方式获取，这里我们把执行检测条件理解成点击条件检测按钮执行的操作
            // 因此在初始化类型时，应该先拷贝输出属性对象的值
            if (outputProperty.StandValue == null)
            {
                // The value is seeded only while StandValue is null, so a standard value already
                // stored on the property is kept when the editors are rebuilt.
                outputProperty.StandValue = outputProperty.Value;
            }

            var baseProp = outputProperty.Property;

            // 判定条件，根据规则判定是否OK，实现方式如下：
            // 1. 判验值（通过ValueType属性值区分是具体的值类型还是百分比类型），确定判定条件的基准值（输出属性的StandValue属性）
            // 2. 对比判定条件（输出属性的HighLimit、LowerLimit属性）是否满足要求
            // 3. 如果满足，则属性的Flag属性是True，否则是False
            // 4. 然后根据Flag值确定Judge判定条件属性的值
            // 5. 存储一个判定结果的属性，用于在检测结果表格显示
            // 判断是否判定条件
            // 如果是判定条件，则添加一个条件，用于设置判定时候的上限和下限属性值
            // 具体的行位置居中显示，其中添加的输出控件会自动添加到标签指定的位置，而且使用toolItem对象添加不会影响标签中添加控件的直接引用
            // 上限（判定条件的上限值）
            if (baseProp.IsJudgeCondition)
            {
                // Every editor key is the property code plus a "#Part" suffix. The dictionary is
                // written through its indexer, so rebuilding replaces the old entry under the same
                // key instead of throwing.
                var highCode = $"{baseProp.Code}#HighLimit";
                // Passing OutputItemEditor_EditValueChanged makes this editor writable. Passing
                // canClear true adds a delete button when the value type produces a spin editor.
                var ctrl = CreateToolConditionEditorControl(groupControl, highCode, "上限", null, baseProp.ValueType,
                    outputProperty.HighLimit, null, null, OutputItemEditor_EditValueChanged, true);
                // Overrides the helper's 125-pixel label width so the short condition labels line
                // up in a narrow column.
                ctrl.TextSize = new Size(60, 15);
                _algorithmToolOutPutValueEditors[highCode] = (BaseEdit)ctrl.Control;
            }
            // 值（通常是用来显示的值）
            var valueCode = $"{baseProp.Code}#Value";
            // No change handler is passed, so the helper makes the detection value read-only. It
            // displays the tool's output and cannot edit it.
            var valueCtrl = CreateToolConditionEditorControl(groupControl, valueCode, "检测值", null, baseProp.ValueType,
                outputProperty.Value, null, null);
            valueCtrl.TextSize = new Size(60, 15);
            _algorithmToolOutPutValueEditors[valueCode] = (BaseEdit)valueCtrl.Control;
            // 标准值（具体的判定值）
            if (baseProp.IsJudgeCondition)
            {
                var standCode = $"{baseProp.Code}#StandValue";
                // The standard-value box is inserted to the left of the detection-value item, so
                // the two share a row. The resulting order is upper limit, standard next to value,
                // lower limit, compensation.
                var stendCtrl = CreateOutputConditionStandEditorControl(groupControl, valueCtrl, standCode, "标准值", outputProperty.StandValue);
                _algorithmToolOutPutValueEditors[standCode] = (BaseEdit)stendCtrl.Control;
            }
            // 下限（判定条件的下限值）
            if (baseProp.IsJudgeCondition)
            {
                // Same shape as the upper limit: editable, clearable for spin types, and keyed
                // "Code#LowerLimit".
                var lowerCode = $"{baseProp.Code}#LowerLimit";
                var ctrl = CreateToolConditionEditorControl(groupControl, lowerCode, "下限", null, baseProp.ValueType,
                    outputProperty.LowerLimit, null, null, OutputItemEditor_EditValueChanged, true);
                ctrl.TextSize = new Size(60, 15);
                _algorithmToolOutPutValueEditors[lowerCode] = (BaseEdit)ctrl.Control;
            }
            // 补偿值（设置补偿后的值）
            if (baseProp.IsJudgeCondition)
            {
                // The compensation editor exists only for judge conditions, as do the limits and
                // the standard value. A plain output gets just the read-only value.
                var compensationValueCode = $"{baseProp.Code}#CompensationValue";
                var ctrl = CreateToolConditionEditorControl(groupControl, compensationValueCode, "补偿", null, baseProp.ValueType,
                    outputProperty.CompensationValue, null, null, OutputItemEditor_EditValueChanged, true);
                ctrl.TextSize = new Size(60, 15);
                _algorithmToolOutPutValueEditors[compensationValueCode] = (BaseEdit)ctrl.Control;
            }
        }

        /// <summary>
        /// 创建输出条件标准参数控件
        /// </summary>
        /// <param name="groupControl"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private LayoutControlItem CreateOutputConditionStandEditorControl(LayoutControlGroup groupControl,
            LayoutControlItem baseControl, string code, string name, object value)
        {
            // 文本框
            var edit = new TextEdit
            {
                EditValue = value,
                Tag = code,
                ToolTip = "标准值(通过基准图像检测获取)",
                Properties =
                {
                    Appearance =
                    {
                        Font = new Font("Tahoma", 9, FontStyle.Bold),
                    },
                    AutoHeight = false,
                    ReadOnly = true,
                },
                Enabled = true,
            };
            // 绑定值变动事件
            edit.EditValueChanged += EditorStandControl_EditValueChanged;
            // 添加容器
            var ctrl = new LayoutControlItem()
            {
                Control = edit,
                CustomizationFormText = edit.Name,
                Location = new Point(0, 0),
                SizeConstraintsType = SizeConstraintsType.Custom,
                Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 0, 5),
                Text = name,
                TextVisible = false,
                TextToControlDistance = 0,
            };
            // 添加到 控制项 集合中
            groupControl.AddItem(ctrl, baseControl, InsertType.Left);
            // Size limits are applied after AddItem, which fixes the box at 100x40 so the insert
            // does not stretch it.
            ctrl.MaxSize = new Size(100, 40);
            ctrl.MinSize = new Size(100, 40);
            return ctrl;
        }

        /// <summary>
        /// 输出标记属性百分比控件
        /// </summary>
        /// <param name="groupControl"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private LayoutControlItem CreateOutputConditionEditorPercentControl(LayoutControlGroup groupControl,
            LayoutControlItem baseControl, string code, string name, object value)
        {
            // 文本框
            var edit = new TextEdit
            {
                EditValue = value,
                Tag = code,
                AutoSize = false,
                Properties =
                {
                    AutoHeight=false,
                    MaxLength = 6,
                    Mask=
                    {
                        EditMask="p2",
                        MaskType = MaskType.Numeric,
                        UseMaskAsDisplayFormat = true
                    },
                }
            };
            // 绑定值变动事件
            edit.EditValueChanged += EditorPercentControl_EditValueChanged;
            // 添加容器
            var ctrl = new LayoutControlItem()
            {
                Control = edit,
                CustomizationFormText = edit.Name,
                Location = new Point(0, 0),
                SizeConstraintsType = SizeConstraintsType.Custom,
                Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 0, 5),
                Text = name,
                TextVisible = false,
                TextToControlDistance = 0,
                TextAlignMode = TextAlignModeItem.CustomSize,
                TextSize = new Size(60, 15),
            };
            // 添加到 控制项 集合中
            groupControl.AddItem(ctrl, baseControl, InsertType.Left);
            // Width may shrink to 60 but not grow beyond 100. The "p2" numeric mask shows the
            // value as a percentage with two decimals, and MaxLength 6 limits typed input.
            ctrl.MaxSize = new Size(100, 40);
            ctrl.MinSize = new Size(60, 40);
            return ctrl;
        }

        /// <summary>
        /// 创建工具输出条件编辑器控件
        /// </summary>
        /// <param name="groupControl"></param>
        /// <param name="propertyType"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private LayoutControlItem CreateToolConditionEditorControl(LayoutControlGroup groupControl,
            string code, string name, string description,
            PropertyValueType type, object value, object minValue = null, object maxValue = null,
            EventHandler editorValueChangedEvent = null,
            bool canClear = false,
            params EnumItem[] enums)
        {
            // The editor type follows the property's value type. Any type not listed below gets a
            // plain TextEdit.
            BaseEdit edit;
            switch (type)
            {
                case PropertyValueType.Int:
                    // Integer values use whole steps of 1 and refuse an empty value.
                    edit = new SpinEdit
                    {
                        Properties =
                        {
                            AllowNullInput = DefaultBoolean.False,
                            IsFloatValue = false,
                            Increment = 1,
                        }
                    };
                    break;
                case PropertyValueType.Float:
                // Percent shares the float editor, so it is edited as a three-decimal number with
                // a step of 0.001, not with a percent mask.
                case PropertyValueType.Percent:
                    edit = new SpinEdit()
                    {
                        Properties =
                        {
                            Mask =
                            {
                                EditMask = "f3",
                                MaskType = MaskType.Numeric,
                            },
                            AllowNullInput = DefaultBoolean.False,
                            IsFloatValue = true,
                            Increment = new decimal(0.001),
                        }
                    };
                    break;
                case PropertyValueType.Boolean:
                    // Boolean values use a toggle with "是"/"否" texts in place of a spin or text
                    // box.
                    edit = new ToggleSwitch
                    {
                        Properties =
                        {
                            OnText = "是",
                            OffText = "否"
                        }
                    };
                    break;
                case PropertyValueType.Enum:
                    // Enum values are chosen from the passed EnumItem array, showing Name and
                    // storing Value. PopulateColumns builds the dropdown columns from that data
                    // source. With no enums passed, the list is empty.
                    edit = new LookUpEdit()
                    {
                        Properties =
                        {
                            DisplayMember = "Name",
                            ValueMember = "Value",
                            AllowFocused = false,
                            ShowHeader = false,
                            ShowFooter = false,
                            NullText = string.Empty,
                            PopupFormMinSize = new Size(100, 0),
                            DataSource = enums
                        }
                    };
                    ((LookUpEdit)edit).Properties.PopulateColumns();
                    break;
                default:
                    edit = new TextEdit();
                    break;
            }
            // A clear button is added only for spin editors that are both clearable and editable.
            // Read-only editors never get one. SpinEditor_ButtonClick handles its click.
            if (edit is SpinEdit && canClear && editorValueChangedEvent != null)
            {
                var spinEdit = edit as SpinEdit;
                spinEdit.Properties.Buttons.AddRange(new EditorButton[]{
                    new EditorButton(ButtonPredefines.Delete)
                });
                spinEdit.ButtonClick += SpinEditor_ButtonClick;
            }
            if (edit is SpinEdit)
            {
                var spinEdit = edit as SpinEdit;
                // Bounds apply only when they are given and are converted to decimal. For example,
                // min 0 and max 255 confine the spin to 0–255.
                if (minValue != null)
                {
                    spinEdit.Properties.MinValue = Convert.ToDecimal(minValue);
                }
                if (maxValue != null)
                {
                    spinEdit.Properties.MaxValue = Convert.ToDecimal(maxValue);
                }
            }
            // The initial value is assigned before the change handler is attached, so loading the
            // editor does not raise editorValueChangedEvent.
            edit.EditValue = value;
            edit.Properties.AutoHeight = false;
            // The code is stored on the editor's Tag so shared change handlers can tell which
            // property changed.
            edit.Tag = code;
            // 只读时改变属性工具无法修改
            if (editorValueChangedEvent != null)
            {
                edit.EditValueChanged += editorValueChangedEvent;
            }
            else
            {
                // Without a change handler nothing would save an edit, so the editor is made
                // read-only.
                edit.Properties.ReadOnly = true;
            }
            // 输入条件输入框控件
            var ctrl = new LayoutControlItem()
            {
                Control = edit,
                CustomizationFormText = edit.Name,
                Location = new Point(0, 0),
                MaxSize = new Size(0, 40),
                MinSize = new Size(100, 40),
                Tag = code,
                SizeConstraintsType = SizeConstraintsType.Custom,
                Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 0, 5),
                Text = name,
                OptionsToolTip =
                {
                    ToolTip = description ?? string.Empty,
                },
                TextAlignMode = TextAlignModeItem.CustomSize,
                TextSize = new Size(125, 15),
                TextToControlDistance = 20,
                TextVisible = true,
            };
            // 判定是否可见
            if (AlgorithmTool.InputProperties.ContainsKey(code))
            {
                // When the code is also an input-property key, the item's visibility follows that
                // property and later visibility changes are forwarded through
                // Prop_VisibilityChanged.
                var prop = AlgorithmTool.InputProperties[code];
                ctrl.Visibility = prop.Property.Visible ? LayoutVisibility.Always : LayoutVisibility.Never;
                // 添加可见性改变事件
                prop.Property.VisibilityChanged += Prop_VisibilityChanged;
            }
            // 添加到 控制项 集合中
            groupControl.Add(ctrl);
            // The layout item also carries the code in its Tag, which is what GetLayoutControlItem
            // matches on.
            return ctrl;
        }

        /// <summary>
        /// 属性可见性改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Prop_VisibilityChanged(object sender, EventArgs e)
        {
            // The sender is cast to InputProperty and its Code is used to find the layout item.
            var prop = sender as InputProperty;
            // The search only covers layoutInputConditionGroup, so items placed in other groups
            // are not updated here.
            var ctrl = GetLayoutControlItem(prop.Code, layoutInputConditionGroup);
            // If no item with that code exists, the change is ignored.
            if (ctrl != null)
            {
                ctrl.Visibility = prop.Visible ? LayoutVisibility.Always : LayoutVisibility.Never;
            }
        }

        /// <summary>
        /// 获取指定的项
        /// </summary>
        /// <param name="code"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        private LayoutControlItem GetLayoutControlItem(string code, LayoutControlGroup group)
        {
            // Performs a depth-first search. Nested groups are searched before the item tests, and
            // the first match is returned. Null means no item in the tree has that code.
            LayoutControlItem ctrl = null;
            foreach (var ctl in group.Items)
            {
                if (ctl is LayoutControlGroup controlGroup)
                {
                    ctrl = GetLayoutControlItem(code, controlGroup);
                    if (ctrl != null)
                    {
                        return ctrl;
                    }
                }
                if (ctl is LayoutControlItem item)
                {
                    // Tags are compared as strings with ordinal equality. An item with a null Tag
                    // never matches.
                    if (item.Tag?.ToString() == code)
                    {
                        ctrl = item;
                        return ctrl;
                    }
                }
            }
            return ctrl;
        }

        #endregion
        #region 通知事件

        /// <summary>
        /// Roi覆盖取消之后 事件处理器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCanvasOverlayAfterCancelHandler(object sender, EventArgs e)
        {
            // Tells subscribers that ROI drawing was cancelled, and names the tool this form edits
            // so they know which one it applies to.
            EventNotificationCenter.Publish(new RoiToolDrawCancelEventNotificationData
            {
                AlgorithmTool = AlgorithmTool
            });
        }

        /// <summary>
        /// Roi画布覆盖层可见件改变时
        /// </summary>
        /// <param name="eventData"></param>
        private void OnDrawOverlayVisibleChangedHandler(RoiToolDrawOverlayVisibleChangedEventNotificationData eventData)
        {
            // Notifications may arrive before the form's handle exists or while the form is
            // hidden. In those cases the overlay is left unchanged.
            if (!this.IsHandleCreated || !Visible)
                return;
            if (eventData.Visible)
            {
                ShowCanvasDrawingOverlay();
            }
            else
            {
                HideCanvasDrawingOverlay();
            }
        }

        /// <summary>
        /// 拾取颜色值事件
        /// </summary>
        /// <param name="eventData"></param>
        private void OnPointColorHandler(PointColorEventNotificationData eventData)
        {
            // Colour readouts are dropped while the form has no handle or is hidden.
            if (!this.IsHandleCreated || !Visible)
                return;
            var point = eventData.Point;
            var color = eventData.PointColor;
            // 显示为灰度值
            if (eventData.ColorPixelFormat == PixelFormat.Format8bppIndexed)
            {
                // The grey value is HSL brightness scaled to 0–255. For example, RGB (200,100,50)
                // gives (200+50)/510 ≈ 0.490, shown as 125.
                labPointColor.Text = $"灰度: {color.GetBrightness() * 255:f0}";
            }
            // 显示为RGB值
            else if (eventData.ColorPixelFormat == PixelFormat.Format24bppRgb)
            {
                // 24-bit images show the channels and the same brightness-based grey value.
                labPointColor.Text = $"RGB: ({color.R}, {color.G}, {color.B}) 灰度: {color.GetBrightness() * 255:f0}";
            }
            // For any other pixel format the text is left as it was, but the tooltip is still
            // resynced to it.
            labPointColor.ToolTip = labPointColor.Text;
        }

        /// <summary>
        /// ROI工具被选中时处理
        /// </summary>
        /// <param name="eventData"></param>
        private void OnRoiToolSelectedHandler(RoiToolSelectedEventNotificationData eventData)
        {
            if (!this.IsHandleCreated || !Visible)
                return;
            // A null RoiToolInfo or RoiData both mean that the algorithm tool itself is selected,
            // which clears the label.
            var roiData = eventData.RoiToolInfo?.RoiData;
            // 如果ROI数据为空，说明选中算法工具
            labSelectedRoiName.Text = roiData != null ? roiData.DisplayName : string.Empty;
            labSelectedRoiName.ToolTip = labSelectedRoiName.Text;

            // 处理折叠问题
            if (layoutInputConditionGroup.Items.GroupCount == 0)
            {
                // Nothing to expand or collapse when the input area has no groups.
                return;
            }

            foreach (var itemGroup in layoutInputConditionGroup.Items)
            {
                var group = itemGroup as LayoutControlGroup;
                if (group == null)
                {
                    continue;
                }
                // With no ROI selected, every group is expanded. With an ROI selected, every group
                // collapses except the one whose Tag equals the ROI tool's Id.
                group.Expanded = roiData == null;
                if (roiData != null && group.Tag != null && group.Tag.ToString() == eventData.RoiToolInfo.Id)
                {
                    group.Expanded = true;
                }
            }
        }

        /// <summary>
        /// 工具输入条件刷新
        /// </summary>
        private void OnToolInputConditionRefreshHandler(ToolInputConditionRefreshEventNotificationData eventData)
        {
            // Unlike the other handlers this does not check visibility, so the input controls are
            // rebuilt even while the form is hidden.
            if (!this.IsHandleCreated)
                return;
            RenderInputConditionControls();
        }

        #endregion
        #region 事件处理器
        /// <summary>
        /// 循环开始检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnForRunDetect_Click(object sender, EventArgs e)
        {
            XtraMessageBox.Show("循环检测-暂未实现!");
        }

        /// <summary>
        /// 执行工具检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRunDetect_Click(object sender, EventArgs e)
        {
            // The waiting form is shown before the try block, and each branch below closes it
            // before showing a message box so the dialog is not covered.
            SplashScreenManager.ShowForm(this, typeof(FrmWaiting), true, true, false);
            try
            {
                // 工具未找到返回
                if (!ValidteAlgorithmToolInfo())
                {
                    return;
                }

                // 取出指定CCD采集到的最新图片
                var imageResult = _ccdCanvasTool.FetchCurrentSourceBitmap();
                if (!imageResult.Success)
                {
                    // The splash is closed before the warning appears, and the tool is not run.
                    SplashScreenManager.CloseForm(false);
                    XtraMessageBox.Show(imageResult.Message, "提示", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // 按系统设置的长度单位显示时，需要取出结果值换算，
                // 否则保存到其他参数控件时会出现数据不一致问题
                var setting = ProjectManager.CurrentProject.LoadSetting<ProjectSetting>(ProjectSettingType.PrimarySetting);
                var imageConfigure = ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex);
                var lengthPerPixel = 1d;

                // Physical units come from the camera whose Index equals the number after the
                // first '-' in the reference code, minus one. For example, "X-2" gives 1. A code
                // without '-' throws and ends in the catch block.
                if (setting.DisplayWithPhysicalUnit)
                {
                    var index = AlgorithmTool.DetectionReferenceImageCode.Split('-')[1].ParseInt() - 1;
                    var cameraConfig = imageConfigure.CameraConfigs.FirstOrDefault(x => x.Index == index);
                    
                    if (cameraConfig != null)
                    {
                        // Without a matching camera, or with physical display off, lengthPerPixel
                        // stays 1, so results stay in pixels.
                        lengthPerPixel = cameraConfig.LengthPerPixel;
                    }
                }
                // The scale is set before Run so the tool's outputs already use the chosen unit
                // when the editors are refreshed.
                AlgorithmTool.LengthPerPixel = lengthPerPixel;
                // 对工具设置图像
                if (imageResult.Data.Is3DImage)
                {
                    // 3D images go in as Image3D and other images as BitmapImage, since the tool
                    // takes a different input for each.
                    AlgorithmTool.SetImage(imageResult.Data.Image3D, false);
                }
                else
                {
                    AlgorithmTool.SetImage(imageResult.Data.BitmapImage, false);
                }
                // 执行算法工具
                var result = AlgorithmTool.Run(true);
                // 改变图像的状态
                _ccdCanvasTool.ChangeImageState(ImageProcessStateEnum.Executed, true);
                // 反算物理值
                RefreshConditonEditorControlValue();
                // 关闭等待窗口
                SplashScreenManager.CloseForm(false);
                // A failed run still falls through to the OK/NG display below, which reflects IsNg
                // as the tool left it.
                if (!result.Success)
                {
                    XtraMessageBox.Show($"检测失败：{result.Message}", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // 判定结果
                lResult.ForeColor = AlgorithmTool.IsNg ? Color.Red : Color.Green;
                // Green "OK" or red "NG" follows IsNg after the run.
                lResult.Text = AlgorithmTool.IsNg ? "NG" : "OK";
            }
            catch (Exception ex)
            {
                // Any exception resets the result to a neutral black "N/A", closes the splash and
                // shows the error message.
                lResult.ForeColor = Color.Black;
                lResult.Text = "N/A";
                SplashScreenManager.CloseForm(false);
                XtraMessageBox.Show($"检测出错：{ex.Message}", "出错", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // 计算检测过程用时
                lTotalTime.Text = AlgorithmTool.TimeElapsed.ToString();
                // The finally block fills the timing labels on every path, including failures and
                // early returns.
                lBeforeRun.Text = AlgorithmTool.TimeElapsedBeforeRun.ToString();
                // Run time excludes the pre-run part. For example, a total of 120 with 20 before
                // the run shows 100.
                lTime.Text = (AlgorithmTool.TimeElapsed - AlgorithmTool.TimeElapsedBeforeRun).ToString();
            }
        }

        /// <summary>
        /// 最大化或恢复窗体大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fullScreenLabel_Click(object sender, EventArgs e)
        {
            // Only the Normal state maximizes. Any other state, including Minimized, returns to
            // Normal.
            if (this.WindowState == FormWindowState.Normal)
            {
                this.WindowState = FormWindowState.Maximized;
                // Image index 1 is shown while maximized and 2 while normal.
                fullScreenLabel.ImageOptions.ImageIndex = 1;
            }
            else
            {
                this.WindowState = FormWindowState.Normal;
                fullScreenLabel.ImageOptions.ImageIndex = 2;
            }
            // StartPosition is only used when a form is first shown, so this does not move the
            // current window.
            this.StartPosition = FormStartPosition.CenterParent;
        }

        #endregion
    }
}
