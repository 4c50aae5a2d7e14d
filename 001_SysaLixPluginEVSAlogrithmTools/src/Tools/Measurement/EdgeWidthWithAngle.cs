/*
 * Measures the distance between two edges inside a rotated rectangle drawn on the input image. The
 * input and output tables are built once in the static constructor and shared by all instances.
 * DoRun crops the rectangle's area at the rectangle's angle and runs the native detectIntevalXY on
 * the whole crop. It then maps each edge point from crop coordinates back to the source image. It
 * outputs the width and the first two points, draws every point, and disposes the crop on every
 * exit path.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EVSArithmCaller;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// 边缘宽度（任意角度）
    /// </summary>
    [JsonSerializeFlag("b2ebd82e-373a-47d4-98a5-4da66e284a93")]
    [AlgorithmTool(AlgorithmType.GeometricMeasurementWidth, "EdgeWidthWithAngle", "边缘宽度（任意角度）", "检测范围内的2个边缘间的宽度")]
    public class EdgeWidthWithAngle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor; GetInputProperties returns this same array to
        /// every instance, so a change to an element is shared.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static EdgeWidthWithAngle()
        {
            // DoRun looks these up by Code. Width takes the native width, and the point pairs take
            // the first two edge points after conversion to source-image coordinates.
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    Code = "Width",
                    Name = "宽度",
                    Description = "边缘宽度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty
                {
                    Code = "Point_1_X",
                    Name = "边缘位置1的坐标X",
                    Description = "边缘位置1的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty
                {
                    Code = "Point_1_Y",
                    Name = "边缘位置1的坐标Y",
                    Description = "边缘位置1的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty
                {
                    Code = "Point_2_X",
                    Name = "边缘位置2的坐标X",
                    Description = "边缘位置2的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty
                {
                    Code = "Point_2_Y",
                    Name = "边缘位置2的坐标Y",
                    Description = "边缘位置2的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
            };
            // An empty InputProperty array is flattened and unioned with the four properties
            // below. Union keeps declared order and drops entries that compare equal, so the
            // result is these four inputs in order.
            InputList = (from array in new[]
            {
                new InputProperty[]
                {
                }
            } from item in array select item).Union(new[]
                {
                    new InputProperty
                    {
                        // The chosen item's Value (1, -1 or 0) is parsed as an int and passed
                        // straight to the native call.
                        Code = "ScanType",
                        Name = "检测方式",
                        Description = "检测方式",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new[]
                        {
                            new EnumItem
                            {
                                Name = "暗到明",
                                Value = 1
                            },
                            new EnumItem
                            {
                                Name = "明到暗",
                                Value = -1
                            },
                            new EnumItem
                            {
                                Name = "不区别",
                                Value = 0
                            }
                        },
                        DefaultValue = 0
                    },
                    new InputProperty
                    {
                        Code = "ScanDirection",
                        Name = "检测方向",
                        Description = "检测方向",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new[]
                        {
                            new EnumItem
                            {
                                // Only 2 and 3 are offered; the chosen value goes to
                                // detectIntevalXY unchanged as the scan direction.
                                Name = "从外向内",
                                Value = 2
                            },
                            new EnumItem
                            {
                                Name = "从内向外",
                                Value = 3
                            },
                        },
                        DefaultValue = 2
                    },
                    new InputProperty
                    {
                        Code = "Contrast",
                        Name = "浓淡差",
                        ValueType = PropertyValueType.Int,
                        Description = "边缘处的像素与周围的最小浓淡差",
                        DefaultValue = 30,
                        MinValue = 1,
                        MaxValue = 255
                    },
                    new InputProperty
                    {
                        Code = "DenoiseWidth",
                        Name = "去噪宽度",
                        ValueType = PropertyValueType.Int,
                        Description = "去噪宽度",
                        DefaultValue = 5,
                        MinValue = 1,
                        MaxValue = 999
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
        /// One rotated-rectangle canvas tool per instance with a fresh GUID. DoRun reads index 0's
        /// AutoRoiData directly for centre, size and angle, so this tool must stay first.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new SetRectRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.RotatedRect } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            var roi = CanvasTools[0].AutoRoiData;
            int scanType = InputProperties["ScanType"].Value.ParseInt();
            int scanDirection = InputProperties["ScanDirection"].Value.ParseInt();
            int contrast = InputProperties["Contrast"].Value.ParseInt();
            int denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt();

            PointF[] pts = null;
            float width = 0;
            Bitmap subImg = null;
            try
            {
                // Centre and size are truncated to int before cropping. A 120.8×40.3 rectangle
                // gives a 120×40 crop taken at roi.Angle, so the crop's axes follow the rectangle.
                if (!EVSArithm.Instance.getSub(Image, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width, (int)roi.Height, roi.Angle, out subImg))
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败",
                    };
                }

                // default(Rectangle) is the all-zero rectangle. Points come back as PointF in crop
                // coordinates, along with the width.
                if (!EVSArithm.Instance.detectIntevalXY(subImg, default(Rectangle), scanType, scanDirection, contrast, denoiseWidth, out pts, out width))
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = EVSArithm.LastError,
                    };
                }

                // A successful call with fewer than two points is still reported as a failure.
                if (pts.Length < 2)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "未找到边缘点",
                    };
                }

                OutputProperties["Width"].Value = width;

                var arr = new PointF[pts.Length];
                for (var i = 0; i < pts.Length; i++)
                {
                    // The crop centre uses integer halves while the points are floats. In a 120×40
                    // crop, (95.5, 20.0) becomes (35.5, 0.0), is rotated back by roi.Angle, then
                    // offset by the rectangle centre.
                    var X = pts[i].X - subImg.Width / 2;
                    var Y = pts[i].Y - subImg.Height / 2;
                    double x = X;
                    double y = Y;
                    VectorUtility.RotateVector(ref x, ref y, roi.Angle);

                    var point = new RenderPoint
                    {
                        Location = new PointF((float)(x + roi.CenterX), (float)(y + roi.CenterY)),
                        Radius = 3
                    };
                    // Every found point is drawn as a radius-3 marker, not just the first two.
                    _outputRoiDatas.Add(point);
                    arr[i] = new PointF(point.CenterX, point.CenterY);
                }

                // The first two points, in source-image coordinates, are the outputs.
                OutputProperties["Point_1_X"].Value = arr[0].X;
                OutputProperties["Point_1_Y"].Value = arr[0].Y;
                OutputProperties["Point_2_X"].Value = arr[1].X;
                OutputProperties["Point_2_Y"].Value = arr[1].Y;

                return new OperationResult
                {
                    Success = true,
                };
            }
            finally
            {
                // Runs on every return, the early failures included. The null check covers getSub
                // throwing before subImg was assigned.
                subImg?.Dispose();
            }
        }
    }
}
