using System;
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;
using System.Drawing;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("731e291f-175e-410f-ab89-56d8af92dac2")]
    [AlgorithmTool("GeometricMeasurementLineAngle", "CenterLine4LinesByCrosses", "直线的中心线（由点指定直线）", "计算出直线1和直线2之间的中线（2等分线）后，检测该直线与水平线的交角。顺势针方向角度为正", 999, true)]
    public class CenterLine4LinesByCrosses : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Flattens the property arrays of the four point ROIs into one array. The first arguments
        /// 0 to 3 match the index values that DoRun passes to GraspPoint.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[][]
            {
                GetSmartRoiProperties<GraspPointRoi>(0, 1),
                GetSmartRoiProperties<GraspPointRoi>(1, 2),
                GetSmartRoiProperties<GraspPointRoi>(2, 3),
                GetSmartRoiProperties<GraspPointRoi>(3, 4),
            }
            .SelectMany(array => array)
            .ToArray();

        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
                        new OutputProperty
                        {
                            // Only the two angle outputs are flagged as judge conditions; the
                            // intersection coordinates are reported without that flag.
                            Code = "AngleBetweenEdges", Name = "直线1（点1-点2）到直线2（点3-点4）的夹角",
                            Description = "直线1（点1-点2）到直线2（点3-点4）的夹角",ValueType = PropertyValueType.Digit,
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
        /// Creates four point ROIs named 点1 to 点4, each with a new GUID for every tool instance, in
        /// the same 0 to 3 order as the inputs.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 4).Select(i => new CanvasToolInfo(new GraspPointRoi { DisplayName = "点" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint }).ToList();

        protected override OperationResult DoRun(bool editMode = false)
        {
            // 抓取点1
            var index = 0;
            var result1 = GraspPoint(Image, index);

            // A failed grasp returns at once with that grasp's message, so none of the steps below
            // runs: no output property is set and no shape is added.
            if (!result1.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result1.Message
                };
            }

            var point1 = result1.Data.Point;
            // 抓取点2
            index = 1;
            var result2 = GraspPoint(Image, index);

            if (!result2.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result2.Message
                };
            }

            var point2 = result2.Data.Point;

            // 抓取点3
            index = 2;
            var result3 = GraspPoint(Image, index);

            if (!result3.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result3.Message
                };
            }

            var point3 = result3.Data.Point;

            // 抓取点4
            index = 3;
            var result4 = GraspPoint(Image, index);

            if (!result4.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result4.Message
                };
            }

            var point4 = result4.Data.Point;

            var lineStart1 = point1;
            var lineEnd1 = point2;
            var lineStart2 = point3;
            var lineEnd2 = point4;
            // Starts at (0,0) and is filled in through the ref argument.
            PointF lineIntersection = new PointF();

            PointUtility.GetIntersection4Lines(lineStart1, lineEnd1, lineStart2, lineEnd2, ref lineIntersection);

            OutputProperties["Intersection_X"].Value = lineIntersection.X;
            OutputProperties["Intersection_Y"].Value = lineIntersection.Y;

            // Direction vectors run from the first point to the second point of each line, so
            // swapping a line's two points reverses the vector fed to the angle calculation. For
            // example, points (0,0) and (10,0) give (10,0).
            var xLength1 = point2.X - point1.X;
            var yLength1 = point2.Y - point1.Y;
            var xLength2 = point4.X - point3.X;
            var yLength2 = point4.Y - point3.Y;

            // The signed angle is kept for the bisector rotation and the arc drawing; only its
            // absolute value is published as AngleBetweenEdges.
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

            // Each drawn line starts at the intersection and runs along its line's unit direction
            // for the farther-point distance. For example, direction (10,0), length 10, distance1
            // 20 and intersection (5,5) give (25,5).
            var newLineEnd1 = new PointF((float)(xLength1 / length * distance1 + lineIntersection.X), (float)(yLength1 / length * distance1 + lineIntersection.Y));
            var newLineEnd2 = new PointF((float)(xLength2 / length5 * distance2 + lineIntersection.X), (float)(yLength2 / length5 * distance2 + lineIntersection.Y));
            double x = xLength1;
            double y = yLength1;
            VectorUtility.RotateVector(ref x, ref y, angle / 2);

            var newLineEnd3 = new PointF((float)(x / length * distance1 + lineIntersection.X), (float)(y / length * distance1 + lineIntersection.Y));

            // Converts Math.Atan2 to degrees, which gives a value between -180 and 180. A bisector
            // direction of (1,1) gives 45, and the output stores the absolute value.
            var dim2 = Math.Atan2(y, x) * 180 / Math.PI;
            OutputProperties["AngleWithHorizontalLine"].Value = Math.Abs(dim2);

            _outputRoiDatas.Add(new RenderPoint(point1));
            _outputRoiDatas.Add(new RenderPoint(point2));
            _outputRoiDatas.Add(new RenderPoint(point3));
            _outputRoiDatas.Add(new RenderPoint(point4));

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
            // Draws a horizontal reference line from the intersection to the right image edge, at
            // the intersection's y.
            _outputRoiDatas.Add(new RenderLine(lineIntersection, new PointF(Image.Width, lineIntersection.Y)));
            // The second sector lies between 0 and the bisector angle, ordered low to high: a dim2
            // of -40 gives -40 to 0, and 40 gives 0 to 40. Its radius is halved by integer
            // division, so 7 becomes 3.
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
