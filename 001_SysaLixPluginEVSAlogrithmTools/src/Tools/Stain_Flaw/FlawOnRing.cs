/*
 * Finds flaws along a circular boundary in the tool's image. The circle ROI comes from the
 * auto-ROI canvas tool and the user settings from InputProperties; a masked copy of the image is
 * built, and everything goes to the native DetectCircleBorderFlaws call. The call returns parallel
 * arrays of flaw positions and size pairs. These are reduced to a count, a total area, the largest
 * and smallest flaw and a delimited position string, then drawn as points alongside the fitted
 * circle. InputList merges the circle ROI's property set with the tool-specific entries, and DoRun
 * looks both up by code, so the codes must match.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Log;
using SysaLix.PluginCore.Json;
using Point = System.Drawing.Point;
using RoiData = SysaLix.EVSCore.AlgorithmTools.RoiData;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <summary>
    /// Canvas tool that owns one grasp-circle ROI and publishes the input and output property lists
    /// declared below.
    /// </summary>
    [JsonSerializeFlag("304e55ec-3d44-435d-9efd-f2d2d104b81e")]
    [AlgorithmTool("StainFlaw", "FlawOnRing", "圆形边界瑕疵", "圆形边界瑕疵检测工具，瑕疵和边界可以不相连", 999, true)]
    public class FlawOnRing : AbstractAlgorithmCanvasTool
    {
        public FlawOnRing()
        {
        }

        /// <summary>
        /// Get-only with no initializer and an empty constructor, so this reads as false, as does
        /// SupportMaskImage.
        /// </summary>
        public override bool SupportMaskRoi { get; }

        public override bool SupportMaskImage { get; }

        #region 属性

        /// <summary>
        /// 参数及说明
        /// </summary>
        private static readonly InputProperty[] InputList = new[] { GetRoiProperties<GraspCircleRoi>() }
            .SelectMany(array => array)
            .Union(new[]
            {
                new InputProperty
                {
                    // Passed unchanged to the native call as its maximum flaw height; the minimum
                    // of 3 bounds the user input.
                    Code = "MaxHeight",
                    Name = "瑕疵最大高度",
                    Description = "如检测出的瑕疵高度大于此数值，则瑕疵会被忽略",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 10,
                    MinValue = 3,
                    MaxValue = int.MaxValue
                },
                new InputProperty
                {
                    Code = "FlawConstrast",
                    Name = "浓淡差",
                    Description = "瑕疵和背景的明暗差异大于此值，瑕疵才会被检出",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 30,
                    MinValue = 3,
                    MaxValue = 255
                },
                new InputProperty
                {
                    Code = "RadiusType",
                    Name = "半径取值方式",
                    Description = "半径取值方式",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new[]
                    {
                        new EnumItem
                        {
                            // DoRun only tests for value 1, so "auto" (0) and "offset" (2) both
                            // take the additive radius branch.
                            Name = "自动计算",
                            Value = 0
                        },
                        new EnumItem
                        {
                            Name = "设为绝对值",
                            Value = 1
                        },
                        new EnumItem
                        {
                            Name = "抓圆半径外加偏移量",
                            Value = 2
                        }
                    },
                    DefaultValue = 0
                },
                new InputProperty
                {
                    Code = "RadiusValue",
                    Name = "半径偏移量",
                    Description = "抓圆后得到的计算半径外加此偏移量作为圆的最终半径",
                    ValueType = PropertyValueType.Physical,
                    DefaultValue =0,
                    MinValue = decimal.MinValue,
                    MaxValue = decimal.MaxValue
                },
                new InputProperty
                {
                    Code = "DetectType",
                    Name = "检查类型",
                    Description = "检测亮瑕疵还是暗瑕疵",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new[]
                    {
                        new EnumItem()
                        {
                            // Bit flags: bit 0 requests bright flaws and bit 1 dark ones, so 0b11
                            // enables both; DoRun decodes them by ANDing with BRIGHT_MASK and
                            // DARK_MASK.
                            Name = "只检亮",
                            Value = 0b01
                        },
                        new EnumItem()
                        {
                            Name = "只检暗",
                            Value = 0b10
                        }
                        ,
                        new EnumItem()
                        {
                            Name = "明暗都检",
                            Value = 0b11
                        }
                    },
                    DefaultValue = 0b11
                },
                new InputProperty
                {
                    Code = "ScanWidth",
                    Name = "扫描宽度",
                    Description = "瑕疵在圆周上的最大长度",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 20,
                    MinValue = 3,
                    MaxValue = int.MaxValue
                },
                new InputProperty
                {
                    Code = "FlawPositionType",
                    Name = "毛刺位置类型",
                    Description = "待检毛刺在圆外还是圆内",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new[]
                    {
                        new EnumItem
                        {
                            // Only value 1 sets the outside flag passed to the native call; 0
                            // means inside.
                            Name = "圆内",
                            Value = 0
                        },
                        new EnumItem
                        {
                            Name = "圆外",
                            Value = 1
                        }
                    },
                    DefaultValue = 0
                },
                new InputProperty
                {
                    Code = "Delimiter",
                    Name = "分割符",
                    Description = "瑕疵位置之间的分割符",
                    ValueType = PropertyValueType.String,
                    DefaultValue = ";"
                }
            })
            .ToArray();


        /// <summary>
        /// 返回值
        /// </summary>
        private static readonly OutputProperty[] OutputList =
        {
            new OutputProperty
            {
                // In DoRun each native size entry is read as X = area and Y = height. Count, Size,
                // the biggest/smallest pairs and FlawPosition are all filled from those entries.
                Code = "Count",
                Name = "瑕疵数",
                Description = "瑕疵数",
                ValueType = PropertyValueType.Int,
                IsJudgeCondition = true
            },
            new PhysicalAreaUnitOutputProperty()
            {
                Code = "Size",
                Name = "面积",
                Description = "瑕疵面积",
                ValueType = PropertyValueType.Physical,
                IsJudgeCondition = true
            },
            new PhysicalAreaUnitOutputProperty()
            {
                Code = "BiggestAreaSize",
                Name = "最大面积",
                Description = "最大面积",
                ValueType = PropertyValueType.Physical,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty()
            {
                Code = "BiggestAreaHeight",
                Name = "最大面积高度",
                Description = "最大面积高度",
                ValueType = PropertyValueType.Physical,
                IsJudgeCondition = true
            },
            new PhysicalAreaUnitOutputProperty()
            {
                Code = "SmallestAreaSize",
                Name = "最小面积",
                Description = "最小面积",
                ValueType = PropertyValueType.Physical,
                IsJudgeCondition = true
            },
            new PhysicalAreaUnitOutputProperty()
            {
                Code = "SmallestAreaHeight",
                Name = "最小面积高度",
                Description = "最小面积高度",
                ValueType = PropertyValueType.Physical,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "FlawPosition",
                Name = "瑕疵位置",
                Description = "瑕疵位置，用分隔符分隔",
                ValueType = PropertyValueType.String
            }
        };

        #endregion

        /// <summary>
        /// 输入流
        /// </summary>
        /// <returns></returns>
        public override InputProperty[] GetInputProperties() => InputList;

        /// <summary>
        /// 输出流
        /// </summary>
        /// <returns></returns>
        public override OutputProperty[] GetOutputProperties() => OutputList;

        /// <summary>
        /// Default layout is a single GraspCircle ROI in AutoRoi mode with a fresh id; DoRun takes
        /// the first AutoRoi entry as the circle to scan.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspCircleRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle, RoiMode = CanvasToolMode.AutoRoi } };

        /// <summary>
        /// The flow is: resolve the circle ROI, read parameters, mask a cloned image, run native
        /// detection, adjust the radius, then fill outputs and render data. Any exception is logged
        /// and turned into a failed result.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // The first canvas tool in AutoRoi mode supplies the ROI data; a missing tool or
            // missing data both yield null.
            var ring =
                CanvasTools.FirstOrDefault(x => x.RoiMode == CanvasToolMode.AutoRoi)?.AutoRoiData;
            // Without an auto ROI there is nothing to scan, so the run fails with a "search area
            // empty" message before any image work.
            if (ring == null) return new OperationResult {Success = false, Message = "搜索区域为空"};
            var searchRoi = ring.GetRoiPoints();
            // NG (mask) ROIs from the canvas tools are collected so createMask can exclude those
            // regions.
            var maskRoiList = CanvasTools.GetNgRoiPoints();
            try
            {
                // The AutoRoi canvas tool is expected to carry the circle ROI whose center, radii
                // and angle range drive the scan.
                var circle = ring as GraspCircleRoi;
                //创建算法统一使用的变量
                var checkCenter = new PointF();
                var checkRadius = 0f;
                // Each tool-specific parameter is read by the code declared in InputList.
                var maxHeight = InputProperties["MaxHeight"].Value.ParseInt(0);
                var flawContrast = InputProperties["FlawConstrast"].Value.ParseInt(0);
                // DetectType is read twice and tested against each mask independently, so both
                // flags can be true at once.
                var checkBright = (InputProperties["DetectType"].Value.ParseInt(0) & (int)FlatBorderDetectType.BRIGHT_MASK) == (int)FlatBorderDetectType.BRIGHT_MASK;
                var checkDarker = (InputProperties["DetectType"].Value.ParseInt(0) & (int)FlatBorderDetectType.DARK_MASK) == (int)FlatBorderDetectType.DARK_MASK;
                // The user scan width is scaled by 2.5 and truncated, e.g. 20 becomes 50 and 3
                // becomes 7 (7.5 truncated).
                var scanWidth = (int) (InputProperties["ScanWidth"].Value.ParseInt(0) * 2.5);
                var outside = InputProperties["FlawPositionType"].Value.ParseInt(0) == 1;
                // Only RadiusType 1 means the offset replaces the fitted radius; every other value
                // adds it.
                var absoluteRadius = InputProperties["RadiusType"].Value.ParseInt(0) == 1;
                var radiusOffset = InputProperties["RadiusValue"].Value.ParseFloat(0);
                var delimiter = InputProperties["Delimiter"].Value.ToString();
                // The mask is drawn on a clone of the image, and that clone is passed as the last
                // argument of the detection call.
                var image = Image.CloneBitmap();
                EVSArithm.Instance.createMask(image, searchRoi, maskRoiList);
                Point[] flawPosition = null;
                Point[] flawSize = null;
                // The "_0" codes are not in the tool-specific list; they are looked up among the
                // circle ROI properties merged into InputList. Center and radii are cast to int,
                // truncating, e.g. 120.7 becomes 120. On success the ref arguments receive the
                // flaw arrays and the fitted center and radius.
                var rst = EVSArithm.Instance.DetectCircleBorderFlaws(Image, (int) circle.CenterX, (int) circle.CenterY,
                    (int) circle.OuterRadius, (int) circle.InnerRadius, circle.StartAngle, circle.EndAngle,
                    InputProperties["InnerToOuter_0"].Value.ParseBool(), InputProperties["ScanType_0"].Value.ParseInt(0),
                    InputProperties["ContrastThreshold_0"].Value.ParseInt(0),
                    InputProperties["ScanLineGroup_0"].Value.ParseInt(0), InputProperties["DenoiseWidth_0"].Value.ParseInt(0),
                    InputProperties["Stabilize_0"].Value.ParseBool(), InputProperties["StabilizeWidth_0"].Value.ParseInt(0),
                    InputProperties["SubPixelDegree_0"].Value.ParseInt(0),
                    maxHeight, flawContrast, scanWidth, checkBright, checkDarker, outside,
                    absoluteRadius, radiusOffset,
                    ref flawPosition, ref flawSize,
                    ref checkCenter, ref checkRadius, image);
                // The clone is disposed before the result check, so the failure return below does
                // not hold on to it.
                image.Dispose();
                // A native failure is reported with the library's last error text.
                if (!rst) return new OperationResult {Success = false, Message = EVSArithm.LastError};

                // The drawn circle uses the adjusted radius: fitted 100 with offset 5 gives 105,
                // while in absolute mode an offset of 80 gives 80 whatever was fitted.
                if (absoluteRadius)
                {
                    checkRadius = radiusOffset;
                }
                else
                {
                    checkRadius += radiusOffset;
                }

                // When no flaws are found, the numeric outputs are set to 0. The fitted circle is
                // still drawn.
                if (flawSize.Length != 0)
                {
                    // Min and max are tracked by area (X) with strict comparisons, so ties keep
                    // the earliest flaw. For example, areas 5, 9, 5 give the first 5 as smallest
                    // and 9 as largest.
                    var minsize = flawSize[0];
                    var maxSize = flawSize[0];
                    for (var i = 1; i < flawSize.Length; i++)
                    {
                        if (flawSize[i].X < minsize.X)
                            minsize = flawSize[i];
                        if (flawSize[i].X > maxSize.X)
                            maxSize = flawSize[i];
                    }

                    // Each position is written as "x,y" followed by the delimiter; the trailing
                    // delimiter is then stripped. For example, (10,20) and (30,40) with ";" become
                    // "10,20;30,40".
                    var sb = new System.Text.StringBuilder();
                    foreach (var point in flawPosition)
                    {
                        sb.Append($"{point.X},{point.Y}{delimiter}");
                    }

                    // The length guard keeps Remove in range; an empty delimiter removes nothing.
                    if (sb.Length >= delimiter.Length)
                        sb.Remove(sb.Length - delimiter.Length, delimiter.Length);
                    OutputProperties["Count"].Value = flawSize.Length;
                    // Size is the sum of all flaw areas, not the area of a single flaw.
                    OutputProperties["Size"].Value = flawSize.Sum(p => p.X);
                    OutputProperties["BiggestAreaSize"].Value = maxSize.X;
                    OutputProperties["BiggestAreaHeight"].Value = maxSize.Y;
                    OutputProperties["SmallestAreaSize"].Value = minsize.X;
                    OutputProperties["SmallestAreaHeight"].Value = minsize.Y;
                    OutputProperties["FlawPosition"].Value = sb.ToString();
                    
                    // Positions and sizes are indexed by the same i, so the two native arrays are
                    // treated as parallel. Each marker's radius is half the flaw height using
                    // integer division, e.g. height 7 gives 3.
                    for (var i = 0; i < flawPosition.Length; i++)
                    {
                        _outputRoiDatas.Add(new RenderPoint(flawPosition[i])
                            {Radius = flawSize[i].Y / 2, Color = Color.RoyalBlue});
                    }
                }
                else
                {
                    // With no flaws found, the numeric outputs are reset rather than left holding
                    // values from a previous run.
                    SetNumericOutputsToZero();
                }

                // The fitted circle is drawn from the native center and the adjusted radius,
                // whether or not any flaws were found.
                _outputRoiDatas.Add(new RenderCircle(checkCenter, checkRadius));
                return new OperationResult {Success = true};
            }
            catch (Exception ex)
            {
                // The exception is logged with the tool's type name, but the returned message is
                // EVSArithm.LastError, not ex.Message.
                LoggerHelper.Error($"{GetType().Name} 算法检测出错:{ex.Message}", ex);
                return new OperationResult {Success = false, Message = EVSArithm.LastError};
            }
        }
    }
}
