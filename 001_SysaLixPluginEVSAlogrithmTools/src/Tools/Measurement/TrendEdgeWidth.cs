/*
 * Measures the narrowest and widest spans between edges inside a rotated rectangular region of the
 * image and publishes them as tool outputs. The static constructor builds one input list (scan
 * type, scan direction, contrast, denoise width) and one output list (the two widths plus the
 * endpoint coordinates of each), and every instance hands out those same arrays. DoRun cuts the
 * region out as a sub-image and passes it with the inputs to the native edge search. It copies the
 * two widths and the first four returned edge points into the outputs. It then maps every edge
 * point from sub-image coordinates back into image coordinates to draw markers and connecting
 * lines, and it disposes the sub-image on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.AI.Yolo;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("5603081a-0809-44df-af1c-6b134e74acc7")]
    [AlgorithmTool("GeometricMeasurementWidth", "TrendEdgeWidth", "最大宽度/最小宽度", "多点检测，并输出范围内边缘间的宽度。该工具适用于同时检测范围内的最大宽度和最小宽度", 999, true)]
    public class TrendEdgeWidth : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once by the static constructor and shared by all instances, so GetInputProperties
        /// and GetOutputProperties return the same array reference every time.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;
        static TrendEdgeWidth()
        {
            OutputList = new OutputProperty[] {
                new OutputProperty()
                {
                    // Each Code is the key DoRun uses to write the value through OutputProperties,
                    // so renaming a Code here means changing the matching string in DoRun as well.
                    Code = "MinWidth",
                    Name="最小宽度",
                    Description="最小宽度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "MaxWidth",
                    Name="最大宽度",
                    Description="最大宽度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Min_Width_Point_1_X",
                    Name="最小宽度顶点1的坐标X",
                    Description="最小宽度顶点1的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Min_Width_Point_1_Y",
                    Name="最小宽度顶点1的坐标Y",
                    Description="最小宽度顶点1的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Min_Width_Point_2_X",
                    Name="最小宽度顶点2的坐标X",
                    Description="最小宽度顶点2的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Min_Width_Point_2_Y",
                    Name="最小宽度顶点2的坐标Y",
                    Description="最小宽度顶点2的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Max_Width_Point_1_X",
                    Name="最大宽度顶点1的坐标X",
                    Description="最大宽度顶点1的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Max_Width_Point_1_Y",
                    Name="最大宽度顶点1的坐标Y",
                    Description="最大宽度顶点1的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Max_Width_Point_2_X",
                    Name="最大宽度顶点2的坐标X",
                    Description="最大宽度顶点2的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Max_Width_Point_2_Y",
                    Name="最大宽度顶点2的坐标Y",
                    Description="最大宽度顶点2的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
            };

            // The single empty array contributes nothing to SelectMany, so the resulting list is
            // exactly the four properties passed to Union, in order, with any duplicates removed.
            InputProperty[][] arrays = new InputProperty[][] { new InputProperty[0] };
            InputList = arrays.SelectMany(array =>
            {
                return array;
            })
                .Union(new InputProperty[] {
                    new InputProperty()
                    {
                        // The chosen item's Value (1, -1 or 0, default 0) is read by DoRun as an
                        // int and passed unchanged to the edge search as its scan type.
                        Code = "ScanType",
                        Name = "检测方式",
                        Description = "检测方式",
                        ValueType = PropertyValueType.Enum,
                            EnumItems = new EnumItem[]
                        {
                            new EnumItem()
                            {
                                Name = "暗到明",
                                Value = 1
                            },
                            new EnumItem()
                            {
                                Name = "明到暗",
                                Value = -1
                            },
                            new EnumItem()
                            {
                                Name = "不区别",
                                Value = 0
                            }
                        },
                        DefaultValue = 0
                    },
                    new InputProperty()
                    {
                        Code = "ScanDirection",
                        Name = "检测方向",
                        Description = "检测方向",
                        ValueType = PropertyValueType.Enum,
                            EnumItems = new EnumItem[]
                        {
                            new EnumItem()
                            {
                                // Values 0 and 1 reach the edge search unchanged as its scan
                                // direction argument.
                                Name = "上下",
                                Value = 0
                            },
                            new EnumItem()
                            {
                                Name = "左右",
                                Value = 1
                            }
                        },
                        DefaultValue = 0
                    },

                    new InputProperty()
                    {
                        Code = "Contrast",
                        Name="浓淡差",
                        ValueType = PropertyValueType.Int,
                        Description="边缘处的像素与周围的最小浓淡差",
                        DefaultValue = 30,
                        MinValue = 1,
                        MaxValue = 255,
                    },
                    new InputProperty()
                    {
                        Code = "DenoiseWidth",
                        Name="去噪宽度",
                        ValueType = PropertyValueType.Int,
                        Description="去噪宽度",
                        DefaultValue = 5,
                        MinValue = 1,
                        MaxValue = 999,
                    },
                })
                .ToArray();
        }

        /// <summary>
        /// Returns the shared static list rather than a copy.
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
        /// There is no initializer here, so the list must be assigned with at least one entry
        /// before DoRun, which reads index 0.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The region's centre, size and angle define both the sub-image cut and the later
            // mapping of points back into image coordinates.
            var rect = CanvasTools[0].AutoRoiData;

            // Each input is parsed with 0 as the fallback argument to ParseInt.
            int scanType = InputProperties["ScanType"].Value.ParseInt(0);
            int scanDirection = InputProperties["ScanDirection"].Value.ParseInt(0);
            var contrast = InputProperties["Contrast"].Value.ParseInt(0);
            var denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt(0);

            PointF[] edgePoints = null;
            float minWidth = 0,maxWidth = 0;

            //检索边缘点
            Bitmap sub = null;

            try
            {
                // Centre and size are truncated to int for the cut, while the angle is passed as
                // is; for example a centre of (120.7, 45.9) is cut at (120, 45).
                if (!EVSArithmCaller.EVSArithm.Instance.getSub(Image
                    , (int)rect.CenterX, (int)rect.CenterY
                    , (int)rect.Width, (int)rect.Height
                    , rect.Angle
                    , out sub))
                {
                    return new OperationResult<Bitmap>()
                    {
                        Success = false,
                        Message = "子图获取失败"
                    };
                }

                // The out arguments come back in the order maxWidth, then minWidth, so swapping
                // them here would swap the two published widths; on failure the message is taken
                // from the static LastError.
                if (!EVSArithmCaller.EVSArithm.Instance.detectIntevalMaxMinXY(sub
                    , Rectangle.Empty
                    , scanType
                    , scanDirection
                    , contrast, denoiseWidth, out maxWidth ,out minWidth , out edgePoints))
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = EVSArithmCaller.EVSArithm.LastError
                    };
                }

                // A successful search can still return no points, which is reported as a failure
                // before any output is written.
                if (edgePoints.Length == 0)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = "未找到边缘点"
                    };
                }


                OutputProperties["MinWidth"].Value = minWidth;
                OutputProperties["MaxWidth"].Value = maxWidth;


                // The code reads the returned points as pairs: indices 0 and 1 are the endpoints
                // of the minimum width, and 2 and 3 those of the maximum width, all in sub-image
                // coordinates.
                OutputProperties["Min_Width_Point_1_X"].Value = edgePoints[0].X;
                OutputProperties["Min_Width_Point_1_Y"].Value = edgePoints[0].Y;

                OutputProperties["Min_Width_Point_2_X"].Value = edgePoints[1].X ;
                OutputProperties["Min_Width_Point_2_Y"].Value = edgePoints[1].Y;

                OutputProperties["Max_Width_Point_1_X"].Value =edgePoints[2].X ;
                OutputProperties["Max_Width_Point_1_Y"].Value =edgePoints[2].Y ;

                OutputProperties["Max_Width_Point_2_X"].Value = edgePoints[3].X ;
                OutputProperties["Max_Width_Point_2_Y"].Value = edgePoints[3].Y;


                //算法绘制 边缘点指示点
                PointF[] renderPoints = new PointF[edgePoints.Length];
                // Each point is shifted so the sub-image centre becomes the origin, rotated by the
                // region angle, then offset by the region centre; for example with a 200×100
                // sub-image, centre (500, 300) and angle 0, the point (150, 20) becomes (50, -30)
                // and then (550, 270).
                for (int i = 0; i < edgePoints.Length; i++)
                {
                    // Width / 2 is integer division, so an odd width such as 101 gives an offset
                    // of 50.
                    var x = edgePoints[i].X - sub.Width / 2;
                    var y = edgePoints[i].Y - sub.Height / 2;

                    Geometry.VectorUtility.RotateVector(ref x, ref y, (float)rect.Angle);

                    RenderPoint point = new RenderPoint();

                    point.Location = new PointF((float)(x + rect.CenterX), (float)(y + rect.CenterY));
                    point.Radius = 3;
                    _outputRoiDatas.Add(point);
                    // The marker's centre is read back so the lines below start and end exactly on
                    // the drawn markers.
                    renderPoints[i] = new PointF((float)point.CenterX, (float)point.CenterY);
                }


                //算法绘制 边缘线
                for (int i = 0; i < renderPoints.Length/2; i++)
                {
                    // Consecutive points are joined as pairs (0-1, 2-3, …); Length / 2 truncates,
                    // so with an odd count the last point gets a marker but no line.
                    _outputRoiDatas.Add(new RenderLine(renderPoints[i * 2], renderPoints[i * 2 + 1])
                    {
                        StrokeWidth = 2,
                    });
                }



                return new OperationResult()
                {
                    Success = true
                };
            }
            finally
            {
                // Runs on every return path, including the early failures; the null check covers
                // the case where no sub-image was produced.
                sub?.Dispose();
            }
        }
    }
}
