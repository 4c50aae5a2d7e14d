/*
 * Measures the distance from the center of a quadrangle, bounded by four grasped lines, to the
 * center of a grasped circle. DoRun grasps the lines in order, intersects neighbouring lines to
 * get four corners, and intersects the two diagonals to get the center. It then grasps the circle
 * and writes the distance, its horizontal and vertical parts, both centers and the radius into
 * OutputProperties. Render points and lines go into _outputRoiDatas along the way. A failed grasp
 * ends the run with that grasp's message, after any edge points it returned have been added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using SysaLix.PluginCore.Json;
using SysaLix.Geometry;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("f9a4d8bc-59a9-481a-9201-e8cfee1a404e")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4QuadrangleCenter2Circle", "四边形中心到圆心的距离", "检测由4条直线（线1-线4）构成的四边形的中心点到指定圆心的距离", 999, true)]
    public class Distance4QuadrangleCenter2Circle : AbstractAlgorithmCanvasTool
    {

        #region 数据模型

        /// <summary>
        /// Has no initializer because it is readonly and is assigned once, in the static
        /// constructor below.
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// Each Code is also the key DoRun uses on OutputProperties, so renaming one here means
        /// renaming it there. Only the three distance outputs are physical-length properties marked
        /// as judge conditions.
        /// </summary>
        private static readonly OutputProperty[] OutputList =
        {
            new PhysicalLengthUnitOutputProperty(){Code = "Distance", Name = "距离", Description = "距离",ValueType = PropertyValueType.Double,IsJudgeCondition = true},
            new PhysicalLengthUnitOutputProperty(){Code = "HorizontalDistance", Name = "水平距离", Description = "水平距离",ValueType = PropertyValueType.Double,IsJudgeCondition = true},
            new PhysicalLengthUnitOutputProperty(){Code = "VerticalDistance", Name = "垂直距离", Description = "垂直距离",ValueType = PropertyValueType.Double,IsJudgeCondition = true},

            new OutputProperty(){Code = "Intersection_X", Name = "中心点坐标X", Description = "中心点坐标X",ValueType = PropertyValueType.Double},
            new OutputProperty(){Code = "Intersection_Y", Name = "中心点坐标Y", Description = "中心点坐标Y",ValueType = PropertyValueType.Double},
            new OutputProperty(){Code = "CircleCenter_X", Name = "圆心坐标X", Description = "圆心坐标X",ValueType = PropertyValueType.Double},
            new OutputProperty(){Code = "CircleCenter_Y", Name = "圆心坐标Y", Description = "圆心坐标Y",ValueType = PropertyValueType.Double},
            new OutputProperty(){Code = "Radius", Name = "圆半径", Description = "圆半径",ValueType = PropertyValueType.Double},
        };

        static Distance4QuadrangleCenter2Circle()
        {
            // Builds one property array per grasp ROI, four lines and then the circle, and
            // flattens them into a single list in that order. The first argument runs 0 to 4,
            // matching the indices DoRun passes to GraspLine and GraspCircle.
            InputList = new InputProperty[][]
            {
                    GetSmartRoiProperties<GraspLineRoi>(0,1 ),
                    GetSmartRoiProperties<GraspLineRoi>(1,2),
                    GetSmartRoiProperties<GraspLineRoi>(2,3),
                    GetSmartRoiProperties<GraspLineRoi>(3,4),
                    GetSmartRoiProperties<GraspCircleRoi>(4,1)
            }
            .SelectMany(array => array).ToArray();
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
        /// Positions 0 to 3 are the lines and position 4 is the circle, the same indices DoRun
        /// grasps by.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线3" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线4" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
        };

        #endregion

        protected override OperationResult DoRun(bool editMode = false)
        {
            var result = new OperationResult();
            var lines = new List<PointF[]>();
            var contour = new List<PointF[]>();

            // The grasp order sets which lines are neighbours: line i meets line i+1, and the last
            // meets the first. The four lines must therefore be picked going around the
            // quadrangle, not across it.
            for (var index = 0; index < 4; index++)
            {
                var line = new PointF[2];
                var points = new PointF[0];

                var res = this.GraspLine(this.Image, index, editMode: editMode);
                // Data is checked before Success, so edge points from a grasp that failed are
                // still drawn.
                if (res.Data != null)
                {
                    line = res.Data.Line;
                    points = res.Data.Points;

                    _outputRoiDatas.AddRange(points.Select(point => new RenderPoint(point) { Radius = 2F ,Color = Color.RoyalBlue}));
                }

                if (!res.Success)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = res.Message
                    };
                }

                line = res.Data.Line;
                points = res.Data.Points;

                lines.Add(line);
                contour.Add(points);
            }

            var p1 = new PointF();
            PointUtility.GetIntersection4Lines(lines[0][0], lines[0][1], lines[1][0], lines[1][1], ref p1);

            var p2 = new PointF();
            PointUtility.GetIntersection4Lines(lines[1][0], lines[1][1], lines[2][0], lines[2][1], ref p2);

            var p3 = new PointF();
            PointUtility.GetIntersection4Lines(lines[2][0], lines[2][1], lines[3][0], lines[3][1], ref p3);

            var p4 = new PointF();
            PointUtility.GetIntersection4Lines(lines[3][0], lines[3][1], lines[0][0], lines[0][1], ref p4);

            var CenterPoint = new PointF();
            // The center is where diagonal p1–p3 crosses diagonal p2–p4. For corners (0,0),
            // (10,0), (10,10) and (0,10) this gives (5,5). For a general quadrangle it is the
            // diagonals' crossing, not the area centroid.
            PointUtility.GetIntersection4Lines(p1, p3, p2, p4, ref CenterPoint);

            OutputProperties["Intersection_X"].Value = CenterPoint.X;
            OutputProperties["Intersection_Y"].Value =CenterPoint.Y;

            var intersection = CenterPoint;

            // Draws the corners, the four edges, the center and the two diagonals that produced
            // it.
            _outputRoiDatas.Add(new RenderPoint(p1));
            _outputRoiDatas.Add(new RenderPoint(p2));
            _outputRoiDatas.Add(new RenderPoint(p3));
            _outputRoiDatas.Add(new RenderPoint(p4));

            _outputRoiDatas.Add(new RenderLine(p1, p2) { StrokeWidth = 2, });
            _outputRoiDatas.Add(new RenderLine(p2, p3) { StrokeWidth = 2, });
            _outputRoiDatas.Add(new RenderLine(p3, p4) { StrokeWidth = 2, });
            _outputRoiDatas.Add(new RenderLine(p4, p1) { StrokeWidth = 2, });

            _outputRoiDatas.Add(new RenderPoint(CenterPoint));
            _outputRoiDatas.Add(new RenderLine(p1, p3) { StrokeWidth = 2, });
            _outputRoiDatas.Add(new RenderLine(p2, p4) { StrokeWidth = 2, });


            #region  圆心相关数据

            var center = new PointF();
            var radius = 0.0F;
            var points1 = new PointF[0];

            // Index 4 is the circle ROI. Unlike the line grasps, this call always passes false
            // rather than the run's editMode.
            var res1 = this.GraspCircle(Image, 4, false);

            if (res1.Data != null)
            {
                center = res1.Data.Center;
                radius = res1.Data.Radius;
                points1 = res1.Data.Points;

                _outputRoiDatas.AddRange(points1.Select(point => new RenderPoint(point) { Radius = 2F, Color = Color.RoyalBlue }));
            }

            // The circle is grasped only after all four lines succeed, so a circle failure still
            // leaves the quadrangle drawing in place.
            if (!res1.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = res1.Message
                };
            }

            // Draws two right-angle legs that meet at (center.X, intersection.Y): a vertical leg
            // to the circle center and a horizontal leg to the quadrangle center. The line at the
            // end of DoRun adds the straight segment between the two centers.
            _outputRoiDatas.Add(new RenderLine(center, new PointF(center.X, intersection.Y)) { StrokeWidth = 2, });             
            _outputRoiDatas.Add(new RenderLine(intersection, new PointF(center.X, intersection.Y)) { StrokeWidth = 2, });

            OutputProperties["Distance"].Value = DistanceUtility.GetDistance4Point2Point(intersection, center);
            // For a quadrangle center at (5,5) and a circle center at (8,9), the horizontal
            // distance is |5−8| = 3 and the vertical distance is |5−9| = 4. Both are absolute, so
            // they carry no direction.
            OutputProperties["HorizontalDistance"].Value = Math.Abs(intersection.X - center.X);
            OutputProperties["VerticalDistance"].Value = Math.Abs(intersection.Y - center.Y);

            OutputProperties["CircleCenter_X"].Value = center.X;
            OutputProperties["CircleCenter_Y"].Value = center.Y;
            OutputProperties["Radius"].Value = radius;

            _outputRoiDatas.Add(new RenderPoint(center));
            
            _outputRoiDatas.Add(new RenderLine(intersection, center) { StrokeWidth = 2, });
            #endregion

            // Reached only after all five grasps have succeeded and every output has been set.
            result.Success = true;
            return result;
        }
    }
}
