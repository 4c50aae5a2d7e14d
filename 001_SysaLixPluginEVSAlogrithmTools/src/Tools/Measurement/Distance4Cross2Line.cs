/*
 * Measures the perpendicular distance from one grasped point to one grasped line on the tool's
 * image, and publishes it with the line's endpoints and the foot of the perpendicular. The static
 * constructor builds the input and output property lists once for all instances. Each instance's
 * canvas tools are a point ROI followed by a line ROI, and DoRun grasps them in that order by
 * index 0 and 1. It stops at the first grasp error, otherwise it writes the output values and
 * queues the shapes to draw.
 */
using System;
using System.Collections.Generic;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("eac75583-183e-4296-87c6-c032b8e0137d")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Cross2Line", "点到直线距离", "检测从点到直线的垂线长度", 999, true)]
    public class Distance4Cross2Line : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Shared by every instance, filled once by the static constructor, and returned as the
        /// same array reference by GetInputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static Distance4Cross2Line()
        {
            // Each Code here is a string key that DoRun writes into _outputProperties, so a
            // renamed code must be renamed there too.
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty {Code = "Distance", Name = "距离", Description = "点到线距离", ValueType = PropertyValueType.Triple, IsJudgeCondition = true},
                new OutputProperty {Code = "Point_1_X", Name = "起点坐标 X", Description = "起点坐标 X", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Point_1_Y", Name = "起点坐标 Y", Description = "起点坐标 Y", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Point_2_X", Name = "终点坐标 X", Description = "终点坐标 X", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Point_2_Y", Name = "终点坐标 Y", Description = "终点坐标 Y", ValueType = PropertyValueType.Triple},
                new OutputProperty { Code = "Pedal_X", Name = "垂足坐标 X", Description = "垂足坐标 X", ValueType = PropertyValueType.Triple },
                new OutputProperty { Code = "Pedal_Y", Name = "垂足坐标 Y", Description = "垂足坐标 Y", ValueType = PropertyValueType.Triple },
            };

            // SelectMany flattens the point ROI properties followed by the line ROI properties
            // into one array; the line block is built with argument 1, the same index DoRun grasps
            // the line with.
            InputList = new[]
                {
                    GetSmartRoiProperties<GraspPointRoi>(),
                    GetSmartRoiProperties<GraspLineRoi>(1),
                }.SelectMany(array => array)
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
        /// 设置绘制工具集合
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "直线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        /// <summary>
        /// 执行算法
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // Index 0 is the point ROI, the first CanvasTools entry.
            var prevGraspIndex = 0;
            var point = PointF.Empty;

            #region 提取特征点
            {
                // A failed point grasp ends the run at once with the grasp's message, before any
                // line work or output is done.
                var pointResult = GraspPoint(Image, prevGraspIndex);
                if (!pointResult.Success)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = pointResult.Message,
                    };
                }

                point = pointResult.Data.Point;
            }
            #endregion

            var prevLineIndex = 1;

            var line = new PointF[2];
            var points = new PointF[0];

            #region 提取直线
            {
                prevLineIndex = 1;

                var lineResult = GraspLine(Image, prevLineIndex);
                // Fitted points are drawn whenever data came back, even if the grasp then reports
                // failure, so what was detected stays visible after the early return below.
                if (lineResult.Data != null)
                {
                    line = lineResult.Data.Line;
                    points = lineResult.Data.Points;

                    _outputRoiDatas.AddRange(points.Select(linePoint => new RenderPoint(linePoint)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue
                    }));
                }

                // This check comes after rendering on purpose, so that the outputs below are
                // written only when the line was grasped successfully.
                if (!lineResult.Success)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = lineResult.Message,
                    };
                }
            }
            #endregion

            _outputProperties["Point_1_X"].Value = line[0].X;
            _outputProperties["Point_1_Y"].Value = line[0].Y;
            _outputProperties["Point_2_X"].Value = line[1].X;
            _outputProperties["Point_2_Y"].Value = line[1].Y;

            var pedal = new PointF();

            // The call returns the point-to-line distance and writes the foot of the perpendicular
            // into pedal through the ref argument, so pedal is valid only after this line.
            _outputProperties["Distance"].Value = DistanceUtility.GetDistanceAndPedal4Point2Line(point, line[0], line[1], ref pedal);
            _outputProperties["Pedal_X"].Value = pedal.X;
            _outputProperties["Pedal_Y"].Value = pedal.Y;

            // Drawn in order: the fitted line, the grasped point, then the perpendicular from its
            // foot to the point.
            _outputRoiDatas.Add(new RenderLine(line[0], line[1]) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(point));
            _outputRoiDatas.Add(new RenderLine(pedal, point) { StrokeWidth = 2 });

            return new OperationResult()
            {
                Success = true,
            };
        }
    }
}
