/*
 * Measures the angle between a fitted line and the horizontal. DoRun calls the base class
 * GraspLine on the first grasp-line ROI, which gives the line's two end points and its sampled
 * points. The angle comes from atan2 of the end points and is reported as an absolute value in
 * degrees. The sampled points, the end points, the line, an arc sector and a horizontal reference
 * line are all added as render output.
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
    [JsonSerializeFlag("ff7ed1a8-e7d5-437c-baf1-5f49cecf7ca9")]
    [AlgorithmTool("PositionAngle", "EdgeSlope", "边缘的倾斜", "从检测到的2个边缘检测倾斜角度", 999, true)]
    public class EdgeSlope : AbstractAlgorithmCanvasTool
    {
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static EdgeSlope()
        {
            OutputList = new OutputProperty[] {
                new OutputProperty {
                    Code = "Angle",
                    Name = "与水平线夹角",
                    Description = "与水平线夹角",
                    ValueType = PropertyValueType.Decimal,
                    IsJudgeCondition=true
                }
            };

            // The inputs are only the smart-ROI properties that the base helper produces for
            // GraspLineRoi; the Union adds an empty group.
            InputList = new[] {
                GetSmartRoiProperties<GraspLineRoi>(0, null)
            }.SelectMany(array => array).Union(new InputProperty[]
                {
                    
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
        /// Each instance starts with one grasp-line ROI, which DoRun reads at index 0.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspLineRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            PointF[] line = new PointF[2];
            PointF[] points = new PointF[] { };

            int index = 0;

            var result = GraspLine(Image, index, 0, false);

            // The sampled points are drawn whenever data exists, so they still appear when the
            // result reports failure.
            if (result.Data!=null)
            {
                line = result.Data.Line;
                 points = result.Data.Points;
                float length = result.Data.Distance;

                _outputRoiDatas.AddRange(points.Select(point => new RenderPoint(point) { Radius=2,Color=Color.RoyalBlue}));
            }

            if (!result.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result.Message
                };
            }

            // 直线与水平面夹角

            PointF p1 = line[0], p2 = line[1];

            // The angle is in degrees from atan2 of the end-point differences. For p1 (0,0), p2
            // (10,10) gives 45, and p2 (10,-10) gives -45.
            float angle = (float)(Math.Atan2(p2.Y - p1.Y, p2.X - p1.X) * 180 / Math.PI);

            // The output drops the sign, so both examples report 45. The signed value is kept for
            // the sector drawing below.
            OutputProperties["Angle"].Value = Math.Abs(angle);


            _outputRoiDatas.Add(new RenderPoint(p1));
            _outputRoiDatas.Add(new RenderPoint(p2));
            _outputRoiDatas.Add(new RenderLine(p1, p2));

            float startAngle = 0f;
            float sweepAngle = startAngle + angle;
            // The sector radius is a quarter of the line length, truncated to int before dividing.
            // A length of 203.7 gives 203/4 = 50, so the bounding size is 100x100.
            int sectorRadius = (int)DistanceUtility.GetDistance4Point2Point(p1, p2) / 4;
            _outputRoiDatas.Add(new RenderSector(p1, sectorRadius * 2, sectorRadius * 2, startAngle, sweepAngle, sectorRadius, sectorRadius));
            // A horizontal reference from p1 to the image's right edge shows the line the angle is
            // measured against.
            _outputRoiDatas.Add(new RenderLine(p1, new PointF(Image.Width, p1.Y)));

            return new OperationResult { Success = true };
        }
    }
}
