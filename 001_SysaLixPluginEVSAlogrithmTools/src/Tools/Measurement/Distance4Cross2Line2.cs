using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("877f4e69-7499-4467-8ebd-1b70fcbbb449")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Cross2Line2", "两直线交点到直线距离", "检测从直线1和直线2的交点到直线3的垂线长度", 999, true)]
    public class Distance4Cross2Line2 : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once for all instances and returned by GetInputProperties as the same array
        /// reference.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static Distance4Cross2Line2()
        {
            // Each Code is a string key that DoRun writes by name, so this list and the
            // assignments in DoRun must change together.
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty {Code = "Distance", Name = "距离", Description = "交点到直线距离", ValueType = PropertyValueType.Triple, IsJudgeCondition = true},
                new OutputProperty {Code = "Line1_Point_1_X", Name = "线1起点坐标 X", Description = "线1起点坐标 X", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line1_Point_1_Y", Name = "线1起点坐标 Y", Description = "线1起点坐标 Y", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line1_Point_2_X", Name = "线1终点坐标 X", Description = "线1终点坐标 X", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line1_Point_2_Y", Name = "终点坐标 Y", Description = "终点坐标 Y", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line2_Point_1_X", Name = "线2起点坐标 X", Description = "线2起点坐标 X", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line2_Point_1_Y", Name = "起点坐标 Y", Description = "起点坐标 Y", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line2_Point_2_X", Name = "线2终点坐标 X", Description = "线2终点坐标 X", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line2_Point_2_Y", Name = "线2终点坐标 Y", Description = "线2终点坐标 Y", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line3_Point_1_X", Name = "线3起点坐标 X", Description = "线3起点坐标 X", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line3_Point_1_Y", Name = "线3起点坐标 Y", Description = "线3起点坐标 Y", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line3_Point_2_X", Name = "线3终点坐标 X", Description = "线3终点坐标 X", ValueType = PropertyValueType.Triple},
                new OutputProperty {Code = "Line3_Point_2_Y", Name = "线3终点坐标 Y", Description = "线3终点坐标 Y", ValueType = PropertyValueType.Triple},
                new OutputProperty { Code = "Pedal_X", Name = "垂足坐标 X", Description = "垂足坐标 X", ValueType = PropertyValueType.Triple },
                new OutputProperty { Code = "Pedal_Y", Name = "垂足坐标 Y", Description = "垂足坐标 Y", ValueType = PropertyValueType.Triple },
            };

            InputList = new[]
                {
                    GetSmartRoiProperties<GraspLineRoi>(0,1),
                    GetSmartRoiProperties<GraspLineRoi>(1,2),
                    GetSmartRoiProperties<GraspLineRoi>(2,3),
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
        public override List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 3).Select(i => new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine }).ToList();

        /// <summary>
        /// 执行算法
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // Reassigned before each grasp; the value selects which of the three line ROIs
            // GraspLine reads.
            var prevLineIndex = 0;

            var line1 = new PointF[2];
            var points11 = new PointF[0];

            #region 提取第一条线
            {
                prevLineIndex = 0;

                var lineResult = GraspLine(Image, prevLineIndex);
                // Fitted points are rendered as soon as data exists, before the success check, so
                // a failing line still shows what was detected, together with any lines grasped
                // before it.
                if (lineResult.Data != null)
                {
                    line1 = lineResult.Data.Line;
                    points11 = lineResult.Data.Points;

                    _outputRoiDatas.AddRange(points11.Select(point => new RenderPoint(point)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue
                    }));
                }

                // The first failure returns immediately with the grasp's message; no later line is
                // grasped and no output is written.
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

            var line2 = new PointF[2];
            var points22 = new PointF[0];

            #region 提取第二条线
            {
                prevLineIndex = 1;

                var lineResult = GraspLine(Image, prevLineIndex);
                if (lineResult.Data != null)
                {
                    line2 = lineResult.Data.Line;
                    points22 = lineResult.Data.Points;

                    _outputRoiDatas.AddRange(points22.Select(point => new RenderPoint(point)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue
                    }));
                }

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

            var line3 = new PointF[2];
            var points3 = new PointF[0];

            #region 提取第三条线
            {
                // Index 2 is the third line, the one the distance is measured to; it plays no part
                // in the intersection.
                prevLineIndex = 2;

                var lineResult = GraspLine(Image, prevLineIndex);
                if (lineResult.Data != null)
                {
                    line3 = lineResult.Data.Line;
                    points3 = lineResult.Data.Points;

                    _outputRoiDatas.AddRange(points3.Select(point => new RenderPoint(point)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue
                    }));
                }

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

            // Both points start at the origin and get their values only through the ref arguments
            // of the geometry calls below.
            var intersection = new PointF();
            var pedal = new PointF();
            // Treats line1 and line2 as lines through their two endpoints and writes their
            // crossing into intersection.
            PointUtility.GetIntersection4Lines(line1[0], line1[1], line2[0], line2[1],
                ref intersection);

            // Endpoints for all three lines are published only after every grasp has succeeded.
            _outputProperties["Line1_Point_1_X"].Value = line1[0].X;
            _outputProperties["Line1_Point_1_Y"].Value = line1[0].Y;
            _outputProperties["Line1_Point_2_X"].Value = line1[1].X;
            _outputProperties["Line1_Point_2_Y"].Value = line1[1].Y;

            _outputProperties["Line2_Point_1_X"].Value = line2[0].X;
            _outputProperties["Line2_Point_1_Y"].Value = line2[0].Y;
            _outputProperties["Line2_Point_2_X"].Value = line2[1].X;
            _outputProperties["Line2_Point_2_Y"].Value = line2[1].Y;

            _outputProperties["Line3_Point_1_X"].Value = line3[0].X;
            _outputProperties["Line3_Point_1_Y"].Value = line3[0].Y;
            _outputProperties["Line3_Point_2_X"].Value = line3[1].X;
            _outputProperties["Line3_Point_2_Y"].Value = line3[1].Y;

            _outputProperties["Distance"].Value = DistanceUtility.GetDistanceAndPedal4Point2Line(intersection, line3[0], line3[1], ref pedal);
            _outputProperties["Pedal_X"].Value = pedal.X;
            _outputProperties["Pedal_Y"].Value = pedal.Y;

            _outputRoiDatas.Add(new RenderPoint(intersection));
            _outputRoiDatas.Add(new RenderLine(line1[0], intersection) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(line1[1], intersection) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(line2[0], intersection) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(line2[1], intersection) { StrokeWidth = 2 });

            _outputRoiDatas.Add(new RenderPoint(pedal));
            _outputRoiDatas.Add(new RenderLine(line3[0], pedal) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(line3[1], pedal) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(pedal, intersection) { StrokeWidth = 2 });

            // Success is returned with no message; the measured values exist only in the output
            // properties set above.
            return new OperationResult()
            {
                Success = true,
            };
        }
    }
}
