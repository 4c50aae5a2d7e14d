/*
 * Measures how far apart the centres of two fitted circles are in one image. DoRun grasps a circle
 * in ROI index 0 and then in ROI index 1. If either grasp fails, it stops with that grasp's
 * message. Otherwise it writes the centre distance, both radii and both centres to the output
 * properties, then queues the edge points, the two circles and a centre line for drawing. The
 * input and output property lists are static: they are built once in the static constructor and
 * shared by every instance, while each instance holds its own two circle ROIs in CanvasTools.
 */
using SysaLix.EVSCore.Common;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using SysaLix.EVSCore;
using SysaLix.EVSCore.GraspRoi;
using System;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("c430ea01-e6f6-4247-bee6-81c079b7fa18")]
    [AlgorithmTool("GeometricMeasurementCircle", 
        "CircularConcentricity", 
        "圆的同心度", 
        "检测2个圆的同心度", 999, true)]
    public class CircularConcentricity : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and handed back by GetInputProperties for every
        /// instance of this tool.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;
        
        static CircularConcentricity()
        {
            // Distance and the two radii are physical-length outputs flagged as judge conditions;
            // the four centre coordinates are plain numbers without that flag.
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "Distance",
                    Name = "圆心距离",
                    Description = "2个圆心的距离",
                    ValueType = PropertyValueType.Number,
                    IsJudgeCondition = true,
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "OuterRadius",
                    Name = "外圆半径",
                    Description = "外圆半径",
                    ValueType = PropertyValueType.Number,
                    IsJudgeCondition = true,
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "InnerRadius",
                    Name = "内圆半径",
                    Description = "内圆半径",
                    ValueType = PropertyValueType.Number,
                    IsJudgeCondition = true,
                },
                new OutputProperty()
                {
                    Code = "InnerCenterX",
                    Name = "内圆心坐标 X",
                    Description = "内圆心坐标 X",
                    ValueType = PropertyValueType.Number
                },
                new OutputProperty()
                {
                    Code = "InnerCenterY",
                    Name = "内圆心坐标 Y",
                    Description = "内圆心坐标 Y",
                    ValueType = PropertyValueType.Number
                },
                new OutputProperty()
                {
                    Code = "OuterCenterX",
                    Name = "外圆心坐标 X",
                    Description = "外圆心坐标 X",
                    ValueType = PropertyValueType.Number
                },
                new OutputProperty()
                {
                    Code = "OuterCenterY",
                    Name = "外圆心坐标 Y",
                    Description = "外圆心坐标 Y",
                    ValueType = PropertyValueType.Number
                }
            };

            // Fetches the smart-ROI property sets for the two circle ROIs and flattens them with
            // SelectMany into one array, keeping the first ROI's properties ahead of the second's.
            InputList = new[]
            {
                    GetSmartRoiProperties<GraspCircleRoi>(0, 1),
             GetSmartRoiProperties<GraspCircleRoi>(1, 2)
            }.SelectMany(array => array).ToArray();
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
        /// Never assigned in this class, so it always reads false.
        /// </summary>
        public override bool SupportMaskRoi { get; }
        /// <summary>
        /// Each instance starts with two circle ROIs, each tagged with a fresh GUID. DoRun grasps
        /// indexes 0 and 1, so this list needs at least two entries.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            int roiIndex = 0;
            PointF Center1 = new PointF();
            float Radius1 = 0;
            PointF[] Points1 = new PointF[]{};
            // A failed grasp ends the run here with its own message, before the second ROI is
            // tried and before any output is written.
            var result1 = GraspCircle(Image, roiIndex, false);
            if (!result1.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result1.Message
                };
            }
            Center1 = result1.Data.Center;
            Radius1 = result1.Data.Radius;
            Points1 = result1.Data.Points;
            
            roiIndex = 1;
            PointF Center2 = new PointF();
            float Radius2 = 0;
            PointF[] Points2 = new PointF[]{};
            // The second grasp runs only after the first has succeeded, and a failure here also
            // leaves every output unwritten.
            var result2 = GraspCircle(Image, roiIndex, false);
            if (!result2.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result2.Message
                };
            }
            Center2 = result2.Data.Center;
            Radius2 = result2.Data.Radius;
            Points2 = result2.Data.Points;
            
            // Deltas are taken in float and the root in double. For example, centres (10,20) and
            // (13,24) give deltas -3 and -4 and a distance of 5.
            float deltaX = Center1.X - Center2.X, deltaY = Center1.Y - Center2.Y;
            OutputProperties["Distance"].Value = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
            // Circle 1 is always reported as inner and circle 2 as outer, by list position alone;
            // the two radii are never compared.
            OutputProperties["InnerRadius"].Value = Radius1;
            OutputProperties["OuterRadius"].Value = Radius2;
            OutputProperties["InnerCenterX"].Value = Center1.X;
            OutputProperties["InnerCenterY"].Value = Center1.Y;
            OutputProperties["OuterCenterX"].Value = Center2.X;
            OutputProperties["OuterCenterY"].Value = Center2.Y;
            
            // Edge points from both grasps are drawn as radius-2 RoyalBlue dots, followed by the
            // two fitted circles and the line joining their centres.
            _outputRoiDatas.AddRange(Points1.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            _outputRoiDatas.AddRange(Points2.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            _outputRoiDatas.Add(new RenderCircle(Center1, Radius1));
            _outputRoiDatas.Add(new RenderCircle(Center2, Radius2));
            _outputRoiDatas.Add(new RenderLine(Center1, Center2));

            // Success carries no data; the results travel only through OutputProperties and the
            // queued render items.
            return new OperationResult
            {
                Success = true
            };
        }
    }
}
