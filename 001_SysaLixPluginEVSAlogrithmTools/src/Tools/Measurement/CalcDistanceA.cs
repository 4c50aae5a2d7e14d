/*
 * Measures two distances between a pair of circles relative to a reference edge. DoRun grasps the
 * line, then circle 1, then circle 2, and returns the grasp's message as soon as one fails. It
 * projects each circle's center onto the line. DistanceA is the length between the two projected
 * feet, and DistanceB is the absolute difference of the two center-to-line distances. Fitted
 * points, the line, both circles and the two perpendicular segments are queued for rendering.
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
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [AlgorithmTool("GeometricMeasurementDistance", "CalcDistanceA", "测距A", "基于直边的两圆心距离和差值检测", 999, true)]
    [JsonSerializeFlag("f4929809-9d45-43df-8c6c-1382b9960943")]
    public class CalcDistanceA : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Shared by all instances; filled once in the static constructor and returned unchanged by
        /// the getters below.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static CalcDistanceA()
        {
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "DistanceA",
                    Name = "距离A",
                    Description = "距离A",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "DistanceB",
                    Name = "距离B",
                    Description = "距离B",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                }
            };
            // Flattens the property sets of one line ROI and two circle ROIs into a single array,
            // in that order.
            InputList = new InputProperty[][]
            {
                GetSmartRoiProperties<GraspLineRoi>(0),
                GetSmartRoiProperties<GraspCircleRoi>(1, 1),
                GetSmartRoiProperties<GraspCircleRoi>(2, 2),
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
        /// One line ROI and two circle ROIs, each given a new GUID string per tool instance.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "直线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
        };
        protected override OperationResult DoRun(bool editMode = false)
        {
            var index = 0;
            var line0 = new PointF[2];
            var array0 = new PointF[] { };
            var result = GraspLine(Image, index);
            if (result.Data != null)
            {
                line0 = result.Data.Line;
                array0 = result.Data.Points;
                _outputRoiDatas.AddRange(array0.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }
            // Fitted points queued above stay in the render list even when this check ends the
            // run.
            if (!result.Success)
            {
                return new OperationResult { Success = false, Message = result.Message };
            }


            // The line is drawn only after its grasp succeeds, and its two endpoints then serve as
            // the reference edge for both projections.
            _outputRoiDatas.Add(new RenderLine(line0[0], line0[1]) { StrokeWidth = 2 });
            PointF pointA1 = default(PointF);
            float radiusA = 0;

            index = 1;
            var array1 = new PointF[] { };
            var result1 = GraspCircle(Image, index);
            if (result1.Data != null)
            {
                pointA1 = result1.Data.Center;
                radiusA = result1.Data.Radius;
                array1 = result1.Data.Points;
                _outputRoiDatas.AddRange(array1.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }
            if (!result1.Success)
            {
                return new OperationResult { Success = false, Message = result1.Message };
            }
            // Each circle is drawn only after its own grasp succeeds, so a failure on circle 2
            // still leaves circle 1 drawn.
            _outputRoiDatas.Add(new RenderCircle(pointA1, radiusA));

            PointF pointB1 = default(PointF);
            float radiusB = 0f;

            index = 2;
            var array2 = new PointF[] { };
            var result2 = GraspCircle(Image, index);
            if (result2.Data != null)
            {
                pointB1 = result2.Data.Center;
                radiusB = result2.Data.Radius;
                array2 = result2.Data.Points;
                _outputRoiDatas.AddRange(array2.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }
            if (!result2.Success)
            {
                return new OperationResult { Success = false, Message = result2.Message };
            }
            _outputRoiDatas.Add(new RenderCircle(pointB1, radiusB));

            PointF pointA2 = default(PointF);
            PointF pointB2 = default(PointF);

            // Returns the distance from the center to the line through line0's endpoints and sets
            // pointA2 to the foot of that perpendicular. pointB2 is filled the same way for circle
            // 2.
            var measurementA = DistanceUtility.GetDistanceAndPedal4Point2Line(pointA1, line0[0], line0[1],
                ref pointA2);
            var measurementB = DistanceUtility.GetDistanceAndPedal4Point2Line(pointB1, line0[0], line0[1],
                ref pointB2);


            // The spacing of the two centers measured along the edge. Example: with the edge on
            // the x-axis, centers (2,3) and (7,5) give feet (2,0) and (7,0), so DistanceA is 5.
            OutputProperties["DistanceA"].Value = DistanceUtility.GetDistance4Point2Point(pointA2, pointB2);
            // In the same example the center-to-edge lengths are 3 and 5, so DistanceB is 2. The
            // absolute value keeps it non-negative whichever circle is farther from the edge.
            OutputProperties["DistanceB"].Value = Math.Abs(measurementA - measurementB);


            // Segments from each center to its foot show the perpendiculars that both measurements
            // are based on.
            _outputRoiDatas.Add(new RenderLine(pointA1, pointA2) { IsSegment = true, StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(pointB1, pointB2) { IsSegment = true, StrokeWidth = 2 });
            return new OperationResult() { Success = true };
        }
    }
}
