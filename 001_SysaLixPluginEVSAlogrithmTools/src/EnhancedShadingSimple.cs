/*
 * Compares a workpiece rectangle with a background rectangle by gray level. The first two canvas
 * tools must be, in order, the workpiece ROI and the background ROI. DoRun asks
 * countAvgBrightnessGray8 for three workpiece gray values and getGrayAverage for the background
 * average. It then derives the differences and stores all eight outputs. A failure in either call
 * returns a failed result before any output is written.
 */
using EVSArithmCaller;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Enums;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.Plugin.EVSAlogrithmTools
{
    namespace Tools.Presence_Discrimination
    {
        [AlgorithmTool(AlogrithmGroup.PresenceDiscrimination, "EnhancedShadingSimple", "增强浓淡", "检测工件物的明亮度（浓度），通过比较工件与背景的浓淡差，可以进行有无检测。")]
        [JsonSerializeFlag("2fde48d8-2c00-4cb3-95fd-fe2410933985")]
        public class EnhancedShadingSimple : AbstractAlgorithmCanvasTool
        {
            /// <summary>
            /// Built empty, so this tool has no user inputs.
            /// </summary>
            static readonly InputProperty[] InputList;

            static readonly OutputProperty[] OutputList;

            static EnhancedShadingSimple()
            {
                OutputList = new OutputProperty[]
                {
                    new OutputProperty{ Code="AverageGrayDifference",Name="浓淡差",Description="工件平均灰度和背景区域平均灰度的差值",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty{ Code="WorkpieceGrayDifference",Name="工件前背景灰度差",Description="工件的前景灰度值减去工件的背景灰度值",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty{ Code="WorkpieceForegroundGrayDifference",Name="工件前景和图像背景灰度差",Description="工件的前景灰度值减去图像背景灰度值",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty{ Code="WorkpieceBackgroundGrayDifference",Name="工件背景和图像背景灰度差",Description="工件的背景灰度值减去图像背景灰度值",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty{ Code="WorkpieceAverageGray",Name="工件平均灰度",Description="工件平均灰度",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty{ Code="WorkpieceForegroundGray",Name="工件前景灰度",Description="工件小于平均灰度的灰度值",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty{ Code="WorkpieceBackgroundGray",Name="工件背景灰度",Description="工件大于平均灰度的灰度值",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty { Code="BackgroundGray",Name="背景区域平均灰度",Description="背景区域平均灰度",ValueType=PropertyValueType.Int,IsJudgeCondition=true}
                };
                InputList = new[]
                {
                    new InputProperty[]{}.Select(a=>a),
                    new InputProperty[]
                    {
                    }
                }.SelectMany(array => array).Union(new InputProperty[] { }).ToArray();
            }

            /// <summary>
            /// DoRun reads index 0 as the workpiece and index 1 as the background, so these two
            /// entries must keep this order. Each one gets a fresh Guid when an instance is
            /// created.
            /// </summary>
            public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
            {
                new CanvasToolInfo(new SetRectRoi { DisplayName = "工件区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
                new CanvasToolInfo(new SetRectRoi { DisplayName = "背景区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            };

            /// <summary>
            /// Get-only auto-properties with no initializer, so both return false.
            /// </summary>
            public override bool CanChangeRoi { get; }

            public override bool SupportMaskRoi { get; }

            public override InputProperty[] GetInputProperties()
            {
                return InputList;
            }

            public override OutputProperty[] GetOutputProperties()
            {
                return OutputList;
            }

            /// <summary>
            /// There is no catch here, so exceptions from the ROI access or library calls leave
            /// DoRun.
            /// </summary>
            protected override OperationResult DoRun(bool editMode = false)
            {
                var workpieceRoi = CanvasTools[0].AutoRoiData;
                var backgroundRoi = CanvasTools[1].AutoRoiData;
                var workpieceRoiPoints = workpieceRoi.GetRoiPoints();
                var backgroundRoiPoints = backgroundRoi.GetRoiPoints();
                var ngRoiPoints = CanvasTools.GetNgRoiPoints();

                int[] result;
                // result[0], result[1] and result[2] are read as the workpiece average, foreground
                // and background gray. The same mask points are used for this call and the
                // background call.
                if (!EVSArithm.Instance.countAvgBrightnessGray8(Image, out result, workpieceRoiPoints, ngRoiPoints))
                {
                    return new OperationResult<Bitmap>() { Success = false, Message = "获取工件区域平均灰度值失败：" + EVSArithm.LastError };
                }

                int bgAverage = 0;
                // bgAverage stays 0 unless the call sets it. A failed call returns before
                // bgAverage is used.
                if (!EVSArithm.Instance.getGrayAverage(Image, ref bgAverage, backgroundRoiPoints, ngRoiPoints))
                {
                    return new OperationResult<Bitmap>() { Success = false, Message = "获取背景区域平均灰度值失败：" + EVSArithm.LastError };
                }

                // With result {120, 80, 160} and bgAverage 50, the three absolute differences are
                // 70, 30 and 110.
                OutputProperties["AverageGrayDifference"].Value = Math.Abs(result[0] - bgAverage);
                OutputProperties["WorkpieceForegroundGrayDifference"].Value = Math.Abs(result[1] - bgAverage);
                OutputProperties["WorkpieceBackgroundGrayDifference"].Value = Math.Abs(result[2] - bgAverage);
                OutputProperties["WorkpieceAverageGray"].Value = result[0];
                OutputProperties["WorkpieceForegroundGray"].Value = result[1];
                OutputProperties["WorkpieceBackgroundGray"].Value = result[2];
                // Unlike the other differences, this one is signed, computed as result[2] minus
                // result[1]. With 80 and 160 it gives 80, and it turns negative whenever result[1]
                // is greater than result[2].
                OutputProperties["WorkpieceGrayDifference"].Value = result[2] - result[1];
                OutputProperties["BackgroundGray"].Value = bgAverage;
                // Both ROIs are added to the display output, workpiece first.
                _outputRoiDatas.Add(workpieceRoi.GetOutputRoiData());
                _outputRoiDatas.Add(backgroundRoi.GetOutputRoiData());

                return new OperationResult
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS"
                };
            }
        }
    }
}
