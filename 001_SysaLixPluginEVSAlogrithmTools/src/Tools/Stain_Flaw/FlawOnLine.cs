/*
 * Finds flaws along a straight edge. It grasps a line from the line ROI, builds a mask from the
 * search rectangle and the NG ROIs on a copy of the image, and passes the grasped edge points with
 * the configured thresholds to detectBorderBurrs. The flaws it returns are sorted by size and then
 * summarised into the output properties, a text list and render rectangles. The static constructor
 * builds the input and output tables once, and every instance shares them. Within DoRun the line
 * must be grasped before detection, and createMask must fill the copy before detectBorderBurrs
 * reads it.
 */
using System;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using static EVSArithmCaller.EVSArithm;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <summary>
    /// 直线毛刺
    /// </summary>
    [JsonSerializeFlag("62eb8c55-aaf0-4bf1-bbab-e40f9c06b075")]
    [AlgorithmTool("StainFlaw", "FlawOnLine", "直线毛刺", "直线毛刺检测工具，瑕疵必须和边界相连", 999, true)]
    public class FlawOnLine : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor; GetInputProperties returns this same array to
        /// every instance, so changes to its elements are seen by all.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static FlawOnLine()
        {
            // These codes are the keys DoRun uses in OutputProperties, so renaming one here means
            // changing the matching assignment in DoRun.
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    Code = "Count", Name = "瑕疵数", Description = "瑕疵数", ValueType = PropertyValueType.整数,
                    IsJudgeCondition = true
                },
                new PhysicalAreaUnitOutputProperty
                {
                    Code = "Size", Name = "面积", Description = "瑕疵面积", ValueType = PropertyValueType.浮点数,
                    IsJudgeCondition = true
                },
                new PhysicalAreaUnitOutputProperty
                {
                    Code = "BiggestAreaSize", Name = "最大面积", Description = "最大面积",
                    ValueType = PropertyValueType.浮点数, IsJudgeCondition = true
                },
                new PhysicalAreaUnitOutputProperty
                {
                    Code = "SmallestAreaSize", Name = "最小面积", Description = "最小面积",
                    ValueType = PropertyValueType.浮点数, IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "FlawMaxHeight", Name = "最大高度", Description = "最大高度", ValueType = PropertyValueType.浮点数,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "FlawMinHeight", Name = "最小高度", Description = "最小高度", ValueType = PropertyValueType.浮点数,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "FlawMaxWidth", Name = "最大宽度", Description = "最大宽度", ValueType = PropertyValueType.浮点数,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "FlawMinWidth", Name = "最小宽度", Description = "最小宽度", ValueType = PropertyValueType.浮点数,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "FlawInfo", Name = "瑕疵信息", Description = "瑕疵位置，宽高，面积，用逗号和分号分隔",
                    ValueType = PropertyValueType.文本
                },
            };

            // The smart ROI properties of GraspLineRoi come first, and the detection settings
            // below follow them in the same array.
            InputList = new[] { GetSmartRoiProperties<GraspLineRoi>() }
                .SelectMany(array => array)
                .Union(new[]
                {
                    new InputProperty()
                    {
                        // DoRun tests this value bitwise against the bright and dark masks of
                        // FlatBorderDetectType, so the bright and dark flags are read
                        // independently of each other.
                        Code = "DetectType", Name = "检查类型", Description = "检测亮瑕疵还是暗瑕疵", 
                        ValueType = PropertyValueType.枚举, 
                        EnumItems = new []
                        {
                            new EnumItem { Name = "只检亮", Value = 1}, 
                            new EnumItem { Name = "只检暗", Value = 2 },
                            new EnumItem { Name = "明暗都检", Value = 3 }
                        }, 
                        DefaultValue = 3
                    },
                    new InputProperty
                    {
                        Code = "MinThickness",
                        Name = "瑕疵最小粗细",
                        Description = "如检测出的瑕疵粗细小于此数值，则瑕疵会被忽略",
                        ValueType = PropertyValueType.整数,
                        DefaultValue = 1,
                        MinValue = 1,
                        MaxValue = int.MaxValue
                    },
                    new InputProperty
                    {
                        Code = "MaxThickness",
                        Name = "瑕疵最大粗细",
                        Description = "如检测出的瑕疵粗细大于此数值，则瑕疵会被忽略",
                        ValueType = PropertyValueType.整数,
                        DefaultValue = 10,
                        MinValue = 3,
                        MaxValue = 100
                    },
                    new InputProperty
                    {
                        Code = "MinHeight",
                        Name = "瑕疵最小高度",
                        Description = "如检测出的瑕疵高度小于此数值，则瑕疵会被忽略",
                        ValueType = PropertyValueType.整数,
                        DefaultValue = 0,
                        MinValue = 0,
                        MaxValue = int.MaxValue
                    },
                    new InputProperty
                    {
                        Code = "MaxHeight",
                        Name = "瑕疵最大高度",
                        Description = "如检测出的瑕疵高度大于此数值，则瑕疵会被忽略",
                        ValueType = PropertyValueType.整数,
                        DefaultValue = 10,
                        MinValue = 3,
                        MaxValue = int.MaxValue
                    },
                    new InputProperty() 
                    { 
                        Code = "MinSize", Name = "瑕疵最小面积", Description = "如检测出的瑕疵面积小于此面积，则瑕疵会被忽略", 
                        ValueType = PropertyValueType.整数, 
                        DefaultValue = 10, MinValue = 0, MaxValue = int.MaxValue
                    },
                    new InputProperty()
                    {
                        Code = "Contrast", Name = "浓淡差", 
                        Description = "瑕疵和背景的明暗差异大于此值，瑕疵才会被检出", ValueType = PropertyValueType.整数, 
                        DefaultValue = 30, MinValue = 3, MaxValue = 255
                    },
                    new InputProperty
                    {
                        Code = "AdhesionStrength", Name = "附着强度", 
                        Description = "瑕疵最小附着的强调，值越小，可检出附着边界越弱的瑕疵。" +
                        "0表示所有检测区域内的瑕疵都会被检测出来，即使瑕疵没有跟边界相连", 
                        ValueType = PropertyValueType.整数, 
                        DefaultValue = 0, MinValue = 0, MaxValue = 100
                    }
                })
                .ToArray();
        }

        /// <summary>
        /// Get-only auto-properties with no initializer, so this one and the next always return
        /// false.
        /// </summary>
        public override bool SupportMaskRoi { get; }
        public override bool SupportMaskImage { get; }
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }


        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// DoRun finds the search rectangle by its RoiMode of SearchRoi, so that mode must stay on
        /// exactly the rectangle tool; each instance gets fresh GUIDs for its tools.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle, RoiMode = CanvasToolMode.SearchRoi },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // Without a search-mode ROI there is nothing to mask, so the run fails early with a
            // message.
            var area = CanvasTools.FirstOrDefault(x => x.RoiMode == CanvasToolMode.SearchRoi)?.AutoRoiData;

            if (area == null)
            {
                return new OperationResult { Success = false, Message = "搜索区域为空" };
            }

            // The search area is read with inflate set to true, and the resulting points are
            // handed to createMask.
            var searchRect = area.GetRoiPoints(inflate: true);

            // The NG ROI points are passed to createMask together with the search rectangle.
            var ngRois = CanvasTools.GetNgRoiPoints();
            var lineId = 0;
            // The grasp is called with id 0, and its result supplies both the fitted line and the
            // edge points used for detection.
            var graspLineResult = GraspLine(Image, lineId);
            // Both start empty so that a successful grasp with null Data still leaves a two-point
            // line and an empty point array.
            var line = new[] { PointF.Empty, PointF.Empty };
            var points = new PointF[] { };
            if (graspLineResult.Data != null)
            {
                line = graspLineResult.Data.Line;
                points = graspLineResult.Data.Points;
            }

            // Data is read before this check, but a failed grasp still returns here with the
            // grasp's own message.
            if (!graspLineResult.Success)
            {
                return new OperationResult { Success = false, Message = graspLineResult.Message };
            }

            // If DetectType cannot be parsed, ParseInt falls back to 0, which matches neither
            // mask, so both lighter and darker become false.
            var lighter = (InputProperties["DetectType"].Value.ParseInt(0) & (int)FlatBorderDetectType.BRIGHT_MASK) == (int)FlatBorderDetectType.BRIGHT_MASK;
            var darker = (InputProperties["DetectType"].Value.ParseInt(0) & (int)FlatBorderDetectType.DARK_MASK) == (int)FlatBorderDetectType.DARK_MASK;
            // These two flags are fixed to true and are not exposed as inputs.
            var direction = true;
            var reverse = true;
            var minThickness = InputProperties["MinThickness"].Value.ParseInt(0);
            var minSize = InputProperties["MinSize"].Value.ParseInt(0);
            // The configured thickness is doubled before detection, so the default of 10 is passed
            // as 20.
            var maxThickness = InputProperties["MaxThickness"].Value.ParseInt(0) * 2;
            var minHeight = InputProperties["MinHeight"].Value.ParseInt(0);
            var maxHeight = InputProperties["MaxHeight"].Value.ParseInt(0);
            var contrast = InputProperties["Contrast"].Value.ParseInt(0);
            var adhesionStrength = InputProperties["AdhesionStrength"].Value.ParseInt(0);
            const string elSeparator = ",";
            const string grSeparator = ";";
            var flawInfo = new FlawInfo[] { };
            // The mask is drawn on a clone so the source Image is left untouched; the clone is
            // passed as the last argument and disposed right after detection.
            var inputImage = Image.CloneBitmap();
            Instance.createMask(inputImage, searchRect, ngRois);
            // flawInfo starts empty and is replaced through ref with the detected flaws; the
            // unmasked Image and the masked copy are both passed in.
            var ret = Instance.detectBorderBurrs(Image, points, minThickness, minSize, maxThickness, minHeight,
                maxHeight, contrast, adhesionStrength,
                lighter, darker, direction, reverse,
                ref flawInfo, inputImage);
            inputImage.Dispose();
            if (!ret)
            {
                // On failure the message comes from LastError.
                return new OperationResult { Success = false, Message = LastError };
            }

            // When no flaw is found, the numeric outputs are set to 0 and no rectangles are
            // added, and the run still reports success.
            if (flawInfo.Length > 0)
            {
                // Sorting by size descending puts the largest flaw at index 0 and the smallest at
                // the end, which the area outputs below rely on.
                flawInfo = flawInfo.OrderByDescending(x => x.size).ToArray();
                var sb = new StringBuilder();

                foreach (var flaw in flawInfo)
                {
                    // Each flaw becomes x,y,width,height,size followed by a semicolon; for example
                    // x 5, y 7, width 3, height 4, size 10 gives "5,7,3,4,10;".
                    sb.Append(
                        $"{flaw.x}{elSeparator}{flaw.y}{elSeparator}{flaw.width}{elSeparator}{flaw.height}{elSeparator}{flaw.size}" +
                        $"{grSeparator}");
                }

                // Drops the trailing semicolon; this is safe here because at least one flaw was
                // appended.
                sb.Remove(sb.Length - 1, 1);
                OutputProperties["Count"].Value = flawInfo.Length;
                // Size is the total of all flaw areas, while BiggestAreaSize and SmallestAreaSize
                // take single entries from the sorted array.
                OutputProperties["Size"].Value = flawInfo.Sum(f => f.size);
                OutputProperties["BiggestAreaSize"].Value = flawInfo[0].size;
                OutputProperties["SmallestAreaSize"].Value = flawInfo[flawInfo.Length - 1].size;
                OutputProperties["FlawMaxHeight"].Value = flawInfo.Max(x => x.height);
                OutputProperties["FlawMinHeight"].Value = flawInfo.Min(x => x.height);
                OutputProperties["FlawMaxWidth"].Value = flawInfo.Max(x => x.width);
                OutputProperties["FlawMinWidth"].Value = flawInfo.Min(x => x.width);
                OutputProperties["FlawInfo"].Value = sb.ToString();
                // Each flaw is drawn as a rectangle that keeps its angle, added to _outputRoiDatas
                // after whatever is already there.
                _outputRoiDatas.AddRange(flawInfo.Select(f =>
                    new RenderRectangle(f.x, f.y, f.width, f.height, f.angle)));
            }
            else
            {
                // Zeroes the numeric outputs so that values from an earlier run with flaws do not
                // carry over.
                SetNumericOutputsToZero();
            }

            if (editMode)
            {
                // The grasped line is drawn only in edit mode, after the flaw rectangles; if Data
                // was null it is a zero-length line at the origin.
                _outputRoiDatas.Add(new RenderLine(line[0], line[1]));
            }

            return new OperationResult { Success = true };
        }
    }
}
