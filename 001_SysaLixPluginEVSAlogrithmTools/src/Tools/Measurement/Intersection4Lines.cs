using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using System.ComponentModel;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [AlgorithmTool(Category = "GeometricMeasurementIntersectionCenter", Code = "Intersection4Lines", Name = "两直线的交点",
        Description = "检测两直线交叉时的交点坐标")]
    [JsonSerializeFlag("537a6b13-35fd-48f3-8d4d-81579a7e1910")]
    public class Intersection4Lines : AbstractAlgorithmCanvasTool
    {
        private static readonly InputProperty[] InputList;

        private static readonly OutputProperty[] OutputList;

        static Intersection4Lines()
        {
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    Code = "AngleBetweenEdges",
                    Name = "直线1到直线2的夹角",
                    Description = "直线1到直线2的夹角",
                    ValueType = PropertyValueType.DoubleType,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Intersection_X",
                    Name = "交点坐标X",
                    Description = "交点坐标X",
                    ValueType = PropertyValueType.DoubleType,
                },
                new OutputProperty
                {
                    Code = "Intersection_Y",
                    Name = "交点坐标Y",
                    Description = "交点坐标Y",
                    ValueType = PropertyValueType.DoubleType,
                },
            };

            InputList = new[]
            {
                new[]
                {
                    GetSmartRoiProperties<GraspLineRoi>(0, 1)
                }, 
                new[]
                {
                    GetSmartRoiProperties<GraspLineRoi>(1, 2)
                }
            }.SelectMany(array => array.SelectMany(properties => properties)).ToArray();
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
        /// Each instance gets two line ROIs named 线1 and 线2, each with a new Guid string.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        #region 算法内容
        protected override OperationResult DoRun(bool editMode = false)
        {
            // The zero-point defaults stay only if a grasp returns no Data.
            int index = 0;
            PointF[] line1 = new PointF[] { new PointF(), new PointF() };
            PointF[] points1 = new PointF[] { };
            var result1 = GraspLine(Image, index);
            if (result1.Data != null)
            {
                line1 = result1.Data.Line;
                points1 = result1.Data.Points;
                _outputRoiDatas.AddRange(points1.Select(point => new RenderPoint(point) { Radius = 2f, Color = Color.RoyalBlue }));
            }
            if (!result1.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = result1.Message
                };
            }
            PointF[] line2 = new PointF[] { new PointF(), new PointF() };
            PointF[] points2 = new PointF[] { };
            index = 1;
            var result2 = GraspLine(Image, index);
            if (result2.Data != null)
            {
                line2 = result2.Data.Line;
                points2 = result2.Data.Points;
                _outputRoiDatas.AddRange(points2.Select(point => new RenderPoint(point) { Radius = 2f, Color = Color.RoyalBlue }));
            }
            if (!result2.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = result2.Message
                };
            }
            // The endpoints are copied into named locals; index 0 is each line's first endpoint
            // and index 1 its second.
            PointF point10 = new PointF(line1[0].X, line1[0].Y);
            PointF point11 = new PointF(line1[1].X, line1[1].Y);
            PointF point20 = new PointF(line2[0].X, line2[0].Y);
            PointF point21 = new PointF(line2[1].X, line2[1].Y);

            PointF point_int = default;

            // The intersection comes back through the ref parameter, which starts at default
            // (0,0).
            PointUtility.GetIntersection4Lines(point10, point11, point20, point21, ref point_int);
            OutputProperties["Intersection_X"].Value = point_int.X;
            OutputProperties["Intersection_Y"].Value = point_int.Y;
            // The vectors point from the intersection to each line's second endpoint. For example,
            // an intersection at (0,0) with ends (10,0) and (0,10) gives (10,0) and (0,10).
            // Reversing which endpoint a grasp reports as second therefore changes the vectors.
            float vector1x = point11.X - point_int.X;
            float vector1y = point11.Y - point_int.Y;
            float vector2x = point21.X - point_int.X;
            float vector2y = point21.Y - point_int.Y;
            // AngleUtility computes the angle from the two vectors, and the result is narrowed to
            // float before being stored.
            var angleBetweenEdges = (float)AngleUtility.GetAngle4Vector(vector1x, vector1y, vector2x,  vector2y);
            OutputProperties["AngleBetweenEdges"].Value = angleBetweenEdges;


            // The overlay draws each line segment with its two endpoints, then the intersection
            // point.
            _outputRoiDatas.Add(new RenderPoint(point10));
            _outputRoiDatas.Add(new RenderPoint(point11));
            _outputRoiDatas.Add(new RenderLine(point10, point11)
            {
                StrokeWidth = 2
            });
            _outputRoiDatas.Add(new RenderPoint(point20));
            _outputRoiDatas.Add(new RenderPoint(point21));
            _outputRoiDatas.Add(new RenderLine(point20, point21)
            {
                StrokeWidth = 2
            });
            _outputRoiDatas.Add(new RenderPoint(point_int));
            // Connector lines run from the intersection to each line's first endpoint, whereas the
            // angle was measured toward the second endpoints.
            _outputRoiDatas.Add(new RenderLine(point_int, point10)
            {
                StrokeWidth = 2
            });
            _outputRoiDatas.Add(new RenderLine(point_int, point20)
            {
                StrokeWidth = 2
            });
            return new OperationResult()
            {
                Success = true
            };
        }
        #endregion
    }
}
