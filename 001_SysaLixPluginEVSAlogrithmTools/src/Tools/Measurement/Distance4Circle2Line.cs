/*
 * Measures the distance from a fitted circle's center to a fitted line on the current image and
 * publishes the geometry as named outputs plus overlay shapes. A static constructor builds one
 * input list and one output list that all instances share. Each instance carries two canvas ROIs,
 * circle first and line second. DoRun grasps the circle at index 0 and then the line at index 1,
 * writing outputs and appending render items after each step. It returns a failed result at the
 * first grasp that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System.Drawing;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("c672c248-6bdb-4b3e-935f-894e59a090d5")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Circle2Line", "圆心到直线距离")]
    public class Distance4Circle2Line : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance of the tool.
        /// </summary>
        private static readonly InputProperty[] InputList;
        /// <summary>
        /// Holds ten outputs. DoRun writes each one by its Code string, so a Code renamed here must
        /// also be renamed there.
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// Runs once before the type is first used, so both arrays exist before any instance
        /// answers GetInputProperties or GetOutputProperties.
        /// </summary>
        static Distance4Circle2Line()
        {
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "Distance",
                    Name = "距离",
                    Description = "点到线距离",
                    ValueType = PropertyValueType.DOUBLE,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "CenterX",
                    Name = "圆心坐标 X",
                    Description = "圆心坐标 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "CenterY",
                    Name = "圆心坐标 Y",
                    Description = "圆心坐标 Y",
                    ValueType = PropertyValueType.DOUBLE
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "Radius",
                    Name = "半径",
                    Description = "半径",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Point_1_X",
                    Name = "起点坐标 X",
                    Description = "起点坐标 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Point_1_Y",
                    Name = "起点坐标 Y",
                    Description = "起点坐标 Y",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Point_2_X",
                    Name = "终点坐标 X",
                    Description = "终点坐标 X",
                    ValueType = PropertyValueType.DOUBLE
                },
                new OutputProperty()
                {
                    Code = "Point_2_Y",
                    Name = "终点坐标 Y",
                    Description = "终点坐标 Y",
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
            // Flattens the per-ROI property arrays into one array, with the circle's properties
            // ahead of the line's.
            InputList = new[]
                {
                    GetSmartRoiProperties<GraspCircleRoi>(0),
                    GetSmartRoiProperties<GraspLineRoi>(1),
                }
                .SelectMany(array => array)
                .ToArray();
        }

        /// <summary>
        /// Returns the shared static array itself rather than a copy, so a change to its elements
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
        /// Initialized per instance, so each tool gets its own ROI objects and fresh Guid strings.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // A single index variable serves both grasp calls; it is reassigned to 1 before the
            // line grasp.
            int index = 0;
            PointF circleCenter = new PointF();
                var circleResult = GraspCircle(Image, index);
            // A circle failure returns before any output is written or anything is drawn, and
            // passes the grasp message through.
            if (!circleResult.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = circleResult.Message
                };
            }

            circleCenter = circleResult.Data.Center;
            var radius = circleResult.Data.Radius;
            var circlePonits = circleResult.Data.Points;

            // Circle outputs are set before the line is grasped, so they keep these values even
            // when the line grasp later fails.
            OutputProperties["Radius"].Value = radius;
            OutputProperties["CenterX"].Value = circleCenter.X;
            OutputProperties["CenterY"].Value = circleCenter.Y;

            // Each fitted edge point is drawn as a blue dot of radius 2, and the fitted circle is
            // added after them.
            this._outputRoiDatas.AddRange(circlePonits.Select(point =>
            {
                var renderPoint = new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                };
                return renderPoint;
            }));

            this._outputRoiDatas.Add(new RenderCircle(circleCenter, radius));

            // These placeholders are overwritten only when the line grasp returns non-null Data.
            var twoPoints = new PointF[2];
            var linePoints = new PointF[0];
            index = 1;
            var graspLineResult = GraspLine(Image, index);
            // Data is checked before Success, so the line's edge points reach the overlay even
            // when the grasp reports failure but still returns data.
            if (graspLineResult.Data != null)
            {
                twoPoints = graspLineResult.Data.Line;
                linePoints = graspLineResult.Data.Points;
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

            // This return comes after the circle outputs and overlays have been recorded, so those
            // stay in place.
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
            OutputProperties["Point_1_X"].Value = twoPoints[0].X;
            OutputProperties["Point_1_Y"].Value = twoPoints[0].Y;
            OutputProperties["Point_2_X"].Value = twoPoints[1].X;
            OutputProperties["Point_2_Y"].Value = twoPoints[1].Y;

            var pedal = new PointF();
            // The distance is the return value, and the foot of the perpendicular comes back
            // through the ref argument. That is why pedal is declared just before this call and
            // read just after it.
            OutputProperties["Distance"].Value = DistanceUtility.GetDistanceAndPedal4Point2Line(circleCenter, twoPoints[0],
                twoPoints[1], ref pedal);
            OutputProperties["Pedal_X"].Value = pedal.X;
            OutputProperties["Pedal_Y"].Value = pedal.Y;

            // Draws the fitted line and then the segment from the foot to the circle center, which
            // shows the measured distance on the overlay.
            _outputRoiDatas.Add(new RenderLine(twoPoints[0], twoPoints[1])
            {
                StrokeWidth = 2
            });
            _outputRoiDatas.Add(new RenderLine(pedal, circleCenter)
            {
                StrokeWidth = 2
            });
            return new OperationResult()
            {
                Success = true
            };
        }
    }
}
