/*
 * Finds the midpoint between two grasped points. DoRun grasps point 1 and then point 2, returning
 * the first failure's message. It then averages the coordinates, writes them to the Intersection_X
 * and Intersection_Y outputs, and adds both points, the segment between them and the midpoint to
 * _outputRoiDatas for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("c8c69b5a-da95-4650-8f11-551c4aca9809")]
    [AlgorithmTool("GeometricMeasurementIntersectionCenter", "CenterPoint4Cross2Cross", "2点间的中点", "检测2点间中心点坐标", 999, true)]
    public class CenterPoint4Cross2Cross : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Flattens the property arrays of the two point ROIs; indices 0 and 1 match the values
        /// that DoRun passes to GraspPoint.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[][]
            {
                GetSmartRoiProperties<GraspPointRoi>(0, 1),
                GetSmartRoiProperties<GraspPointRoi>(1, 2),
            }
            .SelectMany(array => array)
            .ToArray();

        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
                        new OutputProperty
                        {
                            // These codes keep the Intersection_X and Intersection_Y names but
                            // hold the midpoint's coordinates.
                            Code = "Intersection_X", Name = "中心点坐标X",
                            Description = "中心点坐标X",ValueType = PropertyValueType.Digit
                        },
                        new OutputProperty
                        {
                            Code = "Intersection_Y", Name = "中心点坐标Y",
                            Description = "中心点坐标Y",ValueType = PropertyValueType.Digit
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

        /// <summary>
        /// Two point ROIs named 点1 and 点2, each with a new GUID for every tool instance.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // 抓取点1
            var index = 0;
            var result1 = GraspPoint(Image, index);

            // A failed grasp ends the run with its message, before any output or shape is set.
            if (!result1.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result1.Message
                };
            }

            var point1 = result1.Data.Point;
            // 抓取点2
            index = 1;
            var result2 = GraspPoint(Image, index);

            if (!result2.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result2.Message
                };
            }

            var point2 = result2.Data.Point;
            // Averages each coordinate separately. For example, (2,4) and (6,10) give (4,7).
            var lineIntersection = new PointF((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);

            OutputProperties["Intersection_X"].Value = lineIntersection.X;
            OutputProperties["Intersection_Y"].Value = lineIntersection.Y;

            // Both points, the segment joining them and the midpoint are drawn, in that order.
            _outputRoiDatas.Add(new RenderPoint(point1));
            _outputRoiDatas.Add(new RenderPoint(point2));
            _outputRoiDatas.Add(new RenderLine(point1, point2));
            _outputRoiDatas.Add(new RenderPoint(lineIntersection));

            // 设置任务成功
            return new OperationResult
            {
                Success = true
            };
        }
    }
}
