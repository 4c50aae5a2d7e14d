/*
 * Fits a line to several edge points grasped inside one line ROI and reports its endpoints, fit
 * deviation and angle against the horizontal. Static setup builds shared input and output tables.
 * DoRun runs a single grasp, renders the edge points it found and, on success, derives the angle
 * from the two line endpoints. Besides the fitted line, it draws a sector marking the angle and a
 * horizontal reference line, so the overlay shows what the Angle output measures.
 */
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
    [AlgorithmTool(Category = "GeometricMeasurementLineAngle", Code = "GraspLine4Measurement", Name = "从轮廓边缘检测直线", 
        Description = "检测范围内复数边缘，从复数边缘的信息计算出直线，并检测该直线于水平线相交的角度")]
    [JsonSerializeFlag("352e72ab-4c25-4181-8002-0433c5ab4185")]
    public class GraspLine4Measurement : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Inputs of the single line ROI at index 0, flattened once in the static constructor.
        /// </summary>
        private static readonly InputProperty[] InputList;

        private static readonly OutputProperty[] OutputList;

        static GraspLine4Measurement()
        {
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    Code = "MeanSquareDeviation",
                    Name = "均方差",
                    Description = "抓到的点到线的距离的方差平均值",
                    ValueType = PropertyValueType.DoubleType,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Angle",
                    Name = "与水平线夹角",
                    Description = "与水平线夹角",
                    ValueType = PropertyValueType.DoubleType,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Point_1_X",
                    Name = "起点坐标 X",
                    Description = "起点坐标 X",
                    ValueType = PropertyValueType.DoubleType,
                },
                new OutputProperty
                {
                    Code = "Point_1_Y",
                    Name = "起点坐标 Y",
                    Description = "起点坐标 Y",
                    ValueType = PropertyValueType.DoubleType,
                },
                new OutputProperty
                {
                    Code = "Point_2_X",
                    Name = "终点坐标 X",
                    Description = "终点坐标 X",
                    ValueType = PropertyValueType.DoubleType,
                },
                new OutputProperty
                {
                    Code = "Point_2_Y",
                    Name = "终点坐标 Y",
                    Description = "终点坐标 Y",
                    ValueType = PropertyValueType.DoubleType,
                },
            };

            InputList = new[]
            {
                new[]
                {
                    GetSmartRoiProperties<GraspLineRoi>(0)
                },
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
        /// Each instance gets one line ROI with a new Guid string.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspLineRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine } };

        #region 算法内容
        protected override OperationResult DoRun(bool editMode = false)
        {
            int index = 0;
            // These defaults of two (0,0) points and no edge points are kept only if the grasp
            // returns no Data.
            PointF[] line = new PointF[] { new PointF(), new PointF() };
            PointF[] points = new PointF[] {  };
            float meanSquareDeviation = 0;
            var result = GraspLine(Image, index);
            // Edge points are queued for drawing before the success check, so a failed grasp that
            // still returned Data shows its points in RoyalBlue with radius 2.
            if (result.Data != null)
            {
                line = result.Data.Line;
                points = result.Data.Points;
                meanSquareDeviation = result.Data.Distance;
                _outputRoiDatas.AddRange(points.Select(point => new RenderPoint(point) { Radius = 2f, Color = Color.RoyalBlue }));
            }
            if (!result.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = result.Message
                };
            }
            // atan2 of (dy, dx) converted to degrees lies in (-180, 180]; for example, from (0,0)
            // to (10,10) gives 45, and to (-10,0) gives 180.
            float deltax = (line[1].X - line[0].X);
            float angle0 = (float)(Math.Atan2(line[1].Y - line[0].Y, deltax) * 180d / Math.PI);
            OutputProperties["MeanSquareDeviation"].Value = meanSquareDeviation;
            // The Angle output is the absolute value, range 0 to 180, so the sign is dropped here
            // but kept in angle0 for the sector.
            OutputProperties["Angle"].Value = Math.Abs(angle0);
            OutputProperties["Point_1_X"].Value = line[0].X;
            OutputProperties["Point_1_Y"].Value = line[0].Y;
            OutputProperties["Point_2_X"].Value = line[1].X;
            OutputProperties["Point_2_Y"].Value = line[1].Y;
            _outputRoiDatas.Add(new RenderLine(line[0], line[1])
            {
                StrokeWidth = 2
            });

            float startAngle = 0f;
            var angle = startAngle + angle0;
            // The cast binds to the distance before the division, making this integer division: a
            // length of 103.7 becomes 103, then a radius of 25.
            var radius = (int)DistanceUtility.GetDistance4Point2Point(line[0], line[1]) / 4;
            // The sector is centered on the first endpoint, with a bounding square of side 2 ×
            // radius, running from 0 to the signed angle0.
            _outputRoiDatas.Add(new RenderSector(line[0], radius * 2, radius * 2, startAngle, angle, (float)radius, (float)radius));

            // The reference line runs from the first endpoint horizontally to the right image
            // edge, at x = Image.Width.
            _outputRoiDatas.Add(new RenderLine(line[0], new PointF(Image.Width, line[0].Y))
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
