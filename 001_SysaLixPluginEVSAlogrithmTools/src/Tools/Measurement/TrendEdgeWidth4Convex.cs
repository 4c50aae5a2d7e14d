/*
 * Finds a minimum bounding box for the edge seen inside a circular grasp region and publishes its
 * two side lengths as the minimum and maximum widths. The static constructor takes its inputs from
 * the standard smart-ROI properties for a circle region, and each instance starts with one circle
 * region on the canvas. DoRun cuts the region into a sub-image and runs the native search from the
 * sub-image centre. It builds the box's four corners from the returned centre point, sides and
 * angle, and maps the centre and corners back into image coordinates to draw markers and a closed
 * outline. The sub-image is disposed on every exit path.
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
using SysaLix.EVSCore.GraspRoi;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("8803081a-0809-44df-af1c-6b134e74acc7")]
    [AlgorithmTool("GeometricMeasurementWidth", "TrendEdgeWidth4Convex", "最大宽度/最小宽度（凸多边形）", "多点检测，并输出范围内边缘间的宽度。该工具适用于同时检测范围内的最大宽度和最小宽度", 999, true)]
    public class TrendEdgeWidth4Convex : AbstractAlgorithmCanvasTool
    {
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;
        static TrendEdgeWidth4Convex()
        {
            OutputList = new OutputProperty[] {
                new OutputProperty()
                {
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
            };

            // Union with an empty array only removes duplicates, so the inputs are just the
            // smart-ROI properties for a circle region; DoRun looks up keys such as "ScanType_0"
            // and "InnerToOuter_0" by name, so they must be among them.
            InputProperty[][] arrays = new InputProperty[][] { AbstractAlgorithmCanvasTool.GetSmartRoiProperties<GraspCircleRoi>() };
            InputList = arrays.SelectMany(array =>
            {
                return array;
            })
                .Union(new InputProperty[0])
                .ToArray();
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
        /// Every new instance starts with one circle region under a freshly generated id.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspCircleRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The as cast yields null unless the first canvas entry holds a GraspCircleRoi, and
            // the member accesses below need a non-null region.
            var rect = CanvasTools[0].AutoRoiData as EVSCore.GraspRoi.GraspCircleRoi;

            var detectDirection = InputProperties["InnerToOuter_0"].Value.ParseBool(false);

            int scanType = InputProperties["ScanType_0"].Value.ParseInt(0);
            int contrast = InputProperties["ContrastThreshold_0"].Value.ParseInt(0);
            var scanLineCount = InputProperties["ScanLineGroup_0"].Value.ParseInt(0);

            //stabilize
            int denoiseWidth = InputProperties["DenoiseWidth_0"].Value.ParseInt(0);
            bool stabilize = InputProperties["Stabilize_0"].Value.ParseBool(false);
            int stabilizeWidth = InputProperties["StabilizeWidth_0"].Value.ParseInt(0);
            var interpolate = InputProperties["Interpolate_0"].Value.ParseBool(false);

            //输出
            PointF edgePoint;
            // Out values of the search: a becomes MinWidth, d becomes MaxWidth, and angle orients
            // the box in sub-image coordinates.
            float a, d, angle = 0;

            Bitmap sub = null;

            try
            {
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

                // The search starts at the sub-image centre with a radius of the outer radius plus
                // half the inner radius; for example outer 80 and inner 40 give 80 + 40 / 2 = 100.
                if (!EVSArithmCaller.EVSArithm.Instance.detectMinOutBoxOfBorder(sub, sub.Width / 2, sub.Height / 2
                    , (int)(rect.OuterRadius + rect.InnerRadius / 2), detectDirection

                    , scanType
                    , contrast
                    , denoiseWidth
                    , out edgePoint
                    , out d, out a, out angle))
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = EVSArithmCaller.EVSArithm.LastError
                    };
                }
                else
                {
                    OutputProperties["MinWidth"].Value = a;
                    OutputProperties["MaxWidth"].Value = d;


                    // The box centre is mapped to image coordinates by re-centring on the
                    // sub-image, rotating by the region angle and adding the region centre, as is
                    // each corner below.
                    var x = edgePoint.X - sub.Width / 2;
                    var y = edgePoint.Y - sub.Height / 2;

                    Geometry.VectorUtility.RotateVector(ref x, ref y, (float)rect.Angle);
                    _outputRoiDatas.Add(new RenderPoint(new PointF((float)(x + rect.CenterX), (float)(y + rect.CenterY))));

                    // Corners of a d-by-a box centred on the origin, listed in perimeter order;
                    // for d = 40 and a = 20 they are (-20, -10), (20, -10), (20, 10), (-20, 10).
                    var x11 = -d / 2;
                    var y11 = -a / 2;
                    var x21 = d / 2;
                    var y21 = -a / 2;

                    var x12 = d / 2;
                    var y12 = a / 2;

                    var x22 = -d / 2;
                    var y22 = a / 2;

                    // The corners are first turned by the box angle in sub-image space and then
                    // offset by edgePoint, so edgePoint is the box centre.
                    Geometry.VectorUtility.RotateVector(ref x11, ref y11, angle);
                    Geometry.VectorUtility.RotateVector(ref x21, ref y21, angle);
                    Geometry.VectorUtility.RotateVector(ref x12, ref y12, angle);
                    Geometry.VectorUtility.RotateVector(ref x22, ref y22, angle);

                    PointF p11 = new PointF((float)(edgePoint.X + x11), (float)(edgePoint.Y + y11));
                    PointF p21 = new PointF((float)(edgePoint.X + x21), (float)(edgePoint.Y + y21));
                    PointF p12 = new PointF((float)(edgePoint.X + x12), (float)(edgePoint.Y + y12));
                    PointF p22 = new PointF((float)(edgePoint.X + x22), (float)(edgePoint.Y + y22));

                    // This order (p11, p21, p12, p22) walks the perimeter, so joining consecutive
                    // points draws the sides rather than the diagonals.
                    PointF[] points = new PointF[] { p11, p21, p12, p22 };

                    PointF[] renderPoints = new PointF[points.Length];


                    for (int i = 0; i < points.Length; i++)
                    {
                        var x1 = points[i].X - sub.Width / 2;
                        var y1 = points[i].Y - sub.Height / 2;

                        Geometry.VectorUtility.RotateVector(ref x1, ref y1, (float)rect.Angle);

                        RenderPoint point = new RenderPoint();

                        point.Location = new PointF((float)(x1 + rect.CenterX), (float)(y1 + rect.CenterY));
                        point.Radius = 3;
                        _outputRoiDatas.Add(point);
                        renderPoints[i] = new PointF((float)point.CenterX, (float)point.CenterY);
                    }
                    //算法绘制 最小投影框
                    _outputRoiDatas.Add(new RenderLine(renderPoints[0], renderPoints[1]));
                    _outputRoiDatas.Add(new RenderLine(renderPoints[1], renderPoints[2]));
                    _outputRoiDatas.Add(new RenderLine(renderPoints[2], renderPoints[3]));
                    // The fourth line joins the last corner back to the first to close the
                    // outline.
                    _outputRoiDatas.Add(new RenderLine(renderPoints[3], renderPoints[0]));


                    return new OperationResult() { Success = true };
                }
            }
            finally
            {
                // Disposes the sub-image whether the search succeeded, failed, or the cut itself
                // failed.
                sub?.Dispose();
            }
        }
    }
}
