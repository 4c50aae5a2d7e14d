/*
 * Loads the tool being edited (AlgorithmTool) into the editing form and builds the pickers and
 * condition panels that edit it, using the current project's image process flow for CCDIndex.
 * RenderToolSettingForm checks each stored reference (source image, position correction,
 * coordinate system, datum plane, reference image, mask) against that flow, clears ids that no
 * longer resolve to a tool of the right kind, and writes each label into its combo box. It then
 * rebuilds the input and output condition panels through CreateToolConditionEditorControl and
 * CreateOutputConditionEditorControl. The Render*ImageControls methods refill the icon list boxes
 * with candidate tools. They reselect the stored choice by rebuilding the same "T{Id} {Name}"
 * label, so every label must keep that format.
 */
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSLib.Message;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace SysaLix.EasyVisionSystem
{
    public partial class FrmEditAlgorithmTool : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        /// <summary>
        /// 渲染工具设置表单
        /// </summary>
        private void RenderToolSettingForm()
        {
            // With no tool set, nothing is rendered and every combo keeps its previous text.
            if (AlgorithmTool != null)
            {
                // The id shown gets a "T" prefix, e.g. Id "3" shows as "T3". Every combo and list
                // label below uses "T" + Id + " " + Name, and the list selection code finds
                // entries by rebuilding that exact string.
                txtToolID.Text = "T" + AlgorithmTool.Id;
                txtToolName.Text = AlgorithmTool.Name;
                // Every id below is looked up in this flow, and it is used without a null check.
                ImageProcessFlowConfig imageProcessFlow = ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex);
                // 设置源图像控件
                if (!string.IsNullOrWhiteSpace(AlgorithmTool.SourceImageAlgorithmToolId))
                {
                    // The source tool comes from the tool's own property and is not looked up in
                    // the flow. When that property returns null, the stored id is cleared.
                    IAlgorithmTool tmp = AlgorithmTool.SourceImageAlgorithmTool;
                    if (tmp != null)
                    {
                        cmbSourceImages.Text = "T" + tmp.Id + " " + tmp.Name;
                    }
                    else
                    {
                        // This clears the id on the tool itself, not just on the form, so opening
                        // the editor changes the tool's stored settings.
                        AlgorithmTool.SourceImageAlgorithmToolId = null;
                    }
                }
                // 设置定位搬运工具
                if (!string.IsNullOrWhiteSpace(AlgorithmTool.PositionCorrectionAlgorithmToolId))
                {
                    // A missing tool comes back as null and fails the type check, so an unknown id
                    // and a tool of the wrong kind both take the clearing branch.
                    IAlgorithmTool tmp = imageProcessFlow.GetAlgorithmTool(AlgorithmTool.PositionCorrectionAlgorithmToolId);
                    if (tmp is AbstractPositionCorrectionAlgorithmTool)
                    {
                        // The id and the object reference are written together so both always name
                        // the same tool.
                        AlgorithmTool.PositionCorrectionAlgorithmToolId = tmp.Id;
                        AlgorithmTool.PositionCorrectionAlgorithmTool = tmp as AbstractPositionCorrectionAlgorithmTool;
                        cmbPositionImages.Text = "T" + tmp.Id + " " + tmp.Name;
                    }
                    else
                    {
                        AlgorithmTool.PositionCorrectionAlgorithmToolId = null;
                        AlgorithmTool.PositionCorrectionAlgorithmTool = null;
                    }
                }
                // 设置坐标系工具
                if (!string.IsNullOrWhiteSpace(AlgorithmTool.CoordinateSystemAlgorithmToolId))
                {
                    // Coordinate-system references are checked the same way as position
                    // correction: a wrong kind or missing tool clears both the id and the
                    // reference.
                    IAlgorithmTool tmp = imageProcessFlow.GetAlgorithmTool(AlgorithmTool.CoordinateSystemAlgorithmToolId);
                    if (tmp is AbstractCoordinateSystemAlgorithmTool)
                    {
                        AlgorithmTool.CoordinateSystemAlgorithmToolId = tmp.Id;
                        AlgorithmTool.CoordinateSystemAlgorithmTool = tmp as AbstractCoordinateSystemAlgorithmTool;
                        cmbCoordinateSystemImages.Text = "T" + tmp.Id + " " + tmp.Name;
                        // 坐标系工具中含有定位工具
                        if (tmp.PositionCorrectionAlgorithmTool != null)
                        {
                            IAlgorithmTool posImgTool = tmp.PositionCorrectionAlgorithmTool;
                            AlgorithmTool.PositionCorrectionAlgorithmToolId = posImgTool.Id;
                            AlgorithmTool.PositionCorrectionAlgorithmTool = posImgTool as AbstractPositionCorrectionAlgorithmTool;
                            cmbPositionImages.Text = "T" + posImgTool.Id + " " + posImgTool.Name;
                        }
                    }
                    else
                    {
                        AlgorithmTool.CoordinateSystemAlgorithmToolId = null;
                        AlgorithmTool.CoordinateSystemAlgorithmTool = null;
                    }
                }
                // 设置基准面工具
                if (!string.IsNullOrWhiteSpace(AlgorithmTool.DatumPlaneAlgorithmToolId))
                {
                    // This block runs after the coordinate-system block, so when both linked tools
                    // carry a position correction tool, the datum plane's one is the one kept.
                    IAlgorithmTool tmp = imageProcessFlow.GetAlgorithmTool(AlgorithmTool.DatumPlaneAlgorithmToolId);
                    if (tmp is AbstractDatumPlaneAlgorithmTool)
                    {
                        AlgorithmTool.DatumPlaneAlgorithmToolId = tmp.Id;
                        AlgorithmTool.DatumPlaneAlgorithmTool = tmp as AbstractDatumPlaneAlgorithmTool;
                        cmbDatumPlaneImages.Text = "T" + tmp.Id + " " + tmp.Name;
                        // 基准面工具中含有定位工具
                        if (tmp.PositionCorrectionAlgorithmTool != null)
                        {
                            AbstractPositionCorrectionAlgorithmTool posImgTool = tmp.PositionCorrectionAlgorithmTool;
                            AlgorithmTool.PositionCorrectionAlgorithmToolId = posImgTool.Id;
                            AlgorithmTool.PositionCorrectionAlgorithmTool = posImgTool;
                            cmbPositionImages.Text = "T" + posImgTool.Id + " " + posImgTool.Name;
                        }
                    }
                    else
                    {
                        AlgorithmTool.DatumPlaneAlgorithmToolId = null;
                        AlgorithmTool.DatumPlaneAlgorithmTool = null;
                    }
                }
                // 设置参考图工具
                if (!string.IsNullOrWhiteSpace(AlgorithmTool.DetectionReferenceImageCode) && imageProcessFlow.ReferenceImages.ContainsKey(AlgorithmTool.DetectionReferenceImageCode))
                {
                    IReferenceImage referenceImageTool = imageProcessFlow.GetReferenceImage(AlgorithmTool.DetectionReferenceImageCode);
                    cmbRegisterImages.Text = referenceImageTool.Code;
                    AlgorithmTool.DetectionReferenceImageCode = referenceImageTool.Code;
                    AlgorithmTool.DetectionReferenceImage = referenceImageTool;
                }
                else
                {
                    AlgorithmTool.DetectionReferenceImageCode = null;
                    AlgorithmTool.DetectionReferenceImage = null;
                }
                // 设置掩膜图像工具
                IAlgorithmTool maskTool = AlgorithmTool.MaskImageAlgorithmTool;
                if (maskTool != null)
                {
                    cmbMaskImages.Text = "T" + maskTool.Id + " " + maskTool.Name;
                }
                else
                {
                    AlgorithmTool.MaskImageAlgorithmToolId = null;
                }
                // 显示算法输入条件
                RenderInputConditionControls();
                // 显示算法判定条件
                RenderOutputConditionControls();
            }
        }
        /// <summary>
        /// 渲染算法输入条件界面
        /// </summary>
        private void RenderInputConditionControls()
        {
            if (AlgorithmTool == null) return;
            // SuspendLayout and BeginUpdate batch all additions into one layout pass, and they
            // pair with EndUpdate and ResumeLayout(false) at the end. Clear removes the controls
            // from the previous render so repeated calls do not stack duplicates.
            layoutInputCondition.SuspendLayout();
            layoutInputConditionGroup.BeginUpdate();
            layoutInputConditionGroup.Clear();
            #region 输入条件
            {
                // 获取算法工具的ROI工具
                List<CanvasToolInfo> canvasToolInfos = new List<CanvasToolInfo>();
                // Only tools that implement ICanvasToolRequired supply canvas tools. For other
                // tools the list stays empty, so no group receives a tag.
                if (AlgorithmTool is ICanvasToolRequired canvasTool)
                {
                    canvasToolInfos.AddRange(canvasTool.CanvasTools);
                }
                InputProperty[] inputProperties = AlgorithmTool.GetInputProperties();
                // key:Input.RoiIndex value:ICanvasTool.Id
                Dictionary<int, string> toolIdDic = new Dictionary<int, string>();
                // Each distinct RoiToolIndex is mapped to the Id of the canvas tool at that
                // position. Indices for which TryGetValue fails are left out, and the group of
                // such an index gets no tag.
                foreach (int index in inputProperties.Select(x => x.RoiToolIndex).Distinct())
                {
                    if (canvasToolInfos.TryGetValue(index, out var canvasToolInfo))
                    {
                        toolIdDic[index] = canvasToolInfo.Id;
                    }
                }

                // 筛选输入条件
                var inputItemInfos = inputProperties.Where(x => !x.IsAdvanced)
                .GroupBy(x => x.Group).OrderBy(o => o.Key);
                var inputAdvancedItemInfos = inputProperties.Where(x => x.IsAdvanced);

                foreach (var inputItemInfo in inputItemInfos)
                {
                    // Items with a blank group key go straight into the top-level group. A named
                    // key gets its own collapsible subgroup.
                    LayoutControlGroup itemConfigGroup = layoutInputConditionGroup;
                    if (!string.IsNullOrWhiteSpace(inputItemInfo.Key))
                    {
                        itemConfigGroup = layoutInputConditionGroup.AddGroup(inputItemInfo.Key);
                        // The group's tag is taken from the first item's RoiToolIndex only, so all
                        // items in a group are treated as sharing one canvas tool.
                        if (toolIdDic.TryGetValue((int)inputItemInfo.FirstOrDefault().RoiToolIndex, out string canvasToolId))
                        {
                            itemConfigGroup.Tag = canvasToolId;
                        }
                        itemConfigGroup.ExpandButtonVisible = true;
                    }
                    foreach (var inputItem in inputItemInfo)
                    {
                        // The starting value is the tool's stored value for this code, or an empty
                        // string when the tool has no entry for it. canClear is false for every
                        // input editor.
                        object inputItemvalue = AlgorithmTool.InputProperties.ContainsKey(inputItem.Code) ?
                         AlgorithmTool.InputProperties[inputItem.Code].Value : string.Empty;

                        CreateToolConditionEditorControl(itemConfigGroup, inputItem.Code, inputItem.Name, inputItem.Description,
                                                              inputItem.ValueType, inputItemvalue,
                                                              inputItem.MinValue, inputItem.MaxValue, InputItemEditor_EditValueChanged,
                                                              canClear: false, inputItem.EnumItems);
                    }
                    // A separator follows every group, including the unnamed top-level one, and is
                    // tagged with the group key, which may be null or blank.
                    var itemSeparator = new SimpleSeparator();
                    itemSeparator.Name = "simpleSeparator" + inputItemInfo.Key;
                    itemSeparator.Text = inputItemInfo.Key + "检测条件分割线";
                    itemSeparator.Tag = inputItemInfo.Key;
                    layoutInputConditionGroup.Add(itemSeparator);
                }
                // 添加高级参数
                if (inputAdvancedItemInfos.Any())
                {
                    // Each advanced group becomes one collapsed subgroup. A null key gives the
                    // title "高级参数", while an empty key still gives "高级参数 - " because only null is
                    // tested.
                    var inputAdvanceds = inputAdvancedItemInfos.GroupBy(x => x.Group).OrderBy(o => o.Key);
                    foreach (var inputAdvancedItemInfo in inputAdvanceds)
                    {
                        string group = inputAdvancedItemInfo.Key == null ? string.Empty : " - " + inputAdvancedItemInfo.Key;
                        LayoutControlGroup advancedGroup = layoutInputConditionGroup.AddGroup("高级参数" + group);
                        advancedGroup.ExpandButtonVisible = true;
                        advancedGroup.Expanded = false;

                        foreach (var inputItem in inputAdvancedItemInfo)
                        {
                            object inputItemvalue = AlgorithmTool.InputProperties.ContainsKey(inputItem.Code) ?
                                AlgorithmTool.InputProperties[inputItem.Code].Value : "";
                            // Advanced item names carry their group as a prefix, e.g. group "A"
                            // and name "Width" show as "A_Width". A blank group leaves the name
                            // unchanged.
                            string name = string.IsNullOrWhiteSpace(inputItem.Group) ? inputItem.Name : inputItem.Group + "_" + inputItem.Name;
                            CreateToolConditionEditorControl(advancedGroup, inputItem.Code, name, inputItem.Description,
                                                             inputItem.ValueType, inputItemvalue,
                                                             inputItem.MinValue, inputItem.MaxValue,
                                                             InputItemEditor_EditValueChanged,
                                                             canClear: false, inputItem.EnumItems);
                        }
                    }
                }
            }
            #endregion
            // This ends the batched update opened above, so the layout is computed once for all
            // the added items.
            layoutInputConditionGroup.EndUpdate();
            layoutInputCondition.ResumeLayout(false);
        }
        /// <summary>
        /// 渲染算法输出判定条件界面
        /// </summary>
        private void RenderOutputConditionControls()
        {
            if (AlgorithmTool == null) return;
            // This uses the same suspend, clear and resume pattern as the input panel, applied to
            // the check-condition layout.
            layoutCheckCondition.SuspendLayout();
            layoutCheckConditionGroup.BeginUpdate();
            layoutCheckConditionGroup.Clear();
            #region 输出条件
            {
                // 显示工具的输出判定条件
                OutputProperty[] outputProperties = AlgorithmTool.GetOutputProperties();
                foreach (var outputProperty in outputProperties)
                {
                    // One collapsible group is made per output property and tagged with its Code.
                    // The group is added before the stored value is checked.
                    LayoutControlGroup g = layoutCheckConditionGroup.AddGroup(outputProperty.Name);
                    g.Tag = outputProperty.Code;
                    g.ExpandButtonVisible = true;
                    AlgorithmTool.OutputProperties.TryGetValue(outputProperty.Code, out OutputPropertyValue pv);
                    // When the tool has no stored value for this code, an error is shown and the
                    // loop moves on. The empty group already added stays in the layout without a
                    // separator.
                    if (pv == null)
                    {
                        MessageCenter.Instance.Error("输出条件:" + outputProperty.Code + " 未找到,算法名称:" + AlgorithmTool.Name,
                                                         MessageMode.WindowControl);
                        continue;
                    }
                    CreateOutputConditionEditorControl(g, pv);
                    var itemSeparator = new SimpleSeparator();
                    itemSeparator.Name = "simpleSeparator" + outputProperty.Code;
                    itemSeparator.Text = outputProperty.Name + "判定条件分割线";
                    itemSeparator.Tag = outputProperty.Code;
                    layoutCheckConditionGroup.Add(itemSeparator);
                }
            }
            #endregion
            layoutCheckConditionGroup.EndUpdate();
            // ResumeLayout(false) restores layout handling without forcing an immediate layout
            // pass here.
            layoutCheckCondition.ResumeLayout(false);
        }
        /// <summary>
        /// 渲染坐标系工具图标控件
        /// </summary>
        private void RenderCoordinateSystemImageControls()
        {
            // A coordinate-system tool gets no coordinate-system list. The method returns before
            // clearing, so the list keeps any earlier contents.
            if (AlgorithmTool is AbstractCoordinateSystemAlgorithmTool) return;
            // 清除
            coordinateSystemImagesList.Images.Clear();
            coordinateSystemImageListBox.Items.Clear();
            foreach (IAlgorithmTool algoTool in ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex).AlgorithmTools.Values)
            {
                if (algoTool is AbstractCoordinateSystemAlgorithmTool)
                {
                    Image img = null;
                    // When a thumbnail exists, a clone of it goes into the image list; a tool
                    // without one is added with a null image.
                    Image thumbIcon = algoTool.ThumbIcon.ToValidImage(null);
                    if (thumbIcon != null) img = (Image)thumbIcon.Clone();
                    coordinateSystemImagesList.Images.Add(img, algoTool.Id);
                    // The image's index under its key becomes the list item's image index, which
                    // ties each row to its icon.
                    int index = coordinateSystemImagesList.Images.Keys.IndexOf(algoTool.Id);
                    coordinateSystemImageListBox.Items.Add("T" + algoTool.Id + " " + algoTool.Name, index);
                }
            }
            if (coordinateSystemImageListBox.Items.Count > 0)
            {
                // An empty id leaves nothing selected. Otherwise the label is rebuilt and searched
                // for; a null tool gives "T " and IndexOf returns -1, which also clears the
                // selection.
                if (string.IsNullOrEmpty(AlgorithmTool.CoordinateSystemAlgorithmToolId)) coordinateSystemImageListBox.SelectedIndex = -1;
                else
                {
                    AbstractCoordinateSystemAlgorithmTool tool = AlgorithmTool.CoordinateSystemAlgorithmTool;
                    string selectStr = "T" + tool?.Id + " " + tool?.Name;
                    coordinateSystemImageListBox.SelectedIndex = coordinateSystemImageListBox.Items.IndexOf(selectStr);
                }
            }
        }
        // 基准面工具
        private void RenderDatumPlaneImageControls()
        {
            // Datum-plane tools follow the coordinate-system pattern: a datum-plane tool returns
            // early and gets no list of its peers.
            if ((AlgorithmTool is AbstractDatumPlaneAlgorithmTool)) return;
            // 清除
            datumPlaneImagesList.Images.Clear();
            datumPlaneImageListBox.Items.Clear();
            foreach (IAlgorithmTool algoTool in ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex).AlgorithmTools.Values)
            {
                if (algoTool is AbstractDatumPlaneAlgorithmTool)
                {
                    Image img = null;
                    Image thumbIcon = algoTool.ThumbIcon.ToValidImage(null);
                    if (thumbIcon != null) img = (Image)thumbIcon.Clone();
                    // The image is stored under the tool id, so the following IndexOf finds the
                    // icon just added.
                    datumPlaneImagesList.Images.Add(img, algoTool.Id);
                    int index = datumPlaneImagesList.Images.Keys.IndexOf(algoTool.Id);
                    datumPlaneImageListBox.Items.Add("T" + algoTool.Id + " " + algoTool.Name, index);
                }
            }
            if (datumPlaneImageListBox.Items.Count > 0)
            {
                // When the stored tool's name no longer matches a listed label, IndexOf gives -1
                // and nothing is selected.
                if (string.IsNullOrEmpty(AlgorithmTool.DatumPlaneAlgorithmToolId)) datumPlaneImageListBox.SelectedIndex = -1;
                else
                {
                    AbstractDatumPlaneAlgorithmTool tool = AlgorithmTool.DatumPlaneAlgorithmTool;
                    string selectStr = "T" + tool?.Id + " " + tool?.Name;
                    datumPlaneImageListBox.SelectedIndex = datumPlaneImageListBox.Items.IndexOf(selectStr);
                }
            }
        }
        /// <summary>
        /// 渲染掩膜图像工具
        /// </summary>
        private void RenderMaskImageControls()
        {
            // 清除
            maskImagesList.Images.Clear();
            // Both the image list and the item list are cleared so that the image indices start
            // from zero again.
            maskImageListBox.Items.Clear();
            // 数学计算工具不可以为掩膜图像工具
            var algoTools = ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex).AlgorithmTools.Values
                .Where(x => !(x is IMathematicalOperationTool) && x.Id != AlgorithmTool.Id);
            foreach (var algoTool in algoTools)
            {
                // With ?., a missing thumbnail yields a null image instead of an exception.
                var img = algoTool.ThumbIcon.ToValidImage(null)?.Clone() as Image;
                maskImagesList.Images.Add(img, algoTool.Id);
                var index = maskImagesList.Images.Keys.IndexOf(algoTool.Id);
                maskImageListBox.Items.Add("T" + algoTool.Id + " " + algoTool.Name, index);
            }
            if (maskImageListBox.Items.Count > 0)
            {
                if (string.IsNullOrEmpty(AlgorithmTool.MaskImageAlgorithmToolId)) maskImageListBox.SelectedIndex = -1;
                else
                {
                    IAlgorithmTool tool = AlgorithmTool.MaskImageAlgorithmTool;
                    // A mask id whose tool no longer resolves is cleared on the tool, and the list
                    // is left unselected.
                    if (tool != null)
                    {
                        string selectStr = "T" + tool.Id + " " + tool.Name;
                        maskImageListBox.SelectedIndex = maskImageListBox.Items.IndexOf(selectStr);
                    }
                    else AlgorithmTool.MaskImageAlgorithmToolId = null;
                }
            }
        }
        /// <summary>
        /// 渲染已注册的源图像工具
        /// </summary>
        private void RenderSourceImageControls()
        {
            // 清除
            sourceImagesList.Images.Clear();
            sourceImageListBox.Items.Clear();
            // 数学计算工具不可以为被定位(为源)图像工具
            var algoTools = ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex).AlgorithmTools.Values
                .Where(x => !(x is IMathematicalOperationTool) && x.Id != AlgorithmTool.Id);
            foreach (var algoTool in algoTools)
            {
                // The cloned icon is keyed by tool id so the matching row can find its image
                // index.
                var img = algoTool.ThumbIcon.ToValidImage(null)?.Clone() as Image;
                sourceImagesList.Images.Add(img, algoTool.Id);
                var index = sourceImagesList.Images.Keys.IndexOf(algoTool.Id);
                sourceImageListBox.Items.Add("T" + algoTool.Id + " " + algoTool.Name, index);
            }
            if (sourceImageListBox.Items.Count > 0)
            {
                if (string.IsNullOrEmpty(AlgorithmTool.SourceImageAlgorithmToolId)) sourceImageListBox.SelectedIndex = -1;
                else
                {
                    var tool = AlgorithmTool.SourceImageAlgorithmTool;
                    // When the stored source id no longer resolves to a tool, it is cleared on the
                    // tool, as RenderToolSettingForm also does.
                    if (tool != null)
                    {
                        string selectStr = "T" + tool.Id + " " + tool.Name;
                        sourceImageListBox.SelectedIndex = sourceImageListBox.Items.IndexOf(selectStr);
                    }
                    else AlgorithmTool.SourceImageAlgorithmToolId = null;
                }
            }
        }
        /// <summary>
        /// 渲染定位图像工具
        /// </summary>
        private void RenderPositionCorrectImageControls()
        {
            // 清除
            positionImagesList.Images.Clear();
            positionImageListBox.Items.Clear();
            foreach (IAlgorithmTool algoTool in ProjectManager.CurrentProject.GetImageProcessFlow(CCDIndex).AlgorithmTools.Values)
            {
                // Only position-correction tools other than the edited one are offered.
                if (algoTool is AbstractPositionCorrectionAlgorithmTool && algoTool.Id != AlgorithmTool.Id)
                {
                    Image img = null;
                    Image thumbIcon = algoTool.ThumbIcon.ToValidImage(null);
                    if (thumbIcon != null) img = (Image)thumbIcon.Clone();
                    positionImagesList.Images.Add(img, algoTool.Id);
                    int index = positionImagesList.Images.Keys.IndexOf(algoTool.Id);
                    positionImageListBox.Items.Add("T" + algoTool.Id + " " + algoTool.Name, index);
                }
            }
            if (positionImageListBox.Items.Count > 0)
            {
                if (string.IsNullOrEmpty(AlgorithmTool.PositionCorrectionAlgorithmToolId)) positionImageListBox.SelectedIndex = -1;
                else
                {
                    // tool is read through ?. as well, so a stored id with no resolved tool
                    // searches for "T ", finds nothing and leaves the selection cleared.
                    AbstractPositionCorrectionAlgorithmTool tool = AlgorithmTool.PositionCorrectionAlgorithmTool;
                    string selectStr = "T" + tool?.Id + " " + tool?.Name;
                    positionImageListBox.SelectedIndex = positionImageListBox.Items.IndexOf(selectStr);
                }
            }
        }
    }
}
