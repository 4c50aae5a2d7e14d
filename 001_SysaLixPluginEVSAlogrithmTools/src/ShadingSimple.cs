/*
 * Finds the absolute gray difference between a workpiece rectangle and a background rectangle.
 * Canvas tool 0 is the workpiece ROI and tool 1 is the background ROI. Each is averaged with
 * getGrayAverage under the same mask points. If either call fails, the run returns early with the
 * library error and writes no outputs.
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
        [AlgorithmTool(AlogrithmGroup.PresenceDiscrimination, "ShadingSimple", "浓淡", "检测工件物的明亮度（浓度），通过比较工件与背景的浓淡差，可以进行有无检测。")]
        [JsonSerializeFlag("b734026d-7779-473a-b951-069cab18e69c")]
        public class ShadingSimple : AbstractAlgorithmCanvasTool
        {
            static readonly InputProperty[] InputList;

            static readonly OutputProperty[] OutputList;

            static ShadingSimple()
            {
                OutputList = new OutputProperty[]
                {
                    new OutputProperty{ Code="AverageGrayDifference",Name="浓淡差",Description="工件平均灰度和背景区域平均灰度的差值",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty{ Code="WorkpieceGray",Name="工件平均灰度",Description="工件平均灰度",ValueType=PropertyValueType.Int,IsJudgeCondition=true},
                    new OutputProperty { Code="BackgroundGray",Name="背景区域平均灰度",Description="背景区域平均灰度",ValueType=PropertyValueType.Int,IsJudgeCondition=true}
                };
                // Both arrays are empty, so the tool exposes no inputs.
                InputList = new[]
                {
                    new InputProperty[]{}.Select(a=>a),
                    new InputProperty[]
                    {
                    }
                }.SelectMany(array => array).Union(new InputProperty[] { }).ToArray();
            }

            /// <summary>
            /// The order matters, because DoRun takes index 0 as the workpiece and index 1 as the
            /// background.
            /// </summary>
            public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
            {
                new CanvasToolInfo(new SetRectRoi { DisplayName = "工件区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
                new CanvasToolInfo(new SetRectRoi { DisplayName = "背景区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            };

            /// <summary>
            /// With no initializer, both get-only properties are always false.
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

            protected override OperationResult DoRun(bool editMode = false)
            {
                var workpieceRoi = CanvasTools[0].AutoRoiData;
                var backgroundRoi = CanvasTools[1].AutoRoiData;

                var workpieceRoiPoints = workpieceRoi.GetRoiPoints();
                var backgroundRoiPoints = backgroundRoi.GetRoiPoints();
                var ngRoiPoints = CanvasTools.GetNgRoiPoints();

                // The call is expected to overwrite this 0. The value is not used if the call
                // fails.
                int workpieceAverage = 0;
                if (!EVSArithm.Instance.getGrayAverage(Image, ref workpieceAverage, workpieceRoiPoints, ngRoiPoints))
                {
                    return new OperationResult<Bitmap>() { Success = false, Message = "获取工件区域平均灰度值失败：" + EVSArithm.LastError };
                }

                int bgAverage = 0;
                if (!EVSArithm.Instance.getGrayAverage(Image, ref bgAverage, backgroundRoiPoints, ngRoiPoints))
                {
                    return new OperationResult<Bitmap>() { Success = false, Message = "获取背景区域平均灰度值失败：" + EVSArithm.LastError };
                }

                // The absolute value hides which side is brighter: 180 against 60 and 60 against
                // 180 both give 120. WorkpieceGray and BackgroundGray keep the direction.
                int difference = Math.Abs(workpieceAverage - bgAverage);

                OutputProperties["AverageGrayDifference"].Value = difference;
                OutputProperties["WorkpieceGray"].Value = workpieceAverage;
                OutputProperties["BackgroundGray"].Value = bgAverage;

                // Both rectangles are queued for display, workpiece then background.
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
