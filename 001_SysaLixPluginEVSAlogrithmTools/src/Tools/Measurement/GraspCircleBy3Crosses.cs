/*
 * Fits a circle through three edge points grasped from the image and publishes its radius,
 * diameter and center. The static constructor builds the input and output property tables once per
 * type, and the Get...Properties overrides hand those same shared arrays to every instance. DoRun
 * grasps the three points in order and stops at the first failed grasp. It then computes the
 * circle, fills the output slots by code and queues the shapes to draw.
 */
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using System.ComponentModel;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [AlgorithmTool(Category = "GeometricMeasurementCircle", Code = "GraspCircleBy3Crosses", Name = "经过3点的圆", 
        Description = "检测经过3点的圆的中心坐标和半径")]
    [JsonSerializeFlag("2f67ed22-7294-4562-b286-e7d7610b437a")]
    public class GraspCircleBy3Crosses : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Flattened inputs of all three point grasps, in first, second, third order; built once in
        /// the static constructor and shared by all instances.
        /// </summary>
        private static readonly InputProperty[] InputList;

        private static readonly OutputProperty[] OutputList;

        static GraspCircleBy3Crosses()
        {
            // Radius and diameter use the physical-length output type, while the center
            // coordinates are plain outputs; the Code strings here are the keys DoRun writes
            // through OutputProperties.
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Radius",
                    Name = "半径",
                    Description = "半径",
                    ValueType = PropertyValueType.DoubleType,
                    IsJudgeCondition = true
                },
                new PhysicalLengthUnitOutputProperty
                {
                    Code = "Diameter",
                    Name = "直径",
                    Description = "直径",
                    ValueType = PropertyValueType.DoubleType,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "CenterX",
                    Name = "圆心坐标X",
                    Description = "圆心坐标X",
                    ValueType = PropertyValueType.DoubleType,
                },
                new OutputProperty
                {
                    Code = "CenterY",
                    Name = "圆心坐标Y",
                    Description = "圆心坐标Y",
                    ValueType = PropertyValueType.DoubleType,
                },
            };

            // Each inner array wraps one property collection, and the double SelectMany
            // concatenates them into one flat InputProperty array.
            InputList = new[]
            {
                new[]
                {
                    GetSmartRoiProperties<GraspPointRoi>(0, 1)
                }, 
                new[]
                {
                    GetSmartRoiProperties<GraspPointRoi>(1, 2)
                },
                new[]
                {
                    GetSmartRoiProperties<GraspPointRoi>(2, 3)
                }
            }.SelectMany(array => array.SelectMany(properties => properties)).ToArray();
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
        /// The initializer runs per instance, so every tool gets three fresh point ROIs, shown as
        /// 点1 to 点3, each with its own new Guid string.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 3).Select(i => new CanvasToolInfo(new GraspPointRoi { DisplayName = "点" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint }).ToList();

        #region 算法内容
        protected override OperationResult DoRun(bool editMode = false)
        {
            // index takes 0, 1 and 2 for the three grasps; a failure returns at once with that
            // grasp's message, so later grasps never run and nothing is rendered or written to the
            // outputs.
            int index = 0;
            var firstPointResult = GraspPoint(Image, index);
            if (!firstPointResult.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = firstPointResult.Message
                };
            }
            var point1 = firstPointResult.Data.Point;
            index = 1;
            var secondPointResult = GraspPoint(Image, index);
            if (!secondPointResult.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = secondPointResult.Message
                };
            }
            var point2 = secondPointResult.Data.Point;
            index = 2;
            var thirdPointResult = GraspPoint(Image, index);
            if (!thirdPointResult.Success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = thirdPointResult.Message
                };
            }
            var point3 = thirdPointResult.Data.Point;

            PointF center = default;
            double radius = default;
            // The center and radius come back through the ref parameters; both start at their
            // default values.
            ShapeUtility.GetCircle(point1, point2, point3, ref center, ref radius);


            OutputProperties["Radius"].Value = radius;
            // Diameter is derived from the radius; for example, a radius of 12.5 gives 25.
            OutputProperties["Diameter"].Value = 2 * radius;
            OutputProperties["CenterX"].Value = center.X;
            OutputProperties["CenterY"].Value = center.Y;

            // Drawing order is the center point, then the fitted circle (radius narrowed to
            // float), then the three grasped points.
            _outputRoiDatas.Add(new RenderPoint(center));

            _outputRoiDatas.Add(new RenderCircle(center, (float)radius));

            _outputRoiDatas.Add(new RenderPoint(point1));
            _outputRoiDatas.Add(new RenderPoint(point2));
            _outputRoiDatas.Add(new RenderPoint(point3));
            return new OperationResult()
            {
                Success = true
            };
        }
        #endregion
    }
}
