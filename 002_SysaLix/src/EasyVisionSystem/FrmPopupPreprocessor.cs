/*
 * Lets the user edit an ordered list of image preprocessing tools in a popup and preview the
 * result. The Preprocessors setter clones the caller's tools into a working list. When the form is
 * shown, each tool is rendered as a layout group holding an enable switch and one editor per
 * parameter. Every edit writes straight back into the cloned tool, then publishes a preview of the
 * active tools. Header buttons on each group move the tool up or down or delete it. Moving a tool
 * tears down every group and renders the whole list again. A second popup lists the plugin's
 * visible tools, filtered by name or pinyin text, and appends fresh instances. Callers set
 * Preprocessors before showing the form, then read the same property back after OK.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.ButtonsPanelControl;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.Events;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using SysaLix.EasyVisionSystem.AppCode;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.PluginCore.Plugin;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    public partial class FrmPopupPreprocessor : RibbonForm
    {
        #region 属性字段

        /// <summary>
        /// 传入的预处理工具对象
        /// </summary>
        public List<IPreprocessor> Preprocessors
        {
            // The getter returns the working list itself, not a copy, so the caller reads back
            // every reorder, addition, deletion, toggle and parameter edit made in the popup.
            get => currentPreProcessors;
            set
            {
                // Setting always replaces the working list; a null value leaves it empty rather
                // than null.
                currentPreProcessors = new List<IPreprocessor>();
                if (value != null)
                {
                    // Each incoming tool is cloned, so the popup's edits change only these copies
                    // and the caller's objects stay as they were until the caller reads the
                    // property back.
                    currentPreProcessors.AddRange(value.Select(x => x.Clone()));

                    // Ids key both layout dictionaries and are embedded in editor tags, so a tool
                    // without one gets a fresh GUID string; GUID text has hyphens but no
                    // underscores, which keeps the "id_code" tag split in
                    // PreItemEditor_EditValueChanged at two parts.
                    currentPreProcessors.ForEach(x => x.Id = x.Id ?? Guid.NewGuid().ToString());
                }
            }
        }

        private List<IPreprocessor> currentPreProcessors; // 当前的预处理工具

        /// <summary>
        /// 所有预处理工具信息列表
        /// </summary>
        private List<PreprocessorInfo> _allPreProcessors = new List<PreprocessorInfo>();

        /// <summary>
        /// 与所有预处理工具名称对应的拼音
        /// </summary>
        private List<string> _pinyin4Prerocessors = new List<string>();

        /// <summary>
        /// 当前绑定的Dev控件
        /// </summary>
        public Control AttachedToControl { get; set; }

        /// <summary>
        /// Keyed by tool Id and holds the group built for each rendered tool, so it can be removed
        /// again on a move or delete; created only in PopupPreprocessor_Shown, so rendering and
        /// removal need the form to have been shown first.
        /// </summary>
        private Dictionary<string, LayoutControlGroup> preProcessorGroupControls; // 预处理工具参数设置区域控件列表

        /// <summary>
        /// Same keys as the group map; each tool's separator is a separate item in the root group
        /// and must be removed together with its group.
        /// </summary>
        private Dictionary<string, BaseLayoutItem> preProcessorSeparatorControls; // 预处理工具参数分割线控件列表

        #endregion 属性字段

        #region 构造方法

        /// <summary>
        /// attachedToControl, when given, supplies the width and position used by the first
        /// ShowPopup overload and the owner form used by both overloads.
        /// </summary>
        public FrmPopupPreprocessor(Control attachedToControl = null)
        {
            AttachedToControl = attachedToControl;
            InitializeComponent();

            InitMyComponent();

            // Only visible tool infos are kept, in Sequence order; this is the list the add-menu
            // grid filters.
            _allPreProcessors = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>().PreprocessorInfos.Where(x => x.Visible).OrderBy(x => x.Sequence).ToList();

            // 以拼音首字母拼接抽象图像预处理方法名称
            foreach (var info in _allPreProcessors)
            {
                // _pinyin4Prerocessors stays index-aligned with _allPreProcessors, because
                // BindPreProcessorGrid reads both with the same index; the two lists must be
                // filled and changed together.
                _pinyin4Prerocessors.Add(PinYinHelper.GetFirstLetters(info.Name));
            }
        }

        #endregion 构造方法

        private void InitMyComponent()
        {
            // Overrides the 636×456 client size from InitializeComponent, which left room for the
            // menu popup beside the main panel.
            Size = new Size(330, 460);

            // groupMain switches from left-docked to filling the form.
            groupMain.Dock = DockStyle.Fill;

            popPretreatmentMenus.Location = new Point(0, 440);

            btnAddYCL.Click += BtnAddYCL_Click;

            // btnOK gets no Click handler in InitializeComponent, so it is wired here; btnCancel
            // also has DialogResult.Cancel and is the form's CancelButton.
            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;

            btnAddYClMenu.Click += BtnAddYClMenu_Click;
            btnCancelYCLMenu.Click += btnCancelMenu_Click;

            // Supplies a caption image for the focused card only; see OnCustomFieldCaptionImage.
            layoutPreProcessList.CustomFieldCaptionImage += OnCustomFieldCaptionImage;

            layoutPreProcessList.DoubleClick += LayoutPreProcessList_DoubleClick;

            lab4Preprocessor.ForeColor = btnCancel.ForeColor;
        }

        private void LayoutPreProcessList_DoubleClick(object sender, EventArgs e)
        {
            var gridView = layoutPreProcessList;
            // Only a double-click while the name field is focused adds anything, and it goes
            // through the add button, so every selected card is added, not just the one clicked.
            if (gridView.FocusedColumn == layoutViewColName)
            {
                btnAddYClMenu.PerformClick();
            }
        }

        #region 主面板预处理工具管理相关方法

        /// <summary>
        /// 将指定的检测工具添加到面板上
        /// </summary>
        /// <param name="processors">图像预处理工具参数列表</param>
        private void RenderPreProcessorForm(params IPreprocessor[] processors)
        {
            if (processors != null && processors.Length < 0)
            {
                return;
            }

            // Layout stays suspended and the root group stays in update mode for the whole loop,
            // so the appended groups are laid out once at the end.
            layoutPreProcessorContainer.SuspendLayout();
            layoutPreProcessorGroup.BeginUpdate();
            // Each tool becomes one group plus one separator, appended to the end of the root
            // group, so on-screen order follows the array; reordering works by removing everything
            // and rendering again.
            foreach (var processor in processors)
            {
                ButtonImageOptions imgUpOptions = new ButtonImageOptions();
                imgUpOptions.Glyphs = imglstUp;
                ButtonImageOptions imgDownOptions = new ButtonImageOptions();
                imgDownOptions.Glyphs = imglstDown;
                ButtonImageOptions imgDeleteOptions = new ButtonImageOptions();
                imgDeleteOptions.Glyphs = imglstDelete;

                // GroupCtrl_CustomButtonClick switches on the Tag values 1, 2 and 3 to move up,
                // move down or delete; a new button needs a new Tag and a matching case.
                GroupBoxButton buttonUp = new GroupBoxButton("上移", true, imgUpOptions)
                {
                    ToolTip = "上移",
                    UseCaption = false,
                    Tag = 1,
                };
                GroupBoxButton buttonDown = new GroupBoxButton("下移", true, imgDownOptions)
                {
                    ToolTip = "下移",
                    UseCaption = false,
                    Tag = 2,
                };
                GroupBoxButton buttonDelete = new GroupBoxButton("删除", true, imgDeleteOptions)
                {
                    ToolTip = "删除",
                    UseCaption = false,
                    Tag = 3,
                };

                LayoutControlGroup groupCtrl = layoutPreProcessorGroup.AddGroup(processor.Name);
                // The group carries the tool Id, so the header-button handler knows which tool was
                // clicked.
                groupCtrl.Tag = processor.Id;
                groupCtrl.HeaderButtonsLocation = GroupElementLocation.AfterText;
                groupCtrl.CustomHeaderButtons.AddRange(new IBaseButton[] { buttonUp, buttonDown, buttonDelete });
                groupCtrl.CustomButtonClick += GroupCtrl_CustomButtonClick;
                // Dictionary.Add throws if this Id is already rendered, so a tool must go through
                // DeletePreProcessors before it is rendered again.
                preProcessorGroupControls.Add(processor.Id, groupCtrl);

                // The enable switch is the first item in the group and is tagged with the bare Id;
                // parameter editors use "id_code" instead.
                CreateToolCheckBoxEditorControl(groupCtrl, processor.Id, processor.Name, processor.IsActive);

                // GetInputProperties supplies the definitions (name, type, range, default), while
                // InputProperties holds the current values keyed by code.
                var inputProps = processor.GetInputProperties();
                // 如果此预处理工具没有参数则添加---无条件---的占位文本
                if (inputProps.Length == 0)
                {
                    SimpleLabelItem labelEmpty = new SimpleLabelItem();
                    labelEmpty.AppearanceItemCaption.Options.UseTextOptions = true;
                    labelEmpty.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Center;
                    labelEmpty.Text = "暂无条件";
                    labelEmpty.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
                    labelEmpty.TextSize = new Size(48, 20);
                    groupCtrl.Add(labelEmpty);
                }

                foreach (var itemProp in inputProps)
                {
                    // A definition with no matching entry in InputProperties gets no editor, since
                    // there would be nowhere to store an edited value.
                    if (!processor.InputProperties.ContainsKey(itemProp.Code))
                        continue;

                    // A stored null falls back to the default; for example, a stored null with
                    // default 5 is shown as 5, and the stored value stays null until the user
                    // edits it.
                    object itemValue = processor.InputProperties[itemProp.Code]?.Value ?? itemProp.DefaultValue;

                    // The tag joins the Id and the code with an underscore, for example
                    // "<id>_Threshold", which PreItemEditor_EditValueChanged splits back into the
                    // tool and the property.
                    BaseEdit editor = CreateToolConditionEditorControl(groupCtrl,
                                                                       processor.Id + "_" + itemProp.Code,
                                                                       itemProp.Name,
                                                                       itemProp.Description,
                                                                       itemProp.ValueType,
                                                                       itemValue,
                                                                       itemProp.EnumItems);
                    // Range limits apply only to SpinEdit, which is created for the Integer,
                    // Double and Float types.
                    if (editor is SpinEdit)
                    {
                        SpinEdit spinEdit = editor as SpinEdit;
                        if (itemProp.MaxValue != null)
                            spinEdit.Properties.MaxValue = Convert.ToDecimal(itemProp.MaxValue);
                        if (itemProp.MinValue != null)
                            spinEdit.Properties.MinValue = Convert.ToDecimal(itemProp.MinValue);
                        // The value is applied again after the bounds are set, because it was
                        // first assigned while the editor still had its default bounds. The change
                        // handler is already attached at this point, so if this changes the value,
                        // the edit is written back and a preview is published.
                        spinEdit.EditValue = itemValue;
                    }
                }

                //添加工具分割线
                SimpleSeparator separatorCtrl = new SimpleSeparator()
                {
                    Name = "simpleSeparator" + processor.Id,
                    Text = processor.Name + "算法工具分割线",
                    Tag = processor.Id,
                };
                // The separator goes into the root group after the tool's group, not inside it.
                layoutPreProcessorGroup.Add(separatorCtrl);
                preProcessorSeparatorControls.Add(processor.Id, separatorCtrl);
            }
            layoutPreProcessorGroup.EndUpdate();
            layoutPreProcessorContainer.ResumeLayout(false);
        }

        /// <summary>
        /// 获取或释放当前预处理工具中选中的按钮事件
        /// </summary>
        private void GroupCtrl_CustomButtonClick(object sender, BaseButtonEventArgs e)
        {
            LayoutControlGroup groupCtrl = sender as LayoutControlGroup;
            // Tag holds the tool Id set in RenderPreProcessorForm; a null sender or tag yields
            // null, which every action below ignores.
            var selectedId = (sender as LayoutControlGroup)?.Tag?.ToString();
            var button = e.Button as GroupBoxButton;
            if (button != null)
            {
                // The unboxing cast expects every header button Tag to be an int, as
                // RenderPreProcessorForm sets it.
                switch ((int)button.Tag)
                {
                    case 1:
                        MoveUp(selectedId);
                        break;
                    case 2:
                        MoveDown(selectedId);
                        break;
                    case 3:
                        DeletePreprocessor(selectedId);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 上移选中的预处理工具
        /// </summary>
        /// <param name="selectedId"></param>
        private void MoveUp(string selectedId)
        {
            if (string.IsNullOrWhiteSpace(selectedId))
                return;

            // An Id that is not found leaves index at 0, which the first-item check below treats
            // as nothing to move.
            int index = 0;
            for (int i = 0; i < currentPreProcessors.Count; i++)
            {
                if (currentPreProcessors[i].Id == selectedId)
                {
                    index = i;
                    break;
                }
            }

            if (index <= 0) // 如果已经是第一项了则不在执行上移操作
                return;

            // Swaps with the previous entry; for example, moving C in [A, B, C] finds index 2 and
            // gives [A, C, B].
            IPreprocessor onTopIndex = currentPreProcessors[index - 1];
            IPreprocessor current = currentPreProcessors[index];
            currentPreProcessors[index - 1] = current;
            currentPreProcessors[index] = onTopIndex;

            //刷新列表
            DeletePreProcessors(currentPreProcessors.Select(x => x.Id).ToList());
            // All rendered groups are removed and the whole list is rendered again, because
            // rendering only appends and never repositions existing groups.
            RenderPreProcessorForm(currentPreProcessors.ToArray());
        }

        /// <summary>
        /// 下移选中的预处理工具
        /// </summary>
        /// <param name="selectedId"></param>
        private void MoveDown(string selectedId)
        {
            if (string.IsNullOrWhiteSpace(selectedId))
                return;

            int index = 0;
            for (int i = 0; i < currentPreProcessors.Count; i++)
            {
                if (currentPreProcessors[i].Id == selectedId)
                {
                    index = i;
                    break;
                }
            }

            // For [A, B, C], moving C finds index 2, which equals Count - 1, so nothing moves;
            // moving A gives [B, A, C].
            if (index >= currentPreProcessors.Count - 1) // 如果已经是最后一项了则不在执行下移操作
                return;

            IPreprocessor next = currentPreProcessors[index + 1];
            IPreprocessor current = currentPreProcessors[index];
            currentPreProcessors[index + 1] = current;
            currentPreProcessors[index] = next;

            //刷新列表
            layoutPreProcessorContainer.SuspendLayout();
            // Performs the same removal as DeletePreProcessors inline, for every Id in the working
            // list.
            layoutPreProcessorGroup.BeginUpdate();
            foreach (string key in currentPreProcessors.Select(x => x.Id))
            {
                if (preProcessorGroupControls.ContainsKey(key))
                {
                    LayoutControlGroup ctrl = preProcessorGroupControls[key];
                    DevLayoutControlRemoveItem.RemoveLayoutItem(layoutPreProcessorContainer, ctrl);
                    preProcessorGroupControls.Remove(key);
                }

                if (preProcessorSeparatorControls.ContainsKey(key))
                {
                    BaseLayoutItem ctrl = preProcessorSeparatorControls[key];
                    DevLayoutControlRemoveItem.RemoveLayoutItem(layoutPreProcessorContainer, ctrl);
                    preProcessorSeparatorControls.Remove(key);
                }
            }
            layoutPreProcessorGroup.EndUpdate();
            layoutPreProcessorContainer.ResumeLayout(true);
            layoutPreProcessorContainer.Refresh();

            // Rebuilds every group in the new order.
            RenderPreProcessorForm(currentPreProcessors.ToArray());
        }

        /// <summary>
        /// 删除指定的预处理工具
        /// </summary>
        /// <param name="selectedId"></param>
        private void DeletePreprocessor(string selectedId)
        {
            if (string.IsNullOrWhiteSpace(selectedId))
                return;

            // 提示操作信息
            if (XtraMessageBox.Show("确实要删除此预处理工具吗？", "提示信息", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                // Answering No leaves both the list and the layout untouched.
                return;
            }

            int index = 0;
            for (int i = 0; i < currentPreProcessors.Count; i++)
            {
                if (currentPreProcessors[i].Id == selectedId)
                {
                    index = i;
                    break;
                }
            }

            if (index < 0)
                return;

            // Layout items are removed by Id first, then the tool leaves the working list by
            // position, so the dictionaries and the list stay in step.
            DeletePreProcessors(new List<string> { selectedId });
            currentPreProcessors.RemoveAt(index);
        }

        /// <summary>
        /// 添加预处理工具画布开关控制控件
        /// </summary>
        /// <param name="groupControl">将要添加控件的分组布局</param>
        /// <param name="name">工具名称</param>
        /// <param name="value">工具开关状态</param>
        private CheckEdit CreateToolCheckBoxEditorControl(LayoutControlGroup groupControl, string code, string name, bool value = false)
        {
            CheckEdit editorChkbox = new CheckEdit();
            // EditValue is set before the change handler is attached, so building the form neither
            // toggles the tool nor publishes a preview.
            editorChkbox.EditValue = value;
            editorChkbox.Text = "启用";
            editorChkbox.Properties.AutoHeight = false;
            // This tag is the bare tool Id (the code parameter), which
            // CheckEditorControl_EditValueChanged reads back.
            editorChkbox.Tag = code;
            editorChkbox.StyleController = layoutPreProcessorContainer;
            editorChkbox.EditValueChanged += CheckEditorControl_EditValueChanged;

            LayoutControlItem layoutEditorChkbox = new LayoutControlItem
            {
                Control = editorChkbox,
                CustomizationFormText = editorChkbox.Name,
                Location = new Point(0, 0),
                MaxSize = new Size(0, 40),
                SizeConstraintsType = SizeConstraintsType.Custom,
                Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 0, 5),
                Text = name,
                TextVisible = false,
            };
            // AddItem appends the switch to the group passed in, ahead of any parameter editors
            // added after it.
            groupControl.AddItem(layoutEditorChkbox);
            return editorChkbox;
        }

        /// <summary>
        /// 预处理工具参数窗口CheckEditor的值发生改变事件响应
        /// </summary>
        private void CheckEditorControl_EditValueChanged(object sender, EventArgs e)
        {
            CheckEdit editorChk = sender as CheckEdit;
            if (editorChk == null || editorChk.Tag == null)
                return;

            var id = editorChk.Tag.ToString();
            var isAcvite = editorChk.Checked;

            // Looks the tool up by Id in the working list; if the tag matches no tool, nothing
            // changes, but the preview still runs.
            IPreprocessor preprocessor = currentPreProcessors.FirstOrDefault(x => x.Id == id);
            if (preprocessor != null)
            {
                preprocessor.IsActive = isAcvite;
            }
            // The preview publishes only active tools, so switching a tool off removes it from the
            // preview at once.
            btnPreview.PerformClick();
        }

        /// <summary>
        /// 添加图像预处理工具条件设置编辑控件
        /// </summary>
        /// <param name="groupControl">将要添加控件的分组布局</param>
        private BaseEdit CreateToolConditionEditorControl(LayoutControlGroup groupControl, string code, string name, string description, PropertyValueType type, object value, params EnumItem[] enums)
        {
            BaseEdit customControl;
            switch (type)
            {
                case PropertyValueType.Integer:
                    // Integer values allow whole numbers only and step by 1.
                    customControl = new SpinEdit()
                    {
                        Properties = { IsFloatValue = false, Increment = 1 },
                    };
                    break;
                case PropertyValueType.Double:
                case PropertyValueType.Float:
                    // Double and Float share one editor: fractional values, a step of 0.01, and
                    // the numeric mask "f".
                    customControl = new SpinEdit()
                    {
                        Properties = { IsFloatValue = true, Increment = 0.01M },
                    };
                    (customControl as SpinEdit).Properties.Mask.EditMask = "f";
                    (customControl as SpinEdit).Properties.Mask.MaskType = MaskType.Numeric;
                    break;
                case PropertyValueType.Boolean:
                    customControl = new ToggleSwitch()
                    {
                        Properties = { OnText = "是", OffText = "否" }
                    };
                    break;
                case PropertyValueType.Enum:
                    // Enum values use a lookup over the given EnumItems that shows Name and stores
                    // Value; the change handler therefore receives Value and parses it as an int.
                    LookUpEdit comboValue = new LookUpEdit();
                    comboValue.Properties.DisplayMember = nameof(EnumItem.Name);
                    comboValue.Properties.ValueMember = nameof(EnumItem.Value);
                    ((RepositoryItem)comboValue.Properties).AllowFocused = false;
                    ((RepositoryItemLookUpEditBase)comboValue.Properties).ShowHeader = false;
                    ((RepositoryItemLookUpEditBase)comboValue.Properties).ShowFooter = false;
                    ((RepositoryItem)comboValue.Properties).NullText = "";
                    ((RepositoryItemPopupBase)comboValue.Properties).PopupFormMinSize = new Size(100, 0);
                    ((RepositoryItemLookUpEditBase)comboValue.Properties).DataSource = enums;
                    // PopulateColumns builds the drop-down columns from the data source just
                    // assigned.
                    comboValue.Properties.PopulateColumns();

                    customControl = comboValue;
                    break;

                default:
                    // Any other type, strings included, is edited as plain text and stored back as
                    // a string.
                    customControl = new TextEdit();
                    break;
            }

            // The initial value is set before the change handler is attached, so building the form
            // causes no write-back and no preview.
            customControl.EditValue = value;
            customControl.Properties.AutoHeight = false;
            customControl.Tag = code;
            customControl.StyleController = layoutPreProcessorContainer;
            customControl.EditValueChanged += PreItemEditor_EditValueChanged;

            // Fixes the row at 40 pixels high and names the item after the "id_code" tag.
            LayoutControlItem layoutEditor = new LayoutControlItem
            {
                Control = customControl,
                CustomizationFormText = customControl.Name,
                Location = new Point(0, 0),
                MaxSize = new Size(0, 40),
                MinSize = new Size(0, 40),
                Name = $"layoutControlItem{code}",
                SizeConstraintsType = SizeConstraintsType.Custom,
                Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 0, 5),
                Text = name,
                OptionsToolTip = new BaseLayoutItemOptionsToolTip(),
            };
            // The property description becomes the row tooltip; a null description becomes an
            // empty string.
            layoutEditor.OptionsToolTip.ToolTip = description ?? "";
            layoutEditor.TextAlignMode = TextAlignModeItem.AutoSize;
            layoutEditor.TextSize = new Size(140, 15);
            layoutEditor.TextToControlDistance = 20;
            layoutEditor.TextVisible = true;

            groupControl.Add(layoutEditor);

            return customControl;
        }

        /// <summary>
        /// 图像预处理工具参数窗口编辑控件的值发生改变事件响应
        /// </summary>
        private void PreItemEditor_EditValueChanged(object sender, EventArgs e)
        {
            BaseEdit baseEdit = sender as BaseEdit;
            if (baseEdit == null || baseEdit.Tag == null)
                return;

            var itemValue = baseEdit.EditValue;
            // Splits on '_' and drops empty parts; exactly two parts are needed, for example
            // "<id>_Threshold" gives the Id and "Threshold". If the Id or code contains an
            // underscore, there are more parts and the edit is dropped.
            string[] tagData = baseEdit.Tag.ToString().Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            if (tagData.Length != 2)
                return;

            IPreprocessor preprocessor = currentPreProcessors.FirstOrDefault(x => x.Id == tagData[0]);
            if (preprocessor != null && preprocessor.InputProperties.ContainsKey(tagData[1]))
            {
                // Converts by the value type recorded on the stored property, through its text
                // form; for example, a spin value of 3.50 on a Double property is stored as 3.5.
                switch (preprocessor.InputProperties[tagData[1]].Property.ValueType)
                {
                    case PropertyValueType.Integer:
                    case PropertyValueType.Enum:
                        preprocessor.InputProperties[tagData[1]].Value = int.Parse(itemValue.ToString());
                        break;
                    case PropertyValueType.Double:
                        preprocessor.InputProperties[tagData[1]].Value = double.Parse(itemValue.ToString());
                        break;
                    case PropertyValueType.Boolean:
                        preprocessor.InputProperties[tagData[1]].Value = bool.Parse(itemValue.ToString());
                        break;
                    case PropertyValueType.Float:
                        preprocessor.InputProperties[tagData[1]].Value = float.Parse(itemValue.ToString());
                        break;
                    default:
                        preprocessor.InputProperties[tagData[1]].Value = itemValue.ToString();
                        break;
                }
            }
            // Every edit that gets past the tag check refreshes the preview, including edits whose
            // tool Id was not found.
            btnPreview.PerformClick();
        }

        #endregion 主面板预处理工具管理相关方法

        #region  界面控件事件响应及处理方法

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult also ends a modal ShowDialog; HidePopup then hides and closes
            // the form in either case, which covers the modeless ShowPopup path too.
            this.DialogResult = DialogResult.OK;

            HidePopup();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;

            HidePopup();
        }

        private void BtnAddYCL_Click(object sender, EventArgs e)
        {
            // The menu popup takes groupMain's size and opens at its screen origin, so it covers
            // the main panel.
            Point formPos = groupMain.PointToScreen(Point.Empty);
            Size size = groupMain.Size;

            // If the search box held a filter, clearing it rebinds the grid to all tools through
            // txtPreprocessor_TextChanged.
            txtPreprocessor.Text = string.Empty;
            popPretreatmentMenus.Size = new Size(size.Width, size.Height);
            popPretreatmentMenus.ShowPopup(formPos);
            txtPreprocessor.Focus();
        }

        /// <summary>
        /// Removes only layout items and dictionary entries and leaves the working list to the
        /// caller; Ids with no rendered items are skipped.
        /// </summary>
        private void DeletePreProcessors(List<string> preProcessorIds)
        {
            layoutPreProcessorContainer.SuspendLayout();
            layoutPreProcessorGroup.BeginUpdate();
            foreach (string key in preProcessorIds)
            {
                if (preProcessorGroupControls.ContainsKey(key))
                {
                    LayoutControlGroup ctrl = preProcessorGroupControls[key];
                    DevLayoutControlRemoveItem.RemoveLayoutItem(layoutPreProcessorContainer, ctrl);
                    preProcessorGroupControls.Remove(key);
                }

                if (preProcessorSeparatorControls.ContainsKey(key))
                {
                    BaseLayoutItem ctrl = preProcessorSeparatorControls[key];
                    DevLayoutControlRemoveItem.RemoveLayoutItem(layoutPreProcessorContainer, ctrl);
                    preProcessorSeparatorControls.Remove(key);
                }
            }
            layoutPreProcessorGroup.EndUpdate();
            // Resuming with a layout pass, then refreshing, re-lays out and repaints the panel
            // after the removals.
            layoutPreProcessorContainer.ResumeLayout(true);
            layoutPreProcessorContainer.Refresh();
        }

        /// <summary>
        /// 使用关键字绑定预处理工具套件网格
        /// </summary>
        /// <param name="keyword">检测工具套件关键字：名称或拼音</param>
        private void BindPreProcessorGrid(string keyword)
        {
            List<PreprocessorInfo> goodPreprocessorList = new List<PreprocessorInfo>();
            if (string.IsNullOrWhiteSpace(keyword))
            {
                goodPreprocessorList.AddRange(_allPreProcessors);
            }
            else
            {
                // Matches on the uppercased keyword: a tool matches if its uppercased name
                // contains it, or if the stored pinyin string at the same index contains it.
                keyword = keyword.ToUpper();
                for (int i = 0; i < _allPreProcessors.Count; i++)
                {
                    PreprocessorInfo item = _allPreProcessors[i];
                    string pinyin = _pinyin4Prerocessors[i];
                    if (item.Name.ToUpper().Contains(keyword) || pinyin.Contains(keyword))
                    {
                        // Matches are bound as new PreprocessorInfo copies, while a blank keyword
                        // binds the original objects.
                        goodPreprocessorList.Add(new PreprocessorInfo(item));
                    }
                }
            }

            gridPreProcessor.DataSource = goodPreprocessorList;
        }

        private void btnCancelMenu_Click(object sender, EventArgs e)
        {
            popPretreatmentMenus.HidePopup();
        }

        private void BtnAddYClMenu_Click(object sender, EventArgs e)
        {
            // Multiselect is on, so this returns the handle of every selected card, and several
            // tools can be added in one step.
            int[] selectedIndex = layoutPreProcessList.GetSelectedRows();

            List<IPreprocessor> addPreprocessors = new List<IPreprocessor>();
            foreach (int index in selectedIndex)
            {
                PreprocessorInfo item = gridPreProcessor.DefaultView.GetRow(index) as PreprocessorInfo;
                if (item != null)
                {
                    PreprocessorInfo preprocessor = new PreprocessorInfo(item.Code, item.Name, item.Description);

                    var factory = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>();
                    // The factory builds a fresh tool from the code, so each addition starts with
                    // its own parameters; adding the same tool twice gives two separate entries.
                    IPreprocessor newPreprocessor = factory.GetPreprocessor(preprocessor.Code);
                    addPreprocessors.Add(newPreprocessor);
                }
            }

            // The new tools are rendered before they join the working list, and both end up
            // appended after the existing tools in selection order.
            RenderPreProcessorForm(addPreprocessors.ToArray());
            this.currentPreProcessors.AddRange(addPreprocessors);

            popPretreatmentMenus.HidePopup();
        }

        #endregion  界面控件事件响应及处理方法

        /// <summary>
        /// 设置窗口大小的方法
        /// </summary>
        public void SetFormSize(int width, int height)
        {
            this.Size = new Size(width, height);
        }

        /// <summary>
        /// 在指定的位置上显示窗体
        /// </summary>
        /// <param name="point"></param>
        public void ShowPopup(Point point)
        {
            this.Location = point;
            if (AttachedToControl != null)
            {
                // With an attached control, the popup takes that control's width and a fixed
                // height of 200.
                this.Size = new Size(AttachedToControl.Width, 200);
                // Places the popup one control-height below the given point.
                this.Location = new Point(point.X, point.Y + AttachedToControl.Height);
                // Shown modeless, with the control's form as owner.
                this.Show(AttachedToControl.FindForm());
            }
            else
                this.Show();
        }

        /// <summary>
        /// 在指定的位置及大小，显示为模式对话框的窗体
        /// </summary>
        /// <param name="point"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void ShowPopup(Point point, int width, int height)
        {
            // The modal overload uses the given size and blocks in ShowDialog until a DialogResult
            // is set or the form closes.
            this.Location = point;
            this.Size = new Size(width, height);
            if (AttachedToControl != null)
            {
                this.ShowDialog(AttachedToControl.FindForm());
            }
            else
                this.ShowDialog();
        }

        /// <summary>
        /// 隐藏窗体
        /// </summary>
        public void HidePopup()
        {
            this.Visible = false;
            this.Close();
        }

        private void OnCustomFieldCaptionImage(object sender, LayoutViewFieldCaptionImageEventArgs e)
        {
            // Only the focused card gets a replacement image; other cards keep the name field's
            // image index of 5 set in InitializeComponent.
            if (layoutPreProcessList.FocusedRowHandle != e.RowHandle)
            {
                return;
            }

            if (e.Column == layoutViewColName)
                e.ImageIndex = 4;
        }

        private void layoutPreProcessList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Repainting on every selection change makes the view ask for the focused-card caption
            // images again.
            layoutPreProcessList.Refresh();
        }

        #region 预览你对额

        private void btnPreview_Click(object sender, EventArgs e)
        {
            // Only tools switched on are sent; the list is new, but it holds the working instances
            // themselves.
            List<IPreprocessor> processors = currentPreProcessors.Where(x => x.IsActive).ToList();
            EventNotificationCenter.Publish(new PreprocessorPreviewNotification() { Preprocessors = processors });
        }

        #endregion 预览你对额

        #region 事件处理

        private void PopupPreprocessor_Shown(object sender, EventArgs e)
        {
            // The dictionaries are created fresh and the root group is cleared on every Shown, so
            // each showing renders from the working list alone.
            preProcessorGroupControls = new Dictionary<string, LayoutControlGroup>();
            preProcessorSeparatorControls = new Dictionary<string, BaseLayoutItem>();
            layoutPreProcessorGroup.Clear();
            // Preprocessors must be set before the form is shown, because ToArray on a null
            // working list would throw.
            RenderPreProcessorForm(currentPreProcessors.ToArray());
        }

        private void txtPreprocessor_TextChanged(object sender, EventArgs e)
        {
            string keyword = txtPreprocessor.Text;

            // Refilters the add-menu grid on each change to the search text.
            BindPreProcessorGrid(keyword);
        }

        #endregion 事件处理
    }
}
