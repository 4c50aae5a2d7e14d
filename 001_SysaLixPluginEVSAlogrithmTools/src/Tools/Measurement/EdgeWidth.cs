/*
 * Measures the width between two edges inside a rotated rectangle of the image. DoRun cuts the
 * rectangle out as an upright sub-image and passes it to the native detector with the chosen
 * polarity, scan direction, contrast and denoise width. The detector returns edge points in
 * sub-image coordinates plus the width. The width is reported as given, and each point is rotated
 * back about the rectangle centre into source-image coordinates. Those points are then drawn, and
 * the first two are written to the coordinate outputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using static EVSArithmCaller.EVSArithm;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("130adac7-f769-441e-a248-4d28981b2f15")]
    [AlgorithmToolAttribute("GeometricMeasurementWidth", "EdgeWidth", "边缘宽度",
        "检测范围内的2个边缘间的宽度", 999, true)]
    public class EdgeWidth : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and shared by all instances; the Get*Properties
        /// overrides return these arrays unchanged.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static EdgeWidth()
        {
            // Every output here is a judge condition, so limits on the width or on either point's
            // coordinates can make the result NG.
            OutputList = new OutputProperty[]
            {
                new OutputProperty()
                {
                    Code  = "Width",
                    Name = "宽度",
                    Description= "边缘宽度",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code  = "Point_1_X",
                    Name = "边缘位置1的坐标X",
                    Description= "边缘位置1的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code  = "Point_1_Y",
                    Name = "边缘位置1的坐标Y",
                    Description= "边缘位置1的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code  = "Point_2_X",
                    Name = "边缘位置2的坐标X",
                    Description= "边缘位置2的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code  = "Point_2_Y",
                    Name = "边缘位置2的坐标Y",
                    Description= "边缘位置2的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true,
                },
            };

            // SelectMany over one empty array adds nothing; the list is exactly the four inputs
            // that follow.
            InputList = new[]
            {
                new InputProperty[0],
            }.SelectMany(array => array).Union(new[]
            {
                new InputProperty()
                {
                    // ScanType, ScanDirection, Contrast and DenoiseWidth values are passed to the
                    // native detector as plain ints.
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
                        Code = "ScanDirection",
                        Name = "检测方向",
                        Description = "检测方向",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new []
                        {
                            new EnumItem(){ Name = "上下，从外向内", Value = 0 },
                            new EnumItem(){ Name = "上下，从内向外", Value = 1 },
                            new EnumItem(){ Name = "左右，从外向内", Value = 2 },
                            new EnumItem(){ Name = "左右，从内向外", Value = 3 },
                        },
                        DefaultValue = 0
                    },
                new InputProperty()
                {
                    Code = "Contrast",
                    Name = "浓淡差",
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
                }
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
        /// DoRun reads only entry 0 of this list and uses its AutoRoiData as the rectangle.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            var roiData = CanvasTools[0].AutoRoiData;

            // Parsed fresh on each run from the current input values.
            int scanType = (InputProperties["ScanType"].Value).ParseInt();
            int scanDirection = (InputProperties["ScanDirection"].Value).ParseInt();
            int contrast = (InputProperties["Contrast"].Value).ParseInt();
            int denoiseWidth = (InputProperties["DenoiseWidth"].Value).ParseInt();

            // Filled through ref by the native detector.
            PointF[] locations = null;
            float width = 0;
            Bitmap newBitmap = null;
            try
            {
                // The sub-image has the rectangle's size and is cut around its centre, turned by
                // its angle. Edges found in it are therefore axis-aligned, and the points are
                // turned back by the same angle below.
                if (!Instance.getSub(Image, (int)roiData.CenterX, (int)roiData.CenterY, (int)roiData.Width,
                    (int)roiData.Height, roiData.Angle, ref newBitmap))
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败",
                    };
                }

                // Passes Rectangle.Empty as the region together with the whole sub-image. The
                // width comes back separately from the located points.
                if (!Instance.detectIntevalXY(newBitmap, Rectangle.Empty, scanType, scanDirection, contrast,
                    denoiseWidth,
                    ref locations, ref width))
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = LastError,
                    };
                }

                // Fewer than two edge points cannot give both edge positions, so the result is
                // rejected.
                if (locations.Length < 2)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = $"未找到边缘点",
                    };
                }

                // The width is taken as returned by the detector, not computed from the two
                // points.
                OutputProperties["Width"].Value = width;

                var resultPointFs = new PointF[locations.Length];

                for (var i = 0; i < locations.Length; i++)
                {
                    // Offset from the sub-image centre, using integer halves of its size. After
                    // rotation by the rectangle's angle, adding the centre gives the source-image
                    // position. For example, in a 120 x 40 sub-image, (90, 20) gives (30, 0),
                    // which at angle 0 becomes (CenterX + 30, CenterY).
                    var vx = locations[i].X - newBitmap.Width / 2;
                    var vy = locations[i].Y - newBitmap.Height / 2;

                    VectorUtility.RotateVector(ref vx, ref vy, roiData.Angle);

                    // Every located point is drawn as a radius-3 circle, even when there are more
                    // than two.
                    var renderPoint = new RenderPoint();
                    renderPoint.Location = new PointF(vx + roiData.CenterX, vy + roiData.CenterY);
                    renderPoint.Radius = 3;

                    _outputRoiDatas.Add(renderPoint);

                    // Collected for the outputs below, in source-image coordinates.
                    resultPointFs[i] = new PointF(renderPoint.CenterX, renderPoint.CenterY);
                }

                // The outputs report the first two edge points in source-image coordinates.
                OutputProperties["Point_1_X"].Value = resultPointFs[0].X;
                OutputProperties["Point_1_Y"].Value = resultPointFs[0].Y;
                OutputProperties["Point_2_X"].Value = resultPointFs[1].X;
                OutputProperties["Point_2_Y"].Value = resultPointFs[1].Y;

                return new OperationResult
                {
                    Success = true,
                };
            }
            finally
            {
                // Runs on every path, including the failure returns, so the sub-image from getSub
                // is always disposed.
                newBitmap?.Dispose();
            }
        }
    }
}
