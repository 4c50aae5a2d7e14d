/*
 * Measures a row of pins inside a rectangular ROI: it finds blobs, sorts them left to right, and
 * fits a line through their centres. DoRun reads the contrast, area range and delimiter, calls
 * getAreas with the ROI polygon and the NG ROI polygons, then derives every output from the sorted
 * areaInfos. GetWidths gives the neighbour spacings and their extremes in units of LengthPerPixel.
 * GetMaxError gives the largest distance from any centre to the fitted line, plus the centre that
 * produced it. Blob centres, the fitted line and the worst pin are added to _outputRoiDatas for
 * drawing.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// PINBOST检测
    /// </summary>
    [JsonSerializeFlag("e5e37967-ad16-4380-91d4-12da30abd9b0")]
    [AlgorithmTool("Others", "PinDetection", "PIN针检测", "检测PIN针的间距，直线度", 999, true)]
    public class PinDetection : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Builds the property arrays once per type; every instance returns these shared arrays.
        /// </summary>
        static PinDetection()
        {
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    Code = "Count",
                    Name = "PIN个数",
                    Description = "PIN个数",
                    ValueType = PropertyValueType.Int32,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Min_Width",
                    Name = "PIN最小间距",
                    Description = "PIN最小间距",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Max_Width",
                    Name = "PIN最大间距",
                    Description = "PIN最大间距",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Widths",
                    Name = "PIN间距字符串",
                    Description = "PIN间距字符串",
                    ValueType = PropertyValueType.String
                },
                new OutputProperty
                {
                    Code = "MaxError",
                    Name = "PIN垂直方向最大偏差",
                    Description = "PIN垂直方向最大偏差",
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Line_P1_X",
                    Name = "PIN拟合直线起点X坐标",
                    Description = "PIN拟合直线起点X坐标",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "Line_P1_Y",
                    Name = "PIN拟合直线起点Y坐标",
                    Description = "PIN拟合直线起点Y坐标",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "Line_P2_X",
                    Name = "PIN拟合直线终点X坐标",
                    Description = "PIN拟合直线终点X坐标",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty
                {
                    Code = "Line_P2_Y",
                    Name = "PIN拟合直线终点Y坐标",
                    Description = "PIN拟合直线终点Y坐标",
                    ValueType = PropertyValueType.Double,
                }
            };

            // The flattened first sequence is empty, so the result is just the four inputs below.
            InputList = Enumerable.Union(new InputProperty[][]
            {
                new InputProperty[0]
            }.SelectMany(array => array), new InputProperty[]
            {
                new InputProperty
                {
                    Code = "Contrast",
                    Name = "浓淡差",
                    Description = "PIN针与周围背景的浓淡差",
                    ValueType = PropertyValueType.Int32,
                    DefaultValue = 128,
                    MinValue = 1,
                    MaxValue = 255,
                },
                new InputProperty
                {
                    Code = "MinSize",
                    Name = "PIN点最小面积",
                    Description = "PIN点最小面积",
                    ValueType = PropertyValueType.Int32,
                    DefaultValue = 10,
                    MinValue = 1,
                    MaxValue = 9999,
                },
                new InputProperty
                {
                    Code = "MaxSize",
                    Name = "PIN点最大面积",
                    Description = "PIN点最大面积",
                    ValueType = PropertyValueType.Int32,
                    DefaultValue = 500,
                    MinValue = 1,
                    MaxValue = 9999,
                },
                new InputProperty
                {
                    Code = "Delimiter",
                    Name = "分割符",
                    Description = "PIN针之间水平距离的分割符",
                    ValueType = PropertyValueType.String,
                    DefaultValue = "," 
                }
            }).ToArray();
        }

        #region 属性

        private static readonly InputProperty[] InputList;

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        private static readonly OutputProperty[] OutputList;

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        public override List<CanvasToolInfo> CanvasTools { get; set; }

        #endregion

        #region


        protected override OperationResult DoRun(bool editMode = false)
        {
            // The first canvas tool must hold a SetRectRoi; otherwise roi2 is null and
            // GetRoiPoints throws, and DoRun has no catch for it.
            SetRectRoi roi2 = CanvasTools[0].AutoRoiData as SetRectRoi;
            string delimer = InputProperties["Delimiter"].Value.ToString();

            int contrast = InputProperties["Contrast"].Value.ParseInt();
            int minSize = InputProperties["MinSize"].Value.ParseInt();
            int maxSize = InputProperties["MaxSize"].Value.ParseInt();

            Point[] roiPoint = roi2.GetRoiPoints(true);
            Point[][] ngRoiPoints = this.CanvasTools.GetNgRoiPoints();

            EVSArithm.AreaInfo[] areaInfos;
            // On failure, the library's LastError text becomes the result message and no outputs
            // are written.
            bool ret = EVSArithm.Instance.getAreas(Image, contrast, true, minSize, maxSize, 0, out areaInfos, true, roiPoint, ngRoiPoints);
            if (!ret)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = EVSArithm.LastError
                };
            }

            // Sorting by left edge, ascending, is what makes GetWidths measure each pin against
            // its right-hand neighbour.
            Array.Sort(areaInfos, (a1, a2) => a1.x - a2.x);

            //拟合直线
            PointF p1 = default(PointF), p2 = default(PointF);
            // Centres use integer division, so a blob at x = 10 with w = 7 has its centre at x =
            // 13.
            var points = areaInfos.Select(a => new PointF(a.x + a.w / 2, a.y + a.h / 2)).ToArray();
            // The fitted line's two endpoints are written into p1 and p2, which feed both
            // GetMaxError and the drawn line.
            LineUtility.FitALine(points, ref p1, ref p2);

            OutputProperties["Count"].Value = areaInfos.Length;
            double minDistance,maxDistance;
            // With no pins or one pin, the loop in GetWidths never runs: Widths is empty,
            // Min_Width stays at float.MaxValue and Max_Width at float.MinValue.
            OutputProperties["Widths"].Value = GetWidths(areaInfos, delimer, out minDistance,out maxDistance);
            OutputProperties["Min_Width"].Value = minDistance;
            OutputProperties["Max_Width"].Value = maxDistance;
            PointF point;
            // point receives the centre farthest from the line, which is marked below with radius
            // 10.
            OutputProperties["MaxError"].Value = GetMaxError(areaInfos, p1, p2, out point);
            OutputProperties["Line_P1_X"].Value = p1.X;
            OutputProperties["Line_P1_Y"].Value = p1.Y;
            OutputProperties["Line_P2_X"].Value = p2.X;
            OutputProperties["Line_P2_Y"].Value = p2.Y;

            // Zero offsets keep the drawn centres in the same coordinates that getAreas reported.
            int cx = 0;
            int cy = 0;
            _outputRoiDatas.AddRange(areaInfos.Select(a => new RenderPoint(new Point(cx + a.x + a.w / 2, cy + a.y + a.h / 2))
            {
                Radius = 2f,
                Color = Color.RoyalBlue
            }));

            _outputRoiDatas.Add(new RenderLine(p1, p2));
            _outputRoiDatas.Add(new RenderPoint(point) { Radius = 10 });
            return new OperationResult { Success = true };
        }

        /// <summary>
        /// Builds the spacing string and tracks its minimum and maximum in the same pass.
        /// </summary>
        private string GetWidths(EVSArithm.AreaInfo[] areaInfos, string delimer, out double minDistance,out double maxDistance)
        {
			// These start values survive unchanged when there are fewer than two areas.
			minDistance = float.MaxValue;
			maxDistance = float.MinValue;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < areaInfos.Length-1; i++)
            {
                var a = areaInfos[i];
                // Spacing is the difference of left edges, not centres, scaled by LengthPerPixel.
                // For x = 100, 130, 165 at 0.02, this gives 0.6 and 0.7.
                double d = (areaInfos[i+1].x - a.x) * LengthPerPixel;
                if (d < minDistance)
                {
                    minDistance = d;
                }
                if (d > maxDistance)
                {
                    maxDistance = d;
                }
                // Each value is written with four decimals in the current culture, followed by the
                // delimiter: "0.6000,0.7000," before trimming.
                sb.Append(string.Format("{0:F4}{1}", d, delimer));
            }
            // Only a non-empty delimiter is stripped from the end; with an empty or null one,
            // nothing is appended and nothing is removed.
            int delimerLength = string.IsNullOrEmpty(delimer) ? 0 : delimer.Length;
            if (sb.Length >= delimerLength && delimerLength > 0)
            {
                sb.Remove(sb.Length - delimerLength, delimerLength);
            }
            return sb.ToString();
        }

        private double GetMaxError(EVSArithm.AreaInfo[] areaInfos, PointF p1, PointF p2,out PointF point)
        {
            point = new PointF(0, 0);
            // Any distance of zero or more beats -1, so with at least one pin the result is a real
            // distance. With no pins it returns -1 and point stays (0, 0).
            double max = -1;
            foreach (var a in areaInfos)
            {
                PointF p = new PointF(a.x + a.w / 2, a.y + a.h / 2);
                // The perpendicular pixel distance from the centre to the line through p1 and p2
                // is converted to length units.
                var d = DistanceUtility.GetDistance4Point2Line(p, p1, p2) * LengthPerPixel;
                // The strict comparison keeps the first, leftmost pin when several share the
                // maximum.
                if (d > max)
                {
                    max = d;
                    point = p;
                }
            }
            return max;
        }
        #endregion
    }
}
