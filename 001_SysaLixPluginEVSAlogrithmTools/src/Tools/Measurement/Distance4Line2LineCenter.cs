/*
 * Measures the distance between the midpoints of two line segments grasped from the image, and
 * publishes their angles, endpoints and midpoints as outputs. The property getters return static
 * input and output descriptors. CanvasTools supplies two GraspLine regions, which DoRun grasps in
 * list order through GraspLine(Image, 0) and GraspLine(Image, 1). DoRun adds each grasp's fitted
 * edge points to _outputRoiDatas whenever data comes back. It stops with a failure when a grasp
 * fails and that line's OK-if-missing flag is off. Measurements are written and drawn only when
 * both grasps succeed; otherwise the run still reports success without writing them.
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
    /// <summary>
    /// 该工具算法检测两直线的中心距离
    /// </summary>
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Line2LineCenter", "两直线中心距离", "检测从直线1的中心点到直线2的中心点长度", 999, true)]
    [JsonSerializeFlag("b2a38e87-3996-47f4-9c91-48aa18a816bf")]
    public class Distance4Line2LineCenter : AbstractAlgorithmCanvasTool
    {
        #region 输入、输出端口定义
        /// <summary>
        /// The ROI properties of both lines, built by GetSmartRoiProperties with (0, 1) and (1, 2),
        /// are flattened into one sequence by SelectMany. Union then appends the two bool flags,
        /// dropping any element equal to one already present under InputProperty's equality.
        /// </summary>
        private static readonly InputProperty[] InputList =
            new[]
            {
                GetSmartRoiProperties<GraspLineRoi>(0, 1),
                GetSmartRoiProperties<GraspLineRoi>(1, 2)
            }
                .SelectMany(array => array)
                .Union(new[]
                {
                    new InputProperty()
                    {
                        // DoRun reads these flags by Code through InputProperties["..."], so
                        // renaming a Code here breaks that lookup. When a flag is true, a failed
                        // grasp of that line no longer ends the run with a failure.
                        Code = "OkIfLine1NotExist",
                        Name = "线1不存在结果OK",
                        Description = "如果线1没有抓到算法结果是OK",
                        ValueType = PropertyValueType.Bool,
                        DefaultValue = false
                    },
                    new InputProperty()
                    {
                        Code = "OkIfLine2NotExist",
                        Name = "线2不存在结果OK",
                        Description = "如果线2没有抓到算法结果是OK",
                        ValueType = PropertyValueType.Bool,
                        DefaultValue = false
                    }
                })
                .ToArray();

        /// <summary>
        /// Every Code here is a key that DoRun writes through OutputProperties["..."], so the two
        /// lists must stay in step. Only the first five outputs are marked IsJudgeCondition.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {
            new PhysicalLengthUnitOutputProperty()
            {
                // Distance is the only output of type PhysicalLengthUnitOutputProperty. DoRun
                // stores into it the raw value computed from the grasped point coordinates.
                Code = "Distance",
                Name = "距离",
                Description = "两直线的距离",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line1_MeanSquaredError",
                Name = "线1均方误差（像素单位）",
                Description = "抓到的点到线距离的差值的平方和的平均值",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line2_MeanSquaredError",
                Name = "线2均方误差（像素单位）",
                Description = "抓到的点到线距离的差值的平方和的平均值",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line1_Angle",
                Name = "Line1与水平线夹角",
                Description = "与水平线夹角",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line2_Angle",
                Name = "Line2与水平线夹角",
                Description = "与水平线夹角",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line1_Point1_X",
                Name = "直线1起点坐标 X",
                Description = "直线1起点坐标 X",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Line1_Point1_Y",
                Name = "直线1起点坐标 Y",
                Description = "直线1起点坐标 Y",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Line1_Point2_X",
                Name = "直线1终点坐标 X",
                Description = "直线1终点坐标 X",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Line1_Point2_Y",
                Name = "直线1终点坐标 Y",
                Description = "直线1终点坐标 Y",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Line2_Point1_X",
                Name = "直线2起点坐标 X",
                Description = "直线2起点坐标 X",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Line2_Point1_Y",
                Name = "直线2起点坐标 Y",
                Description = "直线2起点坐标 Y",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Line2_Point2_X",
                Name = "直线2终点坐标 X",
                Description = "直线2终点坐标 X",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Line2_Point2_Y",
                Name = "直线2终点坐标 Y",
                Description = "直线2终点坐标 Y",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Center1_X",
                Name = "直线1中心点坐标 X",
                Description = "直线1中心点坐标 X",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Center1_Y",
                Name = "直线1中心点坐标 Y",
                Description = "直线1中心点坐标 Y",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Center2_X",
                Name = "直线2中心点坐标 X",
                Description = "直线2中心点坐标 X",
                ValueType = PropertyValueType.Double
            },
            new OutputProperty()
            {
                Code = "Center2_Y",
                Name = "直线2中心点坐标 Y",
                Description = "直线2中心点坐标 Y",
                ValueType = PropertyValueType.Double
            }
        };
        #endregion

        #region 接口成员

        /// <summary>
        /// Returns the same shared static array on every call, so callers see one set of
        /// descriptors for all instances.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// Like GetInputProperties, this hands out the shared static OutputList array rather than a
        /// per-instance copy.
        /// </summary>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // Both flags are parsed once at the start and consulted only when the matching grasp
            // fails.
            bool okIfLine1NotExist = InputProperties["OkIfLine1NotExist"].Value.ParseBool();
            bool okIfLine2NotExist = InputProperties["OkIfLine2NotExist"].Value.ParseBool();
            // 抓取直线1
            bool success1 = false;
            bool success2 = false;
            int index = 0;
            // The defaults give an empty two-point line and no points when a grasp returns no
            // data. The line arrays are replaced from Data.Line, and later code indexes [0] and
            // [1] of them.
            PointF[] firstLine = new PointF[2];
            PointF[] firstPoints = new PointF[0];
            // A result can carry Data even when Success is false, so partial grasp points are
            // still drawn.
            var resultGL1 = GraspLine(Image, index);
            if (resultGL1.Data != null) //不管抓没抓到有无数据就加
            {
                firstLine = resultGL1.Data.Line;
                firstPoints = resultGL1.Data.Points;
                _outputRoiDatas.AddRange(firstPoints.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }
            success1 = resultGL1.Success;
            if (!resultGL1.Success && !okIfLine1NotExist)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = resultGL1.Message
                };
            }

            // 抓取直线2
            PointF[] secondLine = new PointF[2];
            PointF[] secondPoints = new PointF[0];
            // Switching index to 1 selects the second canvas region for the second grasp.
            index = 1;
            var resultGL2 = GraspLine(Image, index);
            if (resultGL2.Data != null) //不管抓没抓到有无数据就加
            {
                secondLine = resultGL2.Data.Line;
                secondPoints = resultGL2.Data.Points;
                _outputRoiDatas.AddRange(secondPoints.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }
            success2 = resultGL2.Success;
            if (!resultGL2.Success && !okIfLine2NotExist)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = resultGL2.Message
                };
            }

            // 当两条直线都成功抓取时，计算距离和角度
            if (success1 && success2)
            {
                // Each grasp's Data.Distance is published as that line's mean squared error. The
                // angles that follow come from Atan2(dy, dx) of point 1 minus point 0, converted
                // to degrees in (-180, 180]. For example, (0,0) to (10,10) gives 45, and reversing
                // the endpoints gives -135.
                OutputProperties["Line1_MeanSquaredError"].Value = resultGL1.Data.Distance;
                OutputProperties["Line2_MeanSquaredError"].Value = resultGL2.Data.Distance;
                // 计算直线1与水平线夹角
                OutputProperties["Line1_Angle"].Value = Math.Atan2(firstLine[1].Y - firstLine[0].Y, firstLine[1].X - firstLine[0].X) * 180 / Math.PI;

                // 计算直线2与水平线夹角
                OutputProperties["Line2_Angle"].Value = Math.Atan2(secondLine[1].Y - secondLine[0].Y, secondLine[1].X - secondLine[0].X) * 180 / Math.PI;

                // 直线的起止点坐标输出
                OutputProperties["Line1_Point1_X"].Value = firstLine[0].X;
                OutputProperties["Line1_Point1_Y"].Value = firstLine[0].Y;
                OutputProperties["Line1_Point2_X"].Value = firstLine[1].X;
                OutputProperties["Line1_Point2_Y"].Value = firstLine[1].Y;
                OutputProperties["Line2_Point1_X"].Value = secondLine[0].X;
                OutputProperties["Line2_Point1_Y"].Value = secondLine[0].Y;
                OutputProperties["Line2_Point2_X"].Value = secondLine[1].X;
                OutputProperties["Line2_Point2_Y"].Value = secondLine[1].Y;
                //计算直线中心点
                PointF lineCenter1 = new PointF((firstLine[0].X + firstLine[1].X) / 2, (firstLine[0].Y + firstLine[1].Y) / 2);
                PointF lineCenter2 = new PointF((secondLine[0].X + secondLine[1].X) / 2, (secondLine[0].Y + secondLine[1].Y) / 2);

                OutputProperties["Center1_X"].Value = lineCenter1.X;
                OutputProperties["Center1_Y"].Value = lineCenter1.Y;
                OutputProperties["Center2_X"].Value = lineCenter2.X;
                OutputProperties["Center2_Y"].Value = lineCenter2.Y;
                // 计算这两条直线中心之间的距离
                float distance = (float)DistanceUtility.GetDistance4Point2Point(lineCenter1, lineCenter2);
                // The center-to-center distance is cast to float before it is stored. With the
                // centers in the example above, (5,2) and (5,12), it is 10.
                OutputProperties["Distance"].Value = distance;
                // 画线
                _outputRoiDatas.Add(new RenderLine(firstLine[0], firstLine[1]) { StrokeWidth = 2 });
                // Three strokes are drawn: the two grasped segments, plus the connector between
                // their centers that the Distance output measures.
                _outputRoiDatas.Add(new RenderLine(secondLine[0], secondLine[1]) { StrokeWidth = 2 });
                _outputRoiDatas.Add(new RenderLine(lineCenter1, lineCenter2) { StrokeWidth = 2 });
            }

            // Success is true here even when a missing line was accepted through its flag. In that
            // case no measurement outputs were written during this run.
            return new OperationResult()
            {
                Success = true
            };
        }

        #endregion
    }
}
