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
    /// <summary>
    /// 两直线求距离（距离是两直线中点横坐标的差）
    /// </summary>
    [JsonSerializeFlag("62c12ae6-4049-47a6-9a84-154b198690bd")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Line2LineHorizon", "两直线水平距离", "检测从直线1到直线2的水平方向的长度", 999, true)]
    public class Distance4Line2LineHorizon : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Flattens the ROI property groups from GetSmartRoiProperties for the two line ROIs,
        /// called with (0, 1) and (1, 2), into one sequence. It then appends the two bool flags
        /// through LINQ Union, which keeps a single copy of any items that compare equal. The array
        /// is built once for the type.
        /// </summary>
        private static readonly InputProperty[] InputList = new[] { GetSmartRoiProperties<GraspLineRoi>(0, 1), GetSmartRoiProperties<GraspLineRoi>(1, 2) }.SelectMany(array => array).Union(new[]
        {
            new InputProperty()
            {
                // DoRun looks this Code up by string in InputProperties, so renaming it here
                // without renaming it there breaks that lookup.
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
        }).ToArray();

        /// <summary>
        /// Every Code here is a key that DoRun writes through OutputProperties, and the two lists
        /// must stay in step. The five marked IsJudgeCondition are the ones flagged as usable for
        /// judging.
        /// </summary>
        private static readonly OutputProperty[] OutputList =
        {
            new PhysicalLengthUnitOutputProperty()
            {
                // Distance is the only output declared as PhysicalLengthUnitOutputProperty. DoRun
                // stores the pixel-coordinate difference between the midpoint X values into it.
                Code = "Distance", Name = "距离", Description = "两直线的距离", ValueType = PropertyValueType.Number, IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line1_MeanSquaredError", Name = "线1均方误差（像素单位）", Description = "抓到的点到线距离的差值的平方和的平均值", ValueType = PropertyValueType.Number, IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line2_MeanSquaredError", Name = "线2均方误差（像素单位）", Description = "抓到的点到线距离的差值的平方和的平均值", ValueType = PropertyValueType.Number, IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line1_Angle", Name = "Line1与水平线夹角", Description = "与水平线夹角", ValueType = PropertyValueType.Number, IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line2_Angle", Name = "Line2与水平线夹角", Description = "与水平线夹角", ValueType = PropertyValueType.Number, IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Line1_Point1_X", Name = "直线1起点坐标 X", Description = "直线1起点坐标 X", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Line1_Point1_Y", Name = "直线1起点坐标 Y", Description = "直线1起点坐标 Y", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Line1_Point2_X", Name = "直线1终点坐标 X", Description = "直线1终点坐标 X", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Line1_Point2_Y", Name = "直线1终点坐标 Y", Description = "直线1终点坐标 Y", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Line2_Point1_X", Name = "直线2起点坐标 X", Description = "直线2起点坐标 X", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Line2_Point1_Y", Name = "直线2起点坐标 Y", Description = "直线2起点坐标 Y", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Line2_Point2_X", Name = "直线2终点坐标 X", Description = "直线2终点坐标 X", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Line2_Point2_Y", Name = "直线2终点坐标 Y", Description = "直线2终点坐标 Y", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Center1_X", Name = "直线1中心点坐标 X", Description = "直线1中心点坐标 X", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Center1_Y", Name = "直线1中心点坐标 Y", Description = "直线1中心点坐标 Y", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Center2_X", Name = "直线2中心点坐标 X", Description = "直线2中心点坐标 X", ValueType = PropertyValueType.Number
            },
            new OutputProperty()
            {
                Code = "Center2_Y", Name = "直线2中心点坐标 Y", Description = "直线2中心点坐标 Y", ValueType = PropertyValueType.Number
            }
        };

        public override InputProperty[] GetInputProperties()
        {
            // Returns the shared static array itself rather than a copy, so changing its elements
            // affects every instance.
            return InputList;
        }
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }
        /// <summary>
        /// Each instance gets two GraspLineRoi entries, 线1 then 线2, and each one gets a fresh GUID
        /// string when the instance is created.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            bool okIfLine1NotExist = InputProperties["OkIfLine1NotExist"].Value.ParseBool();
            bool okIfLine2NotExist = InputProperties["OkIfLine2NotExist"].Value.ParseBool();
            var index = 0;
            // Defaults are two zero points and an empty point set. If the grab gives no Data,
            // nothing is drawn and these defaults are never read, because the measurements need
            // both grabs to succeed.
            var line1 = new PointF[2];
            var line1Points = new PointF[] { };
            var result1 = GraspLine(Image, index);
            // Data is checked separately from Success, so the grabbed points are drawn whenever
            // Data is present, even on a grab that reports failure.
            if (result1.Data != null)
            {
                line1 = result1.Data.Line;
                line1Points = result1.Data.Points;
                _outputRoiDatas.AddRange(line1Points.Select(point => new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                }));
            }
            if (!result1.Success && !okIfLine1NotExist)
            {
                return new OperationResult() { Success = false, Message = result1.Message };
            }
            var line2 = new PointF[2];
            var line2Points = new PointF[] { };
            index = 1;
            var result2 = GraspLine(Image, index);
            if (result2.Data != null)
            {
                line2 = result2.Data.Line;
                line2Points = result2.Data.Points;
                _outputRoiDatas.AddRange(line2Points.Select(point => new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                }));
            }
            if (!result2.Success && !okIfLine2NotExist)
            {
                return new OperationResult() { Success = false, Message = result2.Message };
            }

            // When one line is missing but allowed by its flag, this block is skipped. No outputs
            // or lines are written, yet the run still reports success.
            if (result1.Success && result2.Success)
            {
                // The grab result's Distance value is stored as the line's mean squared error.
                OutputProperties["Line1_MeanSquaredError"].Value = result1.Data.Distance;
                OutputProperties["Line2_MeanSquaredError"].Value = result2.Data.Distance;
                // 计算从直线1到直线2的水平方向的长度、角度

                // 计算直线1与水平线的夹角
                double angle1 = Math.Atan2(line1[1].Y - line1[0].Y, line1[1].X - line1[0].X) * 180 / Math.PI;
                // Atan2 gives degrees in (-180, 180], and the sign depends on the order of the
                // endpoints. For example, (0,0)→(10,10) gives 45, while (10,10)→(0,0) gives -135.
                OutputProperties["Line1_Angle"].Value = angle1;

                // 计算直线2与水平线的夹角
                double angle2 = Math.Atan2(line2[1].Y - line2[0].Y, line2[1].X - line2[0].X) * 180 / Math.PI;
                OutputProperties["Line2_Angle"].Value = angle2;

                // 获取直线1和直线2的起点、终点和中心点坐标
                OutputProperties["Line1_Point1_X"].Value = line1[0].X; // 直线1起点坐标 X
                OutputProperties["Line1_Point1_Y"].Value = line1[0].Y; // 直线1起点坐标 Y
                OutputProperties["Line1_Point2_X"].Value = line1[1].X; // 直线1终点坐标 X
                OutputProperties["Line1_Point2_Y"].Value = line1[1].Y; // 直线1终点坐标 Y

                OutputProperties["Line2_Point1_X"].Value = line2[0].X; // 直线2起点坐标 X
                OutputProperties["Line2_Point1_Y"].Value = line2[0].Y; // 直线2起点坐标 Y
                OutputProperties["Line2_Point2_X"].Value = line2[1].X; // 直线2终点坐标 X
                OutputProperties["Line2_Point2_Y"].Value = line2[1].Y; // 直线2终点坐标 Y

                // 计算直线1和直线2的中心点坐标
                var center1 = new PointF((line1[0].X + line1[1].X) / 2, (line1[0].Y + line1[1].Y) / 2);
                // Each midpoint is the average of the two endpoints, for example (0,0) and (10,20)
                // give (5,10).
                var center2 = new PointF((line2[0].X + line2[1].X) / 2, (line2[0].Y + line2[1].Y) / 2);
                OutputProperties["Center1_X"].Value = center1.X; // 直线1中心点坐标 X
                OutputProperties["Center1_Y"].Value = center1.Y; // 直线1中心点坐标 Y
                OutputProperties["Center2_X"].Value = center2.X; // 直线2中心点坐标 X
                OutputProperties["Center2_Y"].Value = center2.Y; // 直线2中心点坐标 Y

                // 计算从直线1到直线2的水平方向的长度
                float horizontalDistance = Math.Abs(center1.X - center2.X);
                // Only the X difference counts, and the vertical offset is ignored. For example,
                // centers (5,10) and (30,80) give 25. Abs makes the result the same whichever line
                // lies further left.
                OutputProperties["Distance"].Value = horizontalDistance;

                // The two fitted lines are drawn with their grabbed endpoints.
                _outputRoiDatas.Add(new RenderLine(line1[0], line1[1]) { StrokeWidth = 2 });
                _outputRoiDatas.Add(new RenderLine(line2[0], line2[1]) { StrokeWidth = 2 });
                _outputRoiDatas.Add(new RenderLine(center1, new PointF(center2.X, center1.Y)) { StrokeWidth = 2 });
            }
            // Reaching this point means neither check returned a failure, including the case where
            // a missing line was allowed by its flag.
            return new OperationResult() { Success = true };
        }
    }
}
