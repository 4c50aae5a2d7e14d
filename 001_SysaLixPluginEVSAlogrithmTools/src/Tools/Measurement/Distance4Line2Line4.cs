/*
 * Measures the distances between four pairs of grasped lines and reports each one as a
 * physical-length output. The instance constructor sets up eight line-grasp ROIs and a search
 * rectangle. The static constructor builds the input and output property lists that all instances
 * share. DoRun grasps the lines pair by pair and draws their edge points. It stops with a failure
 * at the first line that is required but not found. When both lines of a pair are found, it
 * computes the distance for the selected mode, draws a helper segment, rounds the value and writes
 * it to that pair's output. Modes 4 to 6 call GetDistanceByReferenceLine, which fits a line
 * parallel to one grasped line through the other line's points.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib.Settings;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// 计算多个直线对的距离
    /// </summary>
    [JsonSerializeFlag("416a72a5-3e5f-4e21-bc13-6cf8b83a2811")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Line2Line4", "4对直线距离", "检测4对直线之间的距离是否都在上下限内", 999, true)]
    public class Distance4Line2Line4 : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// 组数
        /// </summary>
        private static readonly int LinesPairs = 4;

        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// 输出属性列表
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[0];

        /// <summary>
        /// 画布工具列表
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>();

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public Distance4Line2Line4()
        {
            // Creates eight line-grasp ROIs named 线1 to 线8, two per pair. DoRun asks GraspLine for
            // indexes 0 to 7 in the same two-per-pair order.
            for (var i = 0; i < 2 * LinesPairs; i++)
            {
                CanvasToolInfo canvasTool = new CanvasToolInfo()
                {
                    CanvasToolType = CanvasToolType.GraspLineRoi,
                    RoiData = new GraspLineRoi { DisplayName = ($"线{i + 1}") }
                };
                CanvasTools.Add(canvasTool);
            }

            // The search rectangle is appended after all eight line tools, so it sits at index 8
            // and leaves the line tools' positions unchanged.
            CanvasTools.Add(new CanvasToolInfo
            {
                Name = "搜索区域",
                CanvasToolType = CanvasToolType.SetRectRoi,
                RoiData = new SetRectRoi { DisplayName = "搜索区域" },
                RoiMode = CanvasToolMode.Operatable
            });
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static Distance4Line2Line4()
        {
            // Each group is an array so that fixed and loop-built properties can be flattened in
            // order at the end. The final order is the distance mode, then the eight OK-if-missing
            // flags, then the eight per-line ROI property groups.
            List<InputProperty[]> inputPropertiesList = new List<InputProperty[]>();
            inputPropertiesList.Add(new InputProperty[]
            {
                new InputProperty()
                {
                    // DoRun switches on the integer values 0 to 8. A value outside that range
                    // matches neither switch, so the center-to-center distance is used and only
                    // the two lines are drawn.
                    Code = "DistanceType",
                    Name = "计算方式",
                    Description = "两条线段距离的计算方式",
                    ValueType = PropertyValueType.Enum,
                    EnumItems =new[]{
                        new EnumItem(){ Name = "线段中心点距离", Value = 0},
                        new EnumItem(){ Name = "线1中点到线2的垂直距离", Value = 1},
                        new EnumItem(){ Name = "线2中点到线1的垂直距离", Value = 2},
                        new EnumItem(){ Name = "#2和#3的平均值", Value = 3},
                        new EnumItem(){ Name = "以线1为基准，线2拟合平行线计算距离", Value = 4},
                        new EnumItem(){ Name = "以线2为基准，线1拟合平行线计算距离", Value = 5},
                        new EnumItem(){ Name = "#5和#6的平均值", Value = 6},
                        new EnumItem(){ Name = "线段中心点水平距离", Value = 7},
                        new EnumItem(){ Name = "线段中心点垂直距离", Value = 8}
                    },
                    DefaultValue = 1
                }
            });
            // The flag codes OkIfLine1NotExist to OkIfLine8NotExist are read back in DoRun by the
            // same string pattern, so both places must change together.
            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                inputPropertiesList.Add(new InputProperty[]
                {
                    new InputProperty(){ Code = $"OkIfLine{i + 1}NotExist", Name = $"线{i + 1}不存在结果OK", Description = $"如果线{i + 1}没有抓到算法结果是OK", ValueType = PropertyValueType.Bool, DefaultValue = false }
                });
            }
            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                inputPropertiesList.Add(GetSmartRoiProperties<GraspLineRoi>(i, i + 1));
            }
            // Static field initializers run before this constructor body, so InputList is assigned
            // only here.
            InputList = inputPropertiesList.SelectMany(array => array).ToArray();
            List<OutputProperty[]> outputPropertiesList = new List<OutputProperty[]>();
            for (int i = 0; i < LinesPairs; i++)
            {
                outputPropertiesList.Add(new OutputProperty[]
                {
                    new PhysicalLengthUnitOutputProperty() {
                        Code = $"Distance{i+1}",
                        Name = $"距离{i+1}",
                        Description =$"直线对{i+1}的距离",
                        ValueType = PropertyValueType.RealNumber,
                        IsJudgeCondition = true
                    }
                });
            }
            // The empty array from OutputList's field initializer adds no items. The result is
            // Distance1 to Distance4 in pair order, each marked as a judge condition.
            OutputList = outputPropertiesList.SelectMany(array => array).Union(OutputList).ToArray();
        }

        /// <summary>
        /// 获取输入端口属性
        /// </summary>
        /// <returns>输入端口属性</returns>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 获取输出端口属性
        /// </summary>
        /// <returns>输出端口属性</returns>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// 算法实际执行逻辑
        /// </summary>
        /// <param name="editMode">是否是可以修改界面的UI视图</param>
        /// <returns>运行结果</returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            int distanceType = (InputProperties[$"DistanceType"].Value).ParseInt();
            List<bool> lineExists = new List<bool>();
            List<bool> lineFound = new List<bool>();
            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                // Despite the list's name, each entry holds the OK-if-missing flag. True lets a
                // failed grasp of that line pass instead of ending the run.
                lineExists.Add((InputProperties[$"OkIfLine{i+1}NotExist"].Value).ParseBool());
                lineFound.Add(false);
            }
            // Both lists gain one entry per line in grasp order. When a grasp returned no data,
            // the entry is a two-point array of zeros and an empty point array.
            List<PointF[]> allLines = new List<PointF[]>();
            List<PointF[]> allPoints = new List<PointF[]>();
            for (int i = 0; i < LinesPairs; i++)
            {
                int lineIndex = i * 2;
                PointF[] line1 = new PointF[2];
                PointF[] points1 = new PointF[0];
                // Data is used whenever it is present, even when Success is false, so the edge
                // points are drawn in both cases. line1 keeps its default points only when Data is
                // null.
                var lineResult1 = GraspLine(Image, lineIndex);
                if (lineResult1.Data != null)
                {
                    line1 = lineResult1.Data.Line;
                    points1 = lineResult1.Data.Points;
                    _outputRoiDatas.AddRange(points1.Select(point => new RenderPoint(point) { Color = Color.RoyalBlue, Radius = 2 }));
                }
                // The first required line that fails returns a failed result with the grasp
                // message at once. Later pairs are not grasped, and their distances are not
                // written in this run.
                if (!lineResult1.Success && !lineExists[lineIndex])
                {
                    return new OperationResult() { Success = false, Message = lineResult1.Message };
                }
                else
                {
                    // A tolerated failure records false here. That skips this pair's distance
                    // later while the run continues.
                    lineFound[lineIndex] = lineResult1.Success;
                    allLines.Add(line1);
                    allPoints.Add(points1);
                }

                PointF[] line2 = new PointF[2];
                PointF[] points2 = new PointF[0];
                // lineIndex now refers to the pair's second line, so lineIndex - 1 below is the
                // first line.
                lineIndex = i * 2 + 1;
                var lineResult2 = GraspLine(Image, lineIndex);
                if (lineResult2.Data != null)
                {
                    line2 = lineResult2.Data.Line;
                    points2 = lineResult2.Data.Points;
                    _outputRoiDatas.AddRange(points2.Select(point => new RenderPoint(point) { Color = Color.RoyalBlue, Radius = 2 }));
                }
                if (!lineResult2.Success && !lineExists[lineIndex])
                {
                    return new OperationResult() { Success = false, Message = lineResult2.Message };
                }
                else
                {
                    lineFound[lineIndex] = lineResult2.Success;
                    allLines.Add(line2);
                    allPoints.Add(points2);
                }

                // The distance is computed only when both lines were grasped. If either line was
                // missing but tolerated, Distance{i+1} is not assigned and the run still ends in
                // success.
                if (lineFound[lineIndex - 1] && lineFound[lineIndex])
                {
                    float distance = 0;
                    // These are the midpoints of the grasped segments. For example, a line from
                    // (0,20) to (20,20) gives center1 = (10,20).
                    var center1 = new PointF((line1[0].X + line1[1].X) / 2, (line1[0].Y + line1[1].Y) / 2);
                    var center2 = new PointF((line2[0].X + line2[1].X) / 2, (line2[0].Y + line2[1].Y) / 2);
                    float distanceCenter = (float)DistanceUtility.GetDistance4Point2Point(center1, center2);
                    PointF pedal1 = new PointF();
                    // This call returns the distance from center1 to the line through line2's
                    // endpoints and fills pedal1, which is used as the end of the drawn segment.
                    // The next call does the same from center2 onto line1.
                    float distancePedal1 = (float)DistanceUtility.GetDistanceAndPedal4Point2Line(center1, line2[0], line2[1], ref pedal1);
                    PointF pedal2 = new PointF();
                    float distancePedal2 = (float)DistanceUtility.GetDistanceAndPedal4Point2Line(center2, line1[0], line1[1], ref pedal2);
                    float distancePedals = (distancePedal1 + distancePedal2) / 2;
                    // Preset so that an unlisted mode falls back to the center distance. With
                    // center1 (10,20) and center2 (40,25), mode 0 gives √(30²+5²) ≈ 30.41, mode 7
                    // gives 30 and mode 8 gives 5.
                    distance = distanceCenter;
                    switch (distanceType)
                    {
                        case 0:
                            distance = distanceCenter;
                            break;
                        case 1:
                            distance = distancePedal1;
                            break;
                        case 2:
                            distance = distancePedal2;
                            break;
                        case 3:
                            distance = distancePedals;
                            break;
                        // Modes 4 and 5 measure from one grasped line to a parallel line fitted
                        // through the other line's edge points. Mode 6 averages the two
                        // directions.
                        case 4:
                            distance = GetDistanceByReferenceLine(new PointF(line1[0].X, line1[0].Y), new PointF(line1[1].X, line1[1].Y), points2);
                            break;
                        case 5:
                            distance = GetDistanceByReferenceLine(new PointF(line2[0].X, line2[0].Y), new PointF(line2[1].X, line2[1].Y), points1);
                            break;
                        case 6:
                            var distance1 = GetDistanceByReferenceLine(new PointF(line1[0].X, line1[0].Y), new PointF(line1[1].X, line1[1].Y), points2);
                            var distance2 = GetDistanceByReferenceLine(new PointF(line2[0].X, line2[0].Y), new PointF(line2[1].X, line2[1].Y), points1);
                            distance = (distance1 + distance2) / 2;
                            break;
                        case 7:
                            distance = Math.Abs(center1.X - center2.X);
                            break;
                        case 8:
                            distance = Math.Abs(center1.Y - center2.Y);
                            break;
                        default:
                            break;
                    }
                    _outputRoiDatas.Add(new RenderLine(line1[0], line1[1]) { StrokeWidth = 2 });
                    _outputRoiDatas.Add(new RenderLine(line2[0], line2[1]) { StrokeWidth = 2 });
                    // This switch only chooses the helper segment to draw. Modes 3, 5 and 6 draw
                    // center2 to pedal2, and modes 1 and 4 draw center1 to pedal1. None of these
                    // draws the fitted parallel line.
                    switch (distanceType)
                    {
                        case 0:
                            _outputRoiDatas.Add(new RenderLine(center1, center2) { StrokeWidth = 2 });//线段中心点距离
                            break;
                        case 1:
                            _outputRoiDatas.Add(new RenderLine(center1, pedal1) { StrokeWidth = 2 });//线1中点到线2的垂直距离
                            break;
                        case 2:
                            _outputRoiDatas.Add(new RenderLine(center2, pedal2) { StrokeWidth = 2 });//线2中点到线1的垂直距离
                            break;
                        case 3:
                            _outputRoiDatas.Add(new RenderLine(center2, pedal2) { StrokeWidth = 2 });//线2中点到线1的垂直距离
                            break;
                        case 4:
                            _outputRoiDatas.Add(new RenderLine(center1, pedal1) { StrokeWidth = 2 });
                            break;
                        case 5:
                            _outputRoiDatas.Add(new RenderLine(center2, pedal2) { StrokeWidth = 2 });
                            break;
                        case 6:
                            _outputRoiDatas.Add(new RenderLine(center2, pedal2) { StrokeWidth = 2 });
                            break;
                        case 7:
                            // The segment runs from center1 to center2's X on center1's row, so
                            // its length equals the mode 7 value. Mode 8 below draws the vertical
                            // counterpart.
                            _outputRoiDatas.Add(new RenderLine(center1, new PointF(center2.X, center1.Y)) { StrokeWidth = 2 });//线段中心点水平距离
                            break;
                        case 8:
                            _outputRoiDatas.Add(new RenderLine(center1, new PointF(center1.X, center2.Y)) { StrokeWidth = 2 });
                            break;
                        default:
                            break;
                    }
                    // Rounds to the application-wide decimal place setting; for example, 30.4138
                    // with 2 places becomes 30.41. Math.Round throws if that setting is outside 0
                    // to 15.
                    distance = (float)Math.Round(distance, AppSetting.Instance.DecimalPlaceNumber);
                    OutputProperties[$"Distance{i + 1}"].Value = distance;
                }
            }
            // Success here means only that no required line failed. This method does not compare
            // the distances to any limit.
            return new OperationResult() { Success = true };
        }

        /// <summary>
        /// 拟合平行线，选取90%距离较小的点，求点到平行线距离之和最小者，求距离
        /// </summary>
        /// <param name="startPoint">点</param>
        /// <param name="endPoint">点</param>
        /// <param name="points">点</param>
        /// <returns>距离</returns>
        private float GetDistanceByReferenceLine(PointF startPoint, PointF endPoint, PointF[] points)
        {
            // Each candidate pairs a score with the two points of a line that is parallel to the
            // reference line and passes through one of the given points.
            List<Tuple<double, PointF[]>> distancesWithPointsMinDistances = new List<Tuple<double, PointF[]>>();
            foreach (var point in points)
            {
                // One candidate is built per point, so n points cost n² point-to-line distances
                // plus n sorts.
                var parallelPoints = LineUtility.GetParallelLine(startPoint, endPoint, point);
                List<double> distances = new List<double>();
                foreach (var pointN in points)
                {
                    distances.Add(DistanceUtility.GetDistance4Point2Line(pointN, parallelPoints[0], parallelPoints[1]));
                }
                // Sorting ascending lets the sum below keep only the closest points and drop
                // roughly the farthest 10%.
                distances.Sort();
                double distanceValueSum = 0;
                // The loop runs while k is below 0.9 × count, so it keeps ceil(0.9·n) values: 18
                // of 20, 9 of 10, all 7 of 7 and all 5 of 5.
                for (int k = 0; k < distances.Count * 0.9; k++)
                {
                    distanceValueSum += distances[k];
                }
                distancesWithPointsMinDistances.Add(new Tuple<double, PointF[]>(distanceValueSum, parallelPoints));
            }
            double minValue = double.MaxValue;
            Tuple<double, PointF[]> minDistancesWithPoints = null;
            // The strict less-than keeps the first candidate on ties. The method expects at least
            // one point, because the chosen candidate is read directly below.
            foreach (var distance in distancesWithPointsMinDistances)
            {
                if (distance.Item1 < minValue)
                {
                    minValue = distance.Item1;
                    minDistancesWithPoints = distance;
                }
            }
            PointF newPointSN1 = minDistancesWithPoints.Item2[0];
            PointF newPointSN2 = minDistancesWithPoints.Item2[1];
            // The chosen line is parallel to the reference, so the distance from the reference
            // start point to it equals the gap between the two lines.
            return (float)DistanceUtility.GetDistance4Point2Line(startPoint, newPointSN1, newPointSN2);
        }
    }
}
