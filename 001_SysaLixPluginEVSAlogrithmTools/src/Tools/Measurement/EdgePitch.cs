/*
 * Measures the distances between edges found in one rotated region of interest and publishes the
 * count, each distance, the minimum, average and maximum, and the edge point coordinates as
 * outputs. A static constructor builds the input and output property tables once, and the two
 * getters hand them to the host. DoRun reads the first canvas tool's ROI, cuts that region out of
 * the image and passes it with the scan settings to the external edge routine. Distances come back
 * in pixels and are scaled by LengthPerPixel. Points are mapped back to full-image coordinates as
 * markers, and segments whose width breaks a failed limit are drawn as lines.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("e53681bd-5d1f-4789-b350-0e31b48bf0cf")]
    [AlgorithmTool("GeometricMeasurementWidth", "EdgePitch", "中心节距", "当检测到复数边缘时，奇数个到偶数个边缘作为一个配对，将各个配对间的中心距离作为中心节距进行输出", 999, true)]
    public class EdgePitch : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Shared by every instance and filled once in the static constructor; the Code of each
        /// entry is the key DoRun uses to read InputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// Shared output table; DoRun writes results by these Code strings, so renaming a Code here
        /// also requires changing the matching key in DoRun.
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        static EdgePitch()
        {
            // The four entries flagged as judge conditions are the ones DoRun later checks with
            // IsNg. The string outputs Widths and Points carry only text for display or export.
            OutputList = new OutputProperty[] { new OutputProperty()
        {
            Code = "Count",
            Name = "个数",
            Description = "个数",
            ValueType = PropertyValueType.Int,
            IsJudgeCondition = true,
        },
            new OutputProperty()
        {
            Code = "Widths",
            Name = "节距",
            Description = "节距，用,号分隔",
            ValueType = PropertyValueType.String
        },
        new OutputProperty()
        {
            Code = "MinWidth",
            Name = "最小节距",
            Description = "最小节距",
            ValueType = PropertyValueType.Float,
            IsJudgeCondition = true,
        },
        new OutputProperty()
        {
            Code = "AvgWidth",
            Name = "平均节距",
            Description = "平均节距",
            ValueType = PropertyValueType.Float,
            IsJudgeCondition = true,
        },
        new OutputProperty()
        {
            Code = "MaxWidth",
            Name = "最大节距",
            Description = "最大节距",
            ValueType = PropertyValueType.Float,
            IsJudgeCondition = true,
        },
        new OutputProperty()
        {
            Code = "Points",
            Name = "边缘点坐标",
            Description = "边缘点坐标，用,号分隔",
            ValueType = PropertyValueType.String
        } };
            InputList = new InputProperty[] { }.Union(new InputProperty[5]
            {   new InputProperty()
            {
                // ScanType and ScanDirection are stored as enum choices, but DoRun passes their
                // raw Value integers straight to detectCenterInterceptXY. The numbers below are
                // therefore what that routine receives, not list positions.
                Code = "ScanType",
                Name = "检测方式",
                Description = "检测方式",
                ValueType = PropertyValueType.EnumChoice,
                EnumItems = new EnumItem[3]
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
            new InputProperty()
            {
                Code = "ScanDirection",
                Name = "检测方向",
                Description = "检测方向",
                ValueType = PropertyValueType.EnumChoice,
                EnumItems = new EnumItem[4]
                {
                    new EnumItem
                    {
                        // Direction values are not in list order (1, 0, 3, 2), so adding or
                        // reordering items must keep each Value paired with its label.
                        Name = "从上往下",
                        Value = 1
                    },
                    new EnumItem
                    {
                        Name = "从下往上",
                        Value = 0
                    },
                    new EnumItem
                    {
                        Name = "从左往右",
                        Value = 3
                    },
                    new EnumItem
                    {
                        Name = "从右往左",
                        Value = 2
                    }
                },
                DefaultValue = 0
            },
            new InputProperty()
            {
                Code = "Contrast",
                Name = "边界最小浓淡差",
                ValueType = PropertyValueType.Int,
                Description = "边缘处的像素与周围的最小浓淡差",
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
            }}).ToArray();
        }

        /// <summary>
        /// Returns the shared static array itself, so every tool instance exposes the same property
        /// definitions.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return EdgePitch.InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return EdgePitch.OutputList;
        }

        public override List<CanvasToolInfo> CanvasTools { get; set; }

        /// <summary>
        /// Edit mode is not consulted here; the same measurement runs either way.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // Only the first canvas tool is used, so at least one must be configured before
            // running.
            IRoiData roi = CanvasTools[0].AutoRoiData;
            int scanType = InputProperties["ScanType"].Value.ParseInt(0);
            int scanDirection = InputProperties["ScanDirection"].Value.ParseInt(0);
            int contrast = InputProperties["Contrast"].Value.ParseInt(0);
            int denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt(0);
            PointF[] pointFs = null;
            float[] widthList = null;
            Bitmap subImage = null;
            try
            {
                // Cuts the rotated ROI out of the image with its centre, size and angle truncated
                // to integers. Every later coordinate is relative to this sub-image until the
                // mapping loop converts it back.
                if (!EVSArithm.Instance.getSub(base.Image, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width, (int)roi.Height, roi.Angle, ref subImage))
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败"
                    };
                }
                // Checked after the sub-image is obtained; the finally block still disposes the
                // sub-image on this early return.
                if (InputProperties["Delimiter"].Value.ToString().Length == 0)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "请输入分割符"
                    };
                }
                // An empty Rectangle is passed as the area, and the external routine fills pointFs
                // and widthList. On failure, its LastError text becomes the result message.
                if (!EVSArithm.Instance.detectCenterInterceptXY(subImage, Rectangle.Empty, scanType, scanDirection, contrast, denoiseWidth, ref pointFs, ref widthList))
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }
                // A successful call that finds no edges or no widths is still reported as a
                // failure, which also keeps Min, Average and Max below from running on an empty
                // array.
                if (pointFs.Length == 0 || widthList.Length == 0)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "未找到边缘点"
                    };
                }
                // Converts each distance from pixels to the calibrated unit in place. For example,
                // 12 px with LengthPerPixel 0.5 becomes 6.
                for (int i = 0; i < widthList.Length; i++)
                {
                    widthList[i] *= (float)base.LengthPerPixel;
                }
                // Only the first character of the Delimiter text is used. A value like "; " yields
                // ';'.
                char delimiter = InputProperties["Delimiter"].Value.ToString().ToCharArray()[0];
                string width = "";
                float[] array = widthList;
                foreach (float item in array)
                {
                    // Builds the list with a trailing delimiter that is trimmed afterward. For
                    // example, widths 6 and 7.5 give "6.000,7.500".
                    width = width + item.ToString("F3") + delimiter;
                }
                width = width.TrimEnd(delimiter);
                string pointsStr = "";
                foreach (PointF edgePoint in pointFs)
                {
                    // Each point adds X and Y truncated to integers, each followed by the
                    // delimiter. For example, (10.7, 20.2) and (30, 40) give "10,20,30,40" once
                    // the trailing comma is trimmed.
                    pointsStr += string.Format("{0}{1}{2}{3}", (int)edgePoint.X, delimiter, (int)edgePoint.Y, delimiter);
                }
                pointsStr = pointsStr.TrimEnd(delimiter);
                // Count is the number of widths, not the number of edge points.
                base.OutputProperties["Count"].Value = widthList.Length;
                base.OutputProperties["Widths"].Value = width;
                // Minimum, average and maximum are taken from the scaled widths. For 6 and 7.5
                // they are 6, 6.75 and 7.5.
                base.OutputProperties["MinWidth"].Value = widthList.Min();
                base.OutputProperties["AvgWidth"].Value = widthList.Average();
                base.OutputProperties["MaxWidth"].Value = widthList.Max();
                base.OutputProperties["Points"].Value = pointsStr;
                PointF[] allPointsF = new PointF[pointFs.Length];
                for (int i = 0; i < pointFs.Length; i++)
                {
                    // Shifts each point so the sub-image centre is the origin, using integer
                    // halves of its size, then rotates by the ROI angle and adds the ROI centre.
                    // With a 100×40 sub-image and angle 0, point (60, 25) maps to (CenterX+10,
                    // CenterY+5).
                    double x = pointFs[i].X - subImage.Width / 2;
                    double y = pointFs[i].Y - subImage.Height / 2;
                    VectorUtility.RotateVector(ref x, ref y, roi.Angle);
                    RenderPoint point = new RenderPoint
                    {
                        Location = new PointF((float)(x + (double)roi.CenterX), (float)(y + (double)roi.CenterY)),
                        Radius = 3f
                    };
                    // Each edge gets a 3-pixel marker. Its full-image centre is kept in allPointsF
                    // so failed widths can be drawn between neighbouring points.
                    _outputRoiDatas.Add(point);
                    allPointsF[i] = new PointF(point.CenterX, point.CenterY);
                }
                // Runs only when the output reports NG and a lower limit exists. Each width below
                // that limit is drawn as a line from edge point j to edge point j+1.
                if (base.OutputProperties["MinWidth"].IsNg() && base.OutputProperties["MinWidth"].LowerLimit != null)
                {
                    float minWidth = base.OutputProperties["MinWidth"].LowerLimit.ParseFloat(0f);
                    for (int j = 0; j < widthList.Length; j++)
                    {
                        if (widthList[j] < minWidth)
                        {
                            _outputRoiDatas.Add(new RenderLine(allPointsF[j], allPointsF[j + 1]));
                        }
                    }
                }
                // When the average fails, individual widths are checked against the average's own
                // limits. A segment may be added more than once if it also matches the minimum or
                // maximum checks.
                if (base.OutputProperties["AvgWidth"].IsNg())
                {
                    if (base.OutputProperties["AvgWidth"].HighLimit != null)
                    {
                        float avgWidth = base.OutputProperties["AvgWidth"].HighLimit.ParseFloat(0f);
                        for (int k = 0; k < widthList.Length; k++)
                        {
                            if (widthList[k] > avgWidth)
                            {
                                _outputRoiDatas.Add(new RenderLine(allPointsF[k], allPointsF[k + 1]));
                            }
                        }
                    }
                    if (base.OutputProperties["AvgWidth"].LowerLimit != null)
                    {
                        float avgWidth2 = base.OutputProperties["AvgWidth"].LowerLimit.ParseFloat(0f);
                        for (int l = 0; l < widthList.Length; l++)
                        {
                            if (widthList[l] < avgWidth2)
                            {
                                _outputRoiDatas.Add(new RenderLine(allPointsF[l], allPointsF[l + 1]));
                            }
                        }
                    }
                }
                // Same as the minimum check, but it draws each width above the maximum's high
                // limit.
                if (base.OutputProperties["MaxWidth"].IsNg() && base.OutputProperties["MaxWidth"].HighLimit != null)
                {
                    float maxWidth = base.OutputProperties["MaxWidth"].HighLimit.ParseFloat(0f);
                    for (int m = 0; m < widthList.Length; m++)
                    {
                        if (widthList[m] > maxWidth)
                        {
                            _outputRoiDatas.Add(new RenderLine(allPointsF[m], allPointsF[m + 1]));
                        }
                    }
                }
                // Success means the measurement ran. Whether the limits passed is carried by the
                // outputs' NG state, not by this result.
                return new OperationResult
                {
                    Success = true
                };
            }
            finally
            {
                // Runs on every exit path, including the early failure returns. The null check
                // covers the case where getSub produced no sub-image.
                subImage?.Dispose();
            }
        }
    }
}
