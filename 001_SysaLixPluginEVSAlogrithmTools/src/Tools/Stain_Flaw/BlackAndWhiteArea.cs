/*
 * Finds connected black or white regions in the tool's image and reports their count, total size,
 * largest and smallest region, and a packed list of all regions. The static constructor builds the
 * shared input list, and the output list is a static initializer; both arrays are returned to the
 * host through the property getters. DoRun reads the first active canvas ROI, the mask ROIs and
 * the input values. It hands them with the image and mask image to EVSArithm.getAreas, then sorts
 * the returned regions to fill the outputs and adds render rectangles to _outputRoiDatas.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <summary>
    /// 黑白面积
    /// </summary>
    [JsonSerializeFlag("a92f4a59-7afc-4a94-9ac4-20a4addb2ec3")]
    [AlgorithmTool("StainFlaw", "BlackAndWhiteArea", displayName: "黑白面积", description: "将图像二值化后检测黑色或白色面积。区域经过最大最小面积过滤之后再进行合并", 999, canAddOutput: true)]
    public class BlackAndWhiteArea : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Assigned once in the static constructor; every instance of the tool shares this array.
        /// </summary>
        private readonly static InputProperty[] InputList;

        /// <summary>
        /// DoRun writes each of these codes by name, so renaming a Code here needs the matching
        /// change there.
        /// </summary>
        private readonly static OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty(){ Code = "Count", Name = "分组数", Description="分组数", ValueType = PropertyValueType.Int, IsJudgeCondition = true},
            new PhysicalAreaUnitOutputProperty(){ Code = "Size", Name = "面积总数", Description="面积总数", ValueType = PropertyValueType.Double, IsJudgeCondition = true},
            new PhysicalAreaUnitOutputProperty(){ Code = "BiggestAreaSize", Name = "最大面积", Description="最大面积", ValueType = PropertyValueType.Double, IsJudgeCondition = true},
            new PhysicalLengthUnitOutputProperty(){ Code = "BiggestAreaWidth", Name = "最大面积宽度", Description="最大面积宽度", ValueType = PropertyValueType.Double, IsJudgeCondition = true},
            new PhysicalLengthUnitOutputProperty(){ Code = "BiggestAreaHeight", Name = "最大面积高度", Description="最大面积高度", ValueType = PropertyValueType.Double, IsJudgeCondition = true},
            new PhysicalAreaUnitOutputProperty(){ Code = "SmallestAreaSize", Name = "最小面积", Description="最小面积", ValueType = PropertyValueType.Double, IsJudgeCondition = true},
            new PhysicalLengthUnitOutputProperty(){ Code = "SmallestAreaWidth", Name = "最小面积宽度", Description="最小面积宽度", ValueType = PropertyValueType.Double, IsJudgeCondition = true},
            new PhysicalLengthUnitOutputProperty(){ Code = "SmallestAreaHeight", Name = "最小面积高度", Description="最小面积高度", ValueType = PropertyValueType.Double, IsJudgeCondition = true},
            new OutputProperty(){ Code = "Areas", Name = "瑕疵数据", Description="瑕疵数据格式，x,y,w,h,size;x,y,w,h,size", ValueType = PropertyValueType.String, IsJudgeCondition = false},
        };
        static BlackAndWhiteArea()
        {
            // The flattened first array is empty, so the result is the six properties below in
            // their listed order.
            InputList = new InputProperty[][]
            {
                new InputProperty[] { },
            }.SelectMany(array => array).Union(
                new InputProperty[]
                {
                    new InputProperty()
                    {
                        // DoRun treats only 0 as white; any other value, including 1, selects
                        // black.
                        Code = "DetectType", Name = "检查类型", Description = "检测白色面积还是黑色面积",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new[] { new EnumItem { Name = "白色", Value = 0 }, new EnumItem { Name = "黑色", Value = 1 } },
                        DefaultValue = 0
                    },

                    new InputProperty(){ Code = "MinSize", Name = "最小瑕疵面积", ValueType = PropertyValueType.Int, Description = "最小瑕疵面积，单个瑕疵检测结果小于此值就忽略不作为瑕疵", DefaultValue = 50, MinValue = 0, MaxValue = int.MaxValue },
                    new InputProperty(){ Code = "MaxSize", Name = "最大瑕疵面积", ValueType = PropertyValueType.Int, Description = "最大瑕疵面积，单个瑕疵检测结果大于此值就忽略不作为瑕疵", DefaultValue = 1000000, MinValue = 1, MaxValue = int.MaxValue },
                    new InputProperty(){ Code = "Threshold", Name = "阈值", Description = "像素灰度值大于阈值的为白色，小于阈值的为黑色", ValueType = PropertyValueType.Int, DefaultValue = 128, MinValue = 0, MaxValue = 255 },
                    new InputProperty(){ Code = "MinDistance", Name = "区域合并最小边界", ValueType = PropertyValueType.Int, Description = "两个区域边界之间的最小距离小于此值就合并为一个区域", DefaultValue = 0, MinValue = 0, MaxValue = 50},
                    new InputProperty(){ Code = "IncludeBoundaryArea", Name = "包括边界上的区域", Description="边界上的区域是否需要统计在内", ValueType = PropertyValueType.Bool, DefaultValue = true},
                }).ToArray();
        }

        /// <summary>
        /// Returns the shared static array, not a copy.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Filled per instance from GetRoiToolInfos; DoRun searches only inside the first entry
        /// whose IsActived is true.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        protected override OperationResult DoRun(bool editMode=false)
        {
            try
            {
                // A null result covers both no active tool and an active tool without AutoRoiData,
                // and both end the run as a failure.
                var roiData = this.CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
                if (roiData is null)
                {
                    return new OperationResult { Success = false, Message = "搜索区域为空" };
                }
                var points = roiData.GetRoiPoints(true);
                // These mask regions are passed to getAreas together with DetectionMaskImage,
                // matching SupportMaskRoi and SupportMaskImage below.
                var ngPoints = this.CanvasTools.GetNgRoiPoints();
                var detectWhiteArea = InputProperties["DetectType"].Value.ParseInt() == 0;
                // Values are parsed at run time; the MinValue and MaxValue limits come only from
                // the property declarations above.
                var minSize = InputProperties["MinSize"].Value.ParseInt();
                var maxSize = InputProperties["MaxSize"].Value.ParseInt();
                var threshold = InputProperties["Threshold"].Value.ParseInt();
                var minDistance = InputProperties["MinDistance"].Value.ParseInt();
                var includeBoundaryArea = InputProperties["IncludeBoundaryArea"].Value.ParseBool();
                // The flag argument is the negation of IncludeBoundaryArea. A false return makes
                // the run fail with EVSArithm.LastError as its message, and no outputs are
                // written.
                if (!EVSArithm.Instance.getAreas(Image, threshold, detectWhiteArea, minSize, maxSize, minDistance,
                    out EVSArithm.AreaInfo[] areas, !includeBoundaryArea, points, ngPoints, 9999, DetectionMaskImage))
                {
                    return new OperationResult { Success = false, Message = EVSArithm.LastError };
                }
                if (areas.Length > 0)
                {
                    // Sorting by size in descending order puts the biggest region at index 0 and
                    // the smallest at the last index. For sizes 30, 120 and 75 the order becomes
                    // 120, 75, 30. That gives Count 3, Size 225, BiggestAreaSize 120 and
                    // SmallestAreaSize 30. With a single region, biggest and smallest are the same
                    // entry.
                    areas = areas.OrderByDescending(x => x.size).ToArray();
                    this.OutputProperties["Count"].Value = areas.Length;
                    this.OutputProperties["Size"].Value = areas.Sum(a => a.size);
                    this.OutputProperties["BiggestAreaSize"].Value = areas[0].size;
                    this.OutputProperties["BiggestAreaWidth"].Value = areas[0].w;
                    this.OutputProperties["BiggestAreaHeight"].Value = areas[0].h;
                    this.OutputProperties["SmallestAreaSize"].Value = areas[areas.Length - 1].size;
                    this.OutputProperties["SmallestAreaWidth"].Value = areas[areas.Length - 1].w;
                    this.OutputProperties["SmallestAreaHeight"].Value = areas[areas.Length - 1].h;
                    // Regions are joined in the sorted order, largest first, as x,y,w,h,size
                    // entries separated by semicolons.
                    this.OutputProperties["Areas"].Value = string.Join(";", areas.Select(x => $"{x.x},{x.y},{x.w},{x.h},{x.size}").ToArray());
                    // Each rectangle is built from x plus half the width and y plus half the
                    // height. This is the same center-based form used for the search region below
                    // through CenterX and CenterY.
                    this._outputRoiDatas.AddRange(areas.Select(a => new RenderRectangle(a.x + a.w / 2, a.y + a.h / 2, a.w, a.h, 0)));
                }
                else
                {
                    // Reached only when getAreas succeeded but returned no regions.
                    SetNumericOutputsToZero();
                    // When no area is found, the search region itself is drawn, shrunk by 4 on
                    // each dimension, so the result image still marks where the tool looked. The
                    // numeric outputs are set to 0.
                    this._outputRoiDatas.Add(new RenderRectangle(
                        roiData.CenterX, roiData.CenterY, roiData.Width - 4, roiData.Height - 4, 0));
                }
                // Code "0" marks success; the values in the OutputProperties are read by the host.
                return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
            }
            catch (Exception ex)
            {
                // Any exception inside the run is turned into a failed result with code "99", so
                // none escapes DoRun.
                return new OperationResult { Success = false, Code = "99", Message = "Error:" + ex.Message };
            }
        }

        public override bool CanChangeRoi => true;

        public override bool SupportMaskRoi { get; } = true;
        public override bool SupportMaskImage { get; } = true;
    }
}
