/*
 * Grasps eight lines from the image, treats the first four as the sides of one quadrangle and the
 * last four as the sides of a second, and reports the straight, horizontal and vertical distance
 * between the two centres. Each quadrangle's corners are the crossings of neighbouring sides, and
 * its centre is the crossing of its diagonals. The static constructor builds the shared input and
 * output property tables once. CanvasTools supplies the eight line ROIs whose positions 0–7 match
 * the indices DoRun passes to GraspLine. Fitted points, corners, sides, diagonals and the joining
 * line are appended to _outputRoiDatas for display.
 */
using SysaLix.EVSCore;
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
    /// 两个四边形中心点之间的距离
    /// </summary>
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4QuadrangleCenters", "2四边形中心点距离", "检测2个由4条直线构成的四边形的中心点之间的距离", 999)]
    [JsonSerializeFlag("2c9f206f-996d-4452-9fd8-4af1a176a623")]
    public class Distance4QuadrangleCenters : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Shared by every instance: the flattened input properties of all eight line ROIs, in ROI
        /// order, filled once by the static constructor.
        /// </summary>
        readonly static InputProperty[] InputList;

        /// <summary>
        /// The Code strings below are the keys DoRun uses with OutputProperties[...], so a renamed
        /// Code must be renamed there too.
        /// </summary>
        static Distance4QuadrangleCenters()
        {
            // Only the three distances are physical-length outputs marked as judge conditions; the
            // four "Intersection" values hold the two quadrangle centres, not any corner.
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty()
                {
                    Code="Distance", Name="距离",Description="中心点之间的直线距离",
                    ValueType=PropertyValueType.Double,
                    IsJudgeCondition=true,
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code="HorizontalDistance", Name="水平距离",Description="中心点之间的水平距离",
                    ValueType=PropertyValueType.Double,
                    IsJudgeCondition=true,
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code="VerticalDistance", Name="垂直距离",Description="中心点之间的垂直距离",
                    ValueType=PropertyValueType.Double,
                    IsJudgeCondition=true,
                },
            new OutputProperty(){ Code = "Intersection1_X", Name = "中心点1坐标X" ,Description ="中心点1坐标X",ValueType=PropertyValueType.Double},
            new OutputProperty(){ Code = "Intersection1_Y", Name = "中心点1坐标Y",Description ="中心点1坐标Y" ,ValueType=PropertyValueType.Double},
            new OutputProperty(){ Code = "Intersection2_X", Name = "中心点2坐标X",Description ="中心点2坐标X" ,ValueType=PropertyValueType.Double},
            new OutputProperty(){ Code = "Intersection2_Y", Name = "中心点2坐标Y",Description ="中心点2坐标Y" ,ValueType=PropertyValueType.Double}
            };
            // One property group per line ROI, called with the index pairs (0,1) through (7,8);
            // SelectMany joins the eight arrays end to end so ROI 0's properties come first.
            var roiToolProperties = new[]
            {
            GetSmartRoiProperties<GraspLineRoi>(0,1),
            GetSmartRoiProperties<GraspLineRoi>(1,2),
            GetSmartRoiProperties<GraspLineRoi>(2,3),
            GetSmartRoiProperties<GraspLineRoi>(3,4),
            GetSmartRoiProperties<GraspLineRoi>(4,5),
            GetSmartRoiProperties<GraspLineRoi>(5,6),
            GetSmartRoiProperties<GraspLineRoi>(6,7),
            GetSmartRoiProperties<GraspLineRoi>(7,8)
        }.SelectMany(array => array);
            InputList = roiToolProperties.ToArray();

        }

        /// <summary>
        /// Returns the same static array on every call, so any change a caller makes to it is seen
        /// by all instances.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }
        readonly static OutputProperty[] OutputList;
        /// <summary>
        /// Likewise returns the one static array built in the static constructor.
        /// </summary>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Each instance starts with eight fresh GraspLine tools named 线1 to 线8, each with a new
        /// GUID. Tools 1–4 form the first quadrangle and 5–8 the second. Because corners come from
        /// sides with neighbouring indices (and the fourth with the first), each group must be
        /// drawn in order around its quadrangle; two opposite sides placed next to each other would
        /// be crossed as if they met at a corner.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools
        {
            get; set;
        } = Enumerable.Range(1, 8)
            .Select(i => new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine }).ToList();
        protected override OperationResult DoRun(bool editMode = false)
        {
            // 定义两个点的坐标
            PointF point1;
            PointF point2;
            // q1EdgeLines holds each edge's two-point line in grasp order; q1EdgePoints only collects the
            // fitted points and is not read afterwards.
            List<PointF[]> q1EdgeLines = new List<PointF[]>();
            List<PointF[]> q1EdgePoints = new List<PointF[]>();
            #region 交合点1
            PointF q1Corner1 = new PointF();
            PointF q1Corner2 = new PointF();
            PointF q1Corner3 = new PointF();
            PointF q1Corner4 = new PointF();
            PointF q1Center = new PointF();
            // Grasps ROIs 0–3 in order, so q1EdgeLines[k] is always the line of ROI k.
            for (int i = 0; i < 4; i++)
            {
                PointF[] lineResult = new PointF[2];
                PointF[] pointsResult = new PointF[0];
                var graspResult = GraspLine(Image, i);
                // Draws the fitted points before the success check, so points found by a failed
                // grasp are still shown when the run stops.
                if (graspResult.Data is not null)
                {
                    lineResult = graspResult.Data.Line;
                    pointsResult = graspResult.Data.Points;
                    _outputRoiDatas.AddRange(pointsResult.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
                }
                // The first failed side ends the whole run with that grasp's message; nothing
                // further is measured, and later outputs keep whatever values they already had.
                if (!graspResult.Success)
                {
                    return new OperationResult { Success = false, Message = graspResult.Message };
                }
                // Reads Data again without a null check, so a successful grasp must carry Data;
                // otherwise this throws instead of returning a failure.
                lineResult = graspResult.Data.Line;
                pointsResult = graspResult.Data.Points;

                q1EdgeLines.Add(lineResult);
                q1EdgePoints.Add(pointsResult);
            }
            // Corners are the crossings of neighbouring edges: q1Corner1 = edges 0∩1, q1Corner2 = 1∩2,
            // q1Corner3 = 2∩3, q1Corner4 = 3∩0. Each result goes through ref into a point that starts
            // at (0,0), so if no crossing is found the corner may stay at the origin.
            PointUtility.GetIntersection4Lines(q1EdgeLines[0][0], q1EdgeLines[0][1], q1EdgeLines[1][0], q1EdgeLines[1][1], ref q1Corner1);
            PointUtility.GetIntersection4Lines(q1EdgeLines[1][0], q1EdgeLines[1][1], q1EdgeLines[2][0], q1EdgeLines[2][1], ref q1Corner2);
            PointUtility.GetIntersection4Lines(q1EdgeLines[2][0], q1EdgeLines[2][1], q1EdgeLines[3][0], q1EdgeLines[3][1], ref q1Corner3);
            PointUtility.GetIntersection4Lines(q1EdgeLines[3][0], q1EdgeLines[3][1], q1EdgeLines[0][0], q1EdgeLines[0][1], ref q1Corner4);
            // The centre is where the diagonals q1Corner1–q1Corner3 and q1Corner2–q1Corner4 cross. For a
            // square with corners (0,0), (10,0), (10,10), (0,10) this gives (5,5). For a
            // parallelogram it is the midpoint of both diagonals, but for a general quadrangle it
            // is not the average of the four corners.
            PointUtility.GetIntersection4Lines(q1Corner1, q1Corner3, q1Corner2, q1Corner4, ref q1Center);
            // The first centre is written to the outputs before the second quadrangle is grasped,
            // so a failure in the second block leaves these values set.
            OutputProperties["Intersection1_X"].Value = q1Center.X;
            OutputProperties["Intersection1_Y"].Value = q1Center.Y;
            point1 = q1Center;
            // Draws the four corners, the outline joining them in corner order, the centre, and
            // the two diagonals that define the centre.
            _outputRoiDatas.Add(new RenderPoint(q1Corner1));
            _outputRoiDatas.Add(new RenderPoint(q1Corner2));
            _outputRoiDatas.Add(new RenderPoint(q1Corner3));
            _outputRoiDatas.Add(new RenderPoint(q1Corner4));
            _outputRoiDatas.Add(new RenderLine(q1Corner1, q1Corner2) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(q1Corner2, q1Corner3) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(q1Corner3, q1Corner4) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(q1Corner4, q1Corner1) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(q1Center));
            _outputRoiDatas.Add(new RenderLine(q1Corner1, q1Corner3) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(q1Corner2, q1Corner4) { StrokeWidth = 2 });
            #endregion
            #region 交合点2
            List<PointF[]> q2EdgeLines = new List<PointF[]>();
            List<PointF[]> q2EdgePoints = new List<PointF[]>();
            PointF q2Corner1 = new PointF();
            PointF q2Corner2 = new PointF();
            PointF q2Corner3 = new PointF();
            PointF q2Corner4 = new PointF();
            PointF q2Center = new PointF();

            // Same procedure as the first block, but offset by 4 so ROIs 4–7 give the second
            // quadrangle's sides.
            for (int i = 0; i < 4; i++)
            {
                PointF[] lineResult = new PointF[2];
                PointF[] pointsResult = new PointF[0];
                var graspResult = GraspLine(Image, 4 + i);
                // As above, fitted points are drawn even if this grasp then fails.
                if (graspResult.Data is not null)
                {
                    lineResult = graspResult.Data.Line;
                    pointsResult = graspResult.Data.Points;
                    _outputRoiDatas.AddRange(pointsResult.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
                }
                // A failure here returns after the first quadrangle's centre and drawings have
                // already been produced.
                if (!graspResult.Success)
                {
                    return new OperationResult { Success = false, Message = graspResult.Message };
                }
                lineResult = graspResult.Data.Line;
                pointsResult = graspResult.Data.Points;

                q2EdgeLines.Add(lineResult);
                q2EdgePoints.Add(pointsResult);
            }
            // Corners and centre are built exactly as for the first quadrangle: neighbouring sides
            // give the corners, and the diagonals 1–3 and 2–4 give the centre. A corner left at
            // the origin also moves the centre.
            PointUtility.GetIntersection4Lines(q2EdgeLines[0][0], q2EdgeLines[0][1], q2EdgeLines[1][0], q2EdgeLines[1][1], ref q2Corner1);
            PointUtility.GetIntersection4Lines(q2EdgeLines[1][0], q2EdgeLines[1][1], q2EdgeLines[2][0], q2EdgeLines[2][1], ref q2Corner2);
            PointUtility.GetIntersection4Lines(q2EdgeLines[2][0], q2EdgeLines[2][1], q2EdgeLines[3][0], q2EdgeLines[3][1], ref q2Corner3);
            PointUtility.GetIntersection4Lines(q2EdgeLines[3][0], q2EdgeLines[3][1], q2EdgeLines[0][0], q2EdgeLines[0][1], ref q2Corner4);
            PointUtility.GetIntersection4Lines(q2Corner1, q2Corner3, q2Corner2, q2Corner4, ref q2Center);
            // Second centre written to the outputs.
            OutputProperties["Intersection2_X"].Value = q2Center.X;
            OutputProperties["Intersection2_Y"].Value = q2Center.Y;
            point2= q2Center;
            // Same drawing order as the first quadrangle.
            _outputRoiDatas.Add(new RenderPoint(q2Corner1));
            _outputRoiDatas.Add(new RenderPoint(q2Corner2));
            _outputRoiDatas.Add(new RenderPoint(q2Corner3));
            _outputRoiDatas.Add(new RenderPoint(q2Corner4));
            _outputRoiDatas.Add(new RenderLine(q2Corner1, q2Corner2) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(q2Corner2, q2Corner3) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(q2Corner3, q2Corner4) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(q2Corner4, q2Corner1) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(q2Center));
            _outputRoiDatas.Add(new RenderLine(q2Corner1, q2Corner3) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(q2Corner2, q2Corner4) { StrokeWidth = 2 });
            #endregion
            // Euclidean distance between the centres in the same coordinates the grasped lines
            // use. For centres (5,5) and (8,9): distance 5, horizontal |5−8| = 3, vertical |5−9| =
            // 4.
            OutputProperties["Distance"].Value = DistanceUtility.GetDistance4Point2Point(point1, point2);
            // The absolute value makes the horizontal and vertical results independent of which
            // quadrangle lies left of or above the other.
            OutputProperties["HorizontalDistance"].Value = Math.Abs(point1.X - point2.X);
            OutputProperties["VerticalDistance"].Value = Math.Abs(point1.Y - point2.Y);
            // The line joining the two centres is drawn last, above everything else added during
            // the run.
            _outputRoiDatas.Add(new RenderLine(point1, point2) { StrokeWidth = 2 });
            return new OperationResult { Success = true };
        }
    }

}
