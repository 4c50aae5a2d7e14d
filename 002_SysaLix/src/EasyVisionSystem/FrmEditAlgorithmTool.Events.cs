/*
 * Holds the event handlers and helpers of the dialog that edits one vision algorithm tool; every
 * handler writes straight into AlgorithmTool as the user edits. The OK button validates the tool,
 * may ask about moved regions, then stores the name and thumbnail, publishes an appearance refresh
 * and closes. Output-condition editors are found in _algorithmToolOutPutValueEditors by tags of
 * the form "code#Kind", which links each standard value to its limits and their percentages: a
 * percentage is limit ÷ standard value, and a limit is standard value × percentage. The popup
 * handlers pick the reference image, source tool and position tool, and the gallery opens one side
 * popup at a time.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using SysaLix.EasyVisionSystem.AppCode;
using SysaLix.EasyVisionSystem.UserControls;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSLib.Common;
using SysaLix.EVSLib.Notification;
using SysaLix.EVSLib.Settings;
using SysaLix.Geometry;
using SysaLix.Log;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// 算法工具编辑窗口
    /// </summary>
    public partial class FrmEditAlgorithmTool : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        #region < Method Events >
        /// <summary>
        /// Steps run in a fixed order: validation, then the region check, then the writes. A "No"
        /// at either stage returns before the name, thumbnail or notification are touched. The
        /// region check runs only outside reference-image run mode, and only for a tool that needs
        /// the canvas and either has a position-correction tool or is one.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            // ValidteAlgorithmToolInfo shows its own message, so returning here just keeps the
            // dialog open for the user to correct.
            if (!ValidteAlgorithmToolInfo())
            {
                return;
            }

            #region 校验算法工具值是否被修改
            if (!_ccdCanvasTool.IsRefrenceImageRunMode)
            {
                if (AlgorithmTool is ICanvasToolRequired toolRequired && (AlgorithmTool.PositionCorrectionAlgorithmTool != null || AlgorithmTool is AbstractPositionCorrectionAlgorithmTool))
                {
                    // The regions now are matched by index to _roiList, their copies taken at
                    // opening; a region added or removed counts as a change.
                    var roisInRefrenceImageRunMode = toolRequired.CanvasTools.Where(x => x.RoiMode == CanvasToolMode.RoiData).Select(x => x.RoiData).ToList();
                    bool isPromp = roisInRefrenceImageRunMode.Count != _roiList.Count;
                    for (int i = 0; !isPromp && i < _roiList.Count; i++)
                    {
                        // A region counts as moved when X or Y differs by more than 1 or the angle
                        // by more than 0.1. For example, a saved X of 100 against a current 101.5
                        // prompts, while 100.8 does not.
                        if (Math.Abs(_roiList[i].Location.X - roisInRefrenceImageRunMode[i].Location.X) > 1
                            || Math.Abs(_roiList[i].Location.Y - roisInRefrenceImageRunMode[i].Location.Y) > 1
                            || Math.Abs(_roiList[i].Angle - roisInRefrenceImageRunMode[i].Angle) > 0.1)
                        {
                            isPromp = true;
                            break;
                        }
                    }
                    if (isPromp)
                    {
                        if (XtraMessageBox.Show("基准图像ROI位置已经改变，确定要保存吗？", "提示信息", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
                    }
                }
            }
            #endregion

            AlgorithmTool.Name = txtToolName.Text;
            // For a template tool, any "LoadTemplate" input is set back to false on every save.
            if (AlgorithmTool is ITemplateAlgorithmTool)
            {
                if (AlgorithmTool.InputProperties.TryGetValue("LoadTemplate", out var loadTemplate)) loadTemplate.Value = false;
            }
            // The thumbnail is taken from the canvas at the configured thumbnail size. When the
            // canvas cannot supply one, the tool's own icon at 85 × 70 is used.
            if (!_ccdCanvasTool.TryGetCanvasBitmap(AppSetting.Instance.AlgorithmToolThumbSize, out var image))
            {
                image = AlgorithmTool.AlgorithmToolIcon(85, 70);
            }
            // The old thumbnail is disposed before the new bitmap replaces it.
            AlgorithmTool.ThumbIcon?.Dispose();
            AlgorithmTool.ThumbIcon = image;

            // The notification carries only this tool and this CCD index.
            EventNotificationCenter.Publish(new AlgorithmToolAppearanceRefreshNotificationData()
            {
                AlgorithmTools = new IAlgorithmTool[] { AlgorithmTool },
                CcdIndex = CCDIndex
            });

            // DialogResult is set before Close so the caller reads OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// This only closes the dialog. Values the value-changed handlers have already written into
        /// AlgorithmTool are not reverted here.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// This handler only reacts to the delete button of a spin editor; other senders and other
        /// buttons do nothing.
        /// </summary>
        private void SpinEditor_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (sender is SpinEdit spinEdit)
            {
                // An editor that is already empty ignores the button.
                if (spinEdit.EditValue == null) return;

                // The delete button clears the value: a null value is what the input and
                // output handlers store as "no value".
                if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)
                {
                    spinEdit.EditValue = null;
                }
            }
        }

        /// <summary>
        /// The editor's Tag is the key of the input property, so every editor wired here needs a
        /// non-null Tag. The value is converted through its string form to the property's type; for
        /// example, 2.5 on a Double property is stored as the double 2.5. A null value is stored as
        /// null, CustomAlgorithmTool values are stored as int, and unlisted types are stored as
        /// strings. Tags that are not input keys are ignored.
        /// </summary>
        private void InputItemEditor_EditValueChanged(object sender, EventArgs e)
        {
            BaseEdit changedItem = sender as BaseEdit;
            var value = changedItem.EditValue;
            var name = changedItem.Name;
            var tag = changedItem.Tag.ToString();
            if (AlgorithmTool.InputProperties.Keys.Contains(tag))
            {
                var propertyValueType = AlgorithmTool.InputProperties[tag].Property.ValueType;
                switch (propertyValueType)
                {
                    case PropertyValueType.Int:
                    case PropertyValueType.CustomAlgorithmTool:
                        AlgorithmTool.InputProperties[tag].Value = (value == null ? null : (object)int.Parse(value.ToString()));
                        break;
                    case PropertyValueType.Double:
                        AlgorithmTool.InputProperties[tag].Value = (value == null ? null : (object)double.Parse(value.ToString()));
                        break;
                    case PropertyValueType.Bool:
                        AlgorithmTool.InputProperties[tag].Value = (value == null ? null : (object)bool.Parse(value.ToString()));
                        break;
                    case PropertyValueType.Float:
                        AlgorithmTool.InputProperties[tag].Value = (value == null ? null : (object)float.Parse(value.ToString()));
                        break;
                    default:
                        AlgorithmTool.InputProperties[tag].Value = (value == null ? null : (object)value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// 条件设定PercentControl值改变时
        /// </summary>
        /// <param name="sender">调用者</param>
        /// <param name="e">参数</param>
        private void EditorPercentControl_EditValueChanged(object sender, EventArgs e)
        {
            // When a limit percentage changes, the matching limit editor is set to standard value
            // × percentage. The tag "code#HighLimitPercent" minus "Percent" gives
            // "code#HighLimit". For example, a standard value of 200 and 1.1 gives a high limit of
            // 220.
            if (sender is BaseEdit percentControl && percentControl.Tag != null)
            {
                // The cast unboxes, so the percentage editor must hold a boxed float.
                float valuePercent = (float)percentControl.EditValue;
                string tag = percentControl.Tag.ToString();
                var tags = tag.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                // Tags that do not split into exactly a code and a kind are ignored.
                if (tags.Length != 2) return;
                var algorithmCode = tags[0];
                if (AlgorithmTool.OutputProperties.Keys.Contains(algorithmCode))
                {
                    string targetSetValueTag = algorithmCode + "#StandValue";
                    string settingValueTag = tag.Replace("Percent", string.Empty);
                    _algorithmToolOutPutValueEditors.TryGetValue(targetSetValueTag, out BaseEdit settingValueControl);
                    _algorithmToolOutPutValueEditors.TryGetValue(settingValueTag, out BaseEdit settingPercentControl);
                    // Without a standard value the limit cannot be derived, so it is left as it
                    // is.
                    if (settingValueControl == null || settingValueControl.EditValue == null) return;
                    var propertyType = AlgorithmTool.OutputProperties[algorithmCode].Property.ValueType;
                    switch (propertyType)
                    {
                        case PropertyValueType.Int:
                            if (settingPercentControl != null)
                            {
                                // For Int properties the product is rounded with Math.Round, which
                                // rounds halves to even. A product of exactly 190.5 gives 190.
                                settingPercentControl.EditValue = int.Parse(Math.Round(int.Parse(settingValueControl.EditValue.ToString()) * valuePercent).ToString());
                            }
                            break;
                        case PropertyValueType.Double:
                            if (settingPercentControl != null)
                            {
                                // The stored value is a double, because the float percentage is
                                // widened in the product.
                                settingPercentControl.EditValue = double.Parse(settingValueControl.EditValue.ToString()) * valuePercent;
                            }
                            break;
                        case PropertyValueType.Float:
                            if (settingPercentControl != null)
                            {
                                settingPercentControl.EditValue = float.Parse(settingValueControl.EditValue.ToString()) * valuePercent;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 条件设定StandValue值改变时
        /// </summary>
        /// <param name="sender">调用者</param>
        /// <param name="e">参数</param>
        private void EditorStandControl_EditValueChanged(object sender, EventArgs e)
        {
            // A change of standard value rescales both limits by their current percentages, so the
            // percentages stay fixed and the limits move.
            // A run that finds nothing, or the clear button, leaves the box empty: the standard
            // value is then kept.
            if (sender is BaseEdit standControl && standControl.Tag != null && standControl.EditValue != null)
            {
                // The new standard value is first stored into the output property, converted to
                // its type. Each limit whose editor and percentage editor both exist is then
                // rescaled. For example, with a high percentage of 1.1 and a new standard value of
                // 300, the high limit becomes 330.
                object value = standControl.EditValue;
                string tag = standControl.Tag.ToString();
                var tags = tag.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                if (tags.Length != 2) return;
                var algorithmCode = tags[0];
                if (AlgorithmTool.OutputProperties.Keys.Contains(algorithmCode))
                {
                    SysaLix.EVSCore.Common.Property.OutputPropertyValue algorithmProperty = AlgorithmTool.OutputProperties[algorithmCode];
                    string targetHighLimitTag = algorithmCode + "#HighLimit";
                    string targetHighLimitPercentTag = targetHighLimitTag + "Percent";
                    string targetLowLimitTag = algorithmCode + "#LowerLimit";
                    string targetLowLimitPercentTag = targetLowLimitTag + "Percent";
                    _algorithmToolOutPutValueEditors.TryGetValue(targetHighLimitTag, out BaseEdit highLimitControl);
                    _algorithmToolOutPutValueEditors.TryGetValue(targetHighLimitPercentTag, out BaseEdit highLimitPercentControl);
                    _algorithmToolOutPutValueEditors.TryGetValue(targetLowLimitTag, out BaseEdit lowLimitControl);
                    _algorithmToolOutPutValueEditors.TryGetValue(targetLowLimitPercentTag, out BaseEdit lowLimitPercentControl);
                    PropertyValueType propertyValueType = AlgorithmTool.OutputProperties[algorithmCode].Property.ValueType;
                    switch (propertyValueType)
                    {
                        case PropertyValueType.Int:
                            int parsedValue = int.Parse(value.ToString());
                            algorithmProperty.StandValue = parsedValue;
                            if (highLimitControl != null && highLimitPercentControl != null)
                            {
                                // Both the limit and the percentage editors are needed. Each
                                // percentage EditValue is unboxed as float.
                                highLimitControl.EditValue = int.Parse(Math.Round(parsedValue * (float)highLimitPercentControl.EditValue).ToString());
                            }
                            if (lowLimitControl != null && lowLimitPercentControl != null)
                            {
                                lowLimitControl.EditValue = int.Parse(Math.Round(parsedValue * (float)lowLimitPercentControl.EditValue).ToString());
                            }
                            break;
                        case PropertyValueType.Double:
                            var parsedValue1 = double.Parse(value.ToString());
                            algorithmProperty.StandValue = parsedValue1;
                            if (highLimitControl != null && highLimitPercentControl != null)
                            {
                                highLimitControl.EditValue = parsedValue1 * (float)highLimitPercentControl.EditValue;
                            }
                            if (lowLimitControl != null && lowLimitPercentControl != null)
                            {
                                lowLimitControl.EditValue = parsedValue1 * (float)lowLimitPercentControl.EditValue;
                            }
                            break;
                        case PropertyValueType.Float:
                            var parsedValue2 = float.Parse(value.ToString());
                            algorithmProperty.StandValue = parsedValue2;
                            if (highLimitControl != null && highLimitPercentControl != null)
                            {
                                highLimitControl.EditValue = parsedValue2 * (float)highLimitPercentControl.EditValue;
                            }
                            // In the Float branch the low limit is rescaled only when both editors
                            // exist and their Tags equal the expected keys. If either editor is
                            // missing, the null-conditional comparison is false.
                            if (lowLimitControl?.Tag.ToString() == targetLowLimitTag && lowLimitPercentControl?.Tag.ToString() == targetLowLimitPercentTag)
                            {
                                lowLimitControl.EditValue = parsedValue2 * (float)lowLimitPercentControl.EditValue;
                            }
                            break;
                        default:
                            // Other value types keep the standard value as a string and move no
                            // limits.
                            algorithmProperty.StandValue = value.ToString();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 输出属性值改变
        /// </summary>
        /// <param name="sender">调用者</param>
        /// <param name="e">参数</param>
        private void OutputItemEditor_EditValueChanged(object sender, EventArgs e)
        {
            // The Tag "code#Kind" selects the output property and which field receives the value.
            // A non-null value is converted to the property's type. A null is stored as null,
            // which clears that field.
            if (sender is BaseEdit outputItemEditor && outputItemEditor.Tag != null)
            {
                object value = outputItemEditor.EditValue;
                var tags = outputItemEditor.Tag.ToString().Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                if (tags.Length != 2) return;
                var algorithmCode = tags[0];
                var limitType = tags[1];
                if (AlgorithmTool.OutputProperties.Keys.Contains(algorithmCode))
                {
                    var algorithmProperty = AlgorithmTool.OutputProperties[algorithmCode];
                    if (value != null)
                    {
                        switch (AlgorithmTool.OutputProperties[algorithmCode].Property.ValueType)
                        {
                            case PropertyValueType.Int:
                                value = int.Parse(value.ToString());
                                break;
                            case PropertyValueType.Double:
                                value = double.Parse(value.ToString());
                                break;
                            case PropertyValueType.Float:
                                value = float.Parse(value.ToString());
                                break;
                            default:
                                value = value.ToString();
                                break;
                        }
                    }

                    // Only HighLimit and LowerLimit compute a percentage. For CompensationValue or
                    // any other kind, limitPercent stays null.
                    object limitPercent = null;
                    if (limitType == "HighLimit")
                    {
                        algorithmProperty.HighLimit = value;
                        // Passing 1 asks for the high-limit ratio and 2 for the low-limit ratio.
                        // For example, a standard value of 200 and a high limit of 230 give 1.15.
                        limitPercent = GetOutputLimitPercnet(algorithmProperty, 1);
                    }
                    else if (limitType == "LowerLimit")
                    {
                        algorithmProperty.LowerLimit = value;
                        limitPercent = GetOutputLimitPercnet(algorithmProperty, 2);
                    }
                    else if (limitType == "CompensationValue")
                    {
                        algorithmProperty.CompensationValue = value;
                    }

                    // "Area#HighLimit" looks up "Area#HighLimitPercent". If that editor exists it
                    // receives the new ratio, which is a float, or null for kinds without a
                    // percentage.
                    if (_algorithmToolOutPutValueEditors.TryGetValue($"{outputItemEditor.Tag}Percent", out BaseEdit editorControl))
                    {
                        editorControl.EditValue = limitPercent;
                    }
                }
            }
        }

        /// <summary>
        /// 设定Gallery菜单点击事件
        /// </summary>
        /// <param name="sender">调用者</param>
        /// <param name="e">参数</param>
        private void Gallery_ItemClick(object sender, DevExpress.XtraBars.Ribbon.GalleryItemClickEventArgs e)
        {
            // A null Tag becomes 0, which matches no popup. The click then only hides whatever was
            // open.
            var tag = Convert.ToInt32(e.Item.Tag ?? "0");
            HidePopupForms();
            ShowPopupForms(tag);
        }
        #endregion

        #region < Method Functions >

        /// <summary>
        /// 刷新值条件设定控件
        /// </summary>
        private void RefreshConditonEditorControlValue()
        {
            // The latest result of each output property is copied into its "#Value" editor. A null
            // result empties the box.
            foreach (var item in AlgorithmTool.OutputProperties.Values)
            {
                var name = item.Property.Code;
                string targetValueTag = name + "#Value";
                if (_algorithmToolOutPutValueEditors.TryGetValue(targetValueTag, out BaseEdit editorControl))
                {
                    editorControl.EditValue = item.Value;
                }

                string targetSetValuetag = name + "#StandValue";
                // In reference-image run mode the result also becomes the shown standard value, so
                // a run there sets the standard values.
                if (_ccdCanvasTool.IsRefrenceImageRunMode && _algorithmToolOutPutValueEditors.TryGetValue(targetSetValuetag, out BaseEdit standValueControl))
                {
                    standValueControl.EditValue = item.Value;
                }
            }
        }

        private bool ValidteAlgorithmToolInfo()
        {
            // Both the reference image code and the loaded image must be present. The Clear button
            // empties both, which blocks saving until a new image is chosen.
            if (string.IsNullOrWhiteSpace(AlgorithmTool.DetectionReferenceImageCode) || AlgorithmTool.DetectionReferenceImage == null)
            {
                // Any open splash screen is closed before the message box is shown.
                SplashScreenManager.CloseForm(false);
                XtraMessageBox.Show("请选择基准图像!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                cmbRegisterImages.Focus();
                return false;
            }

            //检查是否存在 循环引用
            if (AlgorithmTool.SourceImageAlgorithmTool != null)
            {
                // The chain of source tools is walked from this tool, collecting Ids. Reaching an
                // Id already collected means a cycle. For A → B → A, the list is [A, B] when B's
                // source A is found, and saving is refused. The walk ends either at a tool without
                // a source or at the first repeated Id, so a cycle cannot make it loop forever.
                List<string> mirrorCheckIds = new List<string>();
                mirrorCheckIds.Add(AlgorithmTool.Id);

                var testTool = AlgorithmTool;
                while (testTool.SourceImageAlgorithmTool != null)
                {
                    if (mirrorCheckIds.Contains(testTool.SourceImageAlgorithmTool.Id))
                    {
                        SplashScreenManager.CloseForm(false);
                        XtraMessageBox.Show("图像来源循环引用", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    mirrorCheckIds.Add(testTool.SourceImageAlgorithmTool.Id);
                    testTool = testTool.SourceImageAlgorithmTool;
                }
            }

            //检查是否存在 循环引用（结束）

            //检查是否存在 循环引用
            if (AlgorithmTool is AbstractPositionCorrectionAlgorithmTool && AlgorithmTool.PositionCorrectionAlgorithmTool != null)
            {
                // This is the same walk over position-correction links. It runs only when the tool
                // being edited is itself a position-correction tool.
                List<string> mirrorCheckIds = new List<string>();
                mirrorCheckIds.Add(AlgorithmTool.Id);

                var testTool = AlgorithmTool;
                while (testTool.PositionCorrectionAlgorithmTool != null)
                {
                    if (mirrorCheckIds.Contains(testTool.PositionCorrectionAlgorithmTool.Id))
                    {
                        SplashScreenManager.CloseForm(false);
                        XtraMessageBox.Show("补正算法循环引用", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    mirrorCheckIds.Add(testTool.PositionCorrectionAlgorithmTool.Id);
                    testTool = testTool.PositionCorrectionAlgorithmTool;
                }
            }

            //检查是否存在 循环引用（结束）

            return true;
        }

        /// <summary>
        /// 获取输出限值对应参考值的百分比
        /// </summary>
        /// <param name="outputProperty">输出属性</param>
        /// <param name="limitType">限值类型</param>
        /// <returns>输出限值对应参考值的百分比，默认上限返回1.1，下限返回0.9</returns>
        private float GetOutputLimitPercnet(OutputPropertyValue outputProperty, int limitType)
        {
            // The defaults of 1.1 for high and 0.9 for low are returned when there is no standard
            // value or the standard value is zero. Any limitType other than 1 is treated as the
            // low limit.
            float limitPercent = limitType == 1 ? 1.1f : 0.9f;

            var standValue = outputProperty?.StandValue;
            // A missing limit falls back to the standard value, which gives a ratio of 1. For
            // example, a standard value of 50 with no high limit gives 1.0.
            var limitValue = (limitType == 1 ? outputProperty?.HighLimit : outputProperty?.LowerLimit) ?? standValue;
            if (standValue == null) return limitPercent;
            switch (outputProperty.Property.ValueType)
            {
                case PropertyValueType.Int:
                    var parsedStandValue = int.Parse(standValue.ToString());
                    if (parsedStandValue != 0)
                    {
                        // The ratio is computed in float; an Int standard value of 200 with a low
                        // limit of 180 gives 0.9. The float result matches the (float) unboxing
                        // the percentage editors are read with.
                        limitPercent = ((float)int.Parse(limitValue.ToString()) / parsedStandValue);
                    }
                    break;
                case PropertyValueType.Double:
                case PropertyValueType.Float:
                    // Double properties are parsed as float too, so the ratio carries float
                    // precision.
                    var parsedStandValue1 = float.Parse(standValue.ToString());
                    if (parsedStandValue1 != 0)
                    {
                        limitPercent = float.Parse(limitValue.ToString()) / parsedStandValue1;
                    }
                    break;
            }
            return limitPercent;
        }

        /// <summary>
        /// 展示弹窗表单
        /// </summary>
        /// <param name="formTag">弹窗tag</param>
        private void ShowPopupForms(int formTag)
        {
            // The flag is set first and reset only in the default branch, so any unknown tag
            // leaves it false.
            _isRightFormVisible = true;
            switch (formTag)
            {
                case 1:
                    // The ROI manager gets the current canvas image before InitRoiFormControls
                    // builds its controls from it.
                    _searchRoiManagerForm.Image = _ccdCanvasTool.GetCanvasImage();
                    _searchRoiManagerForm.InitRoiFormControls();
                    _searchRoiManagerForm.ShowModal();
                    break;

                case 2:
                    _colorPickerModalForm.ShowModal();
                    break;

                case 3:
                    var pntScreen = pnlMain.PointToScreen(Point.Empty);
                    var size = pnlMain.Size;
                    // The preprocessor popup is created on first use and created again once
                    // disposed. It is placed over pnlMain's screen position and size.
                    if (popupPreProcessorForm == null || popupPreProcessorForm.IsDisposed) popupPreProcessorForm = new FrmPopupPreprocessor(pnlMain);
                    popupPreProcessorForm.Preprocessors = AlgorithmTool.Preprocessors.Processors;
                    popupPreProcessorForm.ShowPopup(pntScreen, size.Width, size.Height);
                    // The tool's preprocessors are cleared and refilled from the popup only when
                    // the popup ends with DialogResult.OK.
                    if (popupPreProcessorForm.DialogResult == DialogResult.OK)
                    {
                        AlgorithmTool.Preprocessors.Clear();
                        AlgorithmTool.Preprocessors.AddPreprocessors(popupPreProcessorForm.Preprocessors);
                    }
                    break;

                default:
                    _isRightFormVisible = false;
                    break;
            }
        }

        /// <summary>
        /// 隐藏弹窗表单
        /// </summary>
        private void HidePopupForms()
        {
            // Each popup is hidden only if it is visible, and the canvas overlay is hidden last.
            _isRightFormVisible = false;
            if (popupPreProcessorForm != null && popupPreProcessorForm.Visible)
            {
                popupPreProcessorForm.HidePopup();
            }

            if (_searchRoiManagerForm != null && _searchRoiManagerForm.Visible)
            {
                _searchRoiManagerForm.HideModal();
            }

            if (_colorPickerModalForm != null && _colorPickerModalForm.Visible)
            {
                _colorPickerModalForm.HideModal();
            }

            HideCanvasDrawingOverlay();
        }

        /// <summary>
        /// 显示画布绘图遮罩层
        /// </summary>
        private void ShowCanvasDrawingOverlay()
        {
            var bounds = pnlMain.ClientRectangle;
            var screenBounds = pnlMain.RectangleToScreen(bounds);
            // The overlay covers pnlMain plus 35 pixels above it. A panel at screen (100, 200)
            // sized 800 × 600 gives an overlay at (100, 165) sized 800 × 635.
            _canvasOverlay.ShowOverlay(new Point(screenBounds.X, screenBounds.Y - 35), screenBounds.Width, screenBounds.Height + 35);
            _isRightFormVisible = true;
        }

        /// <summary>
        /// 隐藏画布绘图遮罩层
        /// </summary>
        private void HideCanvasDrawingOverlay()
        {
            // The flag is cleared only when a visible overlay is actually hidden.
            if (_canvasOverlay != null && _canvasOverlay.Visible)
            {
                _canvasOverlay.HideOverlay();
                _isRightFormVisible = false;
            }
        }
        #endregion

        private void BtnBaseImageRegister_Click(object sender, EventArgs e)
        {
            // The reference-image controls are rebuilt only when registration ends with OK.
            if (_frmReferenceImageRegister.ShowDialog() == DialogResult.OK)
            {
                RenderCcdBaseImageControls();
            }
        }

        private void BtnCacelRegisterImg_Click(object sender, EventArgs e)
        {
            cmbRegisterImages.ClosePopup();
        }

        private void RegisterImageListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click acts only when it lands on the item that is already selected; it then
            // adds that item as if the button were pressed.
            if (registerImageListBox.IndexFromPoint(new Point(e.X, e.Y)) == registerImageListBox.SelectedIndex)
            {
                btnAddRegisterImg.PerformClick();
            }
        }

        private void BtnAddRegisterImg_Click(object sender, EventArgs e)
        {
            string selectedImageCode = registerImageListBox.SelectedValue?.ToString();
            SetDetectionReferenceImage(selectedImageCode);

            cmbRegisterImages.ClosePopup();
        }

        /// <summary>
        /// A blank code only empties the combo text and keeps the tool's current reference image. A
        /// code that no reference image of this CCD's flow matches changes nothing. On a match, the
        /// tool's code and image are set first, then the canvas regions are refreshed on the
        /// image's display image, switched to base-image-only and fitted.
        /// </summary>
        private void SetDetectionReferenceImage(string imageCode)
        {
            if (!string.IsNullOrWhiteSpace(imageCode)) // change select reference image
            {
                var refImage = ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex)?.GetReferenceImage(imageCode);
                if (refImage != null)
                {
                    cmbRegisterImages.Text = refImage.Code;
                    AlgorithmTool.DetectionReferenceImageCode = imageCode;
                    AlgorithmTool.DetectionReferenceImage = refImage;
                    _ccdCanvasTool.RefreshSearchRectRoiData(refImage.DisplayImage);
                    _ccdCanvasTool.ChangeImageState(SystemEnums.ImageProcessStateEnum.BaseImageOnly, true);
                    _ccdCanvasTool.AutoFitImage();
                }
            }
            else
            {
                cmbRegisterImages.Text = string.Empty;
            }
        }

        private void btnClearRegisterImg_Click(object sender, EventArgs e)
        {
            // The code and image are both cleared, so ValidteAlgorithmToolInfo refuses the next
            // save until another image is chosen.
            cmbRegisterImages.Text = string.Empty;
            AlgorithmTool.DetectionReferenceImageCode = null;
            AlgorithmTool.DetectionReferenceImage = null;
            cmbRegisterImages.ClosePopup();
        }

        private void SourceImageListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (sourceImageListBox.IndexFromPoint(new Point(e.X, e.Y)) == sourceImageListBox.SelectedIndex)
            {
                btnAddSourceImage.PerformClick();
            }
        }

        private void BtnAddSourceImage_Click(object sender, EventArgs e)
        {
            if (sourceImageListBox.SelectedItem is DevExpress.XtraEditors.Controls.ImageListBoxItem item)
            {
                // The list box item's ImageIndex selects the key in sourceImagesList, and that key
                // finds the tool on this CCD.
                var selectValueCode = sourceImagesList.Images.Keys[item.ImageIndex];
                var algorithmTool = GetAlgorithmTool(selectValueCode, CCDIndex);
                cmbSourceImages.Text = item.Value.ToString();
                AlgorithmTool.SourceImageAlgorithmToolId = algorithmTool.Id;
                AlgorithmTool.SourceImageAlgorithmTool = algorithmTool;

                // The new source's position-correction tool, when it has one, is taken over;
                // otherwise its reference image is taken over. Cycles this creates are caught only
                // when OK is pressed.
                if (AlgorithmTool.SourceImageAlgorithmTool.PositionCorrectionAlgorithmToolId != null)
                {
                    SetPositionTool(AlgorithmTool.SourceImageAlgorithmTool.PositionCorrectionAlgorithmToolId);
                }
                else
                {
                    SetDetectionReferenceImage(AlgorithmTool.SourceImageAlgorithmTool.DetectionReferenceImageCode);
                }
            }
            cmbSourceImages.ClosePopup();
        }

        private void BtnCancelSourceImage_Click(object sender, EventArgs e)
        {
            cmbSourceImages.ClosePopup();
        }

        private void btnClearSourceImage_Click(object sender, EventArgs e)
        {
            // Only the source link is removed. A reference image or position tool taken over from
            // the source stays set.
            cmbSourceImages.Text = string.Empty;
            AlgorithmTool.SourceImageAlgorithmToolId = null;
            AlgorithmTool.SourceImageAlgorithmTool = null;
            cmbSourceImages.ClosePopup();
        }

        private void PositionImageListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (positionImageListBox.IndexFromPoint(new Point(e.X, e.Y)) == positionImageListBox.SelectedIndex)
            {
                btnAddPositionImg.PerformClick();
            }
        }

        private void BtnAddPositionImg_Click(object sender, EventArgs e)
        {
            if (positionImageListBox.SelectedItem is DevExpress.XtraEditors.Controls.ImageListBoxItem item)
            {
                // The item's ImageIndex selects the key of the position tool in
                // positionImagesList, and the popup closes whether or not anything was selected.
                var selectValueCode = positionImagesList.Images.Keys[item.ImageIndex];
                SetPositionTool(selectValueCode);
            }
            cmbPositionImages.ClosePopup();
        }
    }
}
