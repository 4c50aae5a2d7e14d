/*
 * Measures the smallest and largest width of a circular strip, or a circle's diameter, inside one
 * circle ROI. DoRun reads the scan settings of ROI 0 from the input properties and cuts the ROI
 * region out of the image as a sub-image. It passes that sub-image to the EVSArithm routine
 * together with the ROI radii and angle range. The routine returns both widths and the end points
 * of each. These points are mapped from sub-image coordinates back to image coordinates before
 * they are published and drawn. The sub-image belongs to DoRun and is disposed on every exit path.
 */
using SysaLix.AI.Yolo;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// 圆形工件的直径，或圆环工件的宽度
    /// </summary>
    [JsonSerializeFlag("d60de814-8fb3-4855-9196-dda0dfcd4098")]
    [AlgorithmTool("GeometricMeasurementWidth", "CircleStripMinMaxWidth", "最大径（宽度）/最小径（宽度）", "多点检测，并输出圆形工件的直径，或圆环工件的宽度。该工具便于同时检测范围内的最大径（宽度）/最小径（宽度）",
        999, true)]
    public class CircleStripMinMaxWidth : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Union with an empty array adds nothing. It only drops duplicate elements of the ROI
        /// property list by default equality.
        /// </summary>
        private static readonly InputProperty[] InputList = GetSmartRoiProperties<GraspCircleRoi>(0).ToArray()
            .Union(new InputProperty[] { }).ToArray();

        /// <summary>
        /// 继承接口，提供输入参数
        /// </summary>
        /// <returns></returns>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 输出参数，提供输出参数
        /// </summary>
        /// <returns></returns>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty
				{
					// All ten outputs, both widths and the eight coordinates, set IsJudgeCondition
					// to true.
					Code = "MinWidth",
					Name = "最小宽度",
                    Description = "最小宽度",
					ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
				},
                new OutputProperty
				{
					Code = "MaxWidth",
					Name = "最大宽度",
                    Description = "最大宽度",
					ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
				},
            new OutputProperty
                {
                    Code = "Min_Width_Point_1_X",
                    Name = "最小宽度顶点1的坐标X",
                    Description = "最小宽度顶点1的坐标X",
                    ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
                },
            new OutputProperty
                {
                    Code = "Min_Width_Point_1_Y",
                    Name = "最小宽度顶点1的坐标Y",
                    Description = "最小宽度顶点1的坐标Y",
                    ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
                },
            new OutputProperty
                {
                    Code = "Min_Width_Point_2_X",
                    Name = "最小宽度顶点2的坐标X",
                    Description = "最小宽度顶点2的坐标X",
                    ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
                },
            new OutputProperty
                {
                    Code = "Min_Width_Point_2_Y",
                    Name = "最小宽度顶点2的坐标Y",
                    Description = "最小宽度顶点2的坐标Y",
                    ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
                },
            new OutputProperty
                {
                    Code = "Max_Width_Point_1_X",
                    Name = "最大宽度顶点1的坐标X",
                    Description = "最大宽度顶点1的坐标X",
                    ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
                },
            new OutputProperty
                {
                    Code = "Max_Width_Point_1_Y",
                    Name = "最大宽度顶点1的坐标Y",
                    Description = "最大宽度顶点1的坐标Y",
                    ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
                },
            new OutputProperty
                {
                    Code = "Max_Width_Point_2_X",
                    Name = "最大宽度顶点2的坐标X",
                    Description = "最大宽度顶点2的坐标X",
                    ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
                },
            new OutputProperty
                {
                    Code = "Max_Width_Point_2_Y",
                    Name = "最大宽度顶点2的坐标Y",
                    Description = "最大宽度顶点2的坐标Y",
                    ValueType = PropertyValueType.@double,
                    IsJudgeCondition = true,
                }
        };

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// ToolRois
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspCircleRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle } };

        /// <summary>
        /// 算法逻辑，在这里编写算法流程，实现算法细节
        /// </summary>
        /// <returns></returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // The first canvas tool must hold a GraspCircleRoi, because the as cast gives null for
            // any other type.
            var autoRoi = CanvasTools[0].AutoRoiData as GraspCircleRoi;
            // The scan settings are read by keys ending in _0, the same index passed to
            // GetSmartRoiProperties for InputList.
            var scanType = InputProperties["ScanType_0"].Value.ParseInt(0);
            var threshold = InputProperties["ContrastThreshold_0"].Value.ParseInt(0);
            var groupCount = InputProperties["ScanLineGroup_0"].Value.ParseInt(0);
            var denoiseWidth = InputProperties["DenoiseWidth_0"].Value.ParseInt(0);
            var isStabilize = InputProperties["Stabilize_0"].Value.ParseBool();
            var stabilizeWidth = InputProperties["StabilizeWidth_0"].Value.ParseInt(0);
            var subPixelDegree = InputProperties["SubPixelDegree_0"].Value.ParseInt(0);

            PointF[] rPts = null;
            float minWidth = 0;
            float maxWidth = 0;

            // Declared outside the try so the finally block can dispose it on whatever path leaves
            // the method.
            Bitmap sub = null;
            try
            {
                // 取ROI子图
                if (!EVSArithmCaller.EVSArithm.Instance.getSub(
                    Image,
                    (int)autoRoi.CenterX,
                    (int)autoRoi.CenterY,
                    (int)autoRoi.Width,
                    (int)autoRoi.Height,
                    autoRoi.Angle,
                    out sub))
                {
                    // If the ROI cut fails, the run ends with a fixed message, and the finally
                    // block still runs.
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败"
                    };
                }

                // 采用C++算法处理
                if (!EVSArithmCaller.EVSArithm.Instance.detectCircleStripWidthMaxMin(
                    sub,
                    sub.Width / 2,
                    sub.Height / 2,
                    (int)autoRoi.OuterRadius,
                    (int)autoRoi.InnerRadius,
                    autoRoi.StartAngle,
                    autoRoi.EndAngle,
                    scanType,
                    threshold,
                    groupCount,
                    denoiseWidth,
                    isStabilize,
                    stabilizeWidth,
                    subPixelDegree,
                    out maxWidth,
                    out minWidth,
                    out rPts))
                {
                    // A failure inside the EVSArithm routine is reported with its LastError text.
                    return new OperationResult
                    {
                        Success = false,
                        Message = EVSArithmCaller.EVSArithm.LastError
                    };
                }

                // The code below reads indices 0 to 3, so fewer than four points are rejected.
                if (rPts.Length < 4)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "未找到边缘点"
                    };
                }

                // The routine hands back maxWidth before minWidth in its out parameters, and each
                // is stored under its own code here.
                OutputProperties["MinWidth"].Value = minWidth;
                OutputProperties["MaxWidth"].Value = maxWidth;

                // 绘制ROI边缘点
                PointF[] conv = new PointF[rPts.Length];
                // Each returned point is moved from sub-image coordinates back to image
                // coordinates. The point is shifted so the sub-image center is the origin, rotated
                // by the ROI angle, and then moved by the ROI center.
                for (int i = 0; i < rPts.Length; i++)
                {
                    // The sub-image center stands for the ROI center, which is why the routine was
                    // given sub.Width / 2 and sub.Height / 2. Width / 2 is integer division, so a
                    // width of 201 gives 100. Example: in a 200 by 100 sub-image, point (150, 50)
                    // becomes (50, 0). If the rotation leaves that as is and the ROI center is
                    // (400, 300), it ends at (450, 300).
                    double x = rPts[i].X - sub.Width / 2;
                    double y = rPts[i].Y - sub.Height / 2;
                    VectorUtility.RotateVector(ref x, ref y, autoRoi.Angle);

                    var renderPt = new RenderPoint
                    {
                        Location = new PointF((float)(x + autoRoi.CenterX), (float)(y + autoRoi.CenterY)),
                        Radius = 3
                    };
                    // Every edge point is drawn with radius 3, whether edit mode is on or not.
                    _outputRoiDatas.Add(renderPt);
                    // Stores the converted point so the width lines below are drawn in image
                    // coordinates. The published outputs use these image coordinates too.
                    conv[i] = new PointF(renderPt.CenterX, renderPt.CenterY);
                }

                // Points 0 and 1 are published as the ends of the minimum width, and points 2 and
                // 3 as the ends of the maximum width. Any points after index 3 are only drawn.
                OutputProperties["Min_Width_Point_1_X"].Value = conv[0].X;
                OutputProperties["Min_Width_Point_1_Y"].Value = conv[0].Y;
                OutputProperties["Min_Width_Point_2_X"].Value = conv[1].X;
                OutputProperties["Min_Width_Point_2_Y"].Value = conv[1].Y;
                OutputProperties["Max_Width_Point_1_X"].Value = conv[2].X;
                OutputProperties["Max_Width_Point_1_Y"].Value = conv[2].Y;
                OutputProperties["Max_Width_Point_2_X"].Value = conv[3].X;
                OutputProperties["Max_Width_Point_2_Y"].Value = conv[3].Y;

                // 绘制线必须先转换坐标
                _outputRoiDatas.Add(new RenderLine(conv[0], conv[1]));
                // This line joins the maximum-width end points, and the one before it joins the
                // minimum-width ends.
                _outputRoiDatas.Add(new RenderLine(conv[2], conv[3]));

                return new OperationResult
                {
                    Success = true
                };
            }
            finally
            {
                // Runs after every return above and after any exception. The null check covers the
                // case where no sub-image was produced.
                sub?.Dispose();
            }
        }
    }
}
