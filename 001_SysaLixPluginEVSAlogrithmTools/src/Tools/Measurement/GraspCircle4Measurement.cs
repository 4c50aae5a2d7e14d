/*
 * Fits a circle to edges found inside a circle-grasping ROI and outputs its centre, radius,
 * diameter and a deviation value. The static constructor sets up the outputs and takes every input
 * from the ROI's smart properties. DoRun passes detection to the inherited GraspCircle helper for
 * the first canvas tool. On success it writes the outputs and adds the grasped points and the
 * fitted circle to the render overlay.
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

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("50f93e14-28ce-4f42-a5f2-82d59cd41506")]
    [AlgorithmTool(AlgorithmType.GeometricMeasurementCircle, "GraspCircle4Measurement", "从轮廓边缘检测圆", "检测范围内复数边缘，从复数边缘的信息计算出圆，并输出该圆的中心坐标、半径")]
    public class GraspCircle4Measurement : AbstractAlgorithmCanvasTool
    {
        private static readonly InputProperty[] InputList;

        private static readonly OutputProperty[] OutputList;

        static GraspCircle4Measurement()
        {
            // Radius and Diameter use PhysicalLengthUnitOutputProperty, unlike the rest. CenterX
            // and CenterY are not judge conditions.
            OutputList = new[]
            {
                new OutputProperty
                {
                    Code = "MeanSquareDeviation",
                    Name = "均方差",
                    Description = "抓到的点到线的距离的方差平均值",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Radius",
                    Name = "半径",
                    Description = "半径",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Diameter",
                    Name = "直径",
                    Description = "直径",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty
                {
                    Code = "CenterX",
                    Name = "圆心坐标 X",
                    Description = "圆心坐标 X",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "CenterY",
                    Name = "圆心坐标 Y",
                    Description = "圆心坐标 Y",
                    ValueType = PropertyValueType.Double,
                },
            };

            // The inputs come only from the GraspCircleRoi smart properties, flattened into one
            // array.
            InputList = (from array in new[]
                {
                    GetSmartRoiProperties<GraspCircleRoi>()
                }
                from item in array
                select item).ToArray();
        }

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// DoRun always uses ROI index 0, so this GraspCircle tool must stay first in the list.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspCircleRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            int roiIndex = 0;

            PointF center = new PointF();
            float radius = 0;
            PointF[] pts = new PointF[0];

            // Called with the image, ROI index 0 and false. On failure its message is passed on,
            // and no outputs or overlays are set.
            var result = GraspCircle(Image, roiIndex, false);
            if (!result.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result.Message
                };
            }
            // These overwrite the placeholder values set above.
            center = result.Data.Center;
            radius = result.Data.Radius;
            pts = result.Data.Points;

            // The deviation output is filled from the result's Distance value.
            OutputProperties["MeanSquareDeviation"].Value = result.Data.Distance;

            OutputProperties["Radius"].Value = radius;
            // Diameter is twice the radius: a radius of 12.5 gives 25.
            OutputProperties["Diameter"].Value = radius * 2;

            OutputProperties["CenterX"].Value = center.X;
            OutputProperties["CenterY"].Value = center.Y;

            // Each grasped point is drawn as a royal-blue marker of radius 2. AddRange enumerates
            // the Select, so the markers are built here.
            _outputRoiDatas.AddRange(pts.Select(point =>
            {
                var r = new RenderPoint(point)
                {
                    Radius = 2
                };

                r.Color = Color.RoyalBlue;

                return r;
            }));

            // The fitted circle is added after the point markers.
            _outputRoiDatas.Add(new RenderCircle(center, radius));

            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
