/*
 * Measures the distance between two grasped points. DoRun grasps point 0 and point 1 in turn and
 * returns the grasp's message on the first failure. It then writes both coordinates and their
 * distance to OutputProperties and queues a connecting line and both points for drawing. The whole
 * run sits in a try block, so any exception is turned into a failed OperationResult instead of
 * escaping to the caller. The input and output tables are static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("55a9c6a7-eb65-4dd2-851f-2291c3f40cbe")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Cross2Cross", "2点间距离", "计算两个点之间的距离", 999, true)]
    public class Distance4Cross2Cross : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once from the smart-ROI properties of the two point grasps.
        /// </summary>
        private static readonly InputProperty[] InputList;

        private static readonly OutputProperty[] OutputList;

        static Distance4Cross2Cross()
        {
            // The Point_1 codes hold the start point from grasp 0 and the Point_2 codes hold the
            // end point from grasp 1. Only Distance is a judge condition.
            OutputList = new OutputProperty[5]
            {
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Distance",
                    Name = "距离",
                    Description = "点到点距离",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },

                new OutputProperty
                {
                    Code = "Point_1_X",
                    Name = "起点坐标 X",
                    Description = "起点坐标 X",
                    ValueType = PropertyValueType.Float
                },
                new OutputProperty
                {
                    Code = "Point_1_Y",
                    Name = "起点坐标 Y",
                    Description = "起点坐标 Y",
                    ValueType = PropertyValueType.Float
                },

                new OutputProperty
                {
                    Code = "Point_2_X",
                    Name = "终点坐标 X",
                    Description = "终点坐标 X",
                    ValueType = PropertyValueType.Float
                },
                new OutputProperty
                {
                    Code = "Point_2_Y",
                    Name = "终点坐标 Y",
                    Description = "终点坐标 Y",
                    ValueType = PropertyValueType.Float
                }
            };

            // Concatenates the two point-grasp property arrays in order, start point first.
            InputList = new InputProperty[][]
                {
                    GetSmartRoiProperties<GraspPointRoi>(0, 1),
                    GetSmartRoiProperties<GraspPointRoi>(1, 2)
                }
                .SelectMany(array => array)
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
        /// Per-instance ROI list with two point ROIs, each with a fresh Guid string.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                var index = 0;
                var pointResult = GraspPoint(Image, index);
                if (!pointResult.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = pointResult.Message
                    };
                }

                var startPt = pointResult.Data.Point;


                index = 1;
                // pointResult is reused for the second grasp, which is why startPt is copied out
                // above before the variable is overwritten.
                pointResult = GraspPoint(Image, index);
                if (!pointResult.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = pointResult.Message
                    };
                }

                var endPt = pointResult.Data.Point;


                // Outputs are written only after both grasps succeed, so a failure on either grasp
                // leaves them as they were.
                OutputProperties["Point_1_X"].Value = startPt.X;
                OutputProperties["Point_1_Y"].Value = startPt.Y;
                OutputProperties["Point_2_X"].Value = endPt.X;
                OutputProperties["Point_2_Y"].Value = endPt.Y;
                // The value from DistanceUtility is stored as returned, without a cast.
                OutputProperties["Distance"].Value = DistanceUtility.GetDistance4Point2Point(startPt, endPt);

                // One line joins the two points, and each end also gets its own marker.
                _outputRoiDatas.Add(new RenderLine(startPt, endPt));
                _outputRoiDatas.Add(new RenderPoint(startPt));
                _outputRoiDatas.Add(new RenderPoint(endPt));


                OperationResult operationResult = new OperationResult
                {
                    Success = true
                };
                return operationResult;
            }
            catch (Exception e)
            {
                // Any exception from the grasps, the output writes or the render calls ends here.
                // Its message is appended to a fixed prefix so the cause still reaches the caller.
                return new OperationResult
                {
                    Success = false,
                    Message = "2点间距离计算出错:" + e.Message
                };
            }
        }
    }
}
