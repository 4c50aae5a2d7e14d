/*
 * Counts blobs that are brighter or darker than a gray threshold inside the active search region,
 * leaving out the NG (mask) regions. DoRun reads the input properties and may replace the manual
 * threshold with the region's gray average or median. It then asks EVSArithm.getAreas for blobs
 * within the area limits, merged when closer than the minimum distance, and narrows them by
 * optional width, height and width/height-ratio limits. The number that remain goes to the "Count"
 * output, and each remaining blob's box is added to _outputRoiDatas for display. The Code strings
 * in InputList are the keys DoRun looks up, so renaming one means changing both places.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using EVSArithmCaller;
using SysaLix.PluginCore.Json;
using RoiExtentions = SysaLix.EVSCore.Common.RoiExtentions;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Count
{
    [JsonSerializeFlag("2e4820cf-83f1-4e40-ace8-293121ccd5e4")]
    [AlgorithmToolAttribute("Count", "CountByDarkOrBrightCluster", "暗（明）块状物",
        "检测出比背景暗或亮的块状物，输出其个数。即使在对象物品形态和姿势不稳定的条件下，以及检测范围内亮度变化的条件下，也可以稳定检测。区域经过最大最小面积过滤之后再进行合并"
        , 999, true)]
    public class CountByDarkOrBrightCluster : AbstractAlgorithmCanvasTool
    {
        #region Input And Output

        /// <summary>
        /// One static array is shared by every instance of the tool. The width, height and ratio
        /// limits are read only when at least one blob was found, and each limit is applied only
        /// when its matching Has* flag is true.
        /// </summary>
        private static readonly InputProperty[] InputList =
        {
            new InputProperty()
            {
                // DoRun treats the value 0 as white. Any other parsed value, including 1, counts
                // black areas.
                Code = "DetectType",
                Name = "颜色",
                ValueType = PropertyValueType.Enum,
                Description = "在二值化的图像中，选择检测[白]、[黑]中某一色的面积。",
                EnumItems = new EnumItem[]
                {
                    new EnumItem() { Name = "白色", Value = 0 },
                    new EnumItem() { Name = "黑色", Value = 1 },
                },
                DefaultValue = 0
            },
            new InputProperty()
            {
                Code = "MaxSize",
                Name = "斑点面积忽略阈值上限",
                ValueType = PropertyValueType.Number,
                Description = "不检测大于此值的斑点。如果检测出过少的斑点请提高此数值",
                DefaultValue = 100000,
                MinValue = 100,
                MaxValue = 99999999
            },
            new InputProperty()
            {
                Code = "MinSize",
                Name = "斑点面积忽略阈值下限",
                ValueType = PropertyValueType.Number,
                Description = "不检测小于下限值的斑点。如果检测出多余的斑点请提高此数值",
                DefaultValue = 10,
                MinValue = 1,
                MaxValue = Int32.MaxValue
            },

            new InputProperty()
            {
                Code = "ThresholdType",
                Name = "阈值取值方式",
                Description = "阈值取值方式",
                ValueType = PropertyValueType.Enum,
                EnumItems = new EnumItem[]
                {
                    new EnumItem() { Name = "平均值", Value = 0 },
                    new EnumItem() { Name = "中值", Value = 1 },
                    new EnumItem() { Name = "人为指定", Value = 2 },
                },
                DefaultValue = 2
            },
            new InputProperty()
            {
                Code = "Threshold",
                Name = "阈值",
                Description = "像素灰度值大于阈值的为白色，小于阈值的为黑色",
                ValueType = PropertyValueType.Number,
                DefaultValue = 128,
                MinValue = 0,
                MaxValue = 255,
            },
            new InputProperty()
            {
                Code = "MinDistance",
                Name = "区域合并最小边界",
                ValueType = PropertyValueType.Number,
                Description = "两个区域边界之间的最小距离小于此值就合并为一个区域",
                DefaultValue = 0,
                MinValue = 0,
                MaxValue = 50,
            },
            new InputProperty()
            {
                Code = "IncludeBoundaryArea",
                Name = "包括边界上的区域",
                Description = "边界上的区域是否需要统计在内",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty()
            {
                Code = "HasWidthRange",
                Name = "限制宽度",
                Description = "对块状物的宽度进行限制",
                ValueType = PropertyValueType.Bool,
                DefaultValue = false,
            },
            new InputProperty()
            {
                Code = "WidthMin",
                Name = "宽度忽略阈值下限",
                ValueType = PropertyValueType.Number,
                Description = "不检测宽度小于此值的斑点。如果检测出多余的斑点请提高此数值",
                DefaultValue = 30,
                MinValue = 1,
                MaxValue = 1000000
            },
            new InputProperty()
            {
                Code = "WidthMax",
                Name = "宽度忽略阈值上限",
                ValueType = PropertyValueType.Number,
                Description = "不检测宽度大于此值的斑点。如果检测出过少的斑点请提高此数值",
                DefaultValue = 100000,
                MinValue = 100,
                MaxValue = 99999999
            },
            new InputProperty()
            {
                Code = "HasHeightRange",
                Name = "限制高度",
                Description = "对块状物的高度进行限制",
                ValueType = PropertyValueType.Bool,
                DefaultValue = false,
            },
            new InputProperty()
            {
                Code = "HeightMin",
                Name = "高度忽略阈值下限",
                ValueType = PropertyValueType.Number,
                Description = "不检测高度小于此值的斑点。如果检测出多余的斑点请提高此数值",
                DefaultValue = 30,
                MinValue = 1,
                MaxValue = 1000000
            },
            new InputProperty()
            {
                Code = "HeightMax",
                Name = "高度忽略阈值上限",
                ValueType = PropertyValueType.Number,
                Description = "不检测高度大于此值的斑点。如果检测出过少的斑点请提高此数值",
                DefaultValue = 100000,
                MinValue = 100,
                MaxValue = 99999999
            },
            new InputProperty()
            {
                Code = "HasWidthHeightRatioRange",
                Name = "限制宽高比",
                Description = "对块状物的宽高比进行限制",
                ValueType = PropertyValueType.Bool,
                DefaultValue = false,
            },
            new InputProperty()
            {
                Code = "WidthHeightRatioMin",
                Name = "宽高比忽略阈值下限",
                ValueType = PropertyValueType.Float,
                Description = "不检测宽高比小于此值的斑点。如果检测出多余的斑点请提高此数值",
                DefaultValue = 0.1,
                MinValue = 0.001,
                MaxValue = 1000000
            },
            new InputProperty()
            {
                Code = "WidthHeightRatioMax",
                Name = "宽高比忽略阈值上限",
                ValueType = PropertyValueType.Float,
                Description = "不检测宽高比大于此值的斑点。如果检测出过少的斑点请提高此数值",
                DefaultValue = 10,
                MinValue = 0.001,
                MaxValue = 99999999
            }
        };

        /// <summary>
        /// Every instance returns this same static array, not a copy of it.
        /// </summary>
        public override InputProperty[] GetInputProperties() => InputList;


        private static readonly OutputProperty[] OutputList =
        {
            new OutputProperty()
                { Code = "Count", Name = "块状物体个数", Description = "块状物体个数", ValueType = PropertyValueType.Number, IsJudgeCondition = true},
        };

        public override OutputProperty[] GetOutputProperties() => OutputList;

        #endregion

        /// <summary>
        /// DoRun uses the first entry of this list that is marked active as the search region, and
        /// takes NG regions from the whole list.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        public override bool SupportMaskRoi { get; } = true;

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The first activated canvas tool supplies the region. Any later active tools are not
            // used as search regions.
            var roiData = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            var inputImgRect = roiData.GetRoiPoints(true);
            // NG regions are passed both to the threshold statistics and to the blob search, so
            // masked pixels affect neither.
            var ngPoints = CanvasTools.GetNgRoiPoints();
            // ParseInt falls back to 0 on an unparsable value, which selects white areas.
            bool isWhiteArea = SystemExtension.ParseInt(InputProperties["DetectType"].Value, 0) == 0;
            int minSize = SystemExtension.ParseInt(InputProperties["MinSize"].Value, 0);
            int maxSize = SystemExtension.ParseInt(InputProperties["MaxSize"].Value, 0);
            // This manual value is used as-is only when ThresholdType is something other than 0 or
            // 1, such as the default 2.
            int threshold = SystemExtension.ParseInt(InputProperties["Threshold"].Value, 0);
            // An unparsable type falls back to 0, which means the average is used.
            var thresholdType = SystemExtension.ParseInt(InputProperties["ThresholdType"].Value, 0);
            if (thresholdType == 0)
            {
                // The average is computed over the region minus the NG regions and is written into
                // threshold by ref, overwriting the manual value.
                EVSArithm.Instance.getGrayAverage(Image, ref threshold, inputImgRect, ngPoints);
            }
            else if (thresholdType == 1)
            {
                // Same as above, but the median gray value replaces the threshold.
                EVSArithm.Instance.getGrayMidVal(Image, ref threshold, inputImgRect, ngPoints);
            }
            var minDistance = SystemExtension.ParseInt(InputProperties["MinDistance"].Value, 0);
            var includeBoundaryArea = SystemExtension.ParseBool(InputProperties["IncludeBoundaryArea"].Value, false);
            EVSArithm.AreaInfo[] areas = new EVSArithm.AreaInfo[0];
            // getAreas takes a flag meaning "exclude blobs on the boundary", so
            // IncludeBoundaryArea is negated here. The minSize/maxSize area limits and the
            // minDistance merge are applied inside this call, not in the code below.
            if (!EVSArithm.Instance.getAreas(Image, threshold, isWhiteArea, minSize, maxSize, minDistance,
                                             out areas, !includeBoundaryArea, inputImgRect, ngPoints))
            {
                // On failure the message comes from the static EVSArithm.LastError, and the Count
                // output keeps whatever value it had before.
                return new OperationResult()
                    { Success = false, Message = EVSArithm.LastError };
            }

            // A count of 0 can also come out of this branch when the width, height or ratio
            // filters drop every blob.
            if (areas.Length > 0)
            {
                var hasWidthRange = SystemExtension.ParseBool(InputProperties["HasWidthRange"].Value, false);
                var widthMin = SystemExtension.ParseInt(InputProperties["WidthMin"].Value, 0);
                var widthMax = SystemExtension.ParseInt(InputProperties["WidthMax"].Value, 0);
                var hasHeightRange = SystemExtension.ParseBool(InputProperties["HasHeightRange"].Value, false);
                var heightMin = SystemExtension.ParseInt(InputProperties["HeightMin"].Value, 0);
                var heightMax = SystemExtension.ParseInt(InputProperties["HeightMax"].Value, 0);
                var hasWidthHeightRatioRange = SystemExtension.ParseBool(InputProperties["HasWidthHeightRatioRange"].Value, false);
                var widthHeightRatioMin = SystemExtension.ParseFloat(InputProperties["WidthHeightRatioMin"].Value, 0f);
                var widthHeightRatioMax = SystemExtension.ParseFloat(InputProperties["WidthHeightRatioMax"].Value, 0f);
                // Bounds are inclusive and the filters run in sequence, each narrowing the
                // previous result. With WidthMin 30 and WidthMax 100000, a blob of width 30 is
                // kept and one of width 29 is dropped.
                if (hasWidthRange)
                {
                    areas = areas.Where(a => a.w >= widthMin && a.w <= widthMax).ToArray();
                }

                if (hasHeightRange)
                {
                    areas = areas.Where(a => a.h >= heightMin && a.h <= heightMax).ToArray();
                }

                if (hasWidthHeightRatioRange)
                {
                    // Multiplying by 1.0 forces floating-point division. For w=50 and h=20 the
                    // ratio is 2.5, which lies inside the default range of 0.1 to 10. If h is 0,
                    // the ratio is infinity or NaN and fails these comparisons, so the blob is
                    // dropped.
                    areas = areas.Where(a => a.w * 1.0 / a.h >= widthHeightRatioMin &&
                                             a.w * 1.0 / a.h <= widthHeightRatioMax).ToArray();
                }

                // The count is taken after all optional filters, so it matches the number of
                // rectangles drawn below.
                OutputProperties["Count"].Value = areas.Length;
                var roiInfo = roiData.GetOutputRoiData();
                // The first two arguments are x + w/2 and y + h/2, which treats (x, y) as the box
                // corner. For example, x=10 and w=20 give 20.
                _outputRoiDatas.AddRange(areas.Select(a => new RenderRectangle(a.x + a.w / 2, a.y + a.h / 2, a.w, a.h)));
            }
            else
            {
                // No rectangles are added in this case.
                OutputProperties["Count"].Value = 0;
            }
            // This success result also sets Code "0" and Message "SUCCESS", which the failure
            // result above does not.
            return new OperationResult() { Success = true, Code = "0", Message = "SUCCESS" };
        }
    }
}
