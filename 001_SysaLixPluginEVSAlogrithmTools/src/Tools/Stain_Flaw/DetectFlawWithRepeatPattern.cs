/*
 * Finds flaws in a region with a repeating pattern. DoRun cuts the search rectangle out of the
 * image and hands it to the native repeat-pattern routine. It writes the processed sub-image back
 * at the same place, then collects connected areas inside the detection rectangle, filtered by
 * size, merge distance, boundary and masks. Area statistics and one rectangle per area go to the
 * outputs. The input and output property tables are static, built once in the static constructor
 * and shared by every instance.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <summary>
    /// 重复模式瑕疵检测
    /// </summary>
    [JsonSerializeFlag("796a61f1-d98d-4b8a-aabb-6005b284a6c7")]
    [AlgorithmTool("StainFlaw", "DetectFlawWithRepeatPattern", "重复模式瑕疵检测", "根据重复模式检测瑕疵", 999, true)]
    public class DetectFlawWithRepeatPattern : AbstractAlgorithmCanvasTool
    {
        #region 常量
        #endregion

        #region 变量



        /// <summary>
        /// Shared by all instances and filled only by the static constructor; GetInputProperties
        /// hands out this same array.
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// Shared output table; DoRun writes values into OutputProperties under these codes.
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        #endregion

        #region 属性

        /// <summary>
        /// DoRun reads these by position: index 0 is the detection area whose points bound
        /// getAreas, and index 1 is the search area cut out for pattern analysis, so reordering
        /// them swaps their roles.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "检测区域" }, System.Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, System.Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
        };

        public override bool CanChangeRoi { get; } = true;

        public override bool SupportMaskRoi { get; } = true;

        public override bool SupportMaskImage { get; } = true;

        #endregion

        #region 方法
        /// <summary>
        /// Runs once before the type is first used, so both property tables exist before any
        /// instance asks for them.
        /// </summary>
        static DetectFlawWithRepeatPattern()
        {
            OutputList = new OutputProperty[]
            {   
                new OutputProperty{Code = "Count",Name = "分组数",Description = "分组数",ValueType = PropertyValueType.Integer, IsJudgeCondition=true},
                new PhysicalAreaUnitOutputProperty{Code = "Size",Name = "面积总数",Description = "面积总数",ValueType = PropertyValueType.Double, IsJudgeCondition=true},
                new PhysicalAreaUnitOutputProperty{Code = "BiggestAreaSize",Name = "最大面积",Description = "最大面积",ValueType = PropertyValueType.Double, IsJudgeCondition=true},
                new PhysicalLengthUnitOutputProperty{Code = "BiggestAreaWidth",Name = "最大面积宽度",Description = "最大面积宽度",ValueType = PropertyValueType.Double, IsJudgeCondition=true},
                new PhysicalLengthUnitOutputProperty{Code = "BiggestAreaHeight",Name = "最大面积高度",Description = "最大面积高度",ValueType = PropertyValueType.Double, IsJudgeCondition=true},
                new PhysicalAreaUnitOutputProperty{Code = "SmallestAreaSize",Name = "最小面积",Description = "最小面积",ValueType = PropertyValueType.Double, IsJudgeCondition=true},
                new PhysicalLengthUnitOutputProperty{Code = "SmallestAreaWidth",Name = "最小面积宽度",Description = "最小面积宽度",ValueType = PropertyValueType.Double, IsJudgeCondition=true},
                new PhysicalLengthUnitOutputProperty{Code = "SmallestAreaHeight",Name = "最小面积高度",Description = "最小面积高度",ValueType = PropertyValueType.Double, IsJudgeCondition=true},
            };
            // The jagged array flattens to an empty sequence, so the union yields the properties
            // listed below in their written order.
            InputList = new InputProperty[][]
                {
                    new InputProperty[] { }
                }.SelectMany(array => array).Union(new InputProperty[]
                {
                    new InputProperty
                    {
                        // MinSize and MaxSize go to getAreas as the lower and upper area bounds
                        // for a kept region.
                        Code = "MinSize",
                        Name = "最小瑕疵面积",
                        ValueType = PropertyValueType.Integer,
                        Description = "最小瑕疵面积，单个瑕疵检测结果小于此值就忽略不作为瑕疵",
                        DefaultValue = 50,
                        MinValue = 0,
                        MaxValue = int.MaxValue,
                    },
                    new InputProperty
                    {
                        Code = "MaxSize",
                        Name = "最大瑕疵面积",
                        ValueType = PropertyValueType.Integer,
                        Description = "最大瑕疵面积，单个瑕疵检测结果大于此值就忽略不作为瑕疵",
                        DefaultValue = 1000000,
                        MinValue = 1,
                        MaxValue = int.MaxValue,
                    },
                    new InputProperty
                    {
                        Code = "Contrast",
                        Name = "浓淡差",
                        Description = "瑕疵与周围背景的浓淡差",
                        ValueType = PropertyValueType.Integer,
                        DefaultValue = 30,
                        MinValue = 1,
                        MaxValue = 255,
                    },
                    new InputProperty
                    {
                        Code = "MinDistance",
                        Name = "区域合并最小边界",
                        ValueType = PropertyValueType.Integer,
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
                        ValueType = PropertyValueType.Boolean,
                        DefaultValue = true
                    },
                    new InputProperty
                    {
                        Code = "AccelerateDegree",
                        Name = "加速等级",
                        Description = "通过缩小图像来实现检测加速，取值范围[0-3]，增大此值会提高速度，但会降低精度",
                        ValueType = PropertyValueType.Integer,
                        DefaultValue = 2,
                        MinValue = 0,
                        MaxValue = 3
                    },
                    new InputProperty
                    {
                        Code = "RepeatRatioThresh",
                        Name = "模式重复度",
                        Description = "计算公式为瑕疵面积除以单个重复模式面积后再除以所有重复模式的个数。小于此计算结果的瑕疵会被检测出来。取值范围[0-0.5]",
                        ValueType = PropertyValueType.Double,
                        DefaultValue = 0.01,
                        MinValue = 0,
                        MaxValue = 0.5,
                        IsAdvanced=true
                    },
                  }).ToArray();
        }

        /// <summary>
        /// Returns the shared static array itself, so a change to an element is seen by all
        /// instances.
        /// </summary>
        public override InputProperty[] GetInputProperties() => InputList;



        public override OutputProperty[] GetOutputProperties() => OutputList;

        /// <summary>
        /// Failures come back as an unsuccessful OperationResult rather than as thrown exceptions,
        /// and both native bitmaps are released in finally on every path.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // Declared outside the try so the finally block can dispose whichever of them was
            // created.
            Bitmap subImage = null, pSub = null;
            try
            {
                // Only the search rectangle is checked here; when it has no ROI data the run stops
                // before any native call.
                var autoRoi = CanvasTools[1].AutoRoiData;
                if (autoRoi == null)
                {
                    return new OperationResult { Success = false, Message = "搜索区域为空" };
                }

                // Detection polygon points plus the NG mask regions are both passed to getAreas to
                // limit where areas are counted.
                var pSearchRoiPts = CanvasTools[0].AutoRoiData.GetRoiPoints(true);
                var nOKRegions = RoiExtentions.GetNgRoiPoints(CanvasTools);

                // Center and size are truncated to int before the cut, so a center X of 100.7
                // becomes 100; the angle is passed unchanged.
                if (!EVSArithm.Instance.getSub(Image, (int)autoRoi.CenterX, (int)autoRoi.CenterY, (int)autoRoi.Width, (int)autoRoi.Height, autoRoi.Angle, ref subImage))
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "子图获取失败" };
                }



                // getAreas is asked to return a mask with its results.
                var returnMask = true;
                var minSize = InputProperties["MinSize"].Value.ParseInt();
                var maxSize = InputProperties["MaxSize"].Value.ParseInt();
                // Fixed at 128 and not exposed as an input property.
                int differentThresh = 128;
                var minDistance = InputProperties["MinDistance"].Value.ParseInt();
                var includeBoundaryArea = InputProperties["IncludeBoundaryArea"].Value.ParseBool();
                var contrast = InputProperties["Contrast"].Value.ParseInt();
                var accelerateDegree = GetAccelerateDegree();
                // 0.01 is used when the property set has no RepeatRatioThresh entry; otherwise the
                // stored value is parsed as float.
                var repeatRatioThresh = 0.01F;
                if (InputProperties.ContainsKey("RepeatRatioThresh"))
                {
                    repeatRatioThresh = InputProperties["RepeatRatioThresh"].Value.ParseFloat();
                }
                // The native routine receives the cut sub-image and fills pSub with its result,
                // using contrast, acceleration level and repeat ratio.
                var detectFlaw = EVSArithm.Instance.detectFlawWithRepeatPattern(subImage, ref pSub,
                    contrast, accelerateDegree, repeatRatioThresh);

                // Released as soon as the native routine is done with it; the finally block calls
                // Dispose on it again.
                subImage.Dispose();

                // On failure the native layer's last error text becomes the result message.
                if (!detectFlaw)
                {
                    return new OperationResult { Success = false, Message = EVSArithm.LastError };
                }

                // setSub takes the image by ref, so a local copy of the reference is passed; the
                // result is placed at the same center and angle it was cut from.
                var imgTest = Image;
                EVSArithm.Instance.setSub(ref imgTest, pSub, (int)autoRoi.CenterX, (int)autoRoi.CenterY, autoRoi.Angle);


                // includeBoundaryArea is negated before the call, so the default true is passed as
                // false.
                if (!EVSArithm.Instance.getAreas(Image,
                    differentThresh, returnMask, minSize,
                    maxSize, minDistance,
                    out var areaInfos, !includeBoundaryArea,
                    pSearchRoiPts, nOKRegions, 9999, DetectionMaskImage))
                {
                    return new OperationResult { Success = false, Message = EVSArithm.LastError };
                }

                // With no areas the else branch runs, so indexing the first and last elements
                // below is only done on a non-empty array.
                if (areaInfos.Length > 0)
                {
                    // After sorting by size descending, element 0 is the biggest and the last is
                    // the smallest; sizes 30, 120, 75 become 120, 75, 30, giving Count 3, Size
                    // 225, biggest 120 and smallest 30. With a single area the biggest and
                    // smallest outputs are the same area.
                    areaInfos = areaInfos.OrderByDescending(x => x.size).ToArray();
                    OutputProperties["Count"].Value = areaInfos.Length;
                    OutputProperties["Size"].Value = areaInfos.Sum(a => a.size);
                    OutputProperties["BiggestAreaSize"].Value = areaInfos[0].size;
                    OutputProperties["BiggestAreaWidth"].Value = areaInfos[0].w;
                    OutputProperties["BiggestAreaHeight"].Value = areaInfos[0].h;
                    OutputProperties["SmallestAreaSize"].Value = areaInfos[areaInfos.Length - 1].size;
                    OutputProperties["SmallestAreaWidth"].Value = areaInfos[areaInfos.Length - 1].w;
                    OutputProperties["SmallestAreaHeight"].Value = areaInfos[areaInfos.Length - 1].h;

                    // RenderRectangle takes a center, so the top-left corner is shifted by half
                    // the size; x 10 with w 20 gives center X 20.
                    _outputRoiDatas.AddRange(areaInfos.Select(a => new RenderRectangle(a.x + a.w / 2, a.y + a.h / 2, a.w, a.h, 0)));
                }
                else
                {
                    SetNumericOutputsToZero();
                    // With no areas found, the search ROI is drawn shrunk by 4 in each dimension,
                    // so 100x60 becomes 96x56. The numeric outputs are set to 0.
                    _outputRoiDatas.Add(new RenderRectangle(autoRoi.CenterX, autoRoi.CenterY, autoRoi.Width - 4, autoRoi.Height - 4, 0));
                }

                // Code "0" marks success; the failure branches above return no code.
                return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
            }

            catch (Exception ex)
            {
                // Any exception, including one from parsing an input value, is turned into a
                // failed result with code 99 and the exception message.
                return new OperationResult { Success = false, Code = "99", Message = $"Error:{ex.Message}" };
            }
            finally
            {
                // Runs on every exit path, including the early returns, so neither native bitmap
                // is leaked.
                subImage?.Dispose();
                pSub?.Dispose();
            }
        }

        /// <summary>
        /// Returns 0 when neither key exists. AccelerateDegree is read first and AccelerateRatio
        /// overwrites it if present, so with AccelerateDegree 2 and AccelerateRatio 1 the result is
        /// 1.
        /// </summary>
        public int GetAccelerateDegree()
        {
            var acceDegreeKey = "AccelerateDegree";
            var acceRatioKey = "AccelerateRatio";
            var accelerateDegree = 0;
            if (InputProperties.ContainsKey(acceDegreeKey))
            {
                accelerateDegree = InputProperties[acceDegreeKey].Value.ParseInt();
            }
            if (InputProperties.ContainsKey(acceRatioKey))
            {
                accelerateDegree = InputProperties[acceRatioKey].Value.ParseInt();
            }

            return accelerateDegree;
        }


        #endregion
    }
}
