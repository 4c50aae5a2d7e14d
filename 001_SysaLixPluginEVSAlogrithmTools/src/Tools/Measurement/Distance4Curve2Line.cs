/*
 * Measures the perpendicular distances from points found by a first line grasp to the line found
 * by a second grasp, and reports the smallest and largest. DoRun runs both grasps in order and
 * draws each grasp's points. It stops with the grasp's message if either one fails. Otherwise it
 * scans every first-grasp point against the second grasp's two endpoints, keeps the nearest and
 * farthest point with their perpendicular feet, and writes them to the outputs declared in the
 * static constructor. It then adds the drawing segments.
 */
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
    // 欧氏距离-弧到直线
    [JsonSerializeFlag("b4a06b2d-8c30-48d7-ab12-945fe409ec3b")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Curve2Line", "弧到直线距离", "检测从弧到直线的最大，最小垂线长度", 999, true)]
    public class Distance4Curve2Line : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Static, so built once and shared by every instance; GetInputProperties and
        /// GetOutputProperties hand out these same array instances.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// Builds both property lists before first use. The Code strings here are the keys DoRun
        /// later uses to index OutputProperties, so renaming one on only one side breaks the write.
        /// </summary>
        static Distance4Curve2Line()
        {
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "MinDistance",
                    Name = "最小距离",
                    Description = "弧线上点到直线的最小距离",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "MaxDistance",
                    Name = "最大距离",
                    Description = "弧线上点到直线的最大距离",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                 new OutputProperty
                {
                    Code = "Curve_Point_1_X",
                    Name = "最小距离弧线点坐标 X",
                    Description = "最小距离弧线点坐标 X",
                    ValueType = PropertyValueType.Double,
                },
                    new OutputProperty
                {
                    Code = "Curve_Point_1_Y",
                    Name = "最小距离弧线点坐标 Y",
                    Description = "最小距离弧线点坐标 Y",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "Curve_Point_2_X",
                    Name = "最大距离弧线点坐标 X",
                    Description = "最大距离弧线点坐标 X",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "Curve_Point_2_Y",
                    Name = "最大距离弧线点坐标 Y",
                    Description = "最大距离弧线点坐标 Y",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "Pedal_1_X",
                    Name = "最小距离垂足坐标 X",
                    Description = "最小距离垂足坐标 X",
                    ValueType = PropertyValueType.Double,
                },
                  new OutputProperty
                {
                    Code = "Pedal_1_Y",
                    Name = "最小距离垂足坐标 Y",
                    Description = "最小距离垂足坐标 Y",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "Pedal_2_X",
                    Name = "最大距离垂足坐标 X",
                    Description = "最大距离垂足坐标 X",
                    ValueType = PropertyValueType.Double,
                },
                 new OutputProperty
                {
                    Code = "Pedal_2_Y",
                    Name = "最大距离垂足坐标 Y",
                    Description = "最大距离垂足坐标 Y",
                    ValueType = PropertyValueType.Double,
                },
                  new OutputProperty
                {
                    Code = "Line_Point_1_X",
                    Name = "直线起点坐标 X",
                    Description = "直线起点坐标 X",
                    ValueType = PropertyValueType.Double,
                },
                   new OutputProperty
                {
                    Code = "Line_Point_1_Y",
                    Name = "直线起点坐标 Y",
                    Description = "直线起点坐标 Y",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "Line_Point_2_X",
                    Name = "直线终点坐标 X",
                    Description = "直线终点坐标 X",
                    ValueType = PropertyValueType.Double,
                },
                  new OutputProperty
                {
                    Code = "Line_Point_2_Y",
                    Name = "直线终点坐标 Y",
                    Description = "直线终点坐标 Y",
                    ValueType = PropertyValueType.Double,
                },

            };

            // Each GetSmartRoiProperties call yields an array; SelectMany flattens the two arrays
            // into one input list, keeping the first call's properties ahead of the second's.
            InputList = new[]
            {
                GetSmartRoiProperties<GraspLineRoi>(0, 1),
                GetSmartRoiProperties<GraspLineRoi>(1, 2),
            }.SelectMany(array => array).ToArray();


        }

        /// <summary>
        /// Returns the shared static array itself, not a copy, so any change made through it is
        /// seen by all instances.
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
        /// The initializer runs per instance, so each tool gets its own list and fresh Guid strings
        /// for its two GraspLine canvas entries.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "弧线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "直线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        /// <summary>
        /// Returns failure as soon as either grasp fails; the distance scan runs only when both
        /// succeed.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {

            int index = 0;
            PointF[] points1 = Array.Empty<PointF>();
            // The grasp at index 0 supplies the sample points that are measured.
            var lineResult1 = GraspLine(Image, index, 0, false);

            // Data is checked apart from Success so that points from a grasp that returned data
            // but failed are still drawn before the early return.
            if (lineResult1.Data != null)
            {

                var graspLine1 = lineResult1.Data;
                points1 = graspLine1.Points;

                _outputRoiDatas.AddRange(points1.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }

            if (!lineResult1.Success)
            {
                return new OperationResult { Success = false, Message = lineResult1.Message };
            }

            // Sized to two so that rect2Point[0] and rect2Point[1] index validly until
            // graspLine2.Line replaces the array.
            PointF[] rect2Point = new PointF[2];
            PointF[] points2 = Array.Empty<PointF>();
            index = 1;
            // The grasp at index 1 supplies the line: its Line endpoints define the reference
            // line, and its Points are only drawn.
            var lineResult2 = GraspLine(Image, index, 0, false);
            if (lineResult2.Data != null)
            {

                var graspLine2 = lineResult2.Data;
                rect2Point = graspLine2.Line;
                points2 = graspLine2.Points;

                _outputRoiDatas.AddRange(points2.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }

            if (!lineResult2.Success)
            {
                return new OperationResult { Success = false, Message = lineResult2.Message };
            }



            // Min starts at float.MaxValue so that the first point always replaces it. Max starts
            // at 0, so only a positive distance records a farthest point. If points1 is empty,
            // both loops are skipped and these start values and origin points are what get written
            // out.
            float minDitance = float.MaxValue;
            float maxDitance = 0;

            PointF curve_Point_1 = Point.Empty;
            PointF curve_Point_2 = Point.Empty;

            PointF pedal_1 = Point.Empty;
            PointF pedal_2 = Point.Empty;

            PointF pedal = default;

            // Comparisons are strict, so on ties the earliest point wins. For example, distances
            // 3, 1, 5, 1 give min 1 at the second point and max 5 at the third.
            foreach (var point in points1)
            {
                // pedal is overwritten on every pass and only copied out when a new minimum or
                // maximum is recorded, so each foot stays paired with its own point.
                var distance = (float)DistanceUtility.GetDistanceAndPedal4Point2Line(point, rect2Point[0], rect2Point[1], out pedal);

                if (distance < minDitance)
                {
                    minDitance = distance;
                    curve_Point_1 = point;
                    pedal_1 = pedal;
                }

                if (distance > maxDitance)
                {
                    maxDitance = distance;
                    curve_Point_2 = point;
                    pedal_2 = pedal;
                }
            }


            // Distances are stored as float values in properties declared as Double.
            this.OutputProperties["MinDistance"].Value = minDitance;
            this.OutputProperties["MaxDistance"].Value = maxDitance;

            this.OutputProperties["Curve_Point_1_X"].Value = curve_Point_1.X;
            this.OutputProperties["Curve_Point_1_Y"].Value = curve_Point_1.Y;

            this.OutputProperties["Curve_Point_2_X"].Value = curve_Point_2.X;
            this.OutputProperties["Curve_Point_2_Y"].Value = curve_Point_2.Y;

            this.OutputProperties["Pedal_1_X"].Value = pedal_1.X;
            this.OutputProperties["Pedal_1_Y"].Value = pedal_1.Y;

            this.OutputProperties["Pedal_2_X"].Value = pedal_2.X;
            this.OutputProperties["Pedal_2_Y"].Value = pedal_2.Y;

            // The line endpoints are reported as the second grasp returned them, not as the feet.
            this.OutputProperties["Line_Point_1_X"].Value = rect2Point[0].X;
            this.OutputProperties["Line_Point_1_Y"].Value = rect2Point[0].Y;

            this.OutputProperties["Line_Point_2_X"].Value = rect2Point[1].X;
            this.OutputProperties["Line_Point_2_Y"].Value = rect2Point[1].Y;


            // Draws the two perpendicular segments, each from a chosen point to its foot on the
            // line.
            _outputRoiDatas.Add(new RenderLine(curve_Point_1, pedal_1) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(curve_Point_2, pedal_2) { StrokeWidth = 2 });

            // Both feet are joined to the line's first endpoint, not to each other.
            _outputRoiDatas.Add(new RenderLine(pedal_1, rect2Point[0]) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(pedal_2, rect2Point[0]) { StrokeWidth = 2 });

            // Draws the reference line between its two endpoints. It is added after the other
            // segments, so it comes last in the render list.
            _outputRoiDatas.Add(new RenderLine(rect2Point[0], rect2Point[1]) { StrokeWidth = 2 });

            return new OperationResult { Success = true };

        }
    }
}
