using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [AlgorithmTool("GeometricMeasurementLineAngle", "Angle4Lines", "两直线的夹角", "检测直线1和直线2的交叉角度。顺势针方向角度为正", 999, true)]
    [JsonSerializeFlag("a5fc3f59-4c4a-482b-b897-60a91ee88b92")]
    public class Angle4Lines : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and returned unchanged by GetInputProperties, so
        /// every instance shares the same array.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static Angle4Lines()
        {
            // DoRun looks up outputs by these Code strings, so a Code renamed here must be renamed
            // there too.
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    Code = "AngleBetweenEdges",
                    Name = "直线1到直线2的夹角",
                    Description = "直线1到直线2的夹角",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Intersection_X",
                    Name = "交点坐标X",
                    Description = "交点坐标X",
                    ValueType = PropertyValueType.Double
                },
                new OutputProperty
                {
                    Code = "Intersection_Y",
                    Name = "交点坐标Y",
                    Description = "交点坐标Y",
                    ValueType = PropertyValueType.Double
                }
            };
            InputList = new InputProperty[][]
            {
                GetSmartRoiProperties<GraspLineRoi>(0, 1),
                GetSmartRoiProperties<GraspLineRoi>(1, 2)
            }.SelectMany(array => array).ToArray();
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
        /// Two line ROIs, one per edge; each gets a new GUID string when the tool instance is
        /// created.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };
        protected override OperationResult DoRun(bool editMode = false)
        {
            var index = 0;
            var line0 = new PointF[2];
            var array0 = new PointF[] { };
            var result = GraspLine(Image, index);
            // Points are queued before the Success check, so a failed grasp still displays
            // whatever points it returned.
            if (result.Data != null)
            {
                line0 = result.Data.Line;
                array0 = result.Data.Points;
                _outputRoiDatas.AddRange(array0.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }
            if (!result.Success)
            {
                return new OperationResult { Success = false, Message = result.Message };
            }

            index = 1;
            var line1 = new PointF[2];
            var array1 = new PointF[] { };
            result = GraspLine(Image, index);
            if (result.Data != null)
            {
                line1 = result.Data.Line;
                array1 = result.Data.Points;
                _outputRoiDatas.AddRange(array1.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }
            if (!result.Success)
            {
                return new OperationResult { Success = false, Message = result.Message };
            }

            var l0p0 = new PointF(line0[0].X, line0[0].Y);
            var l0p1 = new PointF(line0[1].X, line0[1].Y);

            var l1p0 = new PointF(line1[0].X, line1[0].Y);
            var l1p1 = new PointF(line1[1].X, line1[1].Y);




            var p1 = line0[0];
            var p2 = line0[1];
            var p3 = line1[0];
            var p4 = line1[1];
            PointF intersectionPoint = default(PointF);

            // The crossing point of line p1-p2 and line p3-p4 comes back through the ref argument
            // and goes to the outputs before the angle is measured.
            PointUtility.GetIntersection4Lines(p1, p2, p3, p4, ref intersectionPoint);

            OutputProperties["Intersection_X"].Value = intersectionPoint.X;
            OutputProperties["Intersection_Y"].Value = intersectionPoint.Y;

            // Direction vectors run from each line's first endpoint to its second, so the sign of
            // the angle depends on the order in which the grasp returned the endpoints.
            var l0x = l0p1.X - l0p0.X;
            var l0y = l0p1.Y - l0p0.Y;
            var l1x = l1p1.X - l1p0.X;
            var l1y = l1p1.Y - l1p0.Y;

            var angle = (float)AngleUtility.GetAngle4Vector(l0x, l0y, l1x, l1y);
            // The output drops the sign, but the signed value stays in angle because it picks the
            // sector's start ray below.
            OutputProperties["AngleBetweenEdges"].Value = Math.Abs(angle);

            var distance1 = DistanceUtility.GetDistance4Point2Point(intersectionPoint, p1);
            var distance2 = DistanceUtility.GetDistance4Point2Point(intersectionPoint, p2);
            var distance3 = DistanceUtility.GetDistance4Point2Point(intersectionPoint, p3);
            var distance4 = DistanceUtility.GetDistance4Point2Point(intersectionPoint, p4);

            // Each ray is as long as the distance from the intersection to that line's farther
            // endpoint, so it spans the whole fitted segment when the intersection lies outside
            // it.
            var distance12 = distance1 > distance2 ? distance1 : distance2;
            var distance34 = distance3 > distance4 ? distance3 : distance4;

            var distance = distance1 < distance2 ? distance1 : distance2;

            var distanceP1P2 = DistanceUtility.GetDistance4Point2Point(p1, p2);
            var distanceP3P4 = DistanceUtility.GetDistance4Point2Point(p3, p4);

            var dxc0p1 = l0x / (distanceP1P2 * 1.0) * distance12;
            var dyc0p1 = l0y / (distanceP1P2 * 1.0) * distance12;
            var dxc0p2 = l1x / (distanceP3P4 * 1.0) * distance34;
            var dyc0p2 = l1y / (distanceP3P4 * 1.0) * distance34;

            var pointDraw0 = new PointF((float)(dxc0p1 + intersectionPoint.X), (float)(dyc0p1 + intersectionPoint.Y));
            var pointDraw1 = new PointF((float)(dxc0p2 + intersectionPoint.X), (float)(dyc0p2 + intersectionPoint.Y));


            _outputRoiDatas.Add(new RenderPoint(p1));
            _outputRoiDatas.Add(new RenderPoint(p2));
            _outputRoiDatas.Add(new RenderLine(p1, p2) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(p3));
            _outputRoiDatas.Add(new RenderPoint(p4));
            _outputRoiDatas.Add(new RenderLine(p3, p4) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(intersectionPoint));
            // The rays always point along p1-to-p2 and p3-to-p4 from the intersection, which is
            // not always toward the fitted segments.
            _outputRoiDatas.Add(new RenderLine(intersectionPoint, pointDraw0) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(intersectionPoint, pointDraw1) { StrokeWidth = 2 });


            float startAngle, endAngle;

            if (angle > 0)
            {
                startAngle = (float)(Math.Atan2(pointDraw0.Y - intersectionPoint.Y, pointDraw0.X - intersectionPoint.X) * 180 / Math.PI);
                endAngle = startAngle + angle;
            }
            else
            {
                startAngle = (float)(Math.Atan2(pointDraw1.Y - intersectionPoint.Y, pointDraw1.X - intersectionPoint.X) * 180 / Math.PI);
                endAngle = startAngle - angle;
            }

            // The radius is truncated to an int, so a nearer-endpoint distance under 1 gives 0 in
            // every size argument of the sector.
            var intdis = (int)distance;
            _outputRoiDatas.Add(new RenderSector(intersectionPoint, intdis * 2, intdis * 2, startAngle, endAngle, intdis, intdis));

            return new OperationResult() { Success = true };
        }
    }
}
