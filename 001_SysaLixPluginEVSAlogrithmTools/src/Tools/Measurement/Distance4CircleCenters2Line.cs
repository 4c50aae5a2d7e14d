/*
 * Measures the distance from the midpoint of two fitted circle centers to a fitted line and
 * publishes the results as named outputs plus overlay shapes. A static constructor builds one
 * input list and one output list that all instances share. Each instance carries three canvas ROIs
 * in the order circle, circle, line. DoRun grasps them in that order at indices 0, 1 and 2,
 * writing outputs and appending render items after each step. It returns a failed result at the
 * first grasp that fails, leaving earlier outputs and overlays in place.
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
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// Three places fix the ROI positions and must agree: the CanvasTools list, the first arguments
    /// to GetSmartRoiProperties and the index values set in DoRun. Changing the order in one of
    /// them means changing all three.
    /// </summary>
    [JsonSerializeFlag("07981dc8-0568-46b7-9c32-7f2a765455e3")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4CircleCenters2Line", "两圆心中心到直线的距离")]
    public class Distance4CircleCenters2Line : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance.
        /// </summary>
        private static readonly InputProperty[] InputList;
        /// <summary>
        /// Holds fifteen outputs, and the second circle's outputs carry an S_ prefix. DoRun writes
        /// each output by its Code string, so a renamed Code must be renamed there as well.
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// Runs once before the type is first used, so both arrays are ready before any instance
        /// asks for them.
        /// </summary>
        static Distance4CircleCenters2Line()
        {
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "Distance",
                    Name = "距离",
                    Description = "两直线的距离",
                    ValueType = PropertyValueType.DOUBLE,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "CenterX",
                    Name = "圆心坐标1 X",
                    Description = "圆心坐标1 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "CenterY",
                    Name = "圆心坐标1 Y",
                    Description = "圆心坐标1 Y",
                    ValueType = PropertyValueType.DOUBLE
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "Radius",
                    Name = "半径1",
                    Description = "半径1",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "S_CenterX",
                    Name = "圆心坐标2 X",
                    Description = "圆心坐标2 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "S_CenterY",
                    Name = "圆心坐标2 Y",
                    Description = "圆心坐标2 Y",
                    ValueType = PropertyValueType.DOUBLE
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "S_Radius",
                    Name = "半径2",
                    Description = "半径2",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Middle_Center_X",
                    Name = "两圆心中点坐标 X",
                    Description = "两圆心中点坐标 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Middle_Center_Y",
                    Name = "两圆心中点坐标 Y",
                    Description = "两圆心中点坐标 Y",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Line_Point1_X",
                    Name = "直线起点坐标 X",
                    Description = "直线起点坐标 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Line_Point1_Y",
                    Name = "直线起点坐标 Y",
                    Description = "直线起点坐标 Y",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Line_Point2_X",
                    Name = "直线终点坐标 X",
                    Description = "直线终点坐标 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Line_Point2_Y",
                    Name = "直线终点坐标 Y",
                    Description = "直线终点坐标 Y",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Pedal_X",
                    Name = "垂足坐标 X",
                    Description = "垂足坐标 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Pedal_Y",
                    Name = "垂足坐标 Y",
                    Description = "垂足坐标 Y",
                    ValueType = PropertyValueType.DOUBLE
                },
            };
            // Concatenates the per-ROI property arrays in ROI order. The two circle calls pass a
            // second argument (1 and 2) that the line call does not. Union with an empty array
            // adds nothing, but it still drops any element equal to an earlier one under the
            // default comparer, so such an element appears only once in the result.
            InputList = new[]
                {
                    GetSmartRoiProperties<GraspCircleRoi>(0, 1),
                    GetSmartRoiProperties<GraspCircleRoi>(1, 2),
                    GetSmartRoiProperties<GraspLineRoi>(2),
                }
                .SelectMany(array => array)
                .Union(new InputProperty[0])
                .ToArray();
        }

        /// <summary>
        /// Returns the shared static array itself rather than a copy, so edits to its elements
        /// affect every instance.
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
        /// Initialized per instance, so every tool gets its own three ROI objects with new Guid
        /// strings. The list order matches the indices 0, 1 and 2 used in DoRun.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        /// <summary>
        /// The three grasps depend on each other in order: the midpoint needs both circles, so the
        /// line is grasped only after both circle grasps have succeeded.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            int index = 0;
             
            index = 0;
            // The first circle is grasped at index 0, the first entry in CanvasTools.
            var circleResult = GraspCircle(Image, index);
            // On this failure nothing has been written or drawn yet, and the grasp message is
            // passed through.
            if (!circleResult.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = circleResult.Message
                };
            }

            var firstCircleCenter = circleResult.Data.Center;
            var radius = circleResult.Data.Radius;
            var circlePonits = circleResult.Data.Points;

            // The first circle's values go to the unprefixed outputs.
            OutputProperties["Radius"].Value = radius;
            OutputProperties["CenterX"].Value = firstCircleCenter.X;
            OutputProperties["CenterY"].Value = firstCircleCenter.Y;

            // Edge points are drawn as blue dots of radius 2, and the fitted circle is added after
            // them.
            this._outputRoiDatas.AddRange(circlePonits.Select(point =>
            {
                var renderPoint = new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                };
                return renderPoint;
            }));

            _outputRoiDatas.Add(new RenderCircle(firstCircleCenter, radius));

            // Declared ahead of the grasp and overwritten only after the second grasp succeeds.
            float radius2 = 0;
            index = 1;
            var circleResult2 = GraspCircle(Image, index);

            // A failure here returns after the first circle's outputs and overlays have been
            // recorded, so they stay in place.
            if (!circleResult2.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = circleResult2.Message
                };
            }

            var secondCircleCenter = circleResult2.Data.Center;
            radius2 = circleResult2.Data.Radius;
            var circle2Ponits = circleResult2.Data.Points;

            // The second circle's values go to the S_ outputs.
            OutputProperties["S_Radius"].Value = radius2;
            OutputProperties["S_CenterX"].Value = secondCircleCenter.X;
            OutputProperties["S_CenterY"].Value = secondCircleCenter.Y;

            this._outputRoiDatas.AddRange(circle2Ponits.Select(point =>
            {
                var renderPoint = new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                };
                return renderPoint;
            }));

            _outputRoiDatas.Add(new RenderCircle(secondCircleCenter, radius2));

            // Draws the segment joining the two centers. Its midpoint is the point the distance is
            // measured from.
            _outputRoiDatas.Add(new RenderLine(firstCircleCenter, secondCircleCenter)
            {
                 StrokeWidth = 2
            });

            // For example, centers (10, 20) and (30, 60) give ((10+30)/2, (20+60)/2) = (20, 40).
            // PointF coordinates are float, so the division keeps halves: 11 and 0 give 5.5.
            var middleCenter = new PointF((firstCircleCenter.X + secondCircleCenter.X) / 2, (firstCircleCenter.Y + secondCircleCenter.Y) / 2);
            OutputProperties["Middle_Center_X"].Value = middleCenter.X;
            OutputProperties["Middle_Center_Y"].Value = middleCenter.Y;

            // Stays as two default points unless the line grasp returns data.
            var twoPoints = new PointF[2];
            index = 2;
            var graspLineResult = GraspLine(Image, index);
            // The edge points are drawn before Success is checked, so they appear even when the
            // grasp fails but still returns data.
            if (graspLineResult.Data != null)
            {
                twoPoints = graspLineResult.Data.Line;
                var linePoints = graspLineResult.Data.Points;
                this._outputRoiDatas.AddRange(linePoints.Select(point =>
                {
                    var renderPoint = new RenderPoint(point)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue
                    };
                    return renderPoint;
                }));
            }

            // A line failure returns after both circles and the midpoint have already been written
            // and drawn.
            if (!graspLineResult.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = graspLineResult.Message
                };
            }

            // The endpoints are read from indices 0 and 1, so the grasped Line array must hold at
            // least two points.
            OutputProperties["Line_Point1_X"].Value = twoPoints[0].X;
            OutputProperties["Line_Point1_Y"].Value = twoPoints[0].Y;
            OutputProperties["Line_Point2_X"].Value = twoPoints[1].X;
            OutputProperties["Line_Point2_Y"].Value = twoPoints[1].Y;

            var pedal = new PointF();
            // The distance is measured from the midpoint, not from either center. The foot of the
            // perpendicular comes back through the ref argument.
            OutputProperties["Distance"].Value = DistanceUtility.GetDistanceAndPedal4Point2Line(middleCenter, twoPoints[0], twoPoints[1], ref pedal);
            OutputProperties["Pedal_X"].Value = pedal.X;
            OutputProperties["Pedal_Y"].Value = pedal.Y;

            // Draws the fitted line and then the segment from the foot to the midpoint. That
            // segment meets the center-to-center segment at the midpoint.
            _outputRoiDatas.Add(new RenderLine(twoPoints[0], twoPoints[1])
            {
                StrokeWidth = 2
            });
            _outputRoiDatas.Add(new RenderLine(pedal, middleCenter)
            {
                StrokeWidth = 2
            });
            // Success is returned only after all three grasps have succeeded and every output has
            // been written.
            return new OperationResult()
            {
                Success = true
            };
        }
    }
}
