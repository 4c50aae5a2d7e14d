/*
 * Measures the angle between two fitted edge lines and the angle that their bisector makes with
 * the horizontal. DoRun grasps edge 1 and then edge 2 and draws each edge's sampled points. It
 * returns the first failure's message, and otherwise takes the first two points of each fitted
 * line as that line's start and end. From there it intersects the lines and writes the
 * intersection and both angles to OutputProperties. It also appends markers, lines and two angle
 * sectors to _outputRoiDatas, using the same geometry steps as the point-based variant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;
using System.Drawing;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("242349df-e30c-484f-858f-66db4a9094d8")]
    [AlgorithmTool("GeometricMeasurementLineAngle", "CenterLine4LinesByEdges", "直线的中心线（由边指定直线）", "计算出直线1和直线2之间的中线（2等分线）后，检测该直线与水平线的交角。顺势针方向角度为正", 999, true)]
    public class CenterLine4LinesByEdges : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Flattens the property arrays of the two line ROIs into one array; indices 0 and 1 match
        /// the index values that DoRun passes to GraspLine.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[][]
            {
                GetSmartRoiProperties<GraspLineRoi>(0, 1),
                GetSmartRoiProperties<GraspLineRoi>(1, 2),
            }
            .SelectMany(array => array)
            .ToArray();

        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
                        new OutputProperty
                        {
                            // Only the two angle outputs are flagged as judge conditions.
                            Code = "AngleBetweenEdges", Name = "直线1到直线2的夹角",
                            Description = "直线1到直线2的夹角",ValueType = PropertyValueType.Digit,
                            IsJudgeCondition = true
                        },
                        new OutputProperty
                        {
                            Code = "AngleWithHorizontalLine", Name = "中心线与水平线夹角",
                            Description = "中心线与水平线夹角",ValueType = PropertyValueType.Digit,
                            IsJudgeCondition = true
                        },
                       new OutputProperty
                        {
                            Code = "Intersection_X", Name = "交点坐标X",
                            Description = "交点坐标X",ValueType = PropertyValueType.Digit
                        },
                        new OutputProperty
                        {
                            Code = "Intersection_Y", Name = "交点坐标Y",
                            Description = "交点坐标Y",ValueType = PropertyValueType.Digit
                        },
        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Two line ROIs named 线1 and 线2, each with a new GUID for every tool instance, in the same
        /// 0 and 1 order as the inputs.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            var data1 = CanvasTools[0].AutoRoiData;
            var data2 = CanvasTools[1].AutoRoiData;

            // These defaults apply when a grasp returns no Data: each line holds two (0,0) points
            // and each point array is empty.
            var line1 = new PointF[2];
            var line2 = new PointF[2];
            var points1 = new PointF[0];
            var points2 = new PointF[0];

            // 抓取边1
            var index = 0;
            var result1 = GraspLine(Image, index);
            // Sampled edge points are drawn in royal blue with radius 2 before the success check,
            // so they still appear when a grasp fails but returned data.
            if (result1.Data != null)
            {
                line1 = result1.Data.Line;
                points1 = result1.Data.Points;
                _outputRoiDatas.AddRange(points1.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }

            // On failure the method returns that grasp's message and skips all measurement below.
            if (!result1.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result1.Message
                };
            }

            // 抓取边2
            index = 1;
            var result2 = GraspLine(Image, index);
            if (result2.Data != null)
            {
                line2 = result2.Data.Line;
                points2 = result2.Data.Points;
                _outputRoiDatas.AddRange(points2.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            }

            if (!result2.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result2.Message
                };
            }

            // Only the first two entries of each fitted Line are used, as its start and end.
            var lineStart1 = line1[0];
            var lineEnd1 = line1[1];
            var lineStart2 = line2[0];
            var lineEnd2 = line2[1];
            PointF lineIntersection = new PointF();

            // lineIntersection starts at (0,0) and is filled in through the ref argument.
            PointUtility.GetIntersection4Lines(lineStart1, lineEnd1, lineStart2, lineEnd2, ref lineIntersection);

            OutputProperties["Intersection_X"].Value = lineIntersection.X;
            OutputProperties["Intersection_Y"].Value = lineIntersection.Y;

            // Each direction vector runs from its line's start to its end. For example, start
            // (0,0) and end (0,10) give (0,10).
            var xLength1 = lineEnd1.X - lineStart1.X;
            var yLength1 = lineEnd1.Y - lineStart1.Y;
            var xLength2 = lineEnd2.X - lineStart2.X;
            var yLength2 = lineEnd2.Y - lineStart2.Y;

            // The signed angle drives the bisector rotation and the arc, while AngleBetweenEdges
            // stores its absolute value.
            var angle = AngleUtility.GetAngle4Vector(xLength1, yLength1, xLength2, yLength2);
            OutputProperties["AngleBetweenEdges"].Value = Math.Abs(angle);

            var length1 = DistanceUtility.GetDistance4Point2Point(lineIntersection, lineStart1);
            var length2 = DistanceUtility.GetDistance4Point2Point(lineIntersection, lineEnd1);
            var length3 = DistanceUtility.GetDistance4Point2Point(lineIntersection, lineStart2);
            var length4 = DistanceUtility.GetDistance4Point2Point(lineIntersection, lineEnd2);

            var distance1 = length1 > length2 ? length1 : length2;
            var distance2 = length3 > length4 ? length3 : length4;

            var distance3 = length1 < length2 ? length1 : length2;

            var length = DistanceUtility.GetDistance4Point2Point(lineStart1, lineEnd1);
            var length5 = DistanceUtility.GetDistance4Point2Point(lineStart2, lineEnd2);

            // Scales each unit direction by its farther-endpoint distance from the intersection.
            // For example, direction (0,10), length 10, distance2 30 and intersection (2,2) give
            // (2,32).
            var newLineEnd1 = new PointF((float)(xLength1 / length * distance1 + lineIntersection.X), (float)(yLength1 / length * distance1 + lineIntersection.Y));
            var newLineEnd2 = new PointF((float)(xLength2 / length5 * distance2 + lineIntersection.X), (float)(yLength2 / length5 * distance2 + lineIntersection.Y));
            double x = xLength1;
            double y = yLength1;
            VectorUtility.RotateVector(ref x, ref y, angle / 2);

            var newLineEnd3 = new PointF((float)(x / length * distance1 + lineIntersection.X), (float)(y / length * distance1 + lineIntersection.Y));

            // The bisector angle in degrees lies between -180 and 180; for example, direction
            // (-1,1) gives 135, and the output keeps the absolute value.
            var dim2 = Math.Atan2(y, x) * 180 / Math.PI;
            OutputProperties["AngleWithHorizontalLine"].Value = Math.Abs(dim2);

            // The markers are the fitted line endpoints, not the sampled edge points drawn
            // earlier.
            _outputRoiDatas.Add(new RenderPoint(lineStart1));
            _outputRoiDatas.Add(new RenderPoint(lineEnd1));
            _outputRoiDatas.Add(new RenderPoint(lineStart2));
            _outputRoiDatas.Add(new RenderPoint(lineEnd2));

            _outputRoiDatas.Add(new RenderPoint(lineIntersection));
            _outputRoiDatas.Add(new RenderLine(lineIntersection, newLineEnd1));
            _outputRoiDatas.Add(new RenderLine(lineIntersection, newLineEnd2));
            _outputRoiDatas.Add(new RenderLine(lineIntersection, newLineEnd3));


            float startAngle1, startAngle2;
            if (angle > 0)
            {
                startAngle1 = (float)(Math.Atan2(newLineEnd1.Y - lineIntersection.Y, newLineEnd1.X - lineIntersection.X) * 180 / Math.PI);
                startAngle2 = (float)(startAngle1 + angle);
            }
            else
            {
                startAngle1 = (float)(Math.Atan2(newLineEnd2.Y - lineIntersection.Y, newLineEnd2.X - lineIntersection.X) * 180 / Math.PI);
                startAngle2 = (float)(startAngle1 - angle);
            }

            var r = (int)distance3;
            _outputRoiDatas.Add(new RenderSector(lineIntersection, r * 2, r * 2, startAngle1, startAngle2, r, r));
            // Draws a horizontal reference line from the intersection to the right edge of the
            // image.
            _outputRoiDatas.Add(new RenderLine(lineIntersection, new PointF(Image.Width, lineIntersection.Y)));
            // Orders 0 and dim2 low to high and halves the radius by integer division, so r 9
            // becomes 4.
            startAngle1 = (float)(dim2 >= 0 ? 0 : dim2);
            startAngle2 = (float)(dim2 < 0 ? 0 : dim2);
            r /= 2;
            _outputRoiDatas.Add(new RenderSector(lineIntersection, r * 2, r * 2, startAngle1, startAngle2, r, r));

            // 设置任务成功
            return new OperationResult
            {
                Success = true
            };
        }
    }
}
