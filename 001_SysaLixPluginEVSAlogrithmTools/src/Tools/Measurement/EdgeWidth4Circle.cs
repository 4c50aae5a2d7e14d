/*
 * Measures the distance between two edges found inside a sector (ring segment) of the input image.
 * The static constructor builds the input and output tables once, and the two getters hand them
 * out to all instances. DoRun reads the sector from the first canvas tool and crops a square
 * around its centre. It runs the native detectIntevalCircle on that crop and maps the edge points
 * back into source-image coordinates. It writes the width and the first two points as outputs,
 * draws every point, and disposes the crop on every exit path.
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
    [JsonSerializeFlag("d7a5616c-5c83-427a-8913-42b70c478f96")]
    [AlgorithmTool(AlgorithmType.GeometricMeasurementWidth, "EdgeWidth4Circle", "边缘宽度（圆环）", "检测圆环范围内的2个边缘间的宽度")]
    public class EdgeWidth4Circle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and returned as the same array to every instance,
        /// so a change to an element is seen by all of them.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static EdgeWidth4Circle()
        {
            // DoRun writes these by Code: Width comes from the native result and the point pairs
            // from the first two converted edge points, so a renamed Code here must also change
            // there.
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
            // The query flattens an empty InputProperty array and unions it with the four
            // properties below. Union keeps declared order and drops entries that compare equal,
            // so the result is these four inputs in this order.
            InputList = (from array in new[]
                {
                    new InputProperty[]
                    {
                    }
                } from item in array select item).Union(new[]
                    {
                        new InputProperty
                        {
                            // DoRun negates this flag before passing it to detectIntevalCircle, so
                            // the default true reaches the native call as false.
                            Code = "InnerToOuter",
                            Name = "从内往外",
                            ValueType = PropertyValueType.Bool,
                            Description = "从内往外",
                            DefaultValue = true
                        },
                        new InputProperty
                        {
                            Code = "ScanType",
                            Name = "检测方式",
                            Description = "检测方式",
                            ValueType = PropertyValueType.Enum,
                            EnumItems = new[]
                            {
                                new EnumItem
                                {
                                    // The Value of the chosen item (1, -1 or 0) is parsed as an
                                    // int and passed unchanged as the scan type.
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
                            Code = "ContrastThreshold",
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
        /// One sector canvas tool with a fresh GUID per instance. DoRun reads index 0 and casts its
        /// AutoRoiData to SetSectorRoi, so a sector ROI must stay first.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new SetSectorRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Sector } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The as cast gives null when the ROI data is not a SetSectorRoi, and the first member
            // access on roi then throws.
            SetSectorRoi roi = CanvasTools[0].AutoRoiData as SetSectorRoi;
            bool innerToOuter = InputProperties["InnerToOuter"].Value.ParseBool();
            int scanType = InputProperties["ScanType"].Value.ParseInt();
            int contrastThreshold = InputProperties["ContrastThreshold"].Value.ParseInt();
            int denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt();

            Point[] pts = null;
            float width = 0;
            Bitmap subImg = null;
            try
            {
                // Half the side of the square crop: the larger radius truncated to int, plus one.
                // With InnerRadius 40 and OuterRadius 60.7, w is 61 and the crop is 122×122,
                // centred on the sector centre.
                int w = (int)(roi.InnerRadius > roi.OuterRadius ? roi.InnerRadius : roi.OuterRadius) + 1;
                // The crop is turned by the sector's angle, so edge points come back in the
                // sector's own axes.
                if (!EVSArithm.Instance.getSub(Image, (int)roi.CenterX, (int)roi.CenterY, w * 2, w * 2, roi.Angle, out subImg))
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败",
                    };
                }

                // Detection works in crop coordinates, so the centre passed is the crop midpoint.
                // Radii and start/end angles go through unchanged, and the direction flag is the
                // negated InnerToOuter.
                if (!EVSArithm.Instance.detectIntevalCircle(subImg, new Point(subImg.Width / 2, subImg.Height / 2), roi.InnerRadius, roi.OuterRadius, roi.StartAngle, roi.EndAngle, scanType, !innerToOuter, contrastThreshold, denoiseWidth, out pts, out width))
                {
                    // On a native failure the message is taken from the static LastError.
                    return new OperationResult
                    {
                        Success = false,
                        Message = EVSArithm.LastError,
                    };
                }

                // Fewer than two points count as failure even when the native call reports success.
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
                    // Each point is made relative to the crop centre (integer halves), rotated
                    // back by the sector angle and moved to the sector centre. With a 122×122
                    // crop, (91, 61) becomes (30, 0), is rotated by roi.Angle, then offset by
                    // (CenterX, CenterY).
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
                    // Every found point gets a radius-3 marker, not only the two written to the
                    // outputs.
                    _outputRoiDatas.Add(point);
                    arr[i] = new PointF(point.CenterX, point.CenterY);
                }

                // Only the first two points feed the outputs, in source-image coordinates; the
                // check above guarantees both exist.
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
                // Runs on every return, the early failures included, so the crop is released. The
                // null check covers getSub throwing before subImg was assigned.
                subImg?.Dispose();
            }
        }
    }
}
