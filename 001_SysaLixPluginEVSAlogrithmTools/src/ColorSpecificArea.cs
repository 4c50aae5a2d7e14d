/*
 * Measures how much of an image falls into extracted regions and reports their total, count and
 * largest and smallest members. The static constructor builds one shared input list and one shared
 * output list, which the two getters return. DoRun reads the active region and the user inputs and
 * calls EVSArithm.Instance.getAreas. It then sorts the areas it finds by size, fills the nine
 * outputs, and queues one rectangle per area for display. Every exception inside DoRun becomes a
 * failed result rather than escaping.
 */
using EVSArithmCaller;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Enums;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools
{
    namespace Tools.Presence_Discrimination
    {
        [AlgorithmTool(AlogrithmGroup.PresenceDiscrimination, "ColorSpecificArea", "指定色（彩色）的面积", "从图像中抽取任意颜色（彩色二值化）后，检测该颜色的面积。当黑白（二值化）无法达到预期效果的时候推荐采用该工具。区域经过最大最小面积过滤之后再进行合并")]
        [JsonSerializeFlag("4b8746eb-e653-4270-b576-e42fab702490")]
        public class ColorSpecificArea : AbstractAlgorithmCanvasTool
        {
            /// <summary>
            /// Shared by every instance, because it is built once in the static constructor.
            /// GetInputProperties hands out this same array each time.
            /// </summary>
            static readonly InputProperty[] InputList;

            static readonly OutputProperty[] OutputList;

            static ColorSpecificArea()
            {
                // Nine outputs, all usable as judge conditions. The area-unit types hold sizes and
                // the length-unit types hold widths and heights, which DoRun fills from size, w
                // and h.
                OutputList = new OutputProperty[]
                {
                    new PhysicalAreaUnitOutputProperty{ Code="Area",Name="面积",Description="面积",ValueType=PropertyValueType.Double,IsJudgeCondition=true},
                    new OutputProperty{ Code="Count",Name="分组数",Description="分组数",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty{ Code="Size",Name="瑕疵量",Description="瑕疵量",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new PhysicalAreaUnitOutputProperty{ Code="BiggestAreaSize",Name="最大面积",Description="最大面积",ValueType=PropertyValueType.Double,IsJudgeCondition=true},
                    new PhysicalLengthUnitOutputProperty{ Code="BiggestAreaWidth",Name="最大面积宽度",Description="最大面积宽度",ValueType=PropertyValueType.Double,IsJudgeCondition=true},
                    new PhysicalLengthUnitOutputProperty{ Code="BiggestAreaHeight",Name="最大面积高度",Description="最大面积高度",ValueType=PropertyValueType.Double,IsJudgeCondition=true},
                    new PhysicalAreaUnitOutputProperty{ Code="SmallestAreaSize",Name="最小面积",Description="最小面积",ValueType=PropertyValueType.Double,IsJudgeCondition=true},
                    new PhysicalLengthUnitOutputProperty{ Code="SmallestAreaWidth",Name="最小面积宽度",Description="最小面积宽度",ValueType=PropertyValueType.Double,IsJudgeCondition=true},
                    new PhysicalLengthUnitOutputProperty{ Code="SmallestAreaHeight",Name="最小面积高度",Description="最小面积高度",ValueType=PropertyValueType.Double,IsJudgeCondition=true},
                };
                // The two empty sequences add nothing, and Union also removes duplicates. The
                // result is the five inputs below, in the order listed, with MinSize and MaxSize
                // bounding area size and Threshold limited to 0–255.
                InputList = new[]
                {
                    new InputProperty[] { }.Select(a => a),
                    new InputProperty[]
                    {
                        new InputProperty{ Code="MinSize",Name="最小瑕疵大小",ValueType=PropertyValueType.Int,Description="最小瑕疵大小",DefaultValue=10},
                        new InputProperty{ Code="MaxSize",Name="最大瑕疵大小",ValueType=PropertyValueType.Int,Description="最大瑕疵大小",DefaultValue=1000000},
                        new InputProperty{ Code="Threshold",Name="阈值",Description="像素灰度值大于阈值的为白色，小于阈值的为黑色",ValueType=PropertyValueType.Int,DefaultValue=128,MinValue=0,MaxValue=255},
                        new InputProperty{ Code="MinDistance",Name="区域合并最小边界",ValueType=PropertyValueType.Int,Description="两个区域边界之间的最小距离小于此值就合并为一个区域",DefaultValue=0,MinValue=0,MaxValue=50},
                        new InputProperty{ Code="IncludeBoundaryArea",Name="包括边界上的区域",Description="边界上的区域是否需要统计在内",ValueType=PropertyValueType.Bool,DefaultValue=true},
                    }
                }.SelectMany(array => array).Union(new InputProperty[] { }).ToArray();
            }

            public override InputProperty[] GetInputProperties()
            {
                return InputList;
            }

            public override OutputProperty[] GetOutputProperties()
            {
                return OutputList;
            }

            /// <summary>
            /// Reads the ROI, mask and inputs, runs the area search, and writes outputs only when
            /// the library call reports success.
            /// </summary>
            protected override OperationResult DoRun(bool editMode = false)
            {
                try
                {
                    // Only the first canvas tool with IsActived set supplies the region. The ?.
                    // operator leaves area null when there is no such tool.
                    var editingTool = CanvasTools.FirstOrDefault(x => x.IsActived);
                    var area = editingTool?.AutoRoiData;
                    var roiPoints = area.GetRoiPoints();
                    var ngRoiPoints = CanvasTools.GetNgRoiPoints();
                    // ParseInt and ParseBool convert the stored input values, and any exception
                    // they throw is caught below.
                    var th = InputProperties["Threshold"].Value.ParseInt();
                    var includeEdge = InputProperties["IncludeBoundaryArea"].Value.ParseBool();
                    // Overwritten by the out argument of getAreas, so this empty array is only the
                    // starting value.
                    EVSArithm.AreaInfo[] areasInfo = new EVSArithm.AreaInfo[0];
                    // IncludeBoundaryArea is inverted before it is passed. A checked box therefore
                    // reaches the library as false in that argument. The same mask points and
                    // DetectionMaskImage go along with the ROI.
                    var flag = EVSArithm.Instance.getAreas(Image, th, true,
                        InputProperties["MinSize"].Value.ParseInt(),
                        InputProperties["MaxSize"].Value.ParseInt(),
                        InputProperties["MinDistance"].Value.ParseInt(),
                        out areasInfo, !includeEdge, roiPoints, ngRoiPoints, 9999, DetectionMaskImage);
                    // On failure the library's LastError becomes the message, and Code is left
                    // unset.
                    if (!flag)
                    {
                        return new OperationResult { Success = false, Message = EVSArithm.LastError };
                    }
                    // With no areas, every output is set to zero and the run still succeeds,
                    // so no value from an earlier run is kept.
                    if (areasInfo.Length != 0)
                    {
                        // Sorting largest first puts the biggest area at index 0 and the smallest
                        // at the last index. For example, sizes 50, 300 and 120 become 300, 120,
                        // 50, giving Biggest 300, Smallest 50, Count 3 and a total of 470.
                        areasInfo = areasInfo.OrderByDescending((EVSArithm.AreaInfo x) => x.size).ToArray();
                        // Area and Size both receive the sum of all sizes.
                        OutputProperties["Area"].Value = (from a in areasInfo
                                                                                                     select a.size).Sum();
                        OutputProperties["Count"].Value = areasInfo.Length;
                        OutputProperties["Size"].Value = (from a in areasInfo
                                                                                                     select a.size).Sum();
                        OutputProperties["BiggestAreaSize"].Value = areasInfo[0].size;
                        OutputProperties["BiggestAreaWidth"].Value = areasInfo[0].w;
                        OutputProperties["BiggestAreaHeight"].Value = areasInfo[0].h;
                        OutputProperties["SmallestAreaSize"].Value = areasInfo[areasInfo.Length - 1].size;
                        OutputProperties["SmallestAreaWidth"].Value = areasInfo[areasInfo.Length - 1].w;
                        OutputProperties["SmallestAreaHeight"].Value = areasInfo[areasInfo.Length - 1].h;
                        area.GetOutputRoiData();
                        // Each rectangle is centred at x + w/2, y + h/2, with rotation 0. For
                        // example, x=10 and w=20 put the centre's x at 20.
                        _outputRoiDatas.AddRange(areasInfo.Select((EVSArithm.AreaInfo a) => new RenderRectangle(a.x + a.w / 2, a.y + a.h / 2, a.w, a.h, 0f)));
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
                catch (Exception ex)
                {
                    // Exceptions from input parsing or the library call end up here as Code 99,
                    // with the exception message after the "Error:" prefix.
                    return new OperationResult
                    {
                        Success = false,
                        Code = "99",
                        Message = "Error:" + ex.Message
                    };
                }
            }
            /// <summary>
            /// Starts from the list returned by GetRoiToolInfos, and DoRun searches it for the
            /// active tool.
            /// </summary>
            public override List<CanvasToolInfo> CanvasTools { get; set; } = AbstractAlgorithmCanvasTool.GetRoiToolInfos();

            /// <summary>
            /// All three flags return true, so this tool accepts a changed ROI, mask ROIs and a
            /// mask image.
            /// </summary>
            public override bool CanChangeRoi => true;

            public override bool SupportMaskRoi => true;

            public override bool SupportMaskImage => true;
        }
    }
}
