/*
 * Measures ring thickness from two grasped circles, with slot 0 as the inner circle and slot 1 as
 * the outer, matching the canvas tool order. The centre, radius and edge points of each grasp are
 * kept. A failure on either grasp returns its message before any output is written. Thickness is
 * taken for each inner edge point as the distance to its nearest outer edge point. The largest and
 * smallest values and their difference are reported along with both radii and centres, and the
 * edge points of both circles are drawn as large blue markers.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("5398bbd8-4153-4b2d-980d-06eb88630d61")]
    [AlgorithmTool("GeometricMeasurementCircle", "RingRadius", "圆环粗细检测", "检测圆环的粗细", 999, true)]
    public class RingRadius : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// One array for the type, joining the ROI property groups of both circle slots;
        /// GetInputProperties returns it unchanged on every call.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[][]
            {
                GetSmartRoiProperties<GraspCircleRoi>(0, 1),
                GetSmartRoiProperties<GraspCircleRoi>(1, 2)
            }
            .SelectMany(array => array)
            .ToArray();

        /// <summary>
        /// The five thickness and radius outputs use the physical-length output type and are judge
        /// conditions, while the four centre coordinates are plain numbers and are not.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new PhysicalLengthUnitOutputProperty()
            {
                Code = $"MaxCircularRadius",
                Name = $"最大粗细",
                Description = $"最大粗细",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty()
            {
                Code = $"MinCircularRadius",
                Name = $"最小粗细",
                Description = $"最小粗细",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty()
            {
                Code = $"MaxMinCircularRadiusDifference",
                Name = $"最大最小粗细差值",
                Description = $"最大粗细减去最小粗细",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty()
            {
                Code = $"OuterRadius",
                Name = $"外圆半径",
                Description = $"外圆半径",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty()
            {
                Code = $"InnerRadius",
                Name = $"内圆半径",
                Description = $"内圆半径",
                ValueType = PropertyValueType.Number,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = $"InnerCenterX",
                Name = $"内圆心坐标 X",
                Description = $"内圆心坐标 X",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = $"InnerCenterY",
                Name = $"内圆心坐标 Y",
                Description = $"内圆心坐标 Y",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = $"OuterCenterX",
                Name = $"外圆心坐标 X",
                Description = $"外圆心坐标 X",
                ValueType = PropertyValueType.Number,
            },
            new OutputProperty()
            {
                Code = $"OuterCenterY",
                Name = $"外圆心坐标 Y",
                Description = $"外圆心坐标 Y",
                ValueType = PropertyValueType.Number,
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
        /// Fixed at false for every instance, since the property has only a getter with an
        /// initializer.
        /// </summary>
        public override bool SupportMaskRoi { get; } = false;

        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "内圆" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "外圆" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
        };

        protected override OperationResult DoRun(bool editMode = false)
        {
            int index = 0;
            // Each of these is replaced from the grasp result before it is used, because a failed
            // grasp returns first.
            PointF innerCenter = default;
            float innerRedius = 0;
            var innerPoints = new PointF[0];
            var result = GraspCircle(Image, index, false);
            if (!result.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = result.Message
                };
            }
            innerCenter = result.Data.Center;
            innerRedius = result.Data.Radius;
            innerPoints = result.Data.Points;
            index = 1;
            PointF outterCenter = default;
            float outterRedius = 0;
            var outterPoints = new PointF[0];
            // Same pattern with index 1. The outer result is kept in its own variable, so the
            // inner centre, radius and points stay intact.
            var outerResult = GraspCircle(Image, index, false);
            if (!outerResult.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = outerResult.Message
                };
            }
            outterCenter = outerResult.Data.Center;
            outterRedius = outerResult.Data.Radius;
            outterPoints = outerResult.Data.Points;
            // Nearest-neighbour search by brute force: n inner points and m outer points cost n
            // times m distance computations.
            var disList = new List<float>();
            foreach (var point in innerPoints)
            {
                // Starting at float.MaxValue means the first outer point always becomes the
                // minimum. With no outer points, the entry stays float.MaxValue.
                float min = float.MaxValue;
                foreach (var pointt in outterPoints)
                {
                    float disX = point.X - pointt.X;
                    float disY = point.Y - pointt.Y;
                    float distance = (float)Math.Sqrt(disX * disX + disY * disY);
                    if (distance < min)
                    {
                        min = distance;
                    }
                }
                // One entry per inner point, so disList holds exactly innerPoints.Length values.
                disList.Add(min);
            }
            // For example, nearest distances of 4, 5 and 7 give a max of 7, a min of 4 and a
            // difference of 3. Max and Min need at least one inner point.
            var max = disList.Max();
            var min1 = disList.Min();
            OutputProperties[$"MaxCircularRadius"].Value = max;
            OutputProperties[$"MinCircularRadius"].Value = min1;
            OutputProperties[$"MaxMinCircularRadiusDifference"].Value = max - min1;
            // The fitted radii and centres are reported exactly as the grasps returned them,
            // independent of the edge-point distances above.
            OutputProperties[$"InnerRadius"].Value = innerRedius;
            OutputProperties[$"OuterRadius"].Value = outterRedius;
            OutputProperties[$"InnerCenterX"].Value = innerCenter.X;
            OutputProperties[$"InnerCenterY"].Value = innerCenter.Y;
            OutputProperties[$"OuterCenterX"].Value = outterCenter.X;
            OutputProperties[$"OuterCenterY"].Value = outterCenter.Y;
            // Inner and then outer edge points are drawn with the same radius of 10 and the same
            // colour, so the two rings cannot be told apart by style.
            _outputRoiDatas.AddRange(innerPoints.Select(point => new RenderPoint(point)
            {
                Radius = 10,
                Color = Color.RoyalBlue
            }));
            _outputRoiDatas.AddRange(outterPoints.Select(point => new RenderPoint(point)
            {
                Radius = 10,
                Color = Color.RoyalBlue
            }));
            return new OperationResult
            {
                Success = true
            };
        }
    }
}
