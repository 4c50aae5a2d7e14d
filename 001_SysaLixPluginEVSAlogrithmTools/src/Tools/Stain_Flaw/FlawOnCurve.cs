/*
 * Finds burr-like flaws that touch a located line or curve. DoRun first grasps the line from the
 * first canvas tool. It then builds a mask from the search rectangle and NG regions on a clone of
 * the image, and passes the line points and the user's thresholds to the native
 * detectFlatBorderBurrs call. InputList and OutputList are built once in the static constructor
 * and are shared by every instance. The flaws found are sorted by area and summarised into count,
 * area, height and width outputs plus a text list, then drawn as rotated rectangles; in edit mode
 * the detector's debug points are also drawn as a polyline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <summary>
    /// Registers the tool for JSON serialisation under a fixed id and as an algorithm tool in the
    /// StainFlaw group; its description says a flaw must be connected to the border.
    /// </summary>
    [JsonSerializeFlag("85dd5b0b-9dc1-4e15-8dbf-84910723a427")]
    [AlgorithmTool("StainFlaw", "FlawOnCurve", "曲线毛刺", "曲线毛刺检测工具，瑕疵必须和边界相连", 999, true)]
    public class FlawOnCurve : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Shared across all instances; GetInputProperties and GetOutputProperties return these
        /// arrays directly rather than copies.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// Runs once per process, before first use of the type, so both property arrays exist
        /// before any instance asks for them.
        /// </summary>
        static FlawOnCurve()
        {
          
            // SelectMany flattens the one-element array so the GraspLineRoi smart ROI properties
            // come first. Union then appends the tool's own parameters and drops any element that
            // compares equal to one already present.
            InputList = new[] { AbstractAlgorithmCanvasTool.GetSmartRoiProperties<GraspLineRoi>() }.SelectMany(array => array).Union(new[]
            {
                new InputProperty
                {
                    // DoRun reads this value back as an int and tests each mask bit separately.
                    Code = "DetectType",
                    Name = "检查类型",
                    Description="检测亮瑕疵还是暗瑕疵",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new []
                    {
                        new EnumItem { Name = "只检亮", Value = (int)FlatBorderDetectType.BRIGHT_MASK},
                        new EnumItem { Name = "只检暗", Value = (int)FlatBorderDetectType.DARK_MASK},
                        new EnumItem { Name = "明暗都检", Value = (int)FlatBorderDetectType.ALL_MASK },

                    },
                    DefaultValue = (int)FlatBorderDetectType.ALL_MASK
                },

                 new InputProperty
                {
                    Code = "FlawPosition",
                    Name = "瑕疵位置",
                    Description="瑕疵在边界的内部还是外部",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new []
                    {
                        new EnumItem { Name = "只检内部", Value = (int)FlatBorderDetectPosition.Internal},
                        new EnumItem { Name = "只检外部", Value = (int)FlatBorderDetectPosition.External},
                        new EnumItem { Name = "内外都检", Value = (int)FlatBorderDetectPosition.Internal | (int)FlatBorderDetectPosition.External },

                    },
                    DefaultValue = (int)(FlatBorderDetectPosition.Internal | FlatBorderDetectPosition.External)
                },


                new InputProperty
                {
                    Code = "MinThickness",
                    Name = "瑕疵最小粗细",
                    Description = "如检测出的瑕疵粗细小于此数值，则瑕疵会被忽略",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue  = 1,
                    MinValue = 1,
                    MaxValue = int.MaxValue
                },

                new InputProperty
                {
                    Code = "MaxWidth",
                    Name = "瑕疵最大粗细",
                    Description = "如检测出的瑕疵粗细大于此数值，则瑕疵会被忽略",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 20,
                    MinValue = 5,
                    MaxValue = 200
                },


                 new InputProperty
                {
                    Code = "MinHeight",
                    Name = "瑕疵最小高度",
                    Description = "如检测出的瑕疵高度小于此数值，则瑕疵会被忽略",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue  = 0,
                    MinValue = 0,
                    MaxValue = int.MaxValue
                },

                new InputProperty
                {
                    Code = "MaxHeight",
                    Name = "瑕疵最大高度",
                    Description = "如检测出的瑕疵高度大于此数值，则瑕疵会被忽略",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 10,
                    MinValue = 3,
                    MaxValue = int.MaxValue
                },

                 new InputProperty
                {
                    Code = "MinSize",
                    Name = "瑕疵最小面积",
                    Description = "如检测出的瑕疵面积小于此面积，则瑕疵会被忽略",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue  = 10,
                    MinValue = 0,
                    MaxValue = int.MaxValue
                },

                new InputProperty
                {
                    Code = "Contrast",
                    Name = "浓淡差",
                    Description = "瑕疵和背景的明暗差异大于此值，瑕疵才会被检出",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 30,
                    MinValue = 3,
                    MaxValue = 255
                },

                new InputProperty
                {
                    Code = "AdhesionStrength",
                    Name = "附着强度",
                    Description = "瑕疵最小附着的强调，值越小，可检出附着边界越弱的瑕疵。0表示所有检测区域内的瑕疵都会被检测出来，即使瑕疵没有跟边界相连",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 0,
                    MinValue = 0,
                    MaxValue = 100
                }
              

            }).ToArray();

            // Area outputs use the physical-area property type and height or width outputs use the
            // physical-length type; all outputs except the FlawInfo text are marked as judge
            // conditions.
            OutputList = new[]
            {
                new OutputProperty
                {
                    Code = "Count",
                    Name = "瑕疵数",
                    Description = "瑕疵数",
                    ValueType = PropertyValueType.Integer,
                    IsJudgeCondition = true
                },

                new PhysicalAreaUnitOutputProperty
                {
                    Code = "Size",
                    Name = "面积",
                    Description = "瑕疵面积",
                    ValueType = PropertyValueType.PhysicalUnit,
                    IsJudgeCondition = true
                },

                new PhysicalAreaUnitOutputProperty
                {
                    Code = "BiggestAreaSize",
                    Name = "最大面积",
                    Description = "最大面积",
                    ValueType = PropertyValueType.PhysicalUnit,
                    IsJudgeCondition = true
                },

                new PhysicalAreaUnitOutputProperty
                {
                    Code = "SmallestAreaSize",
                    Name = "最小面积",
                    Description = "最小面积",
                    ValueType = PropertyValueType.PhysicalUnit,
                    IsJudgeCondition = true
                },

                new PhysicalLengthUnitOutputProperty
                {
                    Code = "FlawMaxHeight",
                    Name = "最大高度",
                    Description = "最大高度",
                    ValueType = PropertyValueType.PhysicalUnit,
                    IsJudgeCondition = true
                },

                new PhysicalLengthUnitOutputProperty
                {
                    Code = "FlawMinHeight",
                    Name = "最小高度",
                    Description = "最小高度",
                    ValueType = PropertyValueType.PhysicalUnit,
                    IsJudgeCondition = true
                },

                new PhysicalLengthUnitOutputProperty
                {
                    Code = "FlawMaxWidth",
                    Name = "最大宽度",
                    Description = "最大宽度",
                    ValueType = PropertyValueType.PhysicalUnit,
                    IsJudgeCondition = true
                },

                new PhysicalLengthUnitOutputProperty
                {
                    Code = "FlawMinWidth",
                    Name = "最小宽度",
                    Description = "最小宽度",
                    ValueType = PropertyValueType.PhysicalUnit,
                    IsJudgeCondition = true
                },


                new OutputProperty
                {
                    Code = "FlawInfo",
                    Name = "瑕疵信息",
                    Description = "瑕疵位置，宽高，面积，用逗号和分号分隔",
                    ValueType = PropertyValueType.Text
                },

            };

        }

        /// <summary>
        /// These report the base class's mask ROI and mask image options as unsupported; DoRun
        /// builds its own mask from the search rectangle and NG regions instead.
        /// </summary>
        public override bool SupportMaskRoi { get; } = false;

        public override bool SupportMaskImage { get; } = false;

        /// <summary>
        /// Any change made to the returned array is seen by every instance, because the array is
        /// static.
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
        /// DoRun depends on this order. Index 0 must be the grasp line, because GraspLine is called
        /// with index 0. The search area is taken as the first tool whose RoiMode is AutoRoi. The
        /// initializer runs per instance, so each instance gets fresh GUID ids.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools
        {
            get;
            set;
        } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle, RoiMode = CanvasToolMode.AutoRoi },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // This is null either when no tool has AutoRoi mode or when that tool has no
            // AutoRoiData yet; both cases end the run with the "search area empty" message.
            IRoiData search_roi = CanvasTools.FirstOrDefault(x => x.RoiMode == CanvasToolMode.AutoRoi)?.AutoRoiData;
            if (search_roi == null)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "搜索区域为空"
                };
            }

            // 获取roi
            var ft_positions = search_roi.GetRoiPoints(true);
            // NG regions gathered from the canvas tools; they go to createMask together with the
            // search-area points.
            var ft_ng_roi = CanvasTools.GetNgRoiPoints();

            // Index 0 relies on the grasp-line tool being first in CanvasTools.
            var index = 0;
            var tool = CanvasTools[index];
            var roiData = tool.AutoRoiData;

            // Stays an empty array unless the grasp result carries Data. Data is read before
            // Success is checked, but a failed grasp returns before the points are used.
            var roiLinePoint = Array.Empty<PointF>();
            var graspResult = GraspLine(Image, index);
            if (graspResult.Data != null)
            {
                var r = graspResult.Data.Line;
                roiLinePoint = graspResult.Data.Points;
                _ = graspResult.Data.Distance;
            }

            // A failed grasp stops the run and passes its message through unchanged.
            if (graspResult.Success == false)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = graspResult.Message
                };
            }

            // 算法参数
            var prop_dtype = InputProperties["DetectType"].Value;
            var  ft_det_type = prop_dtype.ParseInt();
            // Each flag is true only when every bit of its mask is set in the chosen value, so a
            // combined value can switch on both checks.
            bool ft_check_bright_mask = (ft_det_type & (int)FlatBorderDetectType.BRIGHT_MASK) == (int)FlatBorderDetectType.BRIGHT_MASK;
            bool ft_check_dark_mask = (ft_det_type & (int)FlatBorderDetectType.DARK_MASK) == (int)FlatBorderDetectType.DARK_MASK;

            var prop_fpos = InputProperties["FlawPosition"].Value;
            var  ft_flaw_position = prop_fpos.ParseInt();
            // For example, choosing both positions stores Internal | External, which makes both
            // flags true; choosing "internal only" leaves only ft_only_internal true.
            bool ft_only_internal = (ft_flaw_position & (int)FlatBorderDetectPosition.Internal) == (int)FlatBorderDetectPosition.Internal;
            bool ft_only_external = (ft_flaw_position & (int)FlatBorderDetectPosition.External) == (int)FlatBorderDetectPosition.External;

            // Each threshold is parsed with ParseInt and handed to the detector unchanged.
            int ft_min_size = InputProperties["MinSize"].Value.ParseInt();
            int ft_min_thickness = InputProperties["MinThickness"].Value.ParseInt();
            int ft_max_width = InputProperties["MaxWidth"].Value.ParseInt();
            int ft_min_height = InputProperties["MinHeight"].Value.ParseInt();
            int ft_max_height = InputProperties["MaxHeight"].Value.ParseInt();
            int ft_contrast = InputProperties["Contrast"].Value.ParseInt();
            int ft_adhesion_strength = InputProperties["AdhesionStrength"].Value.ParseInt();

            // split1 separates the fields of one flaw and split2 separates flaws in the FlawInfo
            // text.
            string split1 = ",";
            string split2 = ";";

            // Starts empty and is replaced through the ref parameter by the detector.
            var flawInfos = new EVSArithmCaller.EVSArithm.FlawInfo[0];
            PointF[] debugPoints = null;
            // createMask works on this clone, so Image itself is not modified. The clone is then
            // passed as the final argument, carrying the mask into detection.
            Bitmap copiedBmp = Image.CloneBitmap();
            EVSArithmCaller.EVSArithm.Instance.createMask(copiedBmp, ft_positions, ft_ng_roi);

            // The arguments are positional and must match the native signature; Image is analysed
            // while copiedBmp supplies the mask.
            if (!EVSArithmCaller.EVSArithm.Instance.detectFlatBorderBurrs(Image, roiLinePoint, ft_min_thickness, ft_min_size, ft_max_width, ft_min_height, ft_max_height, ft_contrast, ft_adhesion_strength, ft_check_bright_mask, ft_check_dark_mask, ft_only_internal, ft_only_external, ref flawInfos, ref debugPoints, copiedBmp))
            {
                // The clone is disposed on the failure path here and on the success path just
                // below; the error text comes from the native layer's LastError.
                copiedBmp.Dispose();
                return new OperationResult() { Success = false, Message = EVSArithmCaller.EVSArithm.LastError };
            }
            copiedBmp.Dispose();

            // When no flaw is found, the numeric outputs are set to 0.
            if (flawInfos.Length > 0)
            {
                // Sorting by descending area puts the biggest flaw first and the smallest last.
                // For example, sizes 5, 12 and 8 become 12, 8, 5, giving Biggest 12, Smallest 5
                // and Size 25.
                flawInfos = flawInfos.OrderByDescending(x => x.size).ToArray();
                var AllFlawInfo = new System.Text.StringBuilder();

                foreach (var flaw in flawInfos)
                {
                    // Each flaw adds "x,y,width,height,size;". For example, two flaws give
                    // "10,20,3,4,12;30,40,2,2,5;" before the trim below.
                    AllFlawInfo.Append($"{flaw.x}{split1}{flaw.y}{split1}{flaw.width}{split1}{flaw.height}{split1}{flaw.size}{split2}");
                }
                // Drops the trailing ';'. This is only reached with at least one flaw, so the
                // builder is never empty here.
                AllFlawInfo.Remove(AllFlawInfo.Length - 1, 1);
                var find_flaw_count = flawInfos.Length;

                OutputProperties["Count"].Value = find_flaw_count;
                // Size is the total area of all flaws, not the area of a single flaw.
                OutputProperties["Size"].Value = flawInfos.Sum(f => f.size);
                // These two lines depend on the descending sort above.
                OutputProperties["BiggestAreaSize"].Value = flawInfos[0].size;
                OutputProperties["SmallestAreaSize"].Value = flawInfos[flawInfos.Length - 1].size;
                // Height and width extremes are computed across all flaws independently, so they
                // can come from different flaws than the area extremes.
                OutputProperties["FlawMaxHeight"].Value = flawInfos.Max(x => x.height);
                OutputProperties["FlawMinHeight"].Value = flawInfos.Min(x => x.height);
                OutputProperties["FlawMaxWidth"].Value = flawInfos.Max(x => x.width);
                OutputProperties["FlawMinWidth"].Value = flawInfos.Min(x => x.width);

                OutputProperties["FlawInfo"].Value = AllFlawInfo.ToString();

                // One rotated rectangle per flaw, using the angle reported by the detector, is
                // added to the rendered output.
                _outputRoiDatas.AddRange(flawInfos.Select(f => new RenderRectangle(f.x, f.y, f.width, f.height, f.angle)));

            }
            else
            {
                SetNumericOutputsToZero();
            }
            // 采集的点也传
            if (editMode)
            {
                // Consecutive points are joined, so n points give n-1 segments; for example, 4
                // points draw 3 OrangeRed lines.
                for (int i = 0; i < debugPoints.Length - 1; i++)
                {
                    _outputRoiDatas.Add(new RenderLine(debugPoints[i], debugPoints[i + 1])
                    {
                        Color = Color.OrangeRed
                    });
                }
            }

            // Success only means the run completed; whether flaws were found is reported through
            // Count and the other outputs.
            return new OperationResult
            {
                Success = true
            };
        }

    }
}
