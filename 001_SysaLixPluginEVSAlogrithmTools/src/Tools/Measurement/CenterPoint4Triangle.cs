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
    [JsonSerializeFlag("8bea22be-2383-42a9-a552-4009789cb3a8")]
    [AlgorithmTool("GeometricMeasurementIntersectionCenter", "CenterPoint4Triangle", "三角形的中心点", "检测三角形的中心坐标",
   999, true)]
    public class CenterPoint4Triangle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// 继承接口，提供输入参数
        /// </summary>
        /// <returns></returns>
        private static readonly InputProperty[] InputList = new InputProperty[][]
            {
                GetSmartRoiProperties<GraspLineRoi>(0, 1),
                GetSmartRoiProperties<GraspLineRoi>(1, 2),
                GetSmartRoiProperties<GraspLineRoi>(2, 3)
            }
            .SelectMany(array => array)
            .ToArray();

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
        public override List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 3).Select(i => new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine }).ToList();

        /// <summary>
        /// 算法逻辑，在这里编写算法流程，实现算法细节
        /// </summary>
        /// <returns></returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            List<PointF[]> lines = new List<PointF[]>();
            List<PointF[]> inputPoints = new List<PointF[]>();
            // Any failed grasp stops the run with its message and no output is written. With three
            // lines every pair is used once, so the order of the ROIs does not change the vertices
            // found.
            for (int i = 0; i < 3; i++)
            {
                var result1 = GraspLine(Image, i);
                if (!result1.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = result1.Message
                    };
                }
                // Only the first two points of each Line are used below to define the line, and
                // Points keeps the raw edge points for drawing.
                lines.Add(result1.Data.Line);
                inputPoints.Add(result1.Data.Points);
            }
            // Each vertex comes from the first two points of two grasped lines, and the three
            // calls cover the pairs (0,1), (1,2) and (2,0).
            PointUtility.GetIntersection4Lines(lines[0][0], lines[0][1], lines[1][0], lines[1][1], out PointF pt1);
            PointUtility.GetIntersection4Lines(lines[1][0], lines[1][1], lines[2][0], lines[2][1], out PointF pt2);
            PointUtility.GetIntersection4Lines(lines[2][0], lines[2][1], lines[0][0], lines[0][1], out PointF pt3);
            // The center is the centroid, the mean of the three vertices. For vertices (0,0),
            // (6,0) and (0,9) it is (2,3).
            PointF intersection = new PointF((pt1.X + pt2.X + pt3.X) / 3f, (pt1.Y + pt2.Y + pt3.Y) / 3f);
            OutputProperties["Intersection_X"].Value = intersection.X;
            OutputProperties["Intersection_Y"].Value = intersection.Y;

            // 编辑模式下给出ROI可视化区域
            if (editMode)
            {
                for (int i = 0; i < 3; i++)
                {
                    // In edit mode each line's raw edge points are added first, as blue dots of
                    // radius 2.
                    _outputRoiDatas.AddRange(inputPoints[i].Select(p => new RenderPoint(p) { Radius = 2f, Color = Color.RoyalBlue }));
                }
            }
            // The outline and the three segments from each vertex to the centroid are added in
            // every run. Each segment lies on a median, since the centroid is on all three
            // medians.
            _outputRoiDatas.Add(new RenderLine(pt1, pt2));
            _outputRoiDatas.Add(new RenderLine(pt2, pt3));
            _outputRoiDatas.Add(new RenderLine(pt3, pt1));
            _outputRoiDatas.Add(new RenderLine(pt1, intersection));
            _outputRoiDatas.Add(new RenderLine(pt2, intersection));
            _outputRoiDatas.Add(new RenderLine(pt3, intersection));

            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
