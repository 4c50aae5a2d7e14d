/*
 * Measures the distance from the centre of a fitted circle to the tip of a fitted curve, reporting
 * the straight-line, horizontal and vertical components. DoRun fits the circle at ROI index 0
 * through GraspCircle and the curve at ROI index 1 through GraspLine. A failure in either fit ends
 * the run with that fit's message. The tip is the extreme curve point in the direction chosen by
 * the CurveDirection input. The fitted points, circle, tip, centre and a right-triangle of guide
 * lines go into _outputRoiDatas, and the distances and coordinates go into OutputProperties.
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
    /// <summary>
    /// 圆心到弧线顶点间距离
    /// </summary>
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Circle2CurveTip", "圆心到弧线顶点间距离",
        null,
        999, true)]
    [JsonSerializeFlag("edea2bc3-c19e-4335-a3f4-cc32765aa96e")]
    public class Distance4Circle2CurveTip : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// The schema joins the circle ROI properties, the curve (line-type ROI) properties and the
        /// CurveDirection selector into one input list.
        /// </summary>
        static readonly InputProperty[] InputList = GetSmartRoiProperties<GraspCircleRoi>(0, 1)
            .Union(GetSmartRoiProperties<GraspLineRoi>(1, 2))
            .Union(new[] {
                new InputProperty
                {
                    // The values 0 to 3 pick the left, right, up or down bulge in the tip search.
                    // Any other value follows the final else branch, the same as 3. The default of
                    // 1 selects the rightmost point.
                    Code = "CurveDirection",
                    Name = "弧线凸起方向",
                    Description = "弧线凸起部分方向",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new[]
                    {
                        new EnumItem
                        {
                            Name = "水平向左",
                            Value = 0
                        },
                        new EnumItem
                        {
                            Name = "水平向右",
                            Value = 1
                        },
                        new EnumItem
                        {
                            Name = "垂直向上",
                            Value = 2
                        },
                        new EnumItem
                        {
                            Name = "垂直向下",
                            Value = 3
                        }
                    },
                    DefaultValue = 1
                }
            }).ToArray();

        public override InputProperty[] GetInputProperties()
            => InputList;

        /// <summary>
        /// All three distance outputs are judge conditions. The tip coordinates are plain doubles
        /// without a physical-length unit.
        /// </summary>
        static readonly OutputProperty[] OutputList =
        {
            new PhysicalLengthUnitOutputProperty
            {
                Code = "Distance",
                Name = "直线距离",
                Description = "圆心到弧线顶点间直线距离",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty
            {
                Code = "HDistance",
                Name = "水平距离",
                Description = "圆心到弧线顶点间水平距离",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty
            {
                Code = "VDistance",
                Name = "垂直距离",
                Description = "圆心到弧线顶点间垂直距离",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "CenterX",
                Name = "圆心坐标 X",
                Description = "圆心坐标 X",
                ValueType = PropertyValueType.Double,
            },
            new OutputProperty
            {
                Code = "CenterY",
                Name = "圆心坐标 Y",
                Description = "圆心坐标 Y",
                ValueType = PropertyValueType.Double,
            },
            new PhysicalLengthUnitOutputProperty
            {
                Code = "Radius",
                Name = "半径",
                Description = "半径",
                ValueType = PropertyValueType.Double,
            },
            new OutputProperty
            {
                Code = "TipX",
                Name = "顶点坐标 X",
                Description = "顶点坐标 X",
                ValueType = PropertyValueType.Double,
            },
            new OutputProperty
            {
                Code = "TipY",
                Name = "顶点坐标 Y",
                Description = "顶点坐标 Y",
                ValueType = PropertyValueType.Double,
            }
        };

        public override OutputProperty[] GetOutputProperties()
            => OutputList;

        /// <summary>
        /// The circle ROI comes first and the curve ROI second, matching indexes 0 and 1 in DoRun.
        /// The curve is grasped with a line-type ROI.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "弧线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        /// <summary>
        /// 响应编辑工具
        /// </summary>
        /// <param name="editMode"></param>
        /// <returns></returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            var circleIndex = 0;
            var center = new System.Drawing.PointF();
            var radius = 0f;
            var circlePoints = new PointF[0];
            //读取
            var realCircle = GraspCircle(Image, circleIndex);
            // If the circle fit fails, the curve is never read and only the circle's message is
            // returned.
            if (!realCircle.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = realCircle.Message
                };
            }
            center = realCircle.Data.Center;
            radius = realCircle.Data.Radius;
            circlePoints = realCircle.Data.Points;
            // The circle's outputs and drawings are recorded before the curve is attempted, so
            // they remain even when the curve fit fails.
            OutputProperties["Radius"].Value = radius;
            OutputProperties["CenterX"].Value = center.X;
            OutputProperties["CenterY"].Value = center.Y;
            _outputRoiDatas.AddRange(circlePoints.Select(point => new RenderPoint(point)
            {
                Radius = 2,
                Color = Color.RoyalBlue
            }));
            _outputRoiDatas.Add(new RenderCircle(center, radius));

            var curvePoints = new PointF[0];
            var curveIndex = 1;
            //读取
            var curveLines = GraspLine(Image, curveIndex);
            // Curve points are drawn whenever data came back, even if the fit is then reported as
            // unsuccessful, so a failed fit still shows what was detected.
            if(curveLines.Data != null)
            {
                curvePoints = curveLines.Data.Points;
                _outputRoiDatas.AddRange(curvePoints.Select(point => new RenderPoint(point)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                }));
            }
            // Success is checked after the drawing step above, so a failed curve ends the run with
            // its message while its points stay in the render list.
            if (!curveLines.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = curveLines.Message
                };
            }
            // The search starts from the first curve point. Because every comparison below is
            // strict, ties keep the earliest point in array order.
            var tip = curvePoints[0];

            // The property is indexed directly, with no ContainsKey check. ParseInt(0) turns an
            // unparsable value into 0, which means a left bulge.
            var curveDirection = InputProperties["CurveDirection"].Value.ParseInt(0);
            //横向向左凸起，取X轴最小点
            if (curveDirection == 0)
            {
                    // A left bulge has its tip at the smallest X. For points (5,1), (3,2) and
                    // (3,4), the tip is (3,2) because the later (3,4) does not beat it.
                    foreach (var point in curvePoints)
                    {
                        if (point.X < tip.X)
                        {
                            tip = point;
                        }
                    }
            }
            //横向向右凸起，取X轴最大点
            else if (curveDirection == 1)
            {
                foreach (var point in curvePoints)
                {
                    if (point.X > tip.X)
                    {
                        tip = point;
                    }
                }
            }
            //竖向向上凸起，取Y轴最小点
            else if(curveDirection == 2)
            {
                    // Image Y grows downward here in the sense the labels give, so an upward bulge
                    // takes the smallest Y as its tip.
                    foreach (var point in curvePoints)
                    {
                        if (point.Y < tip.Y)
                        {
                            tip = point;
                        }
                    }
            }
            //竖向向下凸起，取Y轴最大点
            else
            {
                // Every direction value other than 0, 1 and 2 reaches this branch, which takes the
                // largest Y as a downward bulge.
                foreach (var point in curvePoints)
                {
                    if (point.Y > tip.Y)
                    {
                        tip = point;
                    }
                }
            }

            // The centre and tip are marked with larger green points so they stand out from the
            // blue edge points.
            _outputRoiDatas.Add(new RenderPoint(center) { Radius = 4, Color = System.Drawing.Color.Green, StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(tip) { Radius = 4, Color = System.Drawing.Color.Green, StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(center, tip) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(new PointF(center.X, tip.Y), tip) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(new PointF(tip.X, center.Y), tip) { StrokeWidth = 2 });



            // The straight-line value comes from DistanceUtility and is stored as returned. The
            // two component distances below are cast to float.
            OutputProperties["Distance"].Value = DistanceUtility.GetDistance4Point2Point(center, tip);
            OutputProperties["HDistance"].Value = (float)Math.Abs(center.X - tip.X);
            OutputProperties["VDistance"].Value = (float)Math.Abs(center.Y - tip.Y);

            // The tip coordinates are published last, together with the success result.
            OutputProperties["TipX"].Value = tip.X;
            OutputProperties["TipY"].Value = tip.Y;
            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
