/*
 * Counts the blobs of one brightness class in an image region and draws their bounding boxes.
 * DoRun takes the region from the first active canvas tool and the mask points from
 * GetNgRoiPoints, then reads the settings. It calls getAreas, which thresholds the image, filters
 * blobs by area and merges nearby ones. When blobs are found, optional width, height and
 * width-to-height ratio filters narrow the list in that order. Count and the output rectangles
 * come from what remains, and the input and output property arrays are static and shared by every
 * instance.
 */
using System;
using System.Drawing;
using System.Linq;

using EVSArithmCaller;

using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;


namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Count
{
    /// <summary>
    /// Mask regions are enabled for this tool, and DoRun passes the points from GetNgRoiPoints to
    /// getAreas alongside the search region.
    /// </summary>
    [AlgorithmTool("Count", "CountByCluster", "块状物", "检测与抽取颜色相同的块状物，并输出其个数。该工具适用于形状或姿态不稳定，但颜色与亮度保持不变的检测对象。区域经过最大最小面积过滤之后再进行合并", 999, true)]
    [JsonSerializeFlag("3b95d1f9-cb4d-4d2f-b8fc-f5200fae4575")]
    public class CountByCluster : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// 工具集合
        /// </summary>
        public override System.Collections.Generic.List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        /// <summary>
        /// 支持蒙版区域
        /// </summary>
        public override bool SupportMaskRoi { get; } = true;

        /// <summary>
        /// 获取输入参数
        /// </summary>
        /// <returns></returns>
        private static readonly InputProperty[] InputList = new[]
        {
            new InputProperty { Code = "DetectType", Name = "颜色", ValueType = PropertyValueType.Enum, Description="在二值化的图像中，选择检测[白]、[黑]中某一色的面积。", EnumItems = new EnumItem[]{
                new EnumItem { Name = "白色", Value=0 },
                new EnumItem { Name = "黑色", Value=1 }
            }, DefaultValue = 0 },
            new InputProperty{ Code = "MinSize", Name = "斑点面积忽略阈值下限", ValueType = PropertyValueType.Integer, Description = "不检测小于此值的斑点。如果检测出多余的斑点请提高此数值" , DefaultValue = 30 , MinValue = 1, MaxValue= 1000000},
            new InputProperty{ Code = "MaxSize", Name = "斑点面积忽略阈值上限", ValueType = PropertyValueType.Integer, Description = "不检测大于此值的斑点。如果检测出过少的斑点请提高此数值", DefaultValue = 100000 , MinValue = 100, MaxValue= 99_999_999},
            new InputProperty{ Code = "Threshold", Name = "阈值", Description = "像素灰度值大于阈值的为白色，小于阈值的为黑色", ValueType = PropertyValueType.Integer, DefaultValue = 128,MinValue = 0, MaxValue= 255 },
            new InputProperty{ Code = "MinDistance", Name = "区域合并最小边界", ValueType = PropertyValueType.Integer, Description = "两个区域边界之间的最小距离小于此值就合并为一个区域" , DefaultValue = 0 , MinValue = 0, MaxValue= 50},
            new InputProperty { Code = "IncludeBoundaryArea", Name = "包括边界上的区域", Description = "边界上的区域是否需要统计在内", ValueType = PropertyValueType.Bool, DefaultValue = true },
            new InputProperty { Code = "HasWidthRange", Name = "限制宽度", Description = "对块状物的宽度进行限制", ValueType = PropertyValueType.Bool, DefaultValue = false },
            new InputProperty{ Code = "WidthMin", Name = "宽度忽略阈值下限", ValueType = PropertyValueType.Integer, Description = "不检测宽度小于此值的斑点。如果检测出多余的斑点请提高此数值" , DefaultValue = 30 , MinValue = 1, MaxValue= 1000000},
            new InputProperty{ Code = "WidthMax", Name = "宽度忽略阈值上限", ValueType = PropertyValueType.Integer, Description = "不检测宽度大于此值的斑点。如果检测出过少的斑点请提高此数值", DefaultValue = 100000 , MinValue = 100, MaxValue= 99_999_999},
            new InputProperty { Code = "HasHeightRange", Name = "限制高度", Description = "对块状物的高度进行限制", ValueType = PropertyValueType.Bool, DefaultValue = false },
            new InputProperty{ Code = "HeightMin", Name = "高度忽略阈值下限", ValueType = PropertyValueType.Integer, Description = "不检测高度小于此值的斑点。如果检测出多余的斑点请提高此数值" , DefaultValue = 30 , MinValue = 1, MaxValue= 1000000},
            new InputProperty{ Code = "HeightMax", Name = "高度忽略阈值上限", ValueType = PropertyValueType.Integer, Description = "不检测高度大于此值的斑点。如果检测出过少的斑点请提高此数值", DefaultValue = 100000 , MinValue = 100, MaxValue= 99_999_999},
            new InputProperty { Code = "HasWidthHeightRatioRange", Name = "限制宽高比", Description = "对块状物的宽高比进行限制", ValueType = PropertyValueType.Bool, DefaultValue = false },
            new InputProperty{ Code = "WidthHeightRatioMin", Name = "宽高比忽略阈值下限", ValueType = PropertyValueType.Decimal, Description = "不检测宽高比小于此值的斑点。如果检测出多余的斑点请提高此数值" , DefaultValue = 0.1 , MinValue = 0.001, MaxValue= 1000000},
            new InputProperty{ Code = "WidthHeightRatioMax", Name = "宽高比忽略阈值上限", ValueType = PropertyValueType.Decimal, Description = "不检测宽高比大于此值的斑点。如果检测出过少的斑点请提高此数值", DefaultValue = 10 , MinValue = 0.001, MaxValue= 99_999_999},
        };


        /// <summary>
        /// 获取返回结果
        /// </summary>
        /// <returns></returns>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty{ Code = "Count", Name = "块状物体个数", Description = "块状物体个数", ValueType = PropertyValueType.Integer, IsJudgeCondition = true }
        };

        /// <summary>
        /// 获取输入参数
        /// </summary>
        /// <returns></returns>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 获取返回结果
        /// </summary>
        /// <returns></returns>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // The first canvas tool whose IsActived is set supplies the search region, and its
            // points are taken with GetRoiPoints(true).
            var roi = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;

            /*-----------------------------------------------------
            图像数据
             -----------------------------------------------------*/
            Point[] roiPoints = roi.GetRoiPoints(true);
            var roiNg = CanvasTools.GetNgRoiPoints();

            /*-----------------------------------------------------
            输入参数的读取
             -----------------------------------------------------*/
            int DetectType = InputProperties["DetectType"].Value.ParseInt();
            // Both area bounds go straight to getAreas, which applies them to each blob.
            int minSize = InputProperties["MinSize"].Value.ParseInt();
            int maxSize = InputProperties["MaxSize"].Value.ParseInt();
            int threshold = InputProperties["Threshold"].Value.ParseInt();
            int dislocation = InputProperties["MinDistance"].Value.ParseInt();
            bool contourIncluded = InputProperties["IncludeBoundaryArea"].Value.ParseBool();

            // The chosen color is inverted here and inverted again in the getAreas call. White (0)
            // becomes 1 and yields true, while black (1) becomes 0 and yields false.
            if (DetectType == 0)
            {
                DetectType = 1;
            }
            else
            {
                DetectType = 0;
            }

            //i执行块数的检测
            EVSArithm.AreaInfo[] areaInfos = new EVSArithm.AreaInfo[0];
            // minSize and maxSize bound the blob area, and dislocation is the distance under which
            // blobs merge. IncludeBoundaryArea is negated, so true asks getAreas to keep blobs on
            // the region border. On failure, the library's LastError becomes the message.
            if (!EVSArithm.Instance.getAreas(Image, threshold, !(DetectType == 0), minSize, maxSize, dislocation, out areaInfos, !contourIncluded, roiPoints, roiNg))
            {
                return new OperationResult { Success = false, Message = EVSArithm.LastError };
            }
            else
            {
                // With no blobs, none of the extra filters run and Count is 0.
                if (areaInfos.Length > 0)
                {
                    // The width, height and ratio settings are read only when at least one blob
                    // was found.
                    bool hasWidthRange = InputProperties["HasWidthRange"].Value.ParseBool();
                    int widthMin = InputProperties["WidthMin"].Value.ParseInt();
                    int widthMax = InputProperties["WidthMax"].Value.ParseInt();
                    bool hasHeightRange = InputProperties["HasHeightRange"].Value.ParseBool();
                    int heightMin = InputProperties["HeightMin"].Value.ParseInt();
                    int heightMax = InputProperties["HeightMax"].Value.ParseInt();
                    bool hasWidthHeightRatioRange = InputProperties["HasWidthHeightRatioRange"].Value.ParseBool();
                    float widthHeightRatioMin = InputProperties["WidthHeightRatioMin"].Value.ParseFloat();
                    float widthHeightRatioMax = InputProperties["WidthHeightRatioMax"].Value.ParseFloat();
                    // Each enabled filter keeps the blobs whose value lies within its bounds, both
                    // inclusive, and each later filter works only on what the earlier ones kept.
                    if (hasWidthRange)
                    {
                        areaInfos = areaInfos.Where(a => a.w >= widthMin && a.w <= widthMax).ToArray();
                    }
                    if (hasHeightRange)
                    {
                        areaInfos = areaInfos.Where(a => a.h >= heightMin && a.h <= heightMax).ToArray();
                    }
                    if (hasWidthHeightRatioRange)
                    {
                        // The ratio is computed in double. For example, a blob 40 wide and 20 high
                        // gives 2.0 and passes the default bounds 0.1 to 10. A zero height gives
                        // an infinite or NaN ratio, which fails the upper-bound test, so such a
                        // blob is dropped.
                        areaInfos = areaInfos.Where(a => ((double)a.w / a.h) >= widthHeightRatioMin && ((double)a.w / a.h) <= widthHeightRatioMax).ToArray();
                    }
                    // Count is the number of blobs left after every enabled filter, so it can be
                    // lower than the number getAreas returned.
                    OutputProperties["Count"].Value = areaInfos.Length;
                    roi.GetOutputRoiData();   //输出蒙版信息（蒙版与输出的）
                    // Each rectangle is centered at the blob's corner plus half its size, with
                    // angle 0. For example, x 10, y 20, w 40 and h 30 give the center (30, 35).
                    _outputRoiDatas.AddRange(areaInfos.Select(a => new RenderRectangle(a.x + a.w / 2, a.y + a.h / 2, a.w, a.h, 0)));
                }
                else
                {
                    OutputProperties["Count"].Value = 0;
                }
            }
            // Success is reported whenever getAreas succeeded, including when no blob was found.
            return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
        }
    }
}
