/*
 * Measures two distances, one for each pair of grasped lines, and reports each as a judged output.
 * The constructor registers four line-grasping canvas tools and a rotatable search rectangle. The
 * static constructor builds the input list shared by all instances: the distance method, per-line
 * "OK if missing" flags and per-line ROI settings. It also builds the two distance outputs. DoRun
 * grasps lines in the pairs (0,1) and (2,3), fails the run when a required line is missing, and
 * otherwise computes, draws and rounds each pair's distance. GetDistanceByReferenceLine supplies
 * the parallel-fit methods 4 to 6.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib.Settings;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("b8041530-2d4c-4fb0-8879-174a734c52d7")]
    [AlgorithmTool("GeometricMeasurementDistance",
        nameof(Distance4Line2Line2),
        "2对直线距离",
        "检测2对直线之间的距离是否都在上下限内", 999, true)]
    public class Distance4Line2Line2 : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Filled by the constructor with the four line tools first and the search rectangle last,
        /// so the rectangle sits at index 2 * LinesPairs = 4.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>();

        public Distance4Line2Line2()
        {
            // Runs 2 * LinesPairs = 4 times, creating tools named 线1 to 线4; consecutive tools
            // (1,2) and (3,4) form the measured pairs.
            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                CanvasTools.Add(new CanvasToolInfo
                {
                    CanvasToolType = CanvasToolType.SetLine,
                    RoiData = new GraspLineRoi
                    {
                        DisplayName = $"线{i + 1}"
                    }
                });
            }

            // Appended after all line tools so the line tools keep indices 0 to 3; the rectangle
            // may be rotated.
            CanvasTools.Add(new CanvasToolInfo
            {
                Name = "搜索区域",
                CanvasToolType = CanvasToolType.PositiveRectAfterTune,
                RoiData = new SetRectRoi()
                {
                    DisplayName = "搜索区域"
                },
                RoiMode = CanvasToolMode.AllowRotations
            });
        }

        /// <summary>
        /// Built once in the static constructor and returned unchanged by GetInputProperties for
        /// every instance.
        /// </summary>
        private static readonly InputProperty[] InputList;
        /// <summary>
        /// Drives every loop in this class, so the number of line tools, OK flags, ROI property
        /// groups, outputs and measured pairs all change together with it.
        /// </summary>
        private static readonly int LinesPairs = 2;

        static Distance4Line2Line2()
        {
            // Each group is an array so that groups of different sizes can be flattened into one
            // list at the end; the enum values 0 to 8 are the case labels in DoRun, and 1 is the
            // default.
            var properties = new List<InputProperty[]>()
            {
                new []
                {
                    new InputProperty
                    {
                        Code = "DistanceType",
                        Name = "计算方式",
                        Description = "两条线段距离的计算方式",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new EnumItem[]
                        {
                            new EnumItem{Name = "线段中心点距离", Value = 0},
                            new EnumItem{Name = "线1中点到线2的垂直距离", Value = 1},
                            new EnumItem{Name = "线2中点到线1的垂直距离", Value = 2},
                            new EnumItem{Name = "#2和#3的平均值", Value = 3},
                            new EnumItem{Name = "以线1为基准，线2拟合平行线计算距离", Value = 4},
                            new EnumItem{Name = "以线2为基准，线1拟合平行线计算距离", Value = 5},
                            new EnumItem{Name = "#5和#6的平均值", Value = 6},
                            new EnumItem{Name = "线段中心点水平距离", Value = 7},
                            new EnumItem{Name = "线段中心点垂直距离", Value = 8},
                        },
                        DefaultValue = 1,
                    },
                },
            };
            for (int i = 0; i < 2 * LinesPairs; i++)
                properties.Add(new[]
                {
                    new InputProperty()
                    {
                        // Produces OkIfLine1NotExist to OkIfLine4NotExist; DoRun reads them back
                        // with the same string pattern, so both patterns must stay identical.
                        Code = $"OkIfLine{i + 1}NotExist",
                        Name = $"线{i + 1}不存在结果OK",
                        Description = $"如果线{i+1}没有抓到算法结果是OK",
                        ValueType = PropertyValueType.Boolean,
                        DefaultValue = false,
                    }
                });

            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                // Adds one group of ROI settings per line, with the line index and its 1-based
                // number passed in.
                properties.Add(GetSmartRoiProperties<GraspLineRoi>(i, i + 1));
            }

            // Flattens the groups in order: method first, then the four flags, then the ROI
            // settings.
            InputList = properties.SelectMany(array => array).ToArray();

            var outputs = new List<OutputProperty[]>();
            for (int i = 0; i < LinesPairs; i++)
                outputs.Add(new[]
                {
                    new PhysicalLengthUnitOutputProperty
                    {
                        // Produces Distance1 and Distance2; DoRun writes them with "Distance" + (i
                        // + 1), so the pair index and the code must match.
                        Code = "Distance" + (i + 1),
                        Name = "距离" + (i + 1),
                        Description = $"直线对{i + 1}的距离",
                        ValueType = PropertyValueType.Double,
                        IsJudgeCondition = true,
                    },
                });
            // Static field initializers run before the static constructor body, so OutputList
            // already holds the empty array here and is then replaced by the distance outputs.
            OutputList = outputs.SelectMany(array => array).Union(OutputList).ToArray();
        }

        static readonly OutputProperty[] OutputList = Array.Empty<OutputProperty>();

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
            // Selects which of the nine distance methods below is used for every pair in this run.
            var type = SystemExtension.ParseInt(InputProperties["DistanceType"].Value, 0);
            // Both lists are indexed by line number 0 to 3. lineExists starts false for every line
            // and is set once each line has been grasped.
            var okIfLinesNotExists = new List<bool>();
            var lineExists = new List<bool>();
            for (int i = 0; i < 2 * LinesPairs; i++)
            {
                okIfLinesNotExists.Add(SystemExtension.ParseBool(InputProperties[$"OkIfLine{i + 1}NotExist"].Value));
                lineExists.Add(false);
            }

            var allLinePointPairs = new List<PointF[]>();
            var allLinePoints = new List<PointF[]>();

            for (int i = 0; i < LinesPairs; i++)
            {
                #region Line1

                int lineIndex1 = i * 2;
                PointF[] line1 = new PointF[2];
                PointF[] line1Points = Array.Empty<PointF>();
                {
                    var result1 = GraspLine(Image, lineIndex1);
                    // Data is checked separately from Success, so points found by a failed grasp
                    // are still drawn before the run returns.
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

                    // A missing line that is not allowed to be missing ends the whole run with the
                    // grasp message; an output written for an earlier pair keeps its value.
                    if (!result1.Success && !okIfLinesNotExists[lineIndex1])
                        return new OperationResult()
                        {
                            Success = false,
                            Message = result1.Message,
                        };

                    // When a missing line is allowed, it is marked absent here so that the pair is
                    // skipped, and the run continues.
                    lineExists[lineIndex1] = result1.Success;
                }

                allLinePointPairs.Add(line1);
                allLinePoints.Add(line1Points);

                #endregion

                #region Line2

                PointF[] line2 = new PointF[2];
                PointF[] line2Points = Array.Empty<PointF>();
                // lineIndex1 is reused for the second line, so lineIndex1 - 1 in the check below
                // refers back to the first line of the pair.
                lineIndex1 = i * 2 + 1;
                {
                    var result1 = GraspLine(Image, lineIndex1);
                    if (result1.Data != null)
                    {
                        line2 = result1.Data.Line;
                        line2Points = result1.Data.Points;
                        _outputRoiDatas.AddRange(line2Points.Select(point => new RenderPoint(point)
                        {
                            Radius = 2,
                            Color = Color.RoyalBlue
                        }));
                    }

                    if (!result1.Success && !okIfLinesNotExists[lineIndex1])
                        return new OperationResult()
                        {
                            Success = false,
                            Message = result1.Message,
                        };
                    lineExists[lineIndex1] = result1.Success;
                }

                allLinePointPairs.Add(line2);
                allLinePoints.Add(line2Points);

                #endregion

                // Computes only when both lines exist; otherwise this pair's Distance output is
                // left untouched and the run still returns success.
                if (lineExists[lineIndex1 - 1] && lineExists[lineIndex1])
                {
                    float distance = 0;

                    // Midpoint of the grasped segment; for example, endpoints (0,0) and (20,10)
                    // give (10,5).
                    PointF referencePointFromLine1 = new PointF((line1[0].X + line1[1].X) / 2, (line1[0].Y + line1[1].Y) / 2);
                    PointF referencePointFromLine2 = new PointF((line2[0].X + line2[1].X) / 2, (line2[0].Y + line2[1].Y) / 2);
                    float distanceByCenterPoint = (float)DistanceUtility.GetDistance4Point2Point(referencePointFromLine1, referencePointFromLine2);
                    var pedal = new PointF();
                    float distanceFromLine1ToLine2 = (float)DistanceUtility.GetDistanceAndPedal4Point2Line(referencePointFromLine1, line2[0], line2[1], ref pedal);
                    var pedal1 = new PointF();
                    float distanceFromLine2ToLine1 = (float)DistanceUtility.GetDistanceAndPedal4Point2Line(referencePointFromLine2, line1[0], line1[1], ref pedal1);
                    float distance23 = (distanceFromLine1ToLine2 + distanceFromLine2ToLine1) / 2;
                    // Preset so that a type value outside 0 to 8 falls back to the midpoint
                    // distance. Such a value also draws no connector, because the drawing switch
                    // has no default.
                    distance = distanceByCenterPoint;
                    switch (type)
                    {
                        case 0:
                            distance = distanceByCenterPoint;
                            break;
                        case 1:
                            distance = distanceFromLine1ToLine2;
                            break;
                        case 2:
                            distance = distanceFromLine2ToLine1;
                            break;
                        case 3:
                            distance = distance23;
                            break;
                        case 4:
                            distance = GetDistanceByReferenceLine(new PointF(line1[0].X, line1[0].Y),
                                new PointF(line1[1].X, line1[1].Y),
                                line2Points);
                            break;
                        case 5:
                            distance = GetDistanceByReferenceLine(new PointF(line2[0].X, line2[0].Y),
                                new PointF(line2[1].X, line2[1].Y),
                                line1Points);
                            break;
                        case 6:
                            {
                                float distance1 = GetDistanceByReferenceLine(new PointF(line1[0].X, line1[0].Y),
                                new PointF(line1[1].X, line1[1].Y),
                                line2Points);
                                float distance2 = GetDistanceByReferenceLine(new PointF(line2[0].X, line2[0].Y),
                                new PointF(line2[1].X, line2[1].Y),
                                line1Points);
                                // Averages the two reference-line results, so each line serves
                                // once as the reference.
                                distance = (distance1 + distance2) / 2;
                                break;
                            }
                        case 7:
                            // With midpoints (10,5) and (13,9): case 0 gives 5, case 7 gives |10 −
                            // 13| = 3 and case 8 gives |5 − 9| = 4.
                            distance = Math.Abs(referencePointFromLine1.X - referencePointFromLine2.X);
                            break;
                        case 8:
                            distance = Math.Abs(referencePointFromLine1.Y - referencePointFromLine2.Y);
                            break;
                    }

                    // Both grasped segments are drawn for every method before the method-specific
                    // connector is added.
                    _outputRoiDatas.Add(new RenderLine(line1[0], line1[1])
                    {
                        StrokeWidth = 2,
                    });
                    _outputRoiDatas.Add(new RenderLine(line2[0], line2[1])
                    {
                        StrokeWidth = 2,
                    });
                    // Each case draws one connector: midpoint to midpoint, midpoint to a pedal, or
                    // an axis-aligned segment for cases 7 and 8.
                    switch (type)
                    {
                        case 0:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine1, referencePointFromLine2)
                            {
                                StrokeWidth = 2,
                            });
                            break;
                        case 1:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine1, pedal)
                            {
                                StrokeWidth = 2,
                            });
                            break;
                        case 2:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine2, pedal1)
                            {
                                StrokeWidth = 2,
                            });
                            break;
                        case 3:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine2, pedal1)
                            {
                                StrokeWidth = 2,
                            });
                            break;
                        case 4:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine1, pedal)
                            {
                                StrokeWidth = 2,
                            });
                            break;
                        case 5:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine2, pedal1)
                            {
                                StrokeWidth = 2,
                            });
                            break;
                        case 6:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine2, pedal1)
                            {
                                StrokeWidth = 2,
                            });
                            break;
                        case 7:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine1, new PointF(referencePointFromLine2.X, referencePointFromLine1.Y))
                            {
                                StrokeWidth = 2,
                            });
                            break;
                        case 8:
                            _outputRoiDatas.Add(new RenderLine(referencePointFromLine1, new PointF(referencePointFromLine1.X, referencePointFromLine2.Y))
                            {
                                StrokeWidth = 2,
                            });
                            break;
                    }
                    // Rounded to the application-wide decimal setting just before it is stored, so
                    // every method above works with full precision.
                    distance = (float)Math.Round(distance, AppSetting.Instance.DecimalPlaceNumber);
                    OutputProperties["Distance" + (i + 1)].Value = distance;
                }
            }

            // Reached only when every line either was found or was allowed to be missing.
            return new OperationResult()
            {
                Success = true,
            };
        }
        /// <summary>
        /// Returns the distance from startPoint to the line that is parallel to startPoint–endPoint
        /// and fits points best. Each point is tried as the anchor of a candidate parallel line.
        /// The anchor whose summed distances to all points (largest tenth trimmed) is smallest
        /// wins. The work grows with the square of the point count.
        /// </summary>
        float GetDistanceByReferenceLine(PointF startPoint, PointF endPoint, PointF[] points)
        {
            List<Tuple<double, PointF[]>> distanceParallelLineList = new List<Tuple<double, PointF[]>>();
            foreach (var pt in points)
            {
                // Candidate line through pt with the reference line's direction; its two returned
                // points are used as the line's endpoints below.
                PointF[] linePoints = LineUtility.GetParallelLine(startPoint, endPoint, pt);
                List<double> distanceList = new List<double>();
                foreach (var par in points)
                {
                    distanceList.Add(DistanceUtility.GetDistance4Point2Line(par, linePoints[0], linePoints[1]));
                }
                // Sorted ascending so that the loop below sums the smallest distances and leaves
                // out the largest ones.
                distanceList.Sort();
                double totalDistance = 0;
                // Sums the first ceil(0.9 × n) distances: 10 points sum 9 values (i < 9), and 11
                // points sum 10 values (i < 9.9).
                for (int i = 0; i < distanceList.Count * 0.9; i++)
                {
                    totalDistance += distanceList[i];
                }
                distanceParallelLineList.Add(new Tuple<double, PointF[]>(totalDistance, linePoints));
            }
            double minDistance = double.MaxValue;
            Tuple<double, PointF[]> minDistanceLine = null;
            foreach (var distanceParallelLine in distanceParallelLineList)
            {
                // The strict comparison keeps the first candidate when two sums tie.
                if (distanceParallelLine.Item1 < minDistance)
                {
                    minDistance = distanceParallelLine.Item1;
                    minDistanceLine = distanceParallelLine;
                }
            }

            PointF pointNewFromLine1 = minDistanceLine.Item2[0];
            PointF pointNewFromLine2 = minDistanceLine.Item2[1];
            // The result is the distance from the reference line's start point to the best
            // parallel line. Because the lines are parallel, this equals the gap between them.
            return (float)DistanceUtility.GetDistance4Point2Line(startPoint,
                            pointNewFromLine1,
                            pointNewFromLine2);
        }
    }
}
