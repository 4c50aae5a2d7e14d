/*
 * Finds the tip of each of two grasped curves and reports the horizontal and vertical distances
 * between the two tips, plus the tip coordinates. The static constructor builds the input list
 * once. It takes the smart-ROI property sets of the two GraspLineRoi canvas tools and adds two
 * bulge-direction enums. DoRun grasps ROI index 0 and then index 1, drawing every grasped point
 * and returning early if either grasp fails. It then orders the two curves by ROI centre and scans
 * each point set for the extreme point in its configured direction. The two tips are drawn as
 * green markers joined by an L-shaped pair of lines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// 求两弧线顶点之间的XY距离
    /// </summary>
    [JsonSerializeFlag("1e5b3b77-0d7c-40b7-a883-293137defd2f")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4CurveTips", "两弧线顶点间距离", null, 999,isObsolete:true)]
    public class Distance4CurveTips : AbstractAlgorithmCanvasTool
    {
        #region Params And Properties

        /// <summary>
        /// Assigned only in the static constructor, and shared by every instance of the tool.
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// The output set is fixed. DistanceH and DistanceV are physical-length outputs usable as
        /// judge conditions. X1..Y2 carry the tip coordinates chosen in DoRun.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {
            new PhysicalLengthUnitOutputProperty()
            {
                Code = "DistanceH",
                Name = "水平距离",
                Description = "两弧线顶点间水平距离",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true,
            },
            new PhysicalLengthUnitOutputProperty()
            {
                Code = "DistanceV",
                Name = "垂直距离",
                Description = "两弧线顶点间垂直距离",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true,
            },
            new OutputProperty()
            {
                Code = "X1",
                Name = "顶点坐标1 X",
                Description = "顶点坐标1 X",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = "Y1",
                Name = "顶点坐标1 Y",
                Description = "顶点坐标1 Y",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = "X2",
                Name = "顶点坐标2 X",
                Description = "顶点坐标2 X",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = "Y2",
                Name = "顶点坐标2 Y",
                Description = "顶点坐标2 Y",
                ValueType = PropertyValueType.Number,
            }
        };

        /// <summary>
        /// Flattens the property arrays of the two ROIs into one sequence, then merges in the two
        /// direction enums. Union drops any entries that InputProperty equality treats as
        /// duplicates.
        /// </summary>
        static Distance4CurveTips()
        {
            InputList = new[]
                {
                    GetSmartRoiProperties<GraspLineRoi>(0,1),
                    GetSmartRoiProperties<GraspLineRoi>(1,2),
                }.SelectMany(array => array)
                .Union(
                    new[]
                    {
                        new InputProperty()
                        {
                            // Values are 0 left, 1 right, 2 up and 3 down. DoRun only tests <= 1,
                            // == 0 and == 2, so 1 and 3 simply fall into the else branch of their
                            // axis.
                            Code = "Curve1Direction",
                            Name = "弧线1凸起方向",
                            Description = "弧线1凸起部分方向",
                            ValueType=PropertyValueType.Enum,
                            EnumItems = new[]
                            {
                                new EnumItem()
                                {
                                    Name = "水平向左",
                                    Value = 0
                                },
                                new EnumItem()
                                {
                                    Name = "水平向右",
                                    Value = 1
                                },
                                new EnumItem()
                                {
                                    Name = "垂直向上",
                                    Value = 2
                                },
                                new EnumItem()
                                {
                                    Name = "垂直向下",
                                    Value = 3
                                }
                            },
                            DefaultValue = 1
                        },
                        new InputProperty()
                        {
                            Code = "Curve2Direction",
                            Name = "弧线2凸起方向",
                            Description = "弧线2凸起部分方向",
                            ValueType=PropertyValueType.Enum,
                            EnumItems = new[]
                            {
                                new EnumItem()
                                {
                                    Name = "水平向左",
                                    Value = 0
                                },
                                new EnumItem()
                                {
                                    Name = "水平向右",
                                    Value = 1
                                },
                                new EnumItem()
                                {
                                    Name = "垂直向上",
                                    Value = 2
                                },
                                new EnumItem()
                                {
                                    Name = "垂直向下",
                                    Value = 3
                                }
                            },
                            DefaultValue = 1
                        }
                    }).ToArray();
        }

        /// <summary>
        /// Returns the same static array to every instance.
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
        /// DoRun reads these two ROIs by position (CanvasTools[0] and [1]), so their order matters.
        /// Each instance gets new Guid strings for them.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "弧线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "弧线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };
        #endregion

        #region Methods
        /// <summary>
        /// Needs both grasps to succeed with at least one point each. It fills _outputRoiDatas and
        /// the six outputs before returning success.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // The pre-increment before the second grasp makes curve 2 use index 1.
            var index = 0;
            var result = GraspLine(Image, index);
            var points1 = new PointF[] { };
            // Grasped points are drawn before the success check. A failed grasp that still returns
            // points therefore shows them alongside the error.
            if (result.Data != null)
            {
                points1 = result.Data.Points;
                _outputRoiDatas.AddRange(points1.Select(point =>
                    new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }

            // Curve 2 is never grasped if curve 1 fails.
            if (!result.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = result.Message
                };
            }

            var result1 = GraspLine(Image, ++index);
            var points2 = new PointF[] { };
            if (result1.Data != null)
            {
                points2 = result1.Data.Points;
                _outputRoiDatas.AddRange(points2.Select(point =>
                    new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }

            if (!result1.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = result1.Message
                };
            }

            PointF pointA, pointB;
            // Only Curve1Direction picks the axis: 0 or 1 compares by X, any other value compares
            // by Y. Curve2Direction only chooses min or max within that axis. For example, Curve1
            // = 1 with Curve2 = 2 gives the X branch, and because 2 is not 0, curve 2 takes its
            // largest X.
            if (InputProperties["Curve1Direction"].Value.ParseInt() <= 1)
            {
                var firstPoints = points1;
                var secondPoints = points2;
                var direction1 = InputProperties["Curve1Direction"].Value.ParseInt();
                var direction2 = InputProperties["Curve2Direction"].Value.ParseInt();
                // Orders the curves left to right by ROI centre X, so pointA always comes from the
                // left ROI. The directions swap with the point sets so each stays with its own
                // curve. Example: centres at X 300 (ROI 0) and X 100 (ROI 1) make points2 and
                // Curve2Direction the first pair.
                if (CanvasTools[0].AutoRoiData.CenterX > CanvasTools[1].AutoRoiData.CenterX)
                {
                    firstPoints = points2;
                    secondPoints = points1;
                    direction1 = InputProperties["Curve2Direction"].Value.ParseInt();
                    direction2 = InputProperties["Curve1Direction"].Value.ParseInt();
                }
                // Index 0 seeds the search, so this step requires a non-empty point set.
                pointA = firstPoints[0];
                // Direction 0 (bulge left) keeps the smallest X; every other value keeps the
                // largest X. The strict comparison keeps the earliest point of a tie. Example:
                // (10,5), (8,7), (8,9) with direction 0 gives (8,7).
                if (direction1 == 0)
                {
                    foreach (PointF p in firstPoints)
                    {
                        if (p.X < pointA.X)
                            pointA = p;
                    }
                }
                else
                {
                    foreach (PointF p in firstPoints)
                    {
                        if (p.X > pointA.X)
                            pointA = p;
                    }
                }

                // Same scan as for pointA, applied to the right-hand curve with its own direction.
                pointB = secondPoints[0];
                if (direction2 == 0)
                {
                    foreach (PointF p in secondPoints)
                    {
                        if (p.X < pointB.X)
                            pointB = p;
                    }
                }
                else
                {
                    foreach (PointF p in secondPoints)
                    {
                        if (p.X > pointB.X)
                            pointB = p;
                    }
                }
            }
            else
            {
                var firstPoints = points1;
                var secondPoints = points2;
                var direction1 = InputProperties["Curve1Direction"].Value.ParseInt();
                var direction2 = InputProperties["Curve2Direction"].Value.ParseInt();
                // In the Y branch the curves are ordered by ROI centre Y, so pointA comes from the
                // ROI with the smaller centre Y.
                if (CanvasTools[0].AutoRoiData.CenterY > CanvasTools[1].AutoRoiData.CenterY)
                {
                    firstPoints = points2;
                    secondPoints = points1;
                    direction1 = InputProperties["Curve2Direction"].Value.ParseInt();
                    direction2 = InputProperties["Curve1Direction"].Value.ParseInt();
                }
                pointA = firstPoints[0];
                // Direction 2 (bulge up) keeps the smallest Y; any other value, normally 3, keeps
                // the largest Y. Ties keep the earliest point.
                if (direction1 == 2)
                {
                    foreach (PointF p in firstPoints)
                    {
                        if (p.Y < pointA.Y)
                            pointA = p;
                    }
                }
                else
                {
                    foreach (PointF p in firstPoints)
                    {
                        if (p.Y > pointA.Y)
                            pointA = p;
                    }
                }

                // Same scan as for pointA, applied to the second curve with its own direction.
                pointB = secondPoints[0];
                if (direction2 == 2)
                {
                    foreach (PointF p in secondPoints)
                    {
                        if (p.Y < pointB.Y)
                            pointB = p;
                    }
                }
                else
                {
                    foreach (PointF p in secondPoints)
                    {
                        if (p.Y > pointB.Y)
                            pointB = p;
                    }
                }
            }

            // The tips are drawn larger and in green, over the small blue grasp points added
            // earlier.
            _outputRoiDatas.Add(new RenderPoint(pointA) { Radius = 4, Color = Color.Green, StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(pointB) { Radius = 4, Color = Color.Green, StrokeWidth = 2 });
            // The corner point takes A's X and B's Y. A to C is therefore vertical and C to B
            // horizontal, drawing the two measured legs. Example: A (10,20) and B (50,80) give C
            // (10,80), DistanceH 40 and DistanceV 60.
            var pointC = new PointF(pointA.X, pointB.Y);
            _outputRoiDatas.Add(new RenderLine(pointA, pointC) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(pointC, pointB) { StrokeWidth = 2 });
            // Distances are absolute, so their order does not matter. X1/Y1 belong to the left or
            // upper ROI, which is not necessarily curve 1.
            OutputProperties["DistanceH"].Value = Math.Abs(pointB.X - pointA.X);
            OutputProperties["DistanceV"].Value = Math.Abs(pointB.Y - pointA.Y);
            OutputProperties["X1"].Value = pointA.X;
            OutputProperties["Y1"].Value = pointA.Y;
            OutputProperties["X2"].Value = pointB.X;
            OutputProperties["Y2"].Value = pointB.Y;
            return new OperationResult()
            {
                Success = true
            };
        }
        #endregion

    }
}
