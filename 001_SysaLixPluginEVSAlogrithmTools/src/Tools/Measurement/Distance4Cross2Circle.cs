/*
 * Measures the distance from a grasped point to the centre of a grasped circle. DoRun grasps the
 * point at index 0 and the circle at index 1, and stops with the grasp's own message if either
 * fails. Only after both grasps succeed does it write the distance, the point, the circle centre
 * and the radius to OutputProperties. It then queues the circle's edge points, the point, the
 * centre and the outline in _outputRoiDatas. The input and output tables are static and shared by
 * all instances.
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
    [JsonSerializeFlag("6700039c-8dc8-4992-b070-d84ec4281953")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Cross2Circle", "点与圆的距离", "检测点与圆心之间的距离", 999, true)]
    public class Distance4Cross2Circle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Point-grasp properties first, then circle-grasp properties, concatenated once in the
        /// static constructor.
        /// </summary>
        private static readonly InputProperty[] InputList;

        private static readonly OutputProperty[] OutputList;

        static Distance4Cross2Circle()
        {
            // Distance is the only judge condition. These codes are the keys DoRun writes, so each
            // one must match a lookup in DoRun.
            OutputList = new OutputProperty[6]
            {
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Distance",
                    Name = "距离",
                    Description = "点到点距离",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Point_X",
                    Name = "点坐标X",
                    Description = "点坐标X",
                    ValueType = PropertyValueType.Float
                },
                new OutputProperty
                {
                    Code = "Point_Y",
                    Name = "点坐标Y",
                    Description = "点坐标X",
                    ValueType = PropertyValueType.Float
                },
                new OutputProperty
                {
                    Code = "Circle_Center_X",
                    Name = "圆心坐标X",
                    Description = "圆心坐标X",
                    ValueType = PropertyValueType.Float
                },
                new OutputProperty
                {
                    Code = "Circle_Center_Y",
                    Name = "圆心坐标Y",
                    Description = "圆心坐标Y",
                    ValueType = PropertyValueType.Float
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Radius",
                    Name = "半径",
                    Description = "半径",
                    ValueType = PropertyValueType.Float
                }
            };

            // Flattens the two property arrays into one table, keeping the point's properties
            // ahead of the circle's.
            InputList = new InputProperty[][]
                {
                    GetSmartRoiProperties<GraspPointRoi>(0),
                    GetSmartRoiProperties<GraspCircleRoi>(1)
                }
                .SelectMany(array => array)
                .ToArray();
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
        /// Per-instance ROI list holding one point ROI and one circle ROI, each with a new Guid
        /// string.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            var index = 0;
            var pointResult = GraspPoint(Image, index);
            // A point failure returns before the circle is grasped, so no outputs or render items
            // are written on that path.
            if (!pointResult.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = pointResult.Message
                };
            }

            var pt = pointResult.Data.Point;


            index = 1;
            PointF circleCenter;
            float radius;
            PointF[] points;
            var circleResult = GraspCircle(Image, index);

            // A failure here also leaves OutputProperties untouched, since every output is
            // assigned only after both grasps.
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


            // The distance is measured to the circle's centre, not its rim, so the radius plays no
            // part in it. The result is cast to float before it is stored.
            OutputProperties["Distance"].Value = (float)(DistanceUtility.GetDistance4Point2Point(pt, circleCenter));
            OutputProperties["Point_X"].Value = pt.X;
            OutputProperties["Point_Y"].Value = pt.Y;
            OutputProperties["Circle_Center_X"].Value = circleCenter.X;
            OutputProperties["Circle_Center_Y"].Value = circleCenter.Y;
            OutputProperties["Radius"].Value = radius;

            // Edge points are drawn as small RoyalBlue dots. The grasped point and the centre use
            // RenderPoint's default look, followed by the outline.
            _outputRoiDatas.AddRange(points.Select(point => new RenderPoint(point)
            {
                Radius = 2,
                Color = Color.RoyalBlue
            }));
            _outputRoiDatas.Add(new RenderPoint(pt));
            _outputRoiDatas.Add(new RenderPoint(circleCenter));
            _outputRoiDatas.Add(new RenderCircle(circleCenter, radius));


            OperationResult operationResult = new OperationResult
            {
                Success = true
            };
            return operationResult;
        }
    }
}
