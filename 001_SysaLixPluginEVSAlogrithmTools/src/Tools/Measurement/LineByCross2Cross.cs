/*
 * Measures the angle between the line through two grasped points and the horizontal, then draws
 * how it was built. The two static property tables are shared by every instance. Each instance
 * gets its own pair of point canvas tools with fresh ids. A run grasps slot 0 and then slot 1, and
 * stops at the first failed grasp with that grasp's message. Only after both grasps succeed does
 * it write the Angle output and append render items.
 */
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

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("b625de90-2a4b-4602-bcbe-eeb6fd84e0a3")]
    [AlgorithmTool("GeometricMeasurementLineAngle", "LineByCross2Cross", "经过2点的直线", "检测经过2点的直线与水平线的交角", 999, true)]
    public class LineByCross2Cross : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Joins the ROI property groups for slot 0 and slot 1 into one array, built once for the
        /// type, and GetInputProperties hands out this same array on every call.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[][]
                {
                    GetSmartRoiProperties<GraspPointRoi>(0, 1),
                    GetSmartRoiProperties<GraspPointRoi>(1, 2)
                }
                .SelectMany(array => array)
                .ToArray();

        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty()
            {
                Code = $"Angle",
                Name = $"与水平线夹角",
                Description = $"与水平线夹角",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true
            },
        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // Slot 0 supplies the start point, and slot 1 below supplies the end point, in the
            // same order as the canvas tools and ROI groups declared above.
            int index = 0;
            var result = GraspPoint(Image, index);
            if (!result.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result.Message
                };
            }
            var startPoint = result.Data.Point;
            index = 1;
            result = GraspPoint(Image, index);
            if (!result.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result.Message
                };
            }
            var endPoint = result.Data.Point;
            var offsetX = endPoint.X - startPoint.X;
            // Atan2 keeps the sign and quadrant, so start (0,0) and end (10,-10) give -45 degrees.
            // A vertical line (offsetX 0) still gives plus or minus 90 without a division by zero.
            var tan = (float)(Math.Atan2((endPoint.Y - startPoint.Y), offsetX) * 180 / Math.PI);
            // Only the magnitude is output, so -45 becomes 45, while the signed value still sets
            // the sweep of the sector drawn below.
            OutputProperties[$"Angle"].Value = Math.Abs(tan);
            _outputRoiDatas.Add(new RenderPoint(startPoint));
            _outputRoiDatas.Add(new RenderPoint(endPoint));
            _outputRoiDatas.Add(new RenderLine(startPoint, endPoint));
            float startAngle = 0;
            float sweepAngle = startAngle + tan;
            // The cast binds before the division, so a distance of 14.14 becomes 14 and then
            // integer-divides to a radius of 3.
            int radius = (int)DistanceUtility.GetDistance4Point2Point(startPoint, endPoint) / 4;
            // The sector starts at 0 degrees and sweeps the signed angle from the start point, so
            // it opens between the horizontal reference and the measured line.
            _outputRoiDatas.Add(new RenderSector(startPoint, radius * 2, radius * 2, startAngle, sweepAngle, radius, radius));
            // Horizontal reference line from the start point to the image's right edge at the same
            // Y.
            _outputRoiDatas.Add(new RenderLine(startPoint, new PointF(Image.Width, startPoint.Y)));
            return new OperationResult
            {
                Success = true
            };
        }
    }
}
