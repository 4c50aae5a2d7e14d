/*
 * Measures the perpendicular from a grasped point to a grasped line. It reports the line's two
 * points, the foot of the perpendicular and the point-to-line distance. Slot 0 is grasped as a
 * point and slot 1 as a line, in the order the canvas tools and ROI groups are declared. A failed
 * point grasp returns before the line is grasped. A failed line grasp still draws any edge points
 * it returned before handing back its message. On success the run fills all seven outputs and
 * renders the line, the perpendicular, the foot and the point.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("526cc193-539e-4700-a4a0-f3aae1f19c55")]
    [AlgorithmTool("GeometricMeasurementIntersectionCenter", "Pedal4Cross2Line", "直线与点的垂线交点", "检测从点到直线的垂线与直线的交点坐标", 999, true)]
    public class Pedal4Cross2Line : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once for the type and returned as the same array by GetInputProperties, so a
        /// change to one element shows up for every instance.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[][]
                {
                    GetSmartRoiProperties<GraspPointRoi>(0, null),
                    GetSmartRoiProperties<GraspLineRoi>(1, null)
                }
                .SelectMany(array => array)
                .ToArray();

        /// <summary>
        /// Only Distance uses the physical-length output type and serves as a judge condition; the
        /// six coordinate outputs are plain numbers.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new PhysicalLengthUnitOutputProperty()
            {
                Code = $"Distance",
                Name = $"距离",
                Description = $"点到线距离",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = $"Point_1_X",
                Name = $"起点坐标 X",
                Description = $"起点坐标 X",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = $"Point_1_Y",
                Name = $"起点坐标 Y",
                Description = $"起点坐标 Y",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = $"Point_2_X",
                Name = $"终点坐标 X",
                Description = $"终点坐标 X",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = $"Point_2_Y",
                Name = $"终点坐标 Y",
                Description = $"终点坐标 Y",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = $"Pedal_X",
                Name = $"垂足坐标 X",
                Description = $"垂足坐标 X",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = $"Pedal_Y",
                Name = $"垂足坐标 Y",
                Description = $"垂足坐标 Y",
                ValueType = PropertyValueType.Number,
            },
        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Each instance creates its own ROI objects with new ids, so two instances of the tool
        /// never share canvas tools.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "直线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            int index = 0;
            var pointResult = GraspPoint(Image, index);
            if (!pointResult.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = pointResult.Message
                };
            }
            var point = pointResult.Data.Point;
            index = 1;
            var line = new PointF[2];
            // Empty by default, so no edge markers are added when the line grasp returns no data.
            PointF[] selectPoints = new PointF[0];
            var lineResult = GraspLine(Image, index, 0, false);
            // Data is read before Success is checked, so the sampled edge points are drawn as
            // small blue markers even when the grasp fails. They then remain visible alongside the
            // failure message.
            if (lineResult.Data != null)
            {
                line = lineResult.Data.Line;
                selectPoints = lineResult.Data.Points;
                _ = lineResult.Data.Distance;
                _outputRoiDatas.AddRange(selectPoints.Select(selectPoint => new RenderPoint(selectPoint)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                }));
            }
            if (!lineResult.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = lineResult.Message
                };
            }
            // line[0] and line[1] are the two points the line grasp returned; they are written as
            // start and end coordinates.
            OutputProperties[$"Point_1_X"].Value = line[0].X;
            OutputProperties[$"Point_1_Y"].Value = line[0].Y;
            OutputProperties[$"Point_2_X"].Value = line[1].X;
            OutputProperties[$"Point_2_Y"].Value = line[1].Y;

            PointF pedal = PointF.Empty;
            // pedal is passed by ref and receives the foot of the perpendicular, and the returned
            // value is the point-to-line distance stored in Distance.
            var distance1 = DistanceUtility.GetDistanceAndPedal4Point2Line(point, line[0], line[1], ref pedal);
            OutputProperties[$"Distance"].Value = distance1;
            OutputProperties[$"Pedal_X"].Value = pedal.X;
            OutputProperties[$"Pedal_Y"].Value = pedal.Y;

            var points = new List<PointF>();
            points.Add(pedal);
            points.Add(line[0]);
            points.Add(line[1]);

            // Drawn in order: the grasped line, the segment from the foot to the point, and then
            // the foot and the point as markers.
            _outputRoiDatas.Add(new RenderLine(line[0], line[1]));
            _outputRoiDatas.Add(new RenderLine(pedal, point));
            _outputRoiDatas.Add(new RenderPoint(pedal));
            _outputRoiDatas.Add(new RenderPoint(point));
            return new OperationResult
            {
                Success = true
            };
        }
    }
}
