/*
 * Fits a circle to edges found in a smart ROI and reports its centre, radius, diameter and a fit
 * error. The static constructor builds the output descriptors and takes the inputs from
 * GetSmartRoiProperties for GraspCircleRoi; both arrays are shared by all instances. DoRun calls
 * GraspCircle on the ROI at index 0, copies the fit into the outputs, and queues the edge points
 * and the fitted circle for drawing. A failed grasp ends the run with the grasp's message.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Shape;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    /// <summary>
    /// 抓取圆
    /// </summary>
    [AlgorithmTool("PositionAngle", "GraspCircle", "抓圆", "检测范围内复数边缘，从复数边缘的信息计算出圆，并输出该圆的中心坐标、半径。注意：对于干扰点较多，且干扰点离开圆周较远的情况，建议关闭智能开关", 999, true), JsonSerializeFlag("d2090d7a-1313-4045-be15-64b80a1b8482")]
    public class GraspCircle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Holds only the smart ROI properties of GraspCircleRoi and is returned as is by
        /// GetInputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList;

        private static readonly OutputProperty[] OutputList;

        #region 初始化

        static GraspCircle()
        {
            // Radius and Diameter are declared as PhysicalLengthUnitOutputProperty, while the
            // error and the centre coordinates are plain outputs.
            OutputList = new OutputProperty[]
            {
                new OutputProperty()
                {
                    // Filled from the Distance field of the grasp result.
                    Code = "MeanSquaredError",
                    Name = "均方误差（像素单位）",
                    Description = "抓到的点到线距离的差值的平方和的平均值",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "Radius",
                    Name = "半径",
                    Description = "半径",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "Diameter",
                    Name = "直径",
                    Description = "直径",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "CenterX",
                    Name = "圆心坐标 X",
                    Description = "圆心坐标 X",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "CenterY",
                    Name = "圆心坐标 Y",
                    Description = "圆心坐标 Y",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                }
            };
            // Flattening a one-element outer array yields the smart ROI properties for
            // GraspCircleRoi unchanged.
            InputList = (from array in new InputProperty[][]
            {
                GetSmartRoiProperties<GraspCircleRoi>()
            }
            from array2 in array
            select array2).ToArray();
        }

        #endregion

        /// <summary>
        /// 获取输入属性
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 获取输出属性
        /// </summary>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// 画布工具信息
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspCircleRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle } };

        /// <summary>
        /// 执行操作
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // Index 0 selects the first smart ROI; by default this is the single GraspCircleRoi
            // canvas tool, created with a new GUID for each instance.
            int smartRoiIndex = 0;
            PointF center = new PointF();
            float radius = 0;
            PointF[] retPoints = new PointF[0];
            // On failure, the grasp's own message is returned and no outputs are written.
            var grasp = this.GraspCircle(Image, smartRoiIndex, false);
            if (!grasp.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = grasp.Message
                };
            }
            center = grasp.Data.Center;
            radius = grasp.Data.Radius;
            retPoints = grasp.Data.Points;
            // The outputs take the raw values of the grasp result, with no conversion in this
            // method.
            OutputProperties["MeanSquaredError"].Value = grasp.Data.Distance;
            OutputProperties["Radius"].Value = radius;
            // Diameter is twice the radius; for example, a radius of 12.5 gives 25.
            OutputProperties["Diameter"].Value = 2 * radius;
            OutputProperties["CenterX"].Value = center.X;
            OutputProperties["CenterY"].Value = center.Y;
            // 绘制
            _outputRoiDatas.AddRange(retPoints.Select((point) =>
            {
                // Each grasped edge point is drawn as a RoyalBlue dot of radius 2, then the fitted
                // circle is added.
                var p = new RenderPoint(point)
                {

                    Radius = 2
                };
                p.Color = Color.RoyalBlue;
                return p;
            }));
            _outputRoiDatas.Add(new RenderCircle(center, radius));

            return new OperationResult
            {
                Success = true
            };
        }

    }
}
