/*
 * Computes the barycenter of pixels of the chosen color (white or black) within the active ROI,
 * excluding the NG ROIs. It passes the contrast to the native getBarycenter, which returns the
 * center. The center is written to two float outputs. The ROI is drawn slightly shrunk, and the
 * center is drawn only when both coordinates are positive.
 */
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Shape;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    /// <summary>
    /// 块状物
    /// </summary>
    [JsonSerializeFlag("b27758f1-b903-4007-bd4d-dd9d99e47c80")]
    [AlgorithmTool("PositionAngle", "Cluster", "块状物", "检测与抽取颜色相同的块，并输出其重心位置，它适用于检测形状姿势不稳定，但是颜色与亮度不变的对象物。如果检测白色，则与区域中最亮点的值相比，小于等于对比度的点会被统计在内；如果检测黑色，则与区域中最暗点的值相比，小于等于对比度的点会被统计在内。", 999, true)]
    public class Cluster : AbstractAlgorithmCanvasTool
    {
        #region 输入输出参数

        private static readonly InputProperty[] InputList = new InputProperty[]
        {
            new InputProperty()
            {
                // Value 0 selects white. Any other value is treated as black in DoRun.
                Code = "DetectionType",
                Name = "颜色",
                ValueType=PropertyValueType.Enum,
                Description = "在二值化的图像中，选择检测[白]、[黑]中某一色的面积。",
                EnumItems =new EnumItem[]{
                    new EnumItem(){Name="白色",Value=0},
                    new EnumItem(){Name="黑色",Value=1},
                },
                DefaultValue =0
            },
            new InputProperty()
            {
                Code = "Contrast",
                Name = "浓淡差",
                Description ="检测目标与周围的最小浓淡差",
                ValueType=PropertyValueType.Int,
                DefaultValue=20,
                MinValue=0,
                MaxValue=255
            },
        };


        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty()
            {
                Code = "Center_X",
                Name = "块状物中心点坐标X",
                Description = "检测到的模板中心点在整个图像中的坐标Y",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition=true
            },
            new OutputProperty()
            {
                Code = "Center_Y",
                Name = "块状物中心点坐标Y",
                Description = "检测到的模板中心点在整个图像中的坐标Y",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition=true
            }
        };
        #endregion



        public override InputProperty[] GetInputProperties() => InputList;

        public override OutputProperty[] GetOutputProperties() => OutputList;

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The first active canvas tool supplies the region, so at least one canvas tool must
            // be active.
            var RoiData = this.CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            var imageRoi = RoiData.GetRoiPoints(true);
            // NG regions are passed to the native call alongside the ROI polygon.
            var ngRois = this.CanvasTools.GetNgRoiPoints();
            var detectionType = this.InputProperties["DetectionType"].Value.ParseInt();
            // The value 0 maps to true (white). Every other value maps to false (black).
            var detectionTypeBool = 0 == detectionType;
            var constrast = this.InputProperties["Contrast"].Value.ParseInt();
            PointF center = default(PointF);
            // The center is filled by reference. A false return fails the run with the native last
            // error as its message.
            if (!EVSArithmCaller.EVSArithm.Instance.getBarycenter(this.Image, constrast, detectionTypeBool, ref center, imageRoi, ngRois))
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = EVSArithmCaller.EVSArithm.LastError
                };
            }
            // Outputs keep the float center without rounding, unlike DarkOrBrightCluster.
            this.OutputProperties["Center_X"].Value = center.X;
            this.OutputProperties["Center_Y"].Value = center.Y;
            var renderRoi = RoiData.GetOutputRoiData();
            // The drawn rectangle is 2 pixels narrower and shorter than the ROI. This changes only
            // rendering, not the searched area.
            renderRoi.Width -= 2;
            renderRoi.Height -= 2;
            this.OutputRoiData.Add(renderRoi);
            // A center with X or Y at zero or below is still written to the outputs, but no point
            // is drawn for it.
            if (center.X > 0 && center.Y > 0)
            {
                this.OutputRoiData.Add(new RenderPoint(center));
            }
            return new OperationResult
            {
                Success = true,
                Code = "0",
                Message = "SUCCESS",
            };
        }

        /// <summary>
        /// The canvas tools come from the shared base helper.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        /// <summary>
        /// Enabling mask ROIs is what lets GetNgRoiPoints contribute excluded regions.
        /// </summary>
        public override bool SupportMaskRoi { get; } = true;

    }
}
