/*
 * Measures the radius difference between two circles fitted on an image. DoRun grasps circle 0 and
 * then circle 1 through the inherited GraspCircle. For each circle it writes the centre and radius
 * to its output slots and queues the fitted edge points and the outline in _outputRoiDatas for
 * drawing. Last, it stores the absolute difference of the two radii. The static input and output
 * tables are built once per type and shared by every instance, while each instance gets its own
 * CanvasTools list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("fc92da4f-e930-469b-8288-83f12dae1eaf")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4ConcentricCircles", "同心圆半径差", "检测两个同心圆的半径差", 999, true)]
    public class Distance4ConcentricCircles : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Shared input table, filled once in the static constructor from the smart-ROI properties
        /// of both circle grasps.
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// Shared output table. The Code strings are the keys DoRun uses to index OutputProperties,
        /// so renaming one here means changing the matching lookup in DoRun.
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        static Distance4ConcentricCircles()
        {
            // Distance is the only entry flagged as a judge condition. The unprefixed codes belong
            // to the first circle and the S_ codes to the second.
            OutputList = new OutputProperty[7]
            {
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Distance",
                    Name = "半径差",
                    Description = "半径差",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "CenterX",
                    Name = "圆心坐标1 X",
                    Description = "圆心坐标1 X",
                    ValueType = PropertyValueType.Float
                },
                new OutputProperty
                {
                    Code = "CenterY",
                    Name = "圆心坐标1 Y",
                    Description = "圆心坐标1 Y",
                    ValueType = PropertyValueType.Float
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Radius",
                    Name = "半径1",
                    Description = "半径1",
                    ValueType = PropertyValueType.Float
                },
                new OutputProperty
                {
                    Code = "S_CenterX",
                    Name = "圆心坐标2 X",
                    Description = "圆心坐标2 X",
                    ValueType = PropertyValueType.Float
                },
                new OutputProperty
                {
                    Code = "S_CenterY",
                    Name = "圆心坐标2 Y",
                    Description = "圆心坐标2 Y",
                    ValueType = PropertyValueType.Float
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "S_Radius",
                    Name = "半径2",
                    Description = "半径2",
                    ValueType = PropertyValueType.Float
                }
            };

            // Concatenates the two per-circle property arrays in order. Union with an empty array
            // adds nothing, but as a set operation it drops any element equal to an earlier one
            // under default equality.
            InputList = new InputProperty[][]
                {
                    GetSmartRoiProperties<GraspCircleRoi>(0, 1),
                    GetSmartRoiProperties<GraspCircleRoi>(1, 2)
                }
                .SelectMany(array => array)
                .Union(new InputProperty[0])
                .ToArray();
        }


        /// <summary>
        /// Returns the shared static array itself, so a change made through the returned reference
        /// is seen by every instance.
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
        /// Each instance builds its own list with a fresh Guid string per ROI, so two tool
        /// instances created this way never share ROI objects.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
        };

        /// <summary>
        /// Returns on the first failed grasp with that grasp's message, and nothing is undone. If
        /// circle 1 fails, the outputs and render items already written for circle 0 remain in
        /// place.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            var index = 0;
            float radius = 0, radius1 = 0;
            PointF circleCenter;
            PointF[] points, points1 = new PointF[0];


            index = 0;
            var circleResult = GraspCircle(Image, index);

            if (!circleResult.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = circleResult.Message
                };
            }

            circleCenter = circleResult.Data.Center;
            radius = circleResult.Data.Radius;
            points = circleResult.Data.Points;


            // radius1 holds the first radius until the final subtraction.
            radius1 = radius;
            OutputProperties["Radius"].Value = radius;
            OutputProperties["CenterX"].Value = circleCenter.X;
            OutputProperties["CenterY"].Value = circleCenter.Y;

            // Each fitted edge point is drawn as a small RoyalBlue dot, and the fitted outline is
            // added after the dots.
            _outputRoiDatas.AddRange(points.Select(point => new RenderPoint(point)
            {
                Radius = 2,
                Color = Color.RoyalBlue
            }));
            _outputRoiDatas.Add(new RenderCircle(circleCenter, radius));


            float radius2;

            PointF circleCenter2;

            radius2 = 0;

            index = 1;
            var circleResult1 = GraspCircle(Image, index);

            // Same early exit as for the first circle. Distance is not written on this path.
            if (!circleResult1.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = circleResult1.Message
                };
            }

            circleCenter2 = circleResult1.Data.Center;


            radius2 = circleResult1.Data.Radius;
            points1 = circleResult1.Data.Points;

            OutputProperties["S_Radius"].Value = radius2;
            OutputProperties["S_CenterX"].Value = circleCenter2.X;
            OutputProperties["S_CenterY"].Value = circleCenter2.Y;

            _outputRoiDatas.AddRange(points1.Select(point => new RenderPoint(point)
            {
                Radius = 2,
                Color = Color.RoyalBlue
            }));

            _outputRoiDatas.Add(new RenderCircle(circleCenter2, radius2));


            // The absolute value makes the result independent of which circle is the inner one:
            // radii 50.5 and 40 give 10.5 in either order.
            OutputProperties["Distance"].Value = Math.Abs(radius1 - radius2);


            // The success result carries no message, because the measured values travel through
            // OutputProperties.
            OperationResult operationResult = new OperationResult
            {
                Success = true
            };
            return operationResult;
        }
    }
}
