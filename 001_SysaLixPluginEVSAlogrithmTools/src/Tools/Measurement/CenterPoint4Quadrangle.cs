/*
 * Finds the center of a quadrangle bounded by four edge lines grasped from the image. DoRun grasps
 * one line per canvas line ROI, index 0 to 3, takes each corner from a pair of neighbouring lines,
 * and reports where the two diagonals cross as the center. The input and output lists are static
 * and shared by every instance. CanvasTools holds the four line ROIs. Results go to the
 * Intersection_X and Intersection_Y outputs, and the shapes to draw go to _outputRoiDatas.
 */
using System;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{

    [JsonSerializeFlag("d9d5fb07-0287-4ea3-803e-5803335fff54")]
    [AlgorithmTool("GeometricMeasurementIntersectionCenter", "CenterPoint4Quadrangle", "四边形的中心点", "检测由4条直线构成的四边形的中心坐标",
    999, true)]
    public class CenterPoint4Quadrangle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Joins the property sets returned for line indices 0 to 3 into one flat array, kept in
        /// index order.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[][]
            {
                GetSmartRoiProperties<GraspLineRoi>(0, 1),
                GetSmartRoiProperties<GraspLineRoi>(1, 2),
                GetSmartRoiProperties<GraspLineRoi>(2, 3),
                GetSmartRoiProperties<GraspLineRoi>(3, 4)
            }
            .SelectMany(array => array)
            .ToArray();

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// Both outputs are declared as doubles, and DoRun fills them from the float coordinates of
        /// the center.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty {
                Code = "Intersection_X",
                Name = "中心点坐标X",
                Description = "中心点坐标X",
                ValueType = PropertyValueType.@double,
            },
            new OutputProperty {
                Code = "Intersection_Y",
                Name = "中心点坐标Y",
                Description = "中心点坐标Y",
                ValueType = PropertyValueType.@double,
            }
        };

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// ToolRois
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 4).Select(i => new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine }).ToList();

        /// <summary>
        /// 算法逻辑，在这里编写算法流程，实现算法细节
        /// </summary>
        /// <returns></returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            List<PointF[]> lines = new List<PointF[]>();
            List<PointF[]> inputPoints = new List<PointF[]>();
            for (int i = 0; i < 4; i++)
            {
                var result1 = GraspLine(Image, i);
                // One failed grasp ends the run with that grasp's message. Lines found so far are
                // dropped and no output is written.
                if (!result1.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = result1.Message
                    };
                }
                // Only the first two points of each Line are used below, as the pair that fixes
                // the line.
                lines.Add(result1.Data.Line);
                inputPoints.Add(result1.Data.Points);
            }
            PointUtility.GetIntersection4Lines(lines[0][0], lines[0][1], lines[1][0], lines[1][1], out PointF pt1);
            PointUtility.GetIntersection4Lines(lines[1][0], lines[1][1], lines[2][0], lines[2][1], out PointF pt2);
            PointUtility.GetIntersection4Lines(lines[2][0], lines[2][1], lines[3][0], lines[3][1], out PointF pt3);
            PointUtility.GetIntersection4Lines(lines[3][0], lines[3][1], lines[0][0], lines[0][1], out PointF pt4);

            // The center is where diagonal pt1–pt3 crosses diagonal pt2–pt4. For corners (0,0),
            // (10,0), (10,10) and (0,10), both diagonals pass through (5,5). For a shape that is
            // not a parallelogram, this point differs from the mean of the corners.
            PointUtility.GetIntersection4Lines(pt1, pt3, pt2, pt4, out PointF intersection);
            OutputProperties["Intersection_X"].Value = intersection.X;
            OutputProperties["Intersection_Y"].Value = intersection.Y;

            // 编辑模式下给出ROI可视化区域
            if (editMode)
            {
                for (int i = 0; i < 4; i++)
                {
                    // In edit mode the raw edge points of every line are drawn first, as blue dots
                    // of radius 2.
                    _outputRoiDatas.AddRange(inputPoints[i].Select(p => new RenderPoint(p) { Radius = 2f, Color = Color.RoyalBlue }));
                }
            }

            // Corners, outline, center and both diagonals are added in every run, whether edit
            // mode is on or not.
            _outputRoiDatas.Add(new RenderPoint(pt1));
            _outputRoiDatas.Add(new RenderPoint(pt2));
            _outputRoiDatas.Add(new RenderPoint(pt3));
            _outputRoiDatas.Add(new RenderPoint(pt4));
            _outputRoiDatas.Add(new RenderLine(pt1, pt2));
            _outputRoiDatas.Add(new RenderLine(pt2, pt3));
            _outputRoiDatas.Add(new RenderLine(pt3, pt4));
            _outputRoiDatas.Add(new RenderLine(pt4, pt1));
            _outputRoiDatas.Add(new RenderPoint(intersection));
            _outputRoiDatas.Add(new RenderLine(pt1, pt3));
            _outputRoiDatas.Add(new RenderLine(pt2, pt4));

            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
