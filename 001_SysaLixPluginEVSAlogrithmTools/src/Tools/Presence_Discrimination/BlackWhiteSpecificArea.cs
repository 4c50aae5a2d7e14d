/*
 * Turns the tool's image black and white, either with an automatic threshold or with a user-set
 * grey-level band. It then asks the EVS library for connected regions of the chosen colour inside
 * the active ROI, leaving out NG regions and the detection mask. Regions are filtered by minimum
 * and maximum size and merged by boundary distance inside that library call. The tool sorts the
 * returned regions by size, reports the total area, the region count and the size and bounds of
 * the largest and smallest region, and adds one rectangle per region to the output ROIs. The
 * static constructor builds the input and output schemas once; every instance shares them. The
 * region search runs on the same Image after binarization, with a fixed level of 128, so the two
 * steps must stay in this order.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using PictureProcessCaller;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Presence_Discrimination
{
    [JsonSerializeFlag("b280770c-2dfe-4157-a2b3-b6e7107bf6c3")]
    [AlgorithmTool("PresenceDiscrimination", "BlackWhiteSpecificArea", "指定色（黑白）的面积", "将图像二值化（黑白化）后，检测【白色】或者【黑色】的面积，该工具可以判别对象物的大小，以及检测对象物的有无。区域经过最大最小面积过滤之后再进行合并")]
    public class BlackWhiteSpecificArea : AbstractAlgorithmCanvasTool
    {
        #region 属性

        /// <summary>
        /// Runs once per type, before first use, so both property arrays are shared by every
        /// instance; changing an element changes it for all tools of this type.
        /// </summary>
        static BlackWhiteSpecificArea()
        {
            // Each Code is the key DoRun uses in OutputProperties, so renaming a Code here needs
            // the same change there.
            OutputList = new OutputProperty[]
            {
                new PhysicalAreaUnitOutputProperty{
                    Code= "Area",
                    Name = "面积",
                    Description = "面积",
                    ValueType = PropertyValueType.PhysicalAreaUnit,
                    IsJudgeCondition = true
                },
                new OutputProperty{
                    Code = "Count",
                    Name = "分组数",
                    Description="分组数",
                    ValueType = PropertyValueType.Int,
                    IsJudgeCondition = true
                },
                new OutputProperty{
                    Code = "Size",
                    Name = "瑕疵量",
                    Description="瑕疵量",
                    ValueType = PropertyValueType.Int,
                    IsJudgeCondition = true
                },
                new PhysicalAreaUnitOutputProperty{
                    Code = "BiggestAreaSize",
                    Name = "最大面积",
                    Description="最大面积",
                    ValueType = PropertyValueType.PhysicalAreaUnit,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty{
                    Code = "BiggestAreaWidth",
                    Name = "最大面积宽度",
                    Description="最大面积宽度",
                    ValueType = PropertyValueType.PhysicalLengthUnit,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty{
                    Code = "BiggestAreaHeight",
                    Name = "最大面积高度",
                    Description="最大面积高度",
                    ValueType = PropertyValueType.PhysicalLengthUnit,
                    IsJudgeCondition = true
                },
                new PhysicalAreaUnitOutputProperty{
                    Code = "SmallestAreaSize",
                    Name = "最小面积",
                    Description="最小面积",
                    ValueType = PropertyValueType.PhysicalAreaUnit,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty{
                    Code = "SmallestAreaWidth",
                    Name = "最小面积宽度",
                    Description="最小面积宽度",
                    ValueType = PropertyValueType.PhysicalLengthUnit,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty{
                    Code = "SmallestAreaHeight",
                    Name = "最小面积高度",
                    Description="最小面积高度",
                    ValueType = PropertyValueType.PhysicalLengthUnit,
                    IsJudgeCondition = true
                },
            };

            // Flattening the leading empty array contributes nothing, so the result is the new
            // properties in declared order; Union would drop any that compare equal under default
            // equality.
            InputList = new InputProperty[][] { new InputProperty[0] }
            .SelectMany(array => array).Union(new InputProperty[]
            {
                new InputProperty
                {
                    // DoRun treats only 0 as automatic; any other stored value, not just 1, takes
                    // the manual path that uses StartThreshold, EndThreshold and Inverse.
                    Code = "ThresholdType",
                    Name = "阈值取值方式",
                    Description = "阈值取值方式",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new[]
                    {
                        new EnumItem
                        {
                            Name = "自动计算",
                            Value = 0
                        },
                        new EnumItem
                        {
                            Name = "人为设定",
                            Value = 1
                        },
                    },
                    DefaultValue = 0
                },
                new InputProperty
                {
                    Code = "StartThreshold",
                    Name = "起始阈值",
                    Description = "像素灰度值大于等于起始阈值的为白色",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 100,
                    MinValue = 0,
                    MaxValue = 255
                },
                new InputProperty
                {
                    Code = "EndThreshold",
                    Name = "结束阈值",
                    Description = "像素灰度值小于等于结束阈值的为白色",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 200,
                    MinValue = 0,
                    MaxValue = 255
                },
                new InputProperty
                {
                    Code = "Inverse",
                    Name = "黑白反转",
                    Description = "这个值如果为true，则像素灰度值在阈值中间的为黑色，阈值之外的为白色",
                    ValueType = PropertyValueType.Bool,
                    DefaultValue = false
                },
                new InputProperty
                {
                    Code = "DetectType",
                    Name = "检查类型",
                    Description = "检测白色面积还是黑色面积",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new[]
                    {
                        new EnumItem
                        {
                            // DoRun passes true to getAreas only for 0 (white); any other value
                            // searches black regions.
                            Name = "白色",
                            Value = 0
                        },
                        new EnumItem
                        {
                            Name = "黑色",
                            Value = 1
                        },
                    },
                    DefaultValue = 0
                },
                new InputProperty
                {
                    Code = "MinSize",
                    Name = "最小瑕疵大小",
                    ValueType = PropertyValueType.Int,
                    Description = "最小瑕疵大小",
                    DefaultValue = 10
                },
                new InputProperty
                {
                    Code = "MaxSize",
                    Name = "最大瑕疵大小",
                    ValueType = PropertyValueType.Int,
                    Description = "最大瑕疵大小",
                    DefaultValue = 1000000
                },
                new InputProperty
                {
                    Code = "MinDistance",
                    Name = "区域合并最小边界",
                    ValueType = PropertyValueType.Int,
                    Description = "两个区域边界之间的最小距离小于此值就合并为一个区域",
                    DefaultValue = 0,
                    MinValue = 0,
                    MaxValue = 50
                },
                new InputProperty
                {
                    Code = "IncludeBoundaryArea",
                    Name = "包括边界上的区域",
                    Description = "边界上的区域是否需要统计在内",
                    ValueType = PropertyValueType.Bool,
                    DefaultValue = true
                }
            }).ToArray();
        }

        /// <summary>
        /// Assigned only in the static constructor; the getter hands out this same array instance
        /// on every call.
        /// </summary>
        private static readonly InputProperty[] InputList;
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// Same sharing as InputList: one array instance, returned as is by GetOutputProperties.
        /// </summary>
        private static readonly OutputProperty[] OutputList;
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }
        #endregion

        /// <summary>
        /// Each instance gets its own list; DoRun takes the ROI from the first active entry and the
        /// NG regions from the whole list.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        public override bool CanChangeRoi { get; } = true;
        public override bool SupportMaskRoi { get; } = true;

        /// <summary>
        /// Because this is true, DetectionMaskImage is passed to the region search below.
        /// </summary>
        public override bool SupportMaskImage { get; } = true;

        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                // Both thresholds are read on every run, but only the manual branch uses them.
                var autoThreshold = this.InputProperties["ThresholdType"].Value.ParseInt() == 0;
                var startThreshold = this.InputProperties["StartThreshold"].Value.ParseInt();
                var endThreshold = this.InputProperties["EndThreshold"].Value.ParseInt();
                // When true, the exclusion flag given to getAreas is false, since it is negated in
                // that call.
                var includeBoundaryArea = this.InputProperties["IncludeBoundaryArea"].Value.ParseBool();
                bool success = true;
                if (autoThreshold)
                {
                    // The automatic path gets only the image; StartThreshold, EndThreshold and
                    // Inverse have no effect here.
                    success = EVSArithm.Instance.AutoThreshold(this.Image);
                }
                else
                {
                    var inverse = this.InputProperties["Inverse"].Value.ParseBool();
                    // Following the property descriptions, with the defaults 100 and 200 a pixel
                    // of 150 becomes white and 250 becomes black; with Inverse set the two swap.
                    success = PictureProcessArithm.Gray2Mono(this.Image, startThreshold, endThreshold,
                        inverse);
                }
                // A failure in either binarization path ends the run here with the library's last
                // error, and no outputs are written.
                if (!success)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }


                // If no canvas tool is active, FirstOrDefault yields null and the null-conditional
                // access leaves autoRoiData null.
                var autoRoiData = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
                var roiPoints = autoRoiData.GetRoiPoints();
                // NG regions are gathered from every canvas tool, not only the active one, and are
                // left out of the search.
                var ngRegions = CanvasTools.GetNgRoiPoints();
                EVSArithm.AreaInfo[] areasBig = new EVSArithm.AreaInfo[0];
                // Arguments in order: fixed level 128 on the binarized image, true for white,
                // MinSize and MaxSize filters, MinDistance merge gap, boundary exclusion flag,
                // ROI, NG regions, 9999, and the mask. The empty array only initializes the out
                // variable.
                success = EVSArithm.Instance.getAreas(this.Image,  128, this.InputProperties["DetectType"].Value.ParseInt() == 0, this.InputProperties["MinSize"].Value.ParseInt(), this.InputProperties["MaxSize"].Value.ParseInt(), this.InputProperties["MinDistance"].Value.ParseInt(), out areasBig, !includeBoundaryArea, roiPoints, ngRegions, 9999, this.DetectionMaskImage);

                // The region search failing also returns the library's last error, before any
                // output is set.
                if (!success)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }
                // With no regions found, every numeric output is set to 0 and the run still
                // reports success.
                if (areasBig.Length > 0)
                {
                    // Sorting largest first puts the largest region at index 0 and the smallest
                    // last, and with one region both are the same. For example, sizes 30, 120 and
                    // 50 become 120, 50 and 30, giving Area 200, Count 3, BiggestAreaSize 120 and
                    // SmallestAreaSize 30.
                    areasBig = areasBig.OrderByDescending(x => x.size).ToArray();
                    this.OutputProperties["Area"].Value = areasBig.Sum(a => a.size);
                    this.OutputProperties["Count"].Value = areasBig.Length;
                    // Size gets the same sum as Area.
                    this.OutputProperties["Size"].Value = areasBig.Sum(a => a.size);
                    this.OutputProperties["BiggestAreaSize"].Value = areasBig[0].size;
                    // Width and height are the region's bounding-box w and h.
                    this.OutputProperties["BiggestAreaWidth"].Value = areasBig[0].w;
                    this.OutputProperties["BiggestAreaHeight"].Value = areasBig[0].h;
                    this.OutputProperties["SmallestAreaSize"].Value = areasBig[areasBig.Length - 1].size;
                    this.OutputProperties["SmallestAreaWidth"].Value = areasBig[areasBig.Length - 1].w;
                    this.OutputProperties["SmallestAreaHeight"].Value = areasBig[areasBig.Length - 1].h;
                    var roiData = autoRoiData.GetOutputRoiData();
                    // RenderRectangle is given the box centre: x=10 with w=20 gives 20, and y=4
                    // with h=6 gives 7. One rectangle is added per region, in the sorted order.
                    this._outputRoiDatas.AddRange(areasBig.Select(a =>
                        new RenderRectangle(a.x + a.w / 2, a.y + a.h / 2, a.w, a.h)).ToArray());
                }
                else
                {
                    SetNumericOutputsToZero();
                }
      
                return new OperationResult
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS"
                };
            }
            catch (Exception e)
            {
                // Any exception becomes a failure with Code 99; the earlier library failures
                // return without setting a Code.
                return new OperationResult()
                {
                    Success = false,
                    Code = "99",
                    Message = "Error:" + e.Message
                };
            }
        }
    }

}
