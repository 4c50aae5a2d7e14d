/*
 * Runs scratch detection on the tool's image and publishes counts, size statistics and one
 * rectangle per scratch found. DoRun reads nine input values and takes the outline points of the
 * first active canvas tool, the excluded-region points and the detection mask. It passes all of
 * these to the native findScratch call, which fills an array of scratches. The results are sorted
 * by size to fill the eight output properties. The input and output definitions are static arrays
 * shared by every instance and handed out by the two getters.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    [JsonSerializeFlag("f59ebfc8-dd08-4a06-b98a-0bbc82f44cd1")]
    [AlgorithmTool("StainFlaw", "FindScratch", "划痕检测", "检测物料表面的划痕", 999, true)]
    public class FindScratch : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Each Code here is the key DoRun uses to read InputProperties, so renaming a Code needs
        /// the same change in DoRun. MinValue and MaxValue set the range each value may take, and
        /// DefaultValue applies when nothing is set.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
        {
                new InputProperty()
                {
                    // The enum values -1, 0 and 1 are passed unchanged to findScratch as the
                    // scratchType argument.
                    Code = "ScratchType",
                    Name = "检测类型",
                    Description = "检测类型",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new EnumItem[] { 
                        new EnumItem() { Name = "暗处划痕", Value = -1 },
                        new EnumItem() { Name = "明暗划痕", Value = 0 },
                        new EnumItem() { Name = "明处划痕", Value = 1 },
                    },
                    DefaultValue = 0
                },
                new InputProperty()
                {
                    Code = "Possibility",
                    Name = "覆盖率",
                    Description = "覆盖率越大，表示划痕的可能性越大",
                    ValueType = PropertyValueType.Double,
                    DefaultValue = 0.7,
                    MinValue = 0,
                    MaxValue = 1
                },
                new InputProperty()
                {
                    Code = "ProbeLength",
                    Name = "探针长度",
                    Description = "建议为图像中需要检测的最小划痕长度的1/2",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 30,
                    MinValue = 10,
                    MaxValue = 100
                },
                new InputProperty()
                {
                    Code = "MaxThickness",
                    Name = "最大瑕疵粗细",
                    Description = "最大瑕疵粗细",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 10,
                    MinValue = 1,
                    MaxValue = int.MaxValue
                },
                new InputProperty()
                {
                    Code = "Contrast",
                    Name = "瑕疵与周围背景的浓淡差",
                    Description = "瑕疵对比度",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 30,
                    MinValue = 1,
                    MaxValue = 255
                },
                new InputProperty()
                {
                    Code = "MinSize",
                    Name = "最小瑕疵面积",
                    Description = "最小瑕疵面积，单个瑕疵检测结果小于此值就忽略不作为瑕疵",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 50,
                    MinValue = 0,
                    MaxValue = int.MaxValue
                },
                new InputProperty()
                {
                    Code = "MaxScratchNum",
                    Name = "最大瑕疵数量",
                    Description = "最大瑕疵数量，检测到瑕疵的数量大于此数值后就不再检测",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 100,
                    MinValue = 3,
                    MaxValue = int.MaxValue
                },
                new InputProperty()
                {
                    Code = "ImageAccelerateDegree",
                    Name = "加速等级",
                    Description = "通过缩小图像来实现检测加速，取值范围[1-5]，增大此值会提高速度，但会降低精度",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 1,
                    MinValue = 1,
                    MaxValue = 5
                },
                new InputProperty()
                {
                    Code = "AccelerateDegree",
                    Name = "划痕查找等级",
                    Description = "取值范围[0-5]，增大此值会提高速度，但会降低精度",
                    ValueType = PropertyValueType.Integer,
                    DefaultValue = 1,
                    MinValue = 0,
                    MaxValue = 5
                }
        };

        /// <summary>
        /// DoRun writes every Code listed here. Count and Size are plain integers holding the
        /// number of scratches and the sum of their sizes. The biggest and smallest values use the
        /// physical area and length output types.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
                new OutputProperty()
                {
                    Code = "Count",
                    Name = "分组数",
                    Description = "分组数",
                    ValueType = PropertyValueType.Integer,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Size",
                    Name = "瑕疵量",
                    Description = "瑕疵量",
                    ValueType = PropertyValueType.Integer,
                    IsJudgeCondition = true
                },
                new PhysicalAreaUnitOutputProperty()
                {
                    Code = "BiggestAreaSize",
                    Name = "最大面积",
                    Description = "最大面积",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "BiggestAreaWidth",
                    Name = "最大面积宽度",
                    Description = "最大面积宽度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "BiggestAreaHeight",
                    Name = "最大面积高度",
                    Description = "最大面积高度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new PhysicalAreaUnitOutputProperty()
                {
                    Code = "SmallestAreaSize",
                    Name = "最小面积",
                    Description = "最小面积",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "SmallestAreaWidth",
                    Name = "最小面积宽度",
                    Description = "最小面积宽度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "SmallestAreaHeight",
                    Name = "最小面积高度",
                    Description = "最小面积高度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                }
        };

        /// <summary>
        /// The same static array is returned on every call, so changing one of its elements changes
        /// it for all instances of this tool.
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
        /// ROI and excluded-region points are gathered before the try block, so an exception thrown
        /// while reading them is not turned into a failed result by the catch below. When no canvas
        /// tool is active, the ?. operator leaves pts null, and that null is passed to findScratch.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            //获取ROI外形坐标
            var pts = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData.GetRoiPoints();
            //获取不需检测的区域
            var ngPts = CanvasTools.GetNgRoiPoints();

            try
            {
                // The order of these reads does not matter. What matters is the position of each
                // value in the findScratch argument list below.
                var scratchType = InputProperties["ScratchType"].Value.ParseInt();
                var probeLength = InputProperties["ProbeLength"].Value.ParseInt();
                // Possibility is read as a float, while all the other inputs are read as integers.
                var possibility = InputProperties["Possibility"].Value.ParseFloat();
                var maxThickness = InputProperties["MaxThickness"].Value.ParseInt();
                var contrast = InputProperties["Contrast"].Value.ParseInt();
                var minSize = InputProperties["MinSize"].Value.ParseInt();
                var maxScratchNum = InputProperties["MaxScratchNum"].Value.ParseInt();
                var imageAccelerateDegree = InputProperties["ImageAccelerateDegree"].Value.ParseInt();
                var accelerateDegree = InputProperties["AccelerateDegree"].Value.ParseInt();
                // Starts as an empty array and is passed by ref, so findScratch can replace it
                // with the scratches it found.
                EVSArithmCaller.EVSArithm.Scratch[] scratches = new EVSArithmCaller.EVSArithm.Scratch[0];
                // The argument order differs from the order of the input definitions. For example,
                // scratchType comes after contrast, and maxScratchNum comes after
                // accelerateDegree. Any reordering here changes which value the native call
                // receives.
                if (!EVSArithmCaller.EVSArithm.Instance.findScratch(Image, probeLength, possibility, maxThickness, contrast, scratchType, minSize, imageAccelerateDegree, accelerateDegree, maxScratchNum, ref scratches, pts, ngPts, DetectionMaskImage))
                {
                    // On failure the message comes from EVSArithm.LastError and Code is left
                    // unset. Output properties and ROI rectangles are not touched on this path.
                    return new OperationResult()
                    {
                        Success = false,
                        Message = EVSArithmCaller.EVSArithm.LastError
                    };
                }
                // When no scratch is found Count, Size and the Biggest/Smallest values are set
                // to 0 so that nothing from an earlier run is kept.
                if (scratches.Length > 0)
                {
                    // Sorting largest first puts the biggest scratch at index 0 and the smallest
                    // at the last index. For sizes 40, 120 and 75, the order becomes 120, 75, 40.
                    // That gives Count 3, Size 235, BiggestAreaSize 120 and SmallestAreaSize 40.
                    // OrderByDescending keeps equal sizes in their original order.
                    scratches = scratches.OrderByDescending(x => x.Size).ToArray();
                    OutputProperties["Count"].Value = scratches.Length;
                    OutputProperties["Size"].Value = scratches.Sum(a => a.Size);
                    OutputProperties["BiggestAreaSize"].Value = scratches[0].Size;
                    // Width and height are taken from the Pos rectangle of the same scratch whose
                    // size was reported.
                    OutputProperties["BiggestAreaWidth"].Value = scratches[0].Pos.Width;
                    OutputProperties["BiggestAreaHeight"].Value = scratches[0].Pos.Height;
                    // With a single scratch, the first and last index point to the same element,
                    // so the biggest and smallest outputs are equal.
                    OutputProperties["SmallestAreaSize"].Value = scratches[scratches.Length - 1].Size;
                    OutputProperties["SmallestAreaWidth"].Value = scratches[scratches.Length - 1].Pos.Width;
                    OutputProperties["SmallestAreaHeight"].Value = scratches[scratches.Length - 1].Pos.Height;

                    // Rectangles are added in the sorted order, so the largest scratch is drawn
                    // first.
                    foreach (var s in scratches)
                    {
                        // RenderRectangle receives a centre point, so half the width and height
                        // are added to the corner of Pos. For example, X=10, Y=20, Width=30 and
                        // Height=8 give the centre (25, 24).
                        SysaLix.EVSCore.Shape.RenderRectangle r = new SysaLix.EVSCore.Shape.RenderRectangle(s.Pos.X + s.Pos.Width / 2, s.Pos.Y + s.Pos.Height / 2, s.Pos.Width, s.Pos.Height, 0);
                        // Each scratch adds one entry to _outputRoiDatas, so the number of
                        // rectangles added matches Count.
                        this._outputRoiDatas.Add(r);
                    }
                }
                else
                {
                    SetNumericOutputsToZero();
                }
                // A successful run reports Code "0" whether or not any scratch was found.
                return new OperationResult()
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS"
                };
            }
            catch (Exception ex)
            {
                // An exception inside the try, such as one from reading or parsing an input,
                // becomes a failed result with Code "99" and the exception message after "Error:".
                return new OperationResult()
                {
                    Success = false,
                    Code = "99",
                    Message = $"Error:{ex.Message}"
                };
            }
        }

        /// <summary>
        /// DoRun takes the outline points from the first entry here with IsActived set, and gets
        /// the excluded-region points from the whole list.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        /// <summary>
        /// These three flags are fixed for the type. Separately, DoRun always passes ngPts and
        /// DetectionMaskImage to findScratch.
        /// </summary>
        public override bool CanChangeRoi { get; } = true;
        public override bool SupportMaskRoi { get; } = true;
        public override bool SupportMaskImage { get; } = true;
    }
}
