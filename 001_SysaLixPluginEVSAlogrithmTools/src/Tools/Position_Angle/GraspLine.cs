/*
 * Runs an edge grasp inside a single line-grasp region of the image, draws the found edge points
 * and the fitted line, and publishes the line's fit error, angle to the horizontal, point count,
 * largest point-to-line distance and endpoints. DoRun asks the base class's GraspLine for the
 * result of canvas tool 0. It reads Data whenever Data is present, but fills the outputs only when
 * Success is true. The ReverseNgResult input flips the verdict, so a found edge fails the run and
 * a missed edge passes it.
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

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    using static SysaLix.EVSCore.Common.Property.PropertyValueType;
    [JsonSerializeFlag("22ee6000-e288-465a-9158-660c23862e61")]
    [AlgorithmTool("PositionAngle", "GraspLine", "抓边", "检测范围内复数边缘，从复数边缘的信息计算出直线，并检测该直线与水平线相交的角度", 999, is_add: true)]
    public class GraspLine : AbstractAlgorithmCanvasTool
    {
        #region 入出力プロパティ

        /// <summary>
        /// Codes here are the keys DoRun writes into OutputProperties, and none of them is written
        /// when the grasp fails.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {
            new OutputProperty
            {
                Code = "MeanSquaredError",
                Name = "均方误差（像素单位）",
                Description = "抓到的点到线距离的差值的平方和的平均值",
                ValueType = Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "Angle",
                Name = "与水平线夹角",
                Description = "与水平线夹角",
                ValueType = Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "PointNumber",
                Name = "抓边点数",
                Description = "抓边点数",
                ValueType = Int,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "MaxDistance",
                Name = "点到直线的最大距离",
                Description = "点到直线的最大距离",
                ValueType = Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "Point_1_X",
                Name = "起点坐标 X",
                Description = "起点坐标 X",
                ValueType = Double,
            },
            new OutputProperty
            {
                Code = "Point_1_Y",
                Name = "起点坐标 Y",
                Description = "起点坐标 Y",
                ValueType = Double,
            },
            new OutputProperty
            {
                Code = "Point_2_X",
                Name = "终点坐标 X",
                Description = "终点坐标 X",
                ValueType = Double,
            },
            new OutputProperty
            {
                Code = "Point_2_Y",
                Name = "终点坐标 Y",
                Description = "终点坐标 Y",
                ValueType = Double,
            }
        };

        /// <summary>
        /// Combines the ReverseNgResult flag with the region properties generated for GraspLineRoi
        /// into one static array; Union drops any entry that compares equal to an earlier one.
        /// </summary>
        private static readonly InputProperty[] InputList = new[]
            {
                new InputProperty
                {
                    Code = "ReverseNgResult",
                    Name = "反转NG结果",
                    Description = "如果这个值为true，则没抓到边为OK，抓到边为NG",
                    ValueType = Bool,
                    DefaultValue = false,
                    IsAdvanced = true
                },
            }
            .Union(new[] { AbstractAlgorithmCanvasTool.GetSmartRoiProperties<GraspLineRoi>() }
                .SelectMany(array => array))
            .ToArray();

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Starts with exactly one line-grasp region under a fresh Guid, which is why DoRun reads
        /// index 0.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspLineRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine } };

        #endregion

        protected override OperationResult DoRun(bool editMode = false)
        {
            int i = 0;
            var roi = CanvasTools[i].AutoRoiData;

            var line = new PointF[2];
            var allContours = new PointF[] { };

            var reverseNgResult = InputProperties["ReverseNgResult"].Value.ParseBool();


            //抓边
            var grasp = this.GraspLine(Image, i);
            // Data may be present even when Success is false, so the grasped points are drawn as
            // blue dots either way, showing what was found.
            if (grasp.Data != null)
            {
                line = grasp.Data.Line;
                allContours = grasp.Data.Points;

                _outputRoiDatas.AddRange(allContours.Select(point => new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                }));
            }

            if (grasp.Success)
            {
                OutputProperties["MeanSquaredError"].Value = grasp.Data.Distance;
                // Atan2 of the endpoint difference, converted to degrees in the range -180 to 180:
                // a line from (0,0) to (10,10) gives 45, and the same line with its endpoints
                // swapped gives -135.
                OutputProperties["Angle"].Value = Math.Atan2(line[1].Y - line[0].Y, line[1].X - line[0].X) * 180 / Math.PI;
                OutputProperties["Point_1_X"].Value = line[0].X;
                OutputProperties["Point_1_Y"].Value = line[0].Y;
                OutputProperties["Point_2_X"].Value = line[1].X;
                OutputProperties["Point_2_Y"].Value = line[1].Y;
                OutputProperties["PointNumber"].Value = allContours.Length;
                // Largest perpendicular distance from any grasped point to the fitted line;
                // DefaultIfEmpty makes this 0 instead of throwing when no points came back.
                OutputProperties["MaxDistance"].Value = allContours.Select(p => DistanceUtility.GetDistance4Point2Line(p, line[0], line[1])).DefaultIfEmpty(0).Max();

                _outputRoiDatas.Add(new RenderLine(line[0], line[1])
                {
                    StrokeWidth = 2
                });

                // With the reversed verdict, a found edge is reported as a failure after the
                // outputs and the line drawing are already in place.
                if (reverseNgResult)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "抓到边"
                    };
                }
            }

            // Covers the remaining combinations: a missed edge fails with the grasp's own message
            // unless reversed, while a found edge without reversal and a missed edge with reversal
            // both fall through to success.
            if (!grasp.Success && !reverseNgResult)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = grasp.Message
                };
            }
            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
