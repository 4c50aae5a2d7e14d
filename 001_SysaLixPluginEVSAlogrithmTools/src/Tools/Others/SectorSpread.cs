/*
 * Unrolls the ring or sector described by the single grasp-circle ROI into a rectangular image
 * through the native EVSArithm SectorSpread call. It then makes that result the tool's Image as an
 * 8-bit grayscale bitmap. The scan settings come from the smart-ROI properties generated for index
 * 0, and DoRun reads them by keys with the same _0 suffix. On a native failure the tool returns
 * the library's last error before Image is reassigned.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Others {
    [JsonSerializeFlag("0e741026-7012-42a3-a415-b28ece3752e1")]
    [AlgorithmTool("Others", "SectorSpread", "扇形/圆形展开", "把扇形/圆形展开成长方形")]
    public class SectorSpread : AbstractAlgorithmCanvasTool {
        /// <summary>
        /// Wraps the generated property array in an outer array and flattens it with SelectMany,
        /// which yields just the properties for ROI index 0.
        /// </summary>
        static readonly InputProperty[] InputList= new InputProperty[][] { GetSmartRoiProperties<GraspCircleRoi>(0) }.SelectMany(array => array).ToArray();
        static readonly OutputProperty[] OutputList = new OutputProperty[] {
            new OutputProperty() { Code = "MeanSquareDeviation", Name="均方差", Description="抓到的点到线的距离的方差平均值",  ValueType=PropertyValueType.Decimal, IsJudgeCondition = true },
            new PhysicalLengthUnitOutputProperty() { Code = "Radius", Name="半径", Description="半径",  ValueType=PropertyValueType.Decimal, IsJudgeCondition = true },
            new OutputProperty() { Code = "CenterX", Name="圆心坐标 X", Description="圆心坐标 X",  ValueType=PropertyValueType.Decimal },
            new OutputProperty() { Code = "CenterY", Name="圆心坐标 Y", Description="圆心坐标 Y",  ValueType=PropertyValueType.Decimal },
        };

        /// <summary>
        /// Each new tool starts with one grasp-circle ROI under a fresh GUID, and DoRun reads only
        /// this first entry.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspCircleRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle } };

        public override InputProperty[] GetInputProperties() => InputList;

        public override OutputProperty[] GetOutputProperties() => OutputList;

        protected override OperationResult DoRun(bool editMode = false) {
            int index = 0;
            GraspCircleRoi graspCircleRoi = (GraspCircleRoi)CanvasTools[index].AutoRoiData;
            Bitmap middleBitmap = Image;
            // middleBitmap is passed by ref, so the call can hand back a different bitmap. The
            // centre and radii are truncated to int, while the angles pass through unchanged.
            if (!EVSArithmCaller.EVSArithm.Instance.SectorSpread(ref middleBitmap
                , new Point((int)graspCircleRoi.CenterX, (int)graspCircleRoi.CenterY)
                , (int)graspCircleRoi.OuterRadius, (int)graspCircleRoi.InnerRadius, graspCircleRoi.StartAngle, graspCircleRoi.EndAngle
                , InputProperties[$"InnerToOuter_{index}"].Value.ParseBool(false)
                , InputProperties[$"ScanLineGroup_{index}"].Value.ParseInt(0)
                , InputProperties[$"ScanType_{index}"].Value.ParseInt(0)
                , InputProperties[$"ThreadBorderWidth_{index}"].Value.ParseInt(0)))
                return new OperationResult { Success = false, 
                    Message = string.Format("抓圆{0}失败：{1}", index + 1, EVSArithmCaller.EVSArithm.LastError) };

            // The grayscale palette is applied to the returned bitmap before it becomes the tool's
            // Image.
            middleBitmap.SetGray8Palette();
            // The output properties are never written; Run has cleared them, so they stay empty.
            Image = middleBitmap;
            return new OperationResult { Success = true  };

        }
    }
}
