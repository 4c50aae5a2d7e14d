/*
 * Measures the angular pitch between edges found around a ring-shaped sector of the image. DoRun
 * cuts a square sub-image centred on the sector and turned by its angle, then hands it to the
 * native edge detector with the sector's radii and start and end angles. The detector returns edge
 * points in sub-image coordinates and one angle per pitch. These are written to the count,
 * delimited-string and min, average and max outputs. Each point is then rotated back into
 * source-image coordinates for drawing. When a judged output is NG, the segments between offending
 * neighbouring points are also drawn.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static EVSArithmCaller.EVSArithm;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("4cea06b5-5c3a-473c-bbbb-e53b834886d5")]
    [AlgorithmToolAttribute("GeometricMeasurementWidth", "EdgePitch4Circle", "中心节距（圆环）",
        "当检测到复数边缘时，奇数个到偶数个边缘作为一个配对，将各个配对间的中心距离作为中心节距进行输出", 999, true)]
    public class EdgePitch4Circle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance; the Get*Properties
        /// overrides return these same arrays.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static EdgePitch4Circle()
        {
            // MinAngle, AvgAngle, MaxAngle and Count are judge conditions, so their limits decide
            // NG. Angles and Points are plain delimited text.
            OutputList = new OutputProperty[]
            {
                new OutputProperty()
                {
                    Code  = "Count",
                    Name = "个数",
                    Description= "个数",
                    ValueType = PropertyValueType.Int,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code  = "Angles",
                    Name = "角度",
                    Description= "角度，用,号分隔",
                    ValueType = PropertyValueType.String,
                },
                new OutputProperty()
                {
                    Code  = "MinAngle",
                    Name = "最小角度",
                    Description= "最小角度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code  = "AvgAngle",
                    Name = "平均角度",
                    Description= "平均角度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code  = "MaxAngle",
                    Name = "最大角度",
                    Description= "最大角度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code  = "Points",
                    Name = "边缘点坐标",
                    Description= "边缘点坐标，用,号分隔",
                    ValueType = PropertyValueType.String,
                    IsJudgeCondition = false,
                },
            };

            // SelectMany over a single empty array yields nothing, so after Union the list is
            // exactly the four properties below, in this order.
            InputList = new[]
            {
                new InputProperty[0],
            }.SelectMany(array => array).Union(new[]
            {
                new InputProperty()
                {
                    // The enum values 1, -1 and 0 are passed unchanged to the native detector as
                    // its polarity argument.
                    Code = "ScanType",
                    Name = "检测方式",
                    Description = "检测方式",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new[]
                    {
                        new EnumItem() { Name = "暗到明", Value = 1 },
                        new EnumItem() { Name = "明到暗", Value = -1 },
                        new EnumItem() { Name = "不区别", Value = 0 }
                    },
                    DefaultValue = 0
                },
                new InputProperty()
                {
                    Code = "ContrastThreshold",
                    Name = "浓淡差",
                    ValueType = PropertyValueType.Int,
                    Description = "边缘处的像素与周围的最小浓淡差度",
                    DefaultValue = 30,
                    MinValue = 1,
                    MaxValue = 255
                },
                new InputProperty()
                {
                    Code = "DenoiseWidth",
                    Name = "去噪宽度",
                    ValueType = PropertyValueType.Int,
                    Description = "去噪宽度",
                    DefaultValue = 5,
                    MinValue = 1,
                    MaxValue = 999
                },
                new InputProperty()
                {
                    Code = "Delimiter",
                    Name = "分割符",
                    Description = "多个条码之间的分割符",
                    ValueType = PropertyValueType.String,
                    DefaultValue = ","
                },
            }).ToArray();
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
        /// Defaults to one sector canvas tool with a fresh GUID. DoRun reads only entry 0 and
        /// expects its AutoRoiData to be a SetSectorRoi.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new SetSectorRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Sector } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            var roiData = CanvasTools[0].AutoRoiData as SetSectorRoi;

            // Inputs are parsed on every run, so an edited value takes effect on the next run.
            int scanType = (InputProperties["ScanType"].Value).ParseInt();
            int contrastThreshold = (InputProperties["ContrastThreshold"].Value).ParseInt();
            int denoiseWidth = (InputProperties["DenoiseWidth"].Value).ParseInt();

            // Filled through ref by the native calls below.
            PointF[] locations = null;
            float[] angles = null;
            Bitmap newBitmap = null;
            try
            {
                // The larger radius sets the sub-image size, so the whole ring fits. For example,
                // inner 40 and outer 100 give a 200 x 200 sub-image centred on the sector centre.
                var max = (int)(roiData.InnerRadius > roiData.OuterRadius ? roiData.InnerRadius : roiData.OuterRadius);
                // The sub-image is turned by the sector's angle, so the sector's own angles hold in
                // it and the points are turned back by the same angle below.
                if (!Instance.getSub(Image, (int)roiData.CenterX, (int)roiData.CenterY, max * 2, max * 2, roiData.Angle, ref newBitmap))
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败",
                    };
                }

                // An empty delimiter is rejected because only its first character is read when the
                // output strings are built.
                if (InputProperties["Delimiter"].Value.ToString().Length == 0)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "请输入分割符",
                    };
                }

                // The circle centre is the sub-image's middle, since the sub-image was cut around
                // the sector centre. Radii and start and end angles go in unchanged because the
                // sub-image was already turned by the sector's angle.
                if (!Instance.detectCenterInterceptCircle(
                    newBitmap, new Point(newBitmap.Width / 2, newBitmap.Height / 2),
                    roiData.InnerRadius, roiData.OuterRadius, roiData.StartAngle, roiData.EndAngle,
                    scanType, contrastThreshold, denoiseWidth, ref locations, ref angles))
                {
                    // LastError carries the native detector's failure text into the result
                    // message.
                    return new OperationResult()
                    {
                        Success = false,
                        Message = LastError,
                    };
                }

                // A successful call that found nothing is still a failure, and it also keeps Min,
                // Average and Max below from running on an empty array.
                if (locations.Length == 0 || angles.Length == 0)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = $"未找到边缘点",
                    };
                }

                // Only the first character is used. For example, ";;" gives ';'.
                var delimiter = (InputProperties["Delimiter"].Value).ToString().ToCharArray()[0];
                var anglesStr = "";
                foreach (var w in angles)
                {
                    // Each angle is written with two decimals, so 12.345 becomes "12.35".
                    anglesStr += w.ToString("F2") + delimiter;
                }
                // Removes the delimiter left after the last angle.
                anglesStr = anglesStr.TrimEnd(delimiter);

                var points = "";
                foreach (PointF point in locations)
                {
                    // Points are flattened as X,Y,X,Y and truncated to int. For example, (10.7,
                    // 20.2) gives "10,20". They stay in sub-image coordinates, not source-image
                    // ones.
                    points += $"{(int)point.X}{delimiter}{(int)point.Y}{delimiter}";
                }
                points = points.TrimEnd(delimiter);

                OutputProperties["Count"].Value = angles.Length;
                OutputProperties["Angles"].Value = anglesStr;
                // Min, Average and Max run over the same array that Count reports, and emptiness
                // was ruled out above.
                OutputProperties["MinAngle"].Value = angles.Min();
                OutputProperties["AvgAngle"].Value = angles.Average();
                OutputProperties["MaxAngle"].Value = angles.Max();
                OutputProperties["Points"].Value = points;

                // Holds each edge point in source-image coordinates, for the drawing below.
                var resultPointFs = new PointF[locations.Length];

                for (var i = 0; i < locations.Length; i++)
                {
                    // Builds the offset from the sub-image centre, using integer halves of its
                    // size. Turning that offset by the sector's angle and adding the sector centre
                    // maps it back. For example, in a 200 x 200 sub-image, (150, 100) gives offset
                    // (50, 0); at angle 0 this becomes (CenterX + 50, CenterY).
                    double vx = locations[i].X - newBitmap.Width / 2;
                    double vy = locations[i].Y - newBitmap.Height / 2;
                    VectorUtility.RotateVector(ref vx, ref vy, (double)roiData.Angle);
                    var renderPoint = new RenderPoint();
                    renderPoint.Location = new PointF((float)(vx + roiData.CenterX), (float)(vy + roiData.CenterY));
                    renderPoint.Radius = 3;

                    // Each edge point is drawn as a circle of radius 3 on the output overlay.
                    _outputRoiDatas.Add(renderPoint);
                    resultPointFs[i] = new PointF(renderPoint.CenterX, renderPoint.CenterY);
                }

                // Draws a spoke from each point to the sector centre. This loop stops before the
                // last point, which gets its spoke from the statement after it.
                for (var i = 0; i < resultPointFs.Length - 1; i++)
                {
                    _outputRoiDatas.Add(new RenderLine(resultPointFs[i],
                        new PointF(roiData.CenterX, roiData.CenterY)));
                }

                _outputRoiDatas.Add(new RenderLine(resultPointFs[locations.Length - 1],
                    new PointF(roiData.CenterX, roiData.CenterY)));

                // Only when MinAngle is NG and has a lower limit is each angle below that limit
                // highlighted. The highlight is the segment between point i and point i + 1.
                if (OutputProperties["MinAngle"].IsNg())
                {
                    if (OutputProperties["MinAngle"].LowerLimit != null)
                    {
                        var limit = (OutputProperties["MinAngle"].LowerLimit).ParseFloat();
                        for (var i = 0; i < angles.Length; i++)
                        {
                            if (angles[i] < limit)
                            {
                                _outputRoiDatas.Add(new RenderLine(resultPointFs[i], resultPointFs[i + 1]));
                            }
                        }
                    }
                }

                // AvgAngle is checked against both limits, so an angle above the high limit or
                // below the low limit is highlighted the same way.
                if (OutputProperties["AvgAngle"].IsNg())
                {
                    if (OutputProperties["AvgAngle"].HighLimit != null)
                    {
                        var limit = (OutputProperties["AvgAngle"].HighLimit).ParseFloat();
                        for (var i = 0; i < angles.Length; i++)
                        {
                            if (angles[i] > limit)
                            {
                                _outputRoiDatas.Add(new RenderLine(resultPointFs[i], resultPointFs[i + 1]));
                            }
                        }
                    }
                    if (OutputProperties["AvgAngle"].LowerLimit != null)
                    {
                        var limit = (OutputProperties["AvgAngle"].LowerLimit).ParseFloat();
                        for (var i = 0; i < angles.Length; i++)
                        {
                            if (angles[i] < limit)
                            {
                                _outputRoiDatas.Add(new RenderLine(resultPointFs[i], resultPointFs[i + 1]));
                            }
                        }
                    }
                }

                // MaxAngle highlights each angle above its high limit.
                if (OutputProperties["MaxAngle"].IsNg())
                {
                    if (OutputProperties["MaxAngle"].HighLimit != null)
                    {
                        var limit = (OutputProperties["MaxAngle"].HighLimit).ParseFloat();
                        for (var i = 0; i < angles.Length; i++)
                        {
                            if (angles[i] > limit)
                            {
                                _outputRoiDatas.Add(new RenderLine(resultPointFs[i], resultPointFs[i + 1]));
                            }
                        }
                    }
                }

                return new OperationResult
                {
                    Success = true,
                };
            }
            finally
            {
                // Runs on every path, including the early returns, so the sub-image from getSub is
                // always released.
                newBitmap?.Dispose();
            }
        }
    }
}
