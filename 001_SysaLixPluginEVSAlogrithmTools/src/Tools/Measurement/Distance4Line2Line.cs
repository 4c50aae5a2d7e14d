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
    /// The distance actually reported depends on DistanceType rather than on the description text
    /// here, and its default 0 is the distance between the two centers.
    /// </summary>
    [JsonSerializeFlag("78ba6aff-7cae-48d3-815e-cabd68ee89e2")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Line2Line", "两直线距离", "检测从直线1的中心点到直线2的垂线长度",999, true)]
    public class Distance4Line2Line : AbstractAlgorithmCanvasTool
    {
        #region 属性定义
        /// <summary>
        /// Filled once by the static constructor and handed out unchanged by GetInputProperties, so
        /// all instances see the same array.
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// Runs once before the type is first used, so both property arrays exist before any
        /// instance asks for them.
        /// </summary>
        static Distance4Line2Line()
        {
            // Each Code here is a key that DoRun writes through OutputProperties[...], so renaming
            // one on either side breaks that output; only Distance uses the physical-length
            // property type, the rest are plain reals.
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty() { Code="Distance",Name="距离", Description="两直线的距离",ValueType=PropertyValueType.Real,IsJudgeCondition=true},
                new OutputProperty() { Code="Line1_MeanSquaredError",Name="线1均方误差（像素单位）", Description="抓到的点到线距离的差值的平方和的平均值",ValueType=PropertyValueType.Real,IsJudgeCondition=true},
                new OutputProperty() { Code="Line2_MeanSquaredError",Name="线2均方误差（像素单位）", Description="抓到的点到线距离的差值的平方和的平均值",ValueType=PropertyValueType.Real,IsJudgeCondition=true},
                new OutputProperty() { Code="Line1_Angle",Name="Line1与水平线夹角", Description="与水平线夹角",ValueType=PropertyValueType.Real,IsJudgeCondition=true},
                new OutputProperty() { Code="Line2_Angle",Name="Line2与水平线夹角", Description="与水平线夹角",ValueType=PropertyValueType.Real,IsJudgeCondition=true},
                new OutputProperty() { Code="Line1_Point1_X",Name="直线1起点坐标 X", Description="直线1起点坐标 X",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Line1_Point1_Y",Name="直线1起点坐标 Y", Description="直线1起点坐标 Y",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Line1_Point2_X",Name="直线1终点坐标 X", Description="直线1终点坐标 X",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Line1_Point2_Y",Name="直线1终点坐标 Y", Description="直线1终点坐标 Y",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Line2_Point1_X",Name="直线2起点坐标 X", Description="直线2起点坐标 X",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Line2_Point1_Y",Name="直线2起点坐标 Y", Description="直线2起点坐标 Y",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Line2_Point2_X",Name="直线2终点坐标 X", Description="直线2终点坐标 X",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Line2_Point2_Y",Name="直线2终点坐标 Y", Description="直线2终点坐标 Y",ValueType=PropertyValueType.Real},

                new OutputProperty() { Code="Center1_X",Name="直线1中心点坐标 X", Description="直线1中心点坐标 X",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Center1_Y",Name="直线1中心点坐标 Y", Description="直线1中心点坐标 Y",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Pedal1_X",Name="垂足1坐标 X", Description="垂足1坐标 X",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Pedal1_Y",Name="垂足1坐标 Y", Description="垂足1坐标 Y",ValueType=PropertyValueType.Real},

                new OutputProperty() { Code="Center2_X",Name="直线2中心点坐标 X", Description="直线2中心点坐标 X",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Center2_Y",Name="直线2中心点坐标 Y", Description="直线2中心点坐标 Y",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Pedal2_X",Name="垂足2坐标 X", Description="垂足2坐标 X",ValueType=PropertyValueType.Real},
                new OutputProperty() { Code="Pedal2_Y",Name="垂足2坐标 Y", Description="垂足2坐标 Y",ValueType=PropertyValueType.Real},
            };
            // The two grasp-line ROI property arrays are flattened with SelectMany and then joined
            // to the three tool inputs with Union, which keeps only one of any elements that
            // InputProperty's equality treats as duplicates; the enum values 0 to 8 must stay in
            // step with both switches in DoRun.
            InputList = new InputProperty[][] {
                GetSmartRoiProperties<GraspLineRoi>(0,1),
                GetSmartRoiProperties<GraspLineRoi>(1,2),
            }.SelectMany(array => array).Union(new InputProperty[]{
                    new InputProperty() { Code="DistanceType",Name="计算方式", Description="两条线段距离的计算方式",ValueType=PropertyValueType.Enum,EnumItems=new EnumItem[]{
                        new EnumItem(){ Name = "线段中心点距离",Value=0},
                        new EnumItem(){ Name = "线1中点到线2的垂直距离",Value=1},
                        new EnumItem(){ Name = "线2中点到线1的垂直距离",Value=2},
                        new EnumItem(){ Name = "#2和#3的平均值",Value=3},
                        new EnumItem(){ Name = "以线1为基准，线2拟合平行线计算距离",Value=4},
                        new EnumItem(){ Name = "以线2为基准，线1拟合平行线计算距离",Value=5},
                        new EnumItem(){ Name = "#5和#6的平均值",Value=6},
                        new EnumItem(){ Name = "线段中心点水平距离",Value=7},
                        new EnumItem(){ Name = "线段中心点垂直距离",Value=8},
                    }, DefaultValue=0},
                    new InputProperty() { Code="OkIfLine1NotExist",Name="线1不存在结果OK", Description="如果线1没有抓到算法结果是OK",ValueType=PropertyValueType.Bool, DefaultValue=false},
                    new InputProperty() { Code="OkIfLine2NotExist",Name="线2不存在结果OK", Description="如果线2没有抓到算法结果是OK",ValueType=PropertyValueType.Bool, DefaultValue=false},
            }).ToArray();
        }
        /// <summary>
        /// Returns the shared static array, not a copy.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        private static readonly OutputProperty[] OutputList;

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }
        #endregion

        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        /// <summary>
        /// Grasps both lines, applies the not-exist flags, then computes every candidate distance
        /// and keeps the one DistanceType selects; the result is a failure only when a grasp fails
        /// without its flag set.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            PointF topPoint = new PointF();
            PointF bottomPoint = new PointF();

            // ParseBool is given false as its fallback, so a missing or unreadable flag means a
            // missing line fails the run.
            bool okIfLine1NotExist = InputProperties["OkIfLine1NotExist"].Value.ParseBool(false);
            bool okIfLine2NotExist = InputProperties["OkIfLine2NotExist"].Value.ParseBool(false);
            int index = 0;
            // Defaults hold two zero points and no grasp points, so the variables have values even
            // when the grasp returns no data.
            PointF[] line1Points = new PointF[2];
            PointF[] line1GraspPoints = new PointF[0];
            var result1 = GraspLine(Image, index);
            // Data is checked apart from Success, so grasped points are drawn whenever data comes
            // back, even from a grasp that reports failure.
            if (result1.Data != null)
            {
                line1Points = result1.Data.Line;
                line1GraspPoints = result1.Data.Points;
                _outputRoiDatas.AddRange(line1GraspPoints.Select(point => new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                }));
            }
            if (result1.Success == false &&(okIfLine1NotExist == false))
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = result1.Message
                };
            }

            PointF[] line2Points = new PointF[2];
            PointF[] line2GraspPoints = new PointF[0];
            // The same index variable is reused to select the second ROI.
            index = 1;
            var result2 = GraspLine(Image, index);
            if (result2.Data != null)
            {
                line2Points = result2.Data.Line;
                line2GraspPoints = result2.Data.Points;
                _outputRoiDatas.AddRange(line2GraspPoints.Select(point => new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                }));
            }
            if (result2.Success == false && (okIfLine2NotExist == false))
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = result2.Message
                };
            }
            
            // Measurement needs both lines; if either failed but was allowed, the outputs below
            // are not written by this run.
            if(result1.Success && result2.Success)
            {
                // The mean squared error outputs take the grasp result's Distance value.
                OutputProperties["Line1_MeanSquaredError"].Value = result1.Data.Distance;
                OutputProperties["Line2_MeanSquaredError"].Value = result2.Data.Distance;

                // Atan2 gives radians in the range -π to π, converted to degrees; endpoints (0,0)
                // to (10,10) give 45, and the same line with its endpoints swapped gives -135, so
                // the sign follows endpoint order.
                OutputProperties["Line1_Angle"].Value = Math.Atan2(line1Points[1].Y - line1Points[0].Y, line1Points[1].X - line1Points[0].X) * 180 / Math.PI;
                OutputProperties["Line2_Angle"].Value = Math.Atan2(line2Points[1].Y - line2Points[0].Y, line2Points[1].X - line2Points[0].X) * 180 / Math.PI;

                OutputProperties["Line1_Point1_X"].Value = line1Points[0].X;
                OutputProperties["Line1_Point1_X"].Value = line1Points[0].X;
                OutputProperties["Line1_Point1_Y"].Value = line1Points[0].Y;
                OutputProperties["Line1_Point2_X"].Value = line1Points[1].X;
                OutputProperties["Line1_Point2_Y"].Value = line1Points[1].Y;
                OutputProperties["Line2_Point1_X"].Value = line2Points[0].X;
                OutputProperties["Line2_Point1_Y"].Value = line2Points[0].Y;
                OutputProperties["Line2_Point2_X"].Value = line2Points[1].X;
                OutputProperties["Line2_Point2_Y"].Value = line2Points[1].Y;

                // The midpoint of each line; endpoints (0,0) and (10,4) give (5,2).
                PointF center1 =  new PointF((line1Points[0].X + line1Points[1].X) / 2, (line1Points[0].Y + line1Points[1].Y) / 2);//直线1的中心点
                PointF center2 = new PointF((line2Points[0].X + line2Points[1].X) / 2, (line2Points[0].Y + line2Points[1].Y) / 2);//直线2的中心点

                OutputProperties["Center1_X"].Value = center1.X;
                OutputProperties["Center1_Y"].Value = center1.Y;
                OutputProperties["Center2_X"].Value = center2.X;
                OutputProperties["Center2_Y"].Value = center2.Y;

                // ParseInt falls back to 0, the center-to-center method.
                var distanceType = InputProperties["DistanceType"].Value.ParseInt(0);
                // All candidate distances are computed whatever the chosen method, because the
                // pedal points feed the outputs and the drawing below.
                var distance4Point2Point = (float)DistanceUtility.GetDistance4Point2Point(center1, center2);
                var distanceAndPedal4Point2Line1 =  (float)DistanceUtility.GetDistanceAndPedal4Point2Line(center1, line2Points[0], line2Points[1],out topPoint);
                var distanceAndPedal4Point2Line2 =  (float)DistanceUtility.GetDistanceAndPedal4Point2Line(center2, line1Points[0], line1Points[1],out bottomPoint);
                // Method 3 averages the two perpendiculars; 10 and 12 give 11.
                var distanceAvg = (distanceAndPedal4Point2Line1 + distanceAndPedal4Point2Line2) / 2;

                OutputProperties["Pedal1_X"].Value = topPoint.X;
                OutputProperties["Pedal1_Y"].Value = topPoint.Y;
                OutputProperties["Pedal2_X"].Value = bottomPoint.X;
                OutputProperties["Pedal2_Y"].Value = bottomPoint.Y;

                // Values outside 0 to 8 fall through to default and keep this center-to-center
                // distance.
                float distance = distance4Point2Point;//默认取两点距离
                switch (distanceType)
                {
                    case 0:
                        distance = distance4Point2Point;
                        break;
                    case 1:
                        distance = distanceAndPedal4Point2Line1;
                        break;
                    case 2:
                        distance = distanceAndPedal4Point2Line2;
                        break;
                    case 3:
                        distance = distanceAvg;
                        break;
                    case 4:
                        distance = GetDistanceByReferenceLine(new PointF(line1Points[0].X, line1Points[0].Y), new PointF(line1Points[1].X, line1Points[1].Y), line2GraspPoints);
                        break;
                    case 5:
                        distance = GetDistanceByReferenceLine(new PointF(line2Points[0].X, line2Points[0].Y), new PointF(line2Points[1].X, line2Points[1].Y), line1GraspPoints);
                        break;
                    case 6:
                        float d1 = GetDistanceByReferenceLine(new PointF(line1Points[0].X, line1Points[0].Y), new PointF(line1Points[1].X, line1Points[1].Y), line2GraspPoints);
                        float d2 = GetDistanceByReferenceLine(new PointF(line2Points[0].X, line2Points[0].Y), new PointF(line2Points[1].X, line2Points[1].Y), line1GraspPoints);
                        distance = (d1 + d2) / 2;
                        break;
                    // Centers (5,2) and (8,6) give 3 here and 4 for method 8.
                    case 7://两个中心点X方向的距离
                        distance = Math.Abs(center1.X - center2.X);
                        break;
                    case 8:
                        distance = Math.Abs(center1.Y - center2.Y);
                        break;
                    default:
                        break;
                }

                OutputProperties["Distance"].Value = distance;

                _outputRoiDatas.Add(new RenderLine(line1Points[0], line1Points[1]) { StrokeWidth = 2 });

                _outputRoiDatas.Add(new RenderLine(line2Points[0], line2Points[1]) { StrokeWidth = 2 });

                // Draws a marker for the chosen method; methods 3 to 6 reuse one of the two
                // perpendicular segments computed above rather than a segment of their own.
                switch (distanceType)
                {
                    case 0:
                        _outputRoiDatas.Add(new RenderLine(center1, center2) { StrokeWidth = 2 });
                        break;
                    case 1:

                        _outputRoiDatas.Add(new RenderLine(center1, topPoint) { StrokeWidth = 2 });
                        break;
                    case 2:
                        _outputRoiDatas.Add(new RenderLine(center2, bottomPoint) { StrokeWidth = 2 });
                        break;
                    case 3:
                        _outputRoiDatas.Add(new RenderLine(center2, bottomPoint) { StrokeWidth = 2 });
                        break;
                    case 4:
                        _outputRoiDatas.Add(new RenderLine(center1, topPoint) { StrokeWidth = 2 });
                        break;
                    case 5:
                        _outputRoiDatas.Add(new RenderLine(center2, bottomPoint) { StrokeWidth = 2 });
                        break;
                    case 6:
                        _outputRoiDatas.Add(new RenderLine(center2, bottomPoint) { StrokeWidth = 2 });
                        break;
                    case 7://两个中心点X方向的距离
                        // The horizontal leg runs from center1 to center2's X at center1's Y, so
                        // its length equals the method 7 distance.
                        _outputRoiDatas.Add(new RenderLine(center1, new PointF(center2.X, center1.Y)) { StrokeWidth = 2 });
                        break;
                    case 8:
                        _outputRoiDatas.Add(new RenderLine(center1, new PointF(center1.X, center2.Y)) { StrokeWidth = 2 });
                        break;
                    default:
                        break;
                }


            }
            // Reached both after a full measurement and when a missing line was allowed, so
            // Success alone does not show that Distance was written.
            return new OperationResult()
            {
                Success = true,
            };
        }

        /// <summary>
        /// Each grasp point in turn yields a line parallel to the reference through that point. The
        /// candidate is scored by the sum of its smallest distances to all points. The
        /// lowest-scoring line wins, and the result is the distance from the reference start point
        /// to it. Work grows with the square of the number of points. With an empty array,
        /// bestHalfLine stays null and reading Item2 throws.
        /// </summary>
        private float GetDistanceByReferenceLine(PointF startPoint, PointF endPoint, PointF[] points)
        {
            var halfLineInfo = new List<Tuple<double, PointF[]>>();
            foreach (var lineStartPoint in points)
            {
                var halfLine = LineUtility.GetParallelLine(startPoint, endPoint, lineStartPoint);
                var distanceList = new List<double>();
                foreach (var point in points)
                {
                    distanceList.Add(DistanceUtility.GetDistance4Point2Line(point, halfLine[0], halfLine[1]));
                }
                // Sorting ascending means the loop below keeps the smallest distances and leaves
                // out the largest as outliers.
                distanceList.Sort();
                double meanSquaredError = 0d;
                // The bound Count * 0.9 is compared as a double: 10 distances sum indices 0 to 8
                // (nine values), 5 distances give 4.5 and sum all five, and 1 distance sums that
                // one.
                for (int i = 0; i < distanceList.Count * 0.9; i++)
                {
                    meanSquaredError = meanSquaredError + distanceList[i];
                }
                halfLineInfo.Add(new Tuple<double, PointF[]>(meanSquaredError, halfLine));
            }

            double bestMeanSquaredError = double.MaxValue;
            Tuple<double, PointF[]> bestHalfLine = null;

            foreach (var halfLineItem in halfLineInfo)
            {
                // A strict comparison means that on a tie, the candidate from the earlier grasp
                // point is kept.
                if (halfLineItem.Item1 < bestMeanSquaredError)
                {
                    bestMeanSquaredError = halfLineItem.Item1;
                    bestHalfLine = halfLineItem;
                }
            }
            var grapLine1 = bestHalfLine.Item2[0];
            var grapLine2 = bestHalfLine.Item2[1];

            // Because the best line is parallel to the reference, this perpendicular distance is
            // the gap between the two lines no matter which reference point is measured from.
            return (float)DistanceUtility.GetDistance4Point2Line(startPoint, grapLine1, grapLine2);
        }
    }
}
