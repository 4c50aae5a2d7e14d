/*
 * Grasps edge points inside a single point-grasp region and reduces them to four candidates: the
 * middle point in region-aligned X order, the average, and the farthest and nearest points from
 * the region's center line. DoRun takes the points from the base class's GraspPoint for canvas
 * tool 0 and builds the center line from the region's center, height and angle. It writes all four
 * candidates to the outputs but renders only the one chosen by PointType_0. A failed grasp returns
 * at once with the grasp's message and leaves the outputs untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    using static SysaLix.EVSCore.Common.Property.PropertyValueType;
    [JsonSerializeFlag("997c30d5-f14a-426c-b4c7-b749eae1f6fd")]
    [AlgorithmTool("PositionAngle", "GraspPoint", "抓点", "检测范围内的一个点，抓取边缘线段中的最远点、最近点、平均点", 999, is_add: true)]
    public class GraspPoint : AbstractAlgorithmCanvasTool
    {
        #region property

        private static readonly OutputProperty[] OutputList = new[]
        {
            new OutputProperty
            {
                Code = "MiddlePoint_X",
                Name = "中值点坐标 X",
                Description = "中值点坐标 X",
                ValueType = Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "MiddlePoint_Y",
                Name = "中值点坐标 Y",
                Description = "中值点坐标 Y",
                ValueType = Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "AveragePoint_X",
                Name = "平均点坐标 X",
                Description = "平均点坐标 X",
                ValueType = Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "AveragePoint_Y",
                Name = "平均点坐标 Y",
                Description = "平均点坐标 Y",
                ValueType = Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "MaxPoint_X",
                Name = "最远点坐标 X",
                Description = "最远点坐标 X",
                ValueType = Double,
            },
            new OutputProperty
            {
                Code = "MaxPoint_Y",
                Name = "最远点坐标 Y",
                Description = "最远点坐标 Y",
                ValueType = Double,
            },
            new OutputProperty
            {
                Code = "MinPoint_X",
                Name = "最近点坐标 X",
                Description = "最近点坐标 X",
                ValueType = Double,
            },
            new OutputProperty
            {
                Code = "MinPoint_Y",
                Name = "最近点坐标 Y",
                Description = "最近点坐标 Y",
                ValueType = Double,
            }
        };

        /// <summary>
        /// Inputs are only the region properties generated for GraspPointRoi, flattened from a
        /// one-element array; DoRun reads PointType_0 from this set.
        /// </summary>
        private static readonly InputProperty[] InputList = new[] { AbstractAlgorithmCanvasTool.GetSmartRoiProperties<GraspPointRoi>() }
            .SelectMany(array => array)
            .ToArray();

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        #endregion

        /// <summary>
        /// Exactly one point-grasp region, so DoRun uses index 0 and casts its region data to
        /// GraspPointRoi.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspPointRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            int i = 0;
            var grasp_point_rois = CanvasTools[i].AutoRoiData as GraspPointRoi;
            var grasp_point = GraspPoint(Image, i);
            if (!grasp_point.Success)
                return new OperationResult
                {
                    Success = false,
                    Message = grasp_point.Message
                };

            var points = grasp_point.Data.Points;
            // Builds a segment of length Height through the region center along its rotated y
            // axis. The half-height vectors (0, H/2) and (0, -H/2) are rotated by Angle and
            // shifted to the center, so with Height 100 and Angle 0 the ends are (cx, cy+50) and
            // (cx, cy-50).
            var l1 = new float[] { 0, grasp_point_rois.Height / 2 };
            var l2 = new float[] { 0, -grasp_point_rois.Height / 2 };
            VectorUtility.RotateVector(ref l1[0], ref l1[1], grasp_point_rois.Angle);
            VectorUtility.RotateVector(ref l2[0], ref l2[1], grasp_point_rois.Angle);
            var line = new PointF[]
            {
                new PointF(l1[0] + grasp_point_rois.CenterX, l1[1] + grasp_point_rois.CenterY),
                new PointF(l2[0] + grasp_point_rois.CenterX, l2[1] + grasp_point_rois.CenterY)
            };

            //获取中值点
            var t = new Tuple<int, PointF>[points.Length];
            // Each point is rotated by -Angle into the region's own frame and paired with its
            // original index. Sorting then uses region-aligned X, while the output still takes the
            // unrotated coordinate through that index.
            for (int j = 0; j < points.Length; j++)
            {
                float x = points[j].X, y = points[j].Y;
                VectorUtility.RotateVector(ref x, ref y, -grasp_point_rois.Angle);
                t[j] = new Tuple<int, PointF>(j, new PointF(x, y));
            }

            // The comparer scales the X difference by 1000 and truncates it to int, so points
            // whose rotated X differ by less than 0.001 compare as equal and have no defined order
            // between them.
            System.Array.Sort(t, (x, y) => (int)((x.Item2.X - y.Item2.X) * 1000));
            // Both branches give Length / 2: five points pick index 2, the true middle, and four
            // points also pick index 2, the upper of the two middle ones.
            var position = t.Length % 2 == 0 //t.Length为偶数 
                ? t.Length / 2          //选择中间
                : t.Length / 2;         //选择中间
            var middlePoint = points[t[position].Item1];
            PointUtility.GetPedal(middlePoint, line[0], line[1]);

            var averagePoint = new PointF(points.Average(p => p.X), points.Average(p => p.Y));
            PointUtility.GetPedal(averagePoint, line[0], line[1]);

            // Element 0 is used as the farthest and element 1 as the nearest point from the center
            // line; each also carries a Petal point that edit mode joins to it with a line.
            var maxAndMinPoint = OtherUtility.GetMaxAndMinPointToLine(line, points);
            var maxPoint = maxAndMinPoint[0].Point;
            var minPoint = maxAndMinPoint[1].Point;

            // All four candidates are written on every successful run, whatever PointType_0
            // selects.
            OutputProperties["MiddlePoint_X"].Value = middlePoint.X;
            OutputProperties["MiddlePoint_Y"].Value = middlePoint.Y;
            OutputProperties["AveragePoint_X"].Value = averagePoint.X;
            OutputProperties["AveragePoint_Y"].Value = averagePoint.Y;
            OutputProperties["MaxPoint_X"].Value = maxPoint.X;
            OutputProperties["MaxPoint_Y"].Value = maxPoint.Y;
            OutputProperties["MinPoint_X"].Value = minPoint.X;
            OutputProperties["MinPoint_Y"].Value = minPoint.Y;

            var targetPoint = middlePoint;
            var pointType = InputProperties["PointType_0"].Value.ParseInt();
            // 0 selects the average, 1 the farthest, 2 the nearest and 3 the middle point; any
            // other value keeps the middle point assigned as the default above.
            switch (pointType)
            {
                case 0:
                    targetPoint = averagePoint;
                    break;
                case 1:
                    targetPoint = maxPoint;
                    break;
                case 2:
                    targetPoint = minPoint;
                    break;
                case 3:
                    targetPoint = middlePoint;
                    break;
            }

            _outputRoiDatas.Add(new RenderPoint(targetPoint)
            {
                Radius = 2
            });

            // Edit mode also draws the center line and, for the farthest or nearest choice, the
            // connector from that point to its Petal point.
            if (editMode)
            {
                _outputRoiDatas.Add(new RenderLine(line[0], line[1]));
                if (pointType == 1)
                    _outputRoiDatas.Add(new RenderLine(maxPoint, maxAndMinPoint[0].Petal));
                else if (pointType == 2)
                    _outputRoiDatas.Add(new RenderLine(minPoint, maxAndMinPoint[1].Petal));
            }

            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
