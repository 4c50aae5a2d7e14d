/*
 * Measures peak-to-peak widths inside a rotated region of interest and turns the result into tool
 * outputs and overlay graphics. The static constructor builds one shared set of input and output
 * property definitions, which the two getters hand out. DoRun crops the region into a sub-bitmap
 * with getSub, then passes that bitmap and the four inputs to detectPeakIntevalXY. It writes the
 * widths and the endpoint coordinates to the outputs. It then maps the endpoints back to
 * full-image coordinates to draw markers, ticks and dimension lines, and disposes the sub-bitmap
 * when it returns.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using Bitmap = System.Drawing.Bitmap;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("a6f3454f-1308-474b-9ba6-51892b64eb31")]
    [AlgorithmTool("GeometricMeasurementWidth", "EdgePeek", "峰间宽度",
        "在范围内，通过边缘间宽度的复数检测，抽取左右，或者上下检测点群的最高位置，并输出峰间的宽度。可在一定范围内同时检测峰间的最大宽度和最小宽度，非常方便",
        999, true)]
    public class EdgePeek : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Static, so every EdgePeek instance shares the same definition arrays; the static
        /// constructor fills both of them once.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        #region StaticConstructors

        static EdgePeek()
        {
            // Codes here must match the keys DoRun writes to OutputProperties. Max-width endpoints
            // come from points[0] and points[1]; min-width endpoints come from points[2] and
            // points[3].
            OutputList = new[]
            {
                new OutputProperty()
                {
                    Code = "MinWidth", Name = "最小宽度", Description = "最小宽度", ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "MaxWidth", Name = "最大宽度", Description = "最大宽度", ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Min_Width_Point_1_X",
                    Name = "最小宽度顶点1的坐标X",
                    Description = "最小宽度顶点1的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Min_Width_Point_1_Y",
                    Name = "最小宽度顶点1的坐标Y",
                    Description = "最小宽度顶点1的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Min_Width_Point_2_X",
                    Name = "最小宽度顶点2的坐标X",
                    Description = "最小宽度顶点2的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Min_Width_Point_2_Y",
                    Name = "最小宽度顶点2的坐标Y",
                    Description = "最小宽度顶点2的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Max_Width_Point_1_X",
                    Name = "最大宽度顶点1的坐标X",
                    Description = "最大宽度顶点1的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Max_Width_Point_1_Y",
                    Name = "最大宽度顶点1的坐标Y",
                    Description = "最大宽度顶点1的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Max_Width_Point_2_X",
                    Name = "最大宽度顶点2的坐标X",
                    Description = "最大宽度顶点2的坐标X",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty()
                {
                    Code = "Max_Width_Point_2_Y",
                    Name = "最大宽度顶点2的坐标Y",
                    Description = "最大宽度顶点2的坐标Y",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
            };
            // Input definitions are written as an array of groups, and the line after the
            // initializer flattens them into one list.
            var arrays = new[]
            {
                new InputProperty[]
                {
                    new InputProperty()
                    {
                        // The enum values 1, -1 and 0 are passed to detectPeakIntevalXY as
                        // integers, without mapping.
                        Code = "ScanType", Name = "检测方式", Description = "检测方式", ValueType = PropertyValueType.Enum,
                        EnumItems = new[]
                        {
                            new EnumItem() {Name = "暗到明", Value = 1},
                            new EnumItem() {Name = "明到暗", Value = -1},
                            new EnumItem() {Name = "不区别", Value = 0},
                        },
                        DefaultValue = 0,
                    },
                    new InputProperty()
                    {
                        Code = "ScanDirection", Name = "检测方向", Description = "检测方向", ValueType = PropertyValueType.Enum,
                        EnumItems = new[]
                        {
                            new EnumItem() {Name = "上下", Value = 0},
                            new EnumItem() {Name = "左右", Value = 1},
                        },
                        DefaultValue = 0,
                    },
                    new InputProperty()
                    {
                        Code = "Contrast", Name = "边界浓淡差", ValueType = PropertyValueType.Int, Description = "边缘处的像素与周围的最小浓淡差",
                        DefaultValue = 30, MinValue = 1, MaxValue = 255,
                    },
                    new InputProperty()
                    {
                        Code = "DenoiseWidth", Name = "去噪宽度", ValueType = PropertyValueType.Int, Description = "去噪宽度",
                        DefaultValue = 5, MinValue = 1, MaxValue = 999,
                    },
                },
            };
            // SelectMany flattens the groups. Union with an empty array adds nothing, but it
            // yields only distinct items under the type's default equality.
            InputList = arrays.SelectMany(array => array).Union(new InputProperty[0]).ToArray();
        }

        #endregion

        /// <summary>
        /// Returns the shared static array itself, so any change made to it is seen by all
        /// instances.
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
        /// DoRun reads only the first entry, so at least one canvas tool must be set before
        /// running.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            // Centre, size and angle of the region, in full-image coordinates.
            var roiData = CanvasTools[0].AutoRoiData;
            var scanType = InputProperties["ScanType"].Value.ParseInt();
            var scanDirection = InputProperties["ScanDirection"].Value.ParseInt();
            var contrast = InputProperties["Contrast"].Value.ParseInt();
            var denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt();
            PointF[] points = null;
            float outWidth=0f,outMinWidth=0f;
            Bitmap child = null;
            try
            {
                // The casts cut the centre and size toward zero before cropping (CenterX 100.7
                // becomes 100), while the angle is passed unchanged. On success child holds the
                // cropped bitmap, which the finally block disposes.
                if (!EVSArithmCaller.EVSArithm.Instance.getSub(Image, (int) roiData.CenterX, (int) roiData.CenterY, (int) roiData.Width,
                    (int) roiData.Height, roiData.Angle, ref child))
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败",
                    };
                }

                // Rectangle.Empty is passed for the area, so the call works on the cropped bitmap.
                // outWidth receives the maximum width and outMinWidth the minimum; points receives
                // the endpoints in sub-bitmap coordinates.
                if (!EVSArithmCaller.EVSArithm.Instance.detectPeakIntevalXY(child, Rectangle.Empty, scanType, scanDirection, contrast, denoiseWidth,
                    ref outWidth,ref outMinWidth, ref points))
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = EVSArithmCaller.EVSArithm.LastError,
                    };
                }

                // Only an empty result is rejected here; the code below reads indices 0 to 3 of
                // points.
                if (points.Length == 0)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = "未找到边缘点",
                    };
                }

                OutputProperties["MinWidth"].Value = outMinWidth;
                OutputProperties["MaxWidth"].Value = outWidth;
                OutputProperties["Min_Width_Point_1_X"].Value = points[2].X;
                OutputProperties["Min_Width_Point_1_Y"].Value = points[2].Y;
                OutputProperties["Min_Width_Point_2_X"].Value = points[3].X;
                OutputProperties["Min_Width_Point_2_Y"].Value = points[3].Y;
                OutputProperties["Max_Width_Point_1_X"].Value = points[0].X;
                OutputProperties["Max_Width_Point_1_Y"].Value = points[0].Y;
                OutputProperties["Max_Width_Point_2_X"].Value = points[1].X;
                OutputProperties["Max_Width_Point_2_Y"].Value = points[1].Y;


                // Keeps the endpoints after mapping to full-image coordinates, in the same order
                // as points, for drawing the lines below.
                var pp = new PointF[points.Length];
                for (var i = 0; i < points.Length; i++)
                {
                    // Integer division halves the bitmap size, so a width of 101 gives 50. The
                    // point is shifted so the sub-bitmap centre is the origin, rotated by the
                    // region angle, then offset by the region centre. Example: 100x60 child, point
                    // (70,30), angle 0 gives (CenterX+20, CenterY).
                    double x = points[i].X - child.Width / 2, y = points[i].Y - child.Height / 2;
                    VectorUtility.RotateVector(ref x, ref y, roiData.Angle);
                    var r = new RenderPoint()
                    {
                        Location = new PointF(
                            (float) (x + roiData.CenterX),
                            (float) (y + roiData.CenterY)
                        ),
                        Radius = 3,
                    };
                    // Each mapped endpoint is also shown as a circle of radius 3.
                    _outputRoiDatas.Add(r);
                    pp[i] = new PointF(r.CenterX, r.CenterY);
                }

                // Half-length in pixels of the short tick drawn across each point.
                var s = 5;
                // Direction 1 ("左右") draws vertical ticks; any other value takes the top/bottom
                // branch.
                if (scanDirection == 1)
                {
                    //ll、lr、rl、rr
                    var ll = pp[0];
                    var lr = pp[1];
                    var rl = pp[2];
                    var rr = pp[3];
                    // mr takes lr's X and ll's Y, making a corner point. ll–mr is then a
                    // horizontal line at ll's height, and lr–mr closes the right-angle dimension.
                    // Example: ll (10,40), lr (90,55) gives mr (90,40). ml is built the same way
                    // from rl and rr.
                    var mr = new PointF(lr.X, ll.Y);
                    var ml = new PointF(rr.X, rl.Y);
                    foreach (var p in new[] {ll, lr, rl, rr, mr, ml})
                    {
                        _outputRoiDatas.Add(new RenderLine(
                            new PointF(p.X, p.Y - s),
                            new PointF(p.X, p.Y + s)
                        ));
                    }

                    // The line pairs lr–mr and ll–mr belong to the max-width points; rr–ml and
                    // rl–ml belong to the min-width points.
                    _outputRoiDatas.Add(new RenderLine(lr, mr));
                    _outputRoiDatas.Add(new RenderLine(rr, ml));
                    _outputRoiDatas.Add(new RenderLine(ll, mr));
                    _outputRoiDatas.Add(new RenderLine(rl, ml));
                }
                else
                {
                    //tl、tr、bl、br
                    var tl = pp[0];
                    var tr = pp[1];
                    var bl = pp[2];
                    var br = pp[3];
                    // mt takes tl's X and tr's Y, so tr–mt is horizontal and tl–mt vertical.
                    // Example: tl (30,10), tr (50,12) gives mt (30,12); mb pairs bl and br the
                    // same way.
                    var mt = new PointF(tl.X, tr.Y);
                    var mb = new PointF(bl.X, br.Y);
                    foreach (var p in new[] {tl, tr, bl, br, mt, mb})
                    {
                        // Horizontal ticks of length 2*s, centred on each point and corner.
                        _outputRoiDatas.Add(new RenderLine(new PointF(p.X - s, p.Y), new PointF(p.X + s, p.Y)));
                    }

                    _outputRoiDatas.Add(new RenderLine(tr, mt));
                    _outputRoiDatas.Add(new RenderLine(br, mb));
                    _outputRoiDatas.Add(new RenderLine(tl, mt));
                    _outputRoiDatas.Add(new RenderLine(bl, mb));
                }

                // Outputs and overlay items were all set above, so success needs no extra data.
                return new OperationResult {Success = true};
            }
            finally
            {
                // Runs on every return path, including the failure returns. child is still null if
                // getSub never set it.
                child?.Dispose();
            }
        }
    }
}
