using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("ed2e2ac6-813d-4d7a-a445-95c03aa522bd")]
    [AlgorithmTool(ControlCode.GeometricMeasurementDistance, "Distance4QuadrangleCenter2Line", "四边形中心到线的距离", "检测由4条直线（线1-线4）构成的四边形的中心点到指定直线（线5）的距离",
        999,
        true
    )]
    public class Distance4QuadrangleCenter2Line : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Input properties for all five grasp-line regions, flattened into one array in region
        /// order.
        /// </summary>
        private static readonly InputProperty[] InputList;
        
        private static readonly OutputProperty[] OutputList;

        static Distance4QuadrangleCenter2Line()
        {
            // Distance is the only output marked as a judge condition, and it uses the
            // physical-length unit property type; the other outputs are plain doubles.
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty(){Code = "Distance", Name = "距离", Description = "距离", ValueType = PropertyValueType.Double, IsJudgeCondition = true},
                new OutputProperty(){Code = "Intersection_X", Name = "中心点坐标X", Description = "中心点坐标X", ValueType = PropertyValueType.Double},
                new OutputProperty(){Code = "Intersection_Y", Name = "中心点坐标Y", Description = "中心点坐标Y", ValueType = PropertyValueType.Double},
                new OutputProperty(){Code = "Pedal_X", Name = "垂足坐标X", Description = "四边形中心点到直线的垂足坐标X", ValueType = PropertyValueType.Double},
                new OutputProperty(){Code = "Pedal_Y", Name = "垂足坐标Y", Description = "四边形中心点到直线的垂足坐标Y", ValueType = PropertyValueType.Double}
            };

            // Each GetSmartRoiProperties call yields an array for one grasp-line region;
            // SelectMany concatenates the five arrays so inputs for region 0 come first and region
            // 4 last.
            InputList = new[] {
                GetSmartRoiProperties<GraspLineRoi>(0, 1),
                GetSmartRoiProperties<GraspLineRoi>(1, 2),
                GetSmartRoiProperties<GraspLineRoi>(2, 3),
                GetSmartRoiProperties<GraspLineRoi>(3, 4),
                GetSmartRoiProperties<GraspLineRoi>(4, 5)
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
        /// Creates five grasp-line tools with fresh ids: the first four are named 线1–线4 and the
        /// fifth 直线. DoRun grasps by index, so indices 0–3 must be the quadrangle sides and index 4
        /// the target line.
        /// </summary>
        public override System.Collections.Generic.List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 5)
            .Select(i => new CanvasToolInfo(new GraspLineRoi { DisplayName = i < 5 ? "线" + i : "直线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine }).ToList();

        protected override OperationResult DoRun(bool editMode = false)
        {
            var lines = new System.Collections.Generic.List<PointF[]>();
            var limeLines = new System.Collections.Generic.List<PointF[]>();
            // Sides must follow each other around the quadrangle, because corners come from
            // adjacent pairs 0–1, 1–2, 2–3 and 3–0.
            for (int i = 0; i < 4; i++)
            {
                var fourPoints = new PointF[2];
                var points = new PointF[] { };
                var result = GraspLine(Image, i, 0, false);
                // Sample points are drawn whenever data comes back, even before the success check,
                // so a failing grasp still shows what it found.
                if(result.Data != null)
                {
                    fourPoints = result.Data.Line;
                    points = result.Data.Points;
                    _outputRoiDatas.AddRange(points.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
                }
                

                // A failure on any side stops the run with that side's message; shapes already
                // added stay in _outputRoiDatas.
                if (!result.Success)
                {
                    return new OperationResult() { Success = false, Message = result.Message };
                }                
                lines.Add(fourPoints);
                limeLines.Add(points);
            }
            PointF I1;
            PointF I2;
            PointF I3;
            PointF I4;
            PointF O;
            PointUtility.GetIntersection4Lines(lines[0][0], lines[0][1], lines[1][0], lines[1][1], out I1);
            PointUtility.GetIntersection4Lines(lines[1][0], lines[1][1], lines[2][0], lines[2][1], out I2);
            PointUtility.GetIntersection4Lines(lines[2][0], lines[2][1], lines[3][0], lines[3][1], out I3);
            PointUtility.GetIntersection4Lines(lines[3][0], lines[3][1], lines[0][0], lines[0][1], out I4);
            // The center is the crossing of diagonals I1–I3 and I2–I4, for example corners (0,0),
            // (10,0), (10,10) and (0,10) give O = (5,5).
            PointUtility.GetIntersection4Lines(I1, I3, I2, I4, out O);

            OutputProperties["Intersection_X"].Value = O.X;
            OutputProperties["Intersection_Y"].Value = O.Y;

            var targetPoint = O;
            _outputRoiDatas.Add(new RenderPoint(I1));
            _outputRoiDatas.Add(new RenderPoint(I2));
            _outputRoiDatas.Add(new RenderPoint(I3));
            _outputRoiDatas.Add(new RenderPoint(I4));
            _outputRoiDatas.Add(new RenderLine(I1, I2) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(I2, I3) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(I3, I4) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(I4, I1) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(O));
            _outputRoiDatas.Add(new RenderLine(I1, I3) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(I2, I4) { StrokeWidth = 2 });

            var endPages = new PointF[2];
            var endPagePoints = new PointF[] { };
            var endPagePedal = new PointF();
            // Index 4 is the fifth canvas tool, the target line, grasped only after the quadrangle
            // is complete.
            var endPageResult = GraspLine(Image, 4, 0, false);
            if(endPageResult.Data != null)
            {
                endPages = endPageResult.Data.Line;
                endPagePoints = endPageResult.Data.Points;
                _outputRoiDatas.AddRange(endPagePoints.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }            
            if (!endPageResult.Success)
            {
                return new OperationResult() { Success = false, Message = endPageResult.Message };
            }
            endPages = endPageResult.Data.Line;
            endPagePoints = endPageResult.Data.Points;
            _outputRoiDatas.Add(new RenderLine(endPages[0], endPages[1]) { StrokeWidth = 2 });
            // Measures from the center O to the line through the two grasped endpoints; the out
            // parameter receives the foot of the perpendicular, which is also written to the Pedal
            // outputs.
            OutputProperties["Distance"].Value = DistanceUtility.GetDistanceAndPedal4Point2Line(targetPoint, endPages[0], endPages[1], out endPagePedal);
            OutputProperties["Pedal_X"].Value = endPagePedal.X;
            OutputProperties["Pedal_Y"].Value = endPagePedal.Y;
            _outputRoiDatas.Add(new RenderPoint(endPagePedal));            
            // Drawing from the foot to both endpoints extends the displayed line through the foot,
            // even when it lies beyond the grasped segment.
            _outputRoiDatas.Add(new RenderLine(endPagePedal, endPages[0]) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(endPagePedal, endPages[1]) { StrokeWidth = 2 });
            // This segment shows the measured distance from the center to its foot.
            _outputRoiDatas.Add(new RenderLine(O, endPagePedal) { StrokeWidth = 2 });

            return new OperationResult() { Success = true };
        }
    }
}
