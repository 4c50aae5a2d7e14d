/*
 * Computes the average R, G and B of the tool's image within the active ROI, leaving out NG
 * regions, and publishes the three averages as judge outputs. Per the Threshold description, the
 * image is turned to grey and only pixels brighter than the threshold count. DoRun reads the ROI
 * and the threshold and calls the EVS library once. On success it writes the outputs and adds the
 * ROI, shrunk by 2 in width and height, as the output region.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Presence_Discrimination
{
    [JsonSerializeFlag("4d98ba23-f2e3-4c6b-965a-77122a2c67ea")]
    [AlgorithmTool("PresenceDiscrimination", "ColorComponentSimple", "颜色成分", "检测工件的色彩模式（RGB/HSV），根据该信息，可以检测工件的有无、判别工件的品种、及分辨是否混入了其它颜色的工件")]
    public class ColorComponentSimple : AbstractAlgorithmCanvasTool
    {
        #region 属性

        /// <summary>
        /// Runs once per type; the schema arrays it builds are shared by all instances and returned
        /// as is by the getters.
        /// </summary>
        static ColorComponentSimple()
        {
            OutputList = new[]
            {
               new OutputProperty
                {
                    Code = "R",
                    Name = "R",
                    Description = "搜索区域R的平均值",
                    ValueType = PropertyValueType.Int,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "G",
                    Name = "G",
                    Description = "搜索区域G的平均值",
                    ValueType = PropertyValueType.Int,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "B",
                    Name = "B",
                    Description = "搜索区域B的平均值",
                    ValueType = PropertyValueType.Int,
                    IsJudgeCondition = true
                }
            };

            // The flattened empty array adds nothing, so InputList is just the single Threshold
            // property.
            InputList = new InputProperty[][] { new InputProperty[0] }
            .SelectMany(array => array).Union(new InputProperty[]
            {
               new InputProperty
                {
                    // With the default 0, any pixel whose grey value is above 0 takes part in the
                    // averages.
                    Code = "Threshold",
                    Name = "阈值",
                    Description = "彩色图像先转为灰度图。像素灰度值大于阈值的为白色，小于阈值的为黑色。最后统计白色像素位置的彩色成分。",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 0,
                    MinValue = 0,
                    MaxValue = 255
                }
            }).ToArray();
        }

        private static readonly InputProperty[] InputList;
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        private static readonly OutputProperty[] OutputList;
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }
        #endregion
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        public override bool CanChangeRoi { get; } = true;
        public override bool SupportMaskRoi { get; } = true;

        /// <summary>
        /// Unlike the region tool, this method has no try/catch, so exceptions from the library or
        /// ROI calls reach the caller.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            var autoRoiData = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            var roiPoints = autoRoiData.GetRoiPoints();
            var ngRegions = CanvasTools.GetNgRoiPoints();

            var threshold = this.InputProperties["Threshold"].Value.ParseInt();
            // Zero-initialized because ref arguments must be definitely assigned; the library call
            // fills them.
            int r = 0, g = 0, b = 0;
            if (!EVSArithm.Instance.getDIBChannelAverage(this.Image, ref r, ref g, ref b, threshold, roiPoints, ngRegions))
            {
                // On failure the outputs keep their previous values, and the generic result
                // carries no Bitmap.
                return new OperationResult<System.Drawing.Bitmap>
                {
                    Success = false,
                    Message = "获取图像RGB平均值失败：" + EVSArithm.LastError
                };
            }
            this.OutputProperties["R"].Value = r;
            this.OutputProperties["G"].Value = g;
            this.OutputProperties["B"].Value = b;

            var roiData = (autoRoiData).GetOutputRoiData();
            // A 100 by 60 ROI is reported as 98 by 58; the change is made on the object returned
            // by GetOutputRoiData before it is added.
            roiData.Width -= 2;
            roiData.Height -= 2;
            this._outputRoiDatas.Add(roiData);
            return new OperationResult
            {
                Success = true,
                Code = "0",
                Message = "SUCCESS"
            };
        }
    }
}
