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
        readonly static InputProperty[] InputList;

        /// <summary>
        /// Static setup runs once per type; every instance shares these input and output property
        /// arrays, so changing one at run time changes it for all tools of this kind.
        /// </summary>
        static Distance4QuadrangleCenters()
        {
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
            // Eight line-grasp regions: indices 0 to 3 give the four edges of the first quadrangle
            // and 4 to 7 those of the second. DoRun relies on this split through GraspLine(Image,
            // i) and GraspLine(Image, 4 + i).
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

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }
        readonly static OutputProperty[] OutputList;
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        public override List<CanvasToolInfo> CanvasTools
        {
            get; set;
        } = Enumerable.Range(1, 8)
            .Select(i => new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine }).ToList();
        /// <summary>
        /// Returns failure at the first edge whose grasp fails, so any outputs and overlays already
        /// added in this run stay as they are and the distance outputs are not set.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // 定义两个点的坐标
            PointF point1;
            PointF point2;
            // lthing1 holds each edge's two-point line in grasp order; lthing2 only collects the
            // fitted points and is not read afterwards.
            List<PointF[]> lthing1 = new List<PointF[]>();
            List<PointF[]> lthing2 = new List<PointF[]>();
            #region 交合点1
            PointF thing11 = new PointF();
            PointF thing12 = new PointF();
            PointF thing13 = new PointF();
            PointF thing14 = new PointF();
            PointF thing15 = new PointF();
            // The edges must be grasped in order around the quadrangle, because the corners below
            // are taken from neighbouring pairs (0-1, 1-2, 2-3, 3-0). Out-of-order edges would
            // pair opposite sides, which may be parallel or cross far outside the shape.
            for (int i = 0; i < 4; i++)
            {
                PointF[] lineResult = new PointF[2];
                PointF[] pointsResult = new PointF[0];
                var graspResult = GraspLine(Image, i);
                // Fitted points are drawn even when the grasp fails, as long as data came back, so
                // a failed edge can still be inspected.
                if (graspResult.Data is not null)
                {
                    lineResult = graspResult.Data.Line;
                    pointsResult = graspResult.Data.Points;
                    _outputRoiDatas.AddRange(pointsResult.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
                }
                if (!graspResult.Success)
                {
                    return new OperationResult { Success = false, Message = graspResult.Message };
                }
                // Read again after the success check because a successful result is expected to
                // carry Data; reached only when Success is true.
                lineResult = graspResult.Data.Line;
                pointsResult = graspResult.Data.Points;

                lthing1.Add(lineResult);
                lthing2.Add(pointsResult);
            }
            // Corners are the crossings of neighbouring edges: thing11 = edges 0∩1, thing12 = 1∩2,
            // thing13 = 2∩3, thing14 = 3∩0. Each result goes through ref into a point that starts
            // at (0,0), so if no crossing is found the corner may stay at the origin.
            PointUtility.GetIntersection4Lines(lthing1[0][0], lthing1[0][1], lthing1[1][0], lthing1[1][1], ref thing11);
            PointUtility.GetIntersection4Lines(lthing1[1][0], lthing1[1][1], lthing1[2][0], lthing1[2][1], ref thing12);
            PointUtility.GetIntersection4Lines(lthing1[2][0], lthing1[2][1], lthing1[3][0], lthing1[3][1], ref thing13);
            PointUtility.GetIntersection4Lines(lthing1[3][0], lthing1[3][1], lthing1[0][0], lthing1[0][1], ref thing14);
            // The centre is where the diagonals thing11–thing13 and thing12–thing14 cross. For a
            // square with corners (0,0), (10,0), (10,10), (0,10) this gives (5,5). For a
            // parallelogram it is the midpoint of both diagonals, but for a general quadrangle it
            // is not the average of the four corners.
            PointUtility.GetIntersection4Lines(thing11, thing13, thing12, thing14, ref thing15);
            OutputProperties["Intersection1_X"].Value = thing15.X;
            OutputProperties["Intersection1_Y"].Value = thing15.Y;
            point1 = thing15;
            _outputRoiDatas.Add(new RenderPoint(thing11));
            _outputRoiDatas.Add(new RenderPoint(thing12));
            _outputRoiDatas.Add(new RenderPoint(thing13));
            _outputRoiDatas.Add(new RenderPoint(thing14));
            _outputRoiDatas.Add(new RenderLine(thing11, thing12) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(thing12, thing13) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(thing13, thing14) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(thing14, thing11) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(thing15));
            _outputRoiDatas.Add(new RenderLine(thing11, thing13) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(thing12, thing14) { StrokeWidth = 2 });
            #endregion
            #region 交合点2
            List<PointF[]> lthingx1 = new List<PointF[]>();
            List<PointF[]> lthingx2 = new List<PointF[]>();
            PointF thingx11 = new PointF();
            PointF thingx12 = new PointF();
            PointF thingx13 = new PointF();
            PointF thingx14 = new PointF();
            PointF thingx15 = new PointF();

            // Same procedure as for the first quadrangle, using grasp regions 4 to 7.
            for (int i = 0; i < 4; i++)
            {
                PointF[] lineResult = new PointF[2];
                PointF[] pointsResult = new PointF[0];
                var graspResult = GraspLine(Image, 4 + i);
                if (graspResult.Data is not null)
                {
                    lineResult = graspResult.Data.Line;
                    pointsResult = graspResult.Data.Points;
                    _outputRoiDatas.AddRange(pointsResult.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
                }
                if (!graspResult.Success)
                {
                    return new OperationResult { Success = false, Message = graspResult.Message };
                }
                lineResult = graspResult.Data.Line;
                pointsResult = graspResult.Data.Points;

                lthingx1.Add(lineResult);
                lthingx2.Add(pointsResult);
            }
            PointUtility.GetIntersection4Lines(lthingx1[0][0], lthingx1[0][1], lthingx1[1][0], lthingx1[1][1], ref thingx11);
            PointUtility.GetIntersection4Lines(lthingx1[1][0], lthingx1[1][1], lthingx1[2][0], lthingx1[2][1], ref thingx12);
            PointUtility.GetIntersection4Lines(lthingx1[2][0], lthingx1[2][1], lthingx1[3][0], lthingx1[3][1], ref thingx13);
            PointUtility.GetIntersection4Lines(lthingx1[3][0], lthingx1[3][1], lthingx1[0][0], lthingx1[0][1], ref thingx14);
            PointUtility.GetIntersection4Lines(thingx11, thingx13, thingx12, thingx14, ref thingx15);
            OutputProperties["Intersection2_X"].Value = thingx15.X;
            OutputProperties["Intersection2_Y"].Value = thingx15.Y;
            point2= thingx15;
            _outputRoiDatas.Add(new RenderPoint(thingx11));
            _outputRoiDatas.Add(new RenderPoint(thingx12));
            _outputRoiDatas.Add(new RenderPoint(thingx13));
            _outputRoiDatas.Add(new RenderPoint(thingx14));
            _outputRoiDatas.Add(new RenderLine(thingx11, thingx12) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(thingx12, thingx13) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(thingx13, thingx14) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(thingx14, thingx11) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(thingx15));
            _outputRoiDatas.Add(new RenderLine(thingx11, thingx13) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(thingx12, thingx14) { StrokeWidth = 2 });
            #endregion
            // The distances are in the image coordinates of the two centres. With centres (5,5)
            // and (35,45): horizontal 30, vertical 40, straight 50. The horizontal and vertical
            // values are absolute, so they do not show which centre lies on which side.
            OutputProperties["Distance"].Value = DistanceUtility.GetDistance4Point2Point(point1, point2);
            OutputProperties["HorizontalDistance"].Value = Math.Abs(point1.X - point2.X);
            OutputProperties["VerticalDistance"].Value = Math.Abs(point1.Y - point2.Y);
            _outputRoiDatas.Add(new RenderLine(point1, point2) { StrokeWidth = 2 });
            return new OperationResult { Success = true };
        }
    }

}
