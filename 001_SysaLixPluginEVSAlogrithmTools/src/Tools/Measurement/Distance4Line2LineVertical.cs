using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// 两线距离
    /// </summary>
    [JsonSerializeFlag("fd20219c-6472-4c57-bb3e-b3fc42fcb671")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Line2LineVertical", "两直线垂直距离", "检测从直线1到直线2的垂直方向的长度", 999, true)]
    public class Distance4Line2LineVertical : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Static, so it is built once in the static constructor and returned as the same array
        /// instance by every tool of this type.
        /// </summary>
        private readonly static InputProperty[] InputList;

        /// <summary>
        /// Shared like InputList. GetOutputProperties hands out this same array, so changing an
        /// element changes it for all instances.
        /// </summary>
        private readonly static OutputProperty[] OutputList;


        static Distance4Line2LineVertical()
        {
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty()
                {
                    // Only this output uses the physical-length property type. DoRun writes a raw
                    // difference of midpoint Y coordinates into it.
                    Code = "Distance",
                    Name = "距离",
                    Description = "两直线的距离",
                    ValueType = PropertyValueType.Number,
                    IsJudgeCondition = true,
                },

                new OutputProperty()
                {
                    Code = "Line1_MeanSquaredError",
                    Name = "线1均方误差（像素单位）",
                    Description = "抓到的点到线距离的差值的平方和的平均值",
                    ValueType = PropertyValueType.Number,
                    IsJudgeCondition = true,
                },

                new OutputProperty()
                {
                    Code = "Line2_MeanSquaredError",
                    Name = "线2均方误差（像素单位）",
                    Description = "抓到的点到线距离的差值的平方和的平均值",
                    ValueType = PropertyValueType.Number,
                    IsJudgeCondition = true,
                },

                new OutputProperty()
                {
                    Code = "Line1_Angle",
                    Name = "Line1与水平线夹角",
                    Description = "与水平线夹角",
                    ValueType = PropertyValueType.Number,
                    IsJudgeCondition = true,
                },

                new OutputProperty()
                {
                    Code = "Line2_Angle",
                    Name = "Line2与水平线夹角",
                    Description = "与水平线夹角",
                    ValueType = PropertyValueType.Number,
                    IsJudgeCondition = true,
                },




                new OutputProperty()
                {
                    Code = "Line1_Point1_X",
                    Name = "直线1起点坐标 X",
                    Description = "直线1起点坐标 X",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Line1_Point1_Y",
                    Name = "直线1起点坐标 Y",
                    Description = "直线1起点坐标 Y",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Line1_Point2_X",
                    Name = "直线1终点坐标 X",
                    Description = "直线1终点坐标 X",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Line1_Point2_Y",
                    Name = "直线1终点坐标 Y",
                    Description = "直线1终点坐标 Y",
                    ValueType = PropertyValueType.Number,
                },




                new OutputProperty()
                {
                    Code = "Line2_Point1_X",
                    Name = "直线2起点坐标 X",
                    Description = "直线2起点坐标 X",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Line2_Point1_Y",
                    Name = "直线2起点坐标 Y",
                    Description = "直线2起点坐标 Y",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Line2_Point2_X",
                    Name = "直线2终点坐标 X",
                    Description = "直线2终点坐标 X",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Line2_Point2_Y",
                    Name = "直线2终点坐标 Y",
                    Description = "直线2终点坐标 Y",
                    ValueType = PropertyValueType.Number,
                },





                new OutputProperty()
                {
                    Code = "Center1_X",
                    Name = "直线1中心点坐标 X",
                    Description = "直线1中心点坐标 X",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Center1_Y",
                    Name = "直线1中心点坐标 Y",
                    Description = "直线1中心点坐标 Y",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Center2_X",
                    Name = "直线2中心点坐标 X",
                    Description = "直线2中心点坐标 X",
                    ValueType = PropertyValueType.Number,
                },

                new OutputProperty()
                {
                    Code = "Center2_Y",
                    Name = "直线2中心点坐标 Y",
                    Description = "直线2中心点坐标 Y",
                    ValueType = PropertyValueType.Number,
                },
            };





            // The input schema joins the ROI properties of the two grasp lines with the two
            // boolean flags below. Union keeps the first occurrence and skips any later entry that
            // is equal to it under default equality.
            InputList = GetSmartRoiProperties<EVSCore.GraspRoi.GraspLineRoi>(0, 1)
                .Union(GetSmartRoiProperties<EVSCore.GraspRoi.GraspLineRoi>(1, 2)
                .Select(array => array))
                .Union(
                [
                    new InputProperty()
                    {
                        // DoRun reads this flag and the next one before grasping. Setting one lets
                        // a missing line pass instead of ending the run with a failure.
                        Code = "OkIfLine1NotExist",
                        Name = "线1不存在结果OK",
                        Description = "如果线1没有抓到算法结果是OK",
                        ValueType = PropertyValueType.Boolean,
                        DefaultValue = false,
                    },

                    new InputProperty()
                    {
                        Code = "OkIfLine2NotExist",
                        Name = "线2不存在结果OK",
                        Description = "如果线2没有抓到算法结果是OK",
                        ValueType = PropertyValueType.Boolean,
                        DefaultValue = false,
                    },
                ]).ToArray();

        }

        /// <summary>
        /// Returns the static array itself, not a copy.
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
        /// The two grasp-line canvas tools are listed in the same order as the indices 0 and 1 that
        /// DoRun grasps. Each gets a fresh GUID string when the instance is created.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new EVSCore.GraspRoi.GraspLineRoi { DisplayName = "线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new EVSCore.GraspRoi.GraspLineRoi { DisplayName = "线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };


        /// <summary>
        /// The run has three possible outcomes. It returns a failure with the grasp message when a
        /// required line is missing. It returns success with no measurements when a missing line
        /// was allowed. It returns success with all outputs written when both lines are found.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // False is passed as the fallback value for both flags.
            bool okIfLine1NotExist = this.InputProperties["OkIfLine1NotExist"].Value.ParseBool(false);
            bool okIfLine2NotExist = this.InputProperties["OkIfLine2NotExist"].Value.ParseBool(false);

            //1
            PointF[] line1 = new PointF[2];
            // Empty defaults give later code arrays to work with even when the grasp returns no
            // data.
            PointF[] points1 = new PointF[0];
            int index1 = 0;
            var resultLine1 = GraspLine(Image, index1, 0, false);
            // The points are drawn whenever Data is present, checked apart from Success. A grasp
            // that returns data but fails still shows its points.
            if (resultLine1.Data != null)
            {
                line1 = resultLine1.Data.Line;
                points1 = resultLine1.Data.Points;

                // Each fitted point becomes a royal-blue dot of radius 2 in the render list.
                this._outputRoiDatas.AddRange(points1.Select(point =>
                {
                    var pt = new RenderPoint(point)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue
                    };
                    return pt;
                }));
            }

            if (!resultLine1.Success && !okIfLine1NotExist)
            {
                return new OperationResult { Success = false, Message = resultLine1.Message }; ;
            }

            //2
            PointF[] line2 = new PointF[2];
            PointF[] points2 = new PointF[0];
            int index2 = 1;
            var resultLine2 = GraspLine(Image, index2, 0, false);
            if (resultLine2.Data != null )
            {
                line2 = resultLine2.Data.Line;
                points2 = resultLine2.Data.Points;

                this._outputRoiDatas.AddRange(points2.Select(point =>
                {
                    var pt = new RenderPoint(point)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue
                    };
                    return pt;
                }));
            }

            if (!resultLine2.Success && !okIfLine2NotExist)
            {
                return new OperationResult { Success = false, Message = resultLine2.Message }; ;
            }





            // If either grasp failed under its allowing flag, this block is skipped. No output is
            // written, and the run still reports success.
            if (resultLine1.Success && resultLine2.Success)
            {
                // The value stored as mean squared error is the Distance field of the grasp data.
                this.OutputProperties["Line1_MeanSquaredError"].Value = resultLine1.Data.Distance;
                this.OutputProperties["Line2_MeanSquaredError"].Value = resultLine2.Data.Distance;


                //两直线夹角
                this.OutputProperties["Line1_Angle"].Value = Math.Atan2(line1[1].Y - line1[0].Y, line1[1].X - line1[0].X) * 180 / Math.PI;
                // Atan2 returns radians in (-π, π], and multiplying by 180/π gives degrees. For
                // example, (0,0)→(10,10) gives 45. The sign depends on the order of the endpoints:
                // reversed, the same line gives -135.
                this.OutputProperties["Line2_Angle"].Value = Math.Atan2(line2[1].Y - line2[0].Y, line2[1].X - line2[0].X) * 180 / Math.PI;

                //两直线起点与终点坐标
                this.OutputProperties["Line1_Point1_X"].Value = line1[0].X;
                // Endpoints are copied in the order the grasp returned them, which is also the
                // order the angle uses.
                this.OutputProperties["Line1_Point1_Y"].Value = line1[0].Y;
                this.OutputProperties["Line1_Point2_X"].Value = line1[1].X;
                this.OutputProperties["Line1_Point2_Y"].Value = line1[1].Y;

                this.OutputProperties["Line2_Point1_X"].Value = line2[0].X;
                this.OutputProperties["Line2_Point1_Y"].Value = line2[0].Y;
                this.OutputProperties["Line2_Point2_X"].Value = line2[1].X;
                this.OutputProperties["Line2_Point2_Y"].Value = line2[1].Y;

                //两直线的中点
                PointF center1 = new((line1[0].X + line1[1].X) / 2, (line1[0].Y + line1[1].Y) / 2);
                // Each midpoint is the average of its two endpoints. For example, (0,0) and (10,4)
                // give (5,2).
                PointF center2 = new((line2[0].X + line2[1].X) / 2, (line2[0].Y + line2[1].Y) / 2);

                this.OutputProperties["Center1_X"].Value = center1.X;
                this.OutputProperties["Center1_Y"].Value = center1.Y;
                this.OutputProperties["Center2_X"].Value = center2.X;
                this.OutputProperties["Center2_Y"].Value = center2.Y;

                // Only the Y values of the two midpoints are compared, so X offset and line slope
                // have no effect. For example, midpoints (5,2) and (8,12) give a distance of 10,
                // even though the points are farther apart than that.
                float yDis = Math.Abs(center1.Y - center2.Y); //两点的垂直距离
                this.OutputProperties["Distance"].Value = yDis;

                // The two fitted lines are drawn with a stroke width of 2.
                _outputRoiDatas.Add(new RenderLine(line1[0], line1[1]) { StrokeWidth = 2 });
                _outputRoiDatas.Add(new RenderLine(line2[0], line2[1]) { StrokeWidth = 2 });
                // The measured span is drawn straight down from center1, at center1's X, to
                // center2's Y. It does not run to center2 itself.
                _outputRoiDatas.Add(new RenderLine(center1, new PointF(center1.X, center2.Y)) { StrokeWidth = 2 });

            }

            // This is reached both when the measurements were made and when a missing line was
            // allowed.
            return new OperationResult { Success = true };
        }
    }
}
