/*
 * Measures eight pairs of grasped lines and outputs one distance per pair, computed in one of nine
 * user-selected ways. The instance constructor builds sixteen line-grasp canvas tools (pair N uses
 * tools 2N-2 and 2N-1), followed by one search rectangle. The static constructor builds the shared
 * input and output property tables. DoRun walks the pairs in order: it grasps both lines, renders
 * their fitted points, and fails early on a missing line unless that line is allowed to be absent.
 * It then computes, draws, rounds and stores the pair's distance. GetDistanceByReferenceLine fits
 * a parallel line for the two fitted-parallel-line modes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.Geometry;

using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib.Settings;
using SysaLix.PluginCore.Json;
using System.Windows.Forms;
using SysaLix.Log;

using SysaLix.EVSCore;


namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// Registers the tool as eight line-pair distance measurements whose results are judged against
    /// upper and lower limits.
    /// </summary>
    [JsonSerializeFlag("278eb993-0ab9-4ef3-919f-399e88b7de0f")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Line2Line8", "8对直线距离", "检测8对直线之间的距离是否都在上下限内", 999, true)]
    public class Distance4Line2Line8 : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Holds sixteen GraspLine entries (indices 0–15) followed by the search rectangle at index
        /// 16. DoRun passes pair indices to GraspLine, so the line entries must stay first and in
        /// pair order.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>();

        public Distance4Line2Line8()
        {
            // Adds the sixteen line grasps, which are displayed with the names 1 to 16.
            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                CanvasTools.Add(new CanvasToolInfo
                {
                    CanvasToolType = CanvasToolType.GraspLine,
                    RoiData = new GraspLineRoi { DisplayName = string.Format("线{0}", i + 1) },
                });
            }

            // Adds the search rectangle after the lines so it does not shift the line indices used
            // by GraspLine.
            CanvasTools.Add(new CanvasToolInfo
            {
                Name = "搜索区域",
                CanvasToolType = CanvasToolType.SetRect,
                RoiData = new SetRectRoi { DisplayName = "搜索区域" },
                RoiMode = CanvasToolMode.ImageLocator2
            });

        }

        /// <summary>
        /// This field is declared before InputList and OutputList, so its initializer runs before
        /// the static constructor body reads it.
        /// </summary>
        private static readonly int LinesPairs = 8;

        static Distance4Line2Line8()
        {
            // Collects property groups and flattens them into InputList. The order is distance
            // mode, sixteen not-exist flags, then sixteen ROI property groups.
            List<InputProperty[]> list = new List<InputProperty[]>();
            list.Add(new InputProperty[] {
                        new InputProperty
                        {
                            // DoRun reads this through InputList[0], so this property must remain
                            // the first input.
                            Code = "DistanceType",
                            Name = "计算方式",
                            Description = "两条线段距离的计算方式",
                            ValueType = PropertyValueType.Enum,
                            EnumItems = new EnumItem[]{
                                new EnumItem { Name = "线段中心点距离" ,Value=0 },
                                new EnumItem { Name = "线1中点到线2的垂直距离",Value=1 },
                                new EnumItem { Name = "线2中点到线1的垂直距离",Value=2 },
                                new EnumItem { Name = "#2和#3的平均值" ,Value=3 },
                                new EnumItem { Name = "以线1为基准，线2拟合平行线计算距离" ,Value=4},
                                new EnumItem { Name = "以线2为基准，线1拟合平行线计算距离" ,Value=5},
                                new EnumItem { Name = "#5和#6的平均值" ,Value=6},
                                new EnumItem { Name = "线段中心点水平距离" ,Value=7},
                                new EnumItem { Name = "线段中心点垂直距离" ,Value=8},

                            },
                            DefaultValue = 1,
                        },
            });

            // Adds one Boolean per line, named OkIfLine1NotExist through OkIfLine16NotExist. DoRun
            // looks these up by the same formatted code.
            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                list.Add(
                    new InputProperty[]
                    {
                        new InputProperty
                        {
                            Code = string.Format("OkIfLine{0}NotExist",i+1),
                            Name = string.Format("线{0}不存在结果OK",i+1),
                            Description = string.Format("如果线{0}没有抓到算法结果是OK",i+1),
                            ValueType = PropertyValueType.Boolean,
                            DefaultValue = false,
                        }
                    }
                    );
            }

            // Adds the smart-ROI properties for each grasped line, passing the zero-based tool
            // index and the one-based display number.
            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                list.Add(GetSmartRoiProperties<GraspLineRoi>(i, i + 1));
            }

            InputList = list.SelectMany(array => array).ToArray();

            List<OutputProperty[]> list1 = new List<OutputProperty[]>();
            // Adds one output per pair, Distance1 through Distance8. Each is a judge condition, so
            // the limit check applies to every pair separately.
            for (int i = 0; i < LinesPairs; i++)
            {
                list1.Add(new OutputProperty[]
                {
                    new PhysicalLengthUnitOutputProperty()
                    {
                        Code = string.Format("Distance{0}",i+1),
                        Name = string.Format("距离{0}",i+1),
                        Description = string.Format("直线对{0}的距离",i+1),
                        ValueType = PropertyValueType.Double,
                        IsJudgeCondition = true,
                    },
                });
            }
            // OutputList starts as an empty array from its field initializer, so the Union
            // contributes only the eight distance properties.
            OutputList = list1.SelectMany(array => array)
                        .Union(OutputList).ToArray();

        }

        private static readonly InputProperty[] InputList;

        private static readonly OutputProperty[] OutputList =
        {
        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The mode arrives as an integer 0–8. Any other value keeps the centre-to-centre
            // distance, because distancef is preset before the switch, and draws no connector.
            int distanceType = InputProperties[InputList[0].Code].Value.ParseInt(1);


            // Both lists are indexed by the zero-based line number 0–15 and are filled before the
            // pair loop, so LineFound[index] can be assigned directly.
            List<bool> OkIfLineNotExist = new List<bool>();
            List<bool> LineFound = new List<bool>();

            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                OkIfLineNotExist.Add(InputProperties[string.Format("OkIfLine{0}NotExist", i + 1)].Value.ParseBool());
                LineFound.Add(false);
            }

            List<PointF[]> ptsByLine = new List<PointF[]>();
            List<PointF[]> lineFitPoints = new List<PointF[]>();

            // Processes pairs in order. A failure returns at once, so later pairs are not grasped
            // and their outputs are not written on that run.
            for (int i = 0; i < LinesPairs; i++)
            {
                int index = i * 2;
                PointF[] ptsByLine1 = new PointF[2];
                PointF[] lineFitPoints1 = new PointF[0];

                // GraspLine may return data even when Success is false. Fitted points are
                // therefore rendered whenever Data is present, before success is checked.
                var line1Result = GraspLine(Image, index);
                if (line1Result.Data != null)
                {
                    ptsByLine1 = line1Result.Data.Line;
                    lineFitPoints1 = line1Result.Data.Points;

                    _outputRoiDatas.AddRange(lineFitPoints1.Select(point => new RenderPoint(point)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue,
                    }));
                }
                // A missing line aborts the whole tool with the grasp message, unless its OkIfLine
                // flag is set. In that case the loop continues and this pair simply gets no
                // distance.
                if (!line1Result.Success)
                {
                    if (!OkIfLineNotExist[index])
                    {
                        return new OperationResult() { Success = false, Message = line1Result.Message };
                    }
                }
                LineFound[index] = line1Result.Success;

                ptsByLine.Add(ptsByLine1);
                lineFitPoints.Add(lineFitPoints1);

                PointF[] ptsByLine2 = new PointF[2];
                PointF[] lineFitPoints2 = new PointF[0];

                // Switches index to the second line of the pair, so index - 1 below refers back to
                // the first line.
                index = i * 2 + 1;

                var line2Result = GraspLine(Image, index);
                if (line2Result.Data != null)
                {
                    ptsByLine2 = line2Result.Data.Line;
                    lineFitPoints2 = line2Result.Data.Points;

                    _outputRoiDatas.AddRange(lineFitPoints2.Select(point => new RenderPoint(point)
                    {
                        Radius = 2,
                        Color = Color.RoyalBlue,
                    }));
                }
                if (!line2Result.Success)
                {
                    if (!OkIfLineNotExist[index])
                    {
                        return new OperationResult() { Success = false, Message = line2Result.Message };
                    }
                }
                LineFound[index] = line2Result.Success;

                ptsByLine.Add(ptsByLine2);
                lineFitPoints.Add(lineFitPoints2);

                // A distance is computed only when both lines of the pair were found. Otherwise
                // the pair's output keeps whatever value it already held.
                if (LineFound[index - 1] && LineFound[index])
                {
                    float distancef = 0;

                    // Midpoints of the two grasped segments. For example, (0,0)-(10,0) gives
                    // (5,0), and (0,4)-(10,6) gives (5,5), so the centre distance is 5.
                    PointF centralPoint1 = new PointF((ptsByLine1[0].X + ptsByLine1[1].X) / 2, (ptsByLine1[0].Y + ptsByLine1[1].Y) / 2);
                    PointF centralPoint2 = new PointF((ptsByLine2[0].X + ptsByLine2[1].X) / 2, (ptsByLine2[0].Y + ptsByLine2[1].Y) / 2);
                    float distanceCentral = (float)DistanceUtility.GetDistance4Point2Point(centralPoint1, centralPoint2);


                    PointF pedal1 = new PointF();
                    float distancePedal1 = (float)DistanceUtility.GetDistanceAndPedal4Point2Line(centralPoint1, ptsByLine2[0], ptsByLine2[1], ref pedal1);

                    PointF pedal2 = new PointF();
                    float distancePedal2 = (float)DistanceUtility.GetDistanceAndPedal4Point2Line(centralPoint2, ptsByLine1[0], ptsByLine1[1], ref pedal2);

                    // All the cheap candidates are computed up front whatever the mode; the switch
                    // below only selects one of them.
                    float distanceAverage = (distancePedal1 + distancePedal2) / 2;

                    distancef = distanceCentral;

                    switch (distanceType)
                    {
                        case 0:
                            distancef = distanceCentral;
                            break;
                        case 1:
                            distancef = distancePedal1;
                            break;
                        case 2:
                            distancef = distancePedal2;
                            break;
                        case 3:
                            distancef = distanceAverage;
                            break;
                        case 4:
                            {
                                distancef = GetDistanceByReferenceLine(new PointF(ptsByLine1[0].X, ptsByLine1[0].Y), new PointF(ptsByLine1[1].X, ptsByLine1[1].Y), lineFitPoints2);
                            }
                            break;
                        case 5:
                            {
                                distancef = GetDistanceByReferenceLine(new PointF(ptsByLine2[0].X, ptsByLine2[0].Y), new PointF(ptsByLine2[1].X, ptsByLine2[1].Y), lineFitPoints1);
                            }
                            break;
                        case 6:
                            {
                                var distanceByRef1 = GetDistanceByReferenceLine(new PointF(ptsByLine1[0].X, ptsByLine1[0].Y), new PointF(ptsByLine1[1].X, ptsByLine1[1].Y), lineFitPoints2);

                                var distanceByRef2 = GetDistanceByReferenceLine(new PointF(ptsByLine2[0].X, ptsByLine2[0].Y), new PointF(ptsByLine2[1].X, ptsByLine2[1].Y), lineFitPoints1);

                                // Mode 6 averages the two reference-line results, one in each
                                // direction.
                                distancef = (distanceByRef1 + distanceByRef2) / 2;
                            }
                            break;
                        case 7:
                            {
                                // Mode 7 uses only the X offset of the midpoints; in the example
                                // above, (5,0) and (5,5) give 0. Mode 8 uses the Y offset, giving
                                // 5.
                                distancef = Math.Abs(centralPoint1.X - centralPoint2.X);
                            }
                            break;
                        case 8:
                            {
                                distancef = Math.Abs(centralPoint1.Y - centralPoint2.Y);
                            }
                            break;
                    }

                    _outputRoiDatas.Add(new RenderLine(ptsByLine1[0], ptsByLine1[1]) { StrokeWidth = 2 });
                    _outputRoiDatas.Add(new RenderLine(ptsByLine2[0], ptsByLine2[1]) { StrokeWidth = 2 });

                    // Draws the segment that visualises the measurement. Modes 3–6 reuse a
                    // midpoint-to-foot segment rather than the fitted parallel line. Modes 7 and 8
                    // draw an axis-aligned leg between the midpoints.
                    switch (distanceType)
                    {
                        case 0:
                            _outputRoiDatas.Add(new RenderLine(centralPoint1, centralPoint2) { StrokeWidth = 2 });
                            break;
                        case 1:
                            _outputRoiDatas.Add(new RenderLine(centralPoint1, pedal1) { StrokeWidth = 2 });
                            break;
                        case 2:
                            _outputRoiDatas.Add(new RenderLine(centralPoint2, pedal2) { StrokeWidth = 2 });
                            break;
                        case 3:
                            _outputRoiDatas.Add(new RenderLine(centralPoint2, pedal2) { StrokeWidth = 2 });
                            break;
                        case 4:
                            _outputRoiDatas.Add(new RenderLine(centralPoint1, pedal1) { StrokeWidth = 2 });
                            break;
                        case 5:
                            _outputRoiDatas.Add(new RenderLine(centralPoint2, pedal2) { StrokeWidth = 2 });
                            break;
                        case 6:
                            _outputRoiDatas.Add(new RenderLine(centralPoint2, pedal2) { StrokeWidth = 2 });
                            break;
                        case 7:
                            _outputRoiDatas.Add(new RenderLine(centralPoint1, new PointF(centralPoint2.X, centralPoint1.Y)) { StrokeWidth = 2 });
                            break;
                        case 8:
                            _outputRoiDatas.Add(new RenderLine(centralPoint1, new PointF(centralPoint1.X, centralPoint2.Y)) { StrokeWidth = 2 });
                            break;
                    }    

                    // Rounds to the application-wide decimal setting before storing. For example,
                    // with 2 places, 4.567 becomes 4.57.
                    distancef = (float)Math.Round(distancef, AppSetting.Instance.DecimalPlaceNumber);

                    // Output codes are one-based per pair, so pair index 0 writes Distance1.
                    OutputProperties[string.Format("Distance{0}", i + 1)].Value = distancef;
                }
            }

            return new OperationResult() { Success = true };
        }

        /// <summary>
        /// Finds the line parallel to the reference that best fits the given points, then returns
        /// its distance from the reference startPoint. Each point is tried as an anchor, giving n
        /// candidates with n distances each.
        /// </summary>
        private float GetDistanceByReferenceLine(PointF startPoint, PointF endPoint, PointF[] points)
        {
            List<Tuple<double, PointF[]>> offsetLines = new List<Tuple<double, PointF[]>>();
            foreach (var point in points)
            {
                // Candidate line through this point, parallel to the start-end direction.
                PointF[] linePts = LineUtility.GetParallelLine(startPoint, endPoint, point);
                
                List<double> distList = new List<double>();
                foreach (PointF containPoint in points)
                {
                    distList.Add(DistanceUtility.GetDistance4Point2Line(containPoint, linePts[0], linePts[1]));
                }
                // Sorting ascending lets the loop below sum only the closest fraction of points,
                // so outliers do not count.
                distList.Sort();
                double distSum = 0;
                // The bound is Count * 0.9 compared as a double, so the count is effectively
                // rounded up. With 10 points the 9 smallest are summed; with 5 points i runs 0–4,
                // so all 5 are summed.
                for (int i = 0; i < (distList.Count * 0.9); i++)
                {
                    distSum += distList[i];
                }
                offsetLines.Add(new Tuple<double, PointF[]>(distSum, linePts));
            }
            double minValue = double.MaxValue;
            Tuple<double, PointF[]> minLine = null;
            foreach(var line in offsetLines)
            {
                // The strict less-than keeps the first candidate when scores tie.
                if(line.Item1 < minValue)
                {
                    minValue = line.Item1;
                    minLine = line;
                }
            }

            PointF start = minLine.Item2[0];
            PointF end = minLine.Item2[1];
            // Because the chosen line is parallel to the reference, this perpendicular distance
            // from startPoint is the offset between the two lines.
            return (float)DistanceUtility.GetDistance4Point2Line(startPoint, start, end);
        }
    }
}
