/*
 * Measures the distance between the centres of two circles fitted in the image, as a
 * straight-line, horizontal-only or vertical-only distance chosen by the DistanceType input. DoRun
 * fits circle 0 and then circle 1 through GraspCircle. For each one it writes the centre and
 * radius to OutputProperties and adds the fitted edge points and outline to _outputRoiDatas for
 * drawing. If either fit fails, the run returns at once with that fit's message. Only after both
 * fits succeed is the chosen distance computed and a guide line added.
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

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    /// 2圆间距离
    /// </summary>
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Circle2Circle", "2圆间距离",
        null,
        999, true)]
    [JsonSerializeFlag("8d8cc964-a0e7-493c-843c-1ea942873545")]
    public class Distance4Circle2Circle : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// The input schema joins the ROI property sets built for both circle ROIs with the
        /// DistanceType selector. Union drops any entries that compare equal.
        /// </summary>
        static readonly InputProperty[] InputList = GetSmartRoiProperties<GraspCircleRoi>(0, 1)
            .Union(GetSmartRoiProperties<GraspCircleRoi>(1, 2))
            .Union(new[]
            {
                new InputProperty
                {
                    // The enum values 0, 1 and 2 match the case labels of the switch in DoRun, and
                    // the default of 0 selects the straight-line distance between centres.
                    Code = "DistanceType",
                    Name = "计算方式",
                    Description = "2圆心距离的计算方式",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new[]
                    {
                        new EnumItem
                        {
                            Name = "圆心直线距离",
                            Value = 0
                        },
                        new EnumItem
                        {
                            Name = "圆心水平距离",
                            Value = 1
                        },
                        new EnumItem
                        {
                            Name = "圆心垂直距离",
                            Value = 2
                        }
                    },
                    DefaultValue = 0
                }
            }).ToArray();

        public override InputProperty[] GetInputProperties()
            => InputList;

        /// <summary>
        /// Codes without a prefix describe circle 1 and the S_ codes describe circle 2. Distance is
        /// the only output flagged as a judge condition.
        /// </summary>
        static readonly OutputProperty[] OutputList =
        {
            new PhysicalLengthUnitOutputProperty
            {
                Code = "Distance",
                Name = "距离",
                Description = "圆心距离",
                ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "CenterX",
                Name = "圆心坐标1 X",
                Description = "圆心坐标1 X",
                ValueType = PropertyValueType.Double,
            },
            new OutputProperty
            {
                Code = "CenterY",
                Name = "圆心坐标1 Y",
                Description = "圆心坐标1 Y",
                ValueType = PropertyValueType.Double,
            },
            new PhysicalLengthUnitOutputProperty
            {
                Code = "Radius",
                Name = "半径1",
                Description = "半径1",
                ValueType = PropertyValueType.Double,
            },
            new OutputProperty
            {
                Code = "S_CenterX",
                Name = "圆心坐标2 X",
                Description = "圆心坐标2 X",
                ValueType = PropertyValueType.Double,
            },
            new OutputProperty
            {
                Code = "S_CenterY",
                Name = "圆心坐标2 Y",
                Description = "圆心坐标2 Y",
                ValueType = PropertyValueType.Double,
            },
            new PhysicalLengthUnitOutputProperty
            {
                Code = "S_Radius",
                Name = "半径2",
                Description = "半径2",
                ValueType = PropertyValueType.Double,
            },
        };

        public override OutputProperty[] GetOutputProperties()
            => OutputList;

        /// <summary>
        /// There is one circle ROI per circle, listed in the order of the indexes 0 and 1 that
        /// DoRun reads. The initializer runs per instance, so each tool gets fresh Guid ids.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
            new CanvasToolInfo(new GraspCircleRoi { DisplayName = "圆2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle },
        };

        /// <summary>
        /// 响应编辑工具
        /// </summary>
        /// <param name="editMode"></param>
        /// <returns></returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            #region 圆1

            var rCircleIndex = 0;
            var rCenter = new PointF();
            var rRadius = 0f;
            var rPoints = new PointF[0];
            //读取
            var rCircle = GraspCircle(Image, rCircleIndex);
            // On failure the method returns before circle 2 is read, so only circle 1's error
            // message reaches the caller.
            if (!rCircle.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = rCircle.Message
                };
            }
            rCenter = rCircle.Data.Center;
            rRadius = rCircle.Data.Radius;
            rPoints = rCircle.Data.Points;
            // Circle 1's outputs are written before circle 2 is attempted, so they stay set even
            // if the second fit then fails.
            OutputProperties["Radius"].Value = rRadius;
            OutputProperties["CenterX"].Value = rCenter.X;
            OutputProperties["CenterY"].Value = rCenter.Y;
            // Each fitted edge point is drawn as a small blue dot under the fitted circle outline.
            _outputRoiDatas.AddRange(rPoints.Select(point => new RenderPoint(point)
            {
                Radius = 2,
                Color = Color.RoyalBlue
            }));
            _outputRoiDatas.Add(new RenderCircle(rCenter, rRadius));

            #endregion

            #region 圆2

            var sCenter = new PointF();
            var sRadius = 0f;
            var sPoints = new PointF[0];
            var sCircleIndex = 1;
            // This repeats circle 1's steps for ROI index 1 and writes to the S_ outputs.
            var sCircle = GraspCircle(Image, sCircleIndex);
            if (!sCircle.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = sCircle.Message
                };
            }
            sCenter = sCircle.Data.Center;
            sRadius = sCircle.Data.Radius;
            sPoints = sCircle.Data.Points;
            OutputProperties["S_Radius"].Value = sRadius;
            OutputProperties["S_CenterX"].Value = sCenter.X;
            OutputProperties["S_CenterY"].Value = sCenter.Y;
            _outputRoiDatas.AddRange(sPoints.Select(point => new RenderPoint(point)
            {
                Radius = 2,
                Color = Color.RoyalBlue
            }));
            _outputRoiDatas.Add(new RenderCircle(sCenter, sRadius));

            #endregion

            // If the DistanceType property is absent, the mode falls back to 0. ParseInt(0) also
            // supplies 0 when the stored value does not parse.
            var distanceType = 0;
            if (InputProperties.ContainsKey("DistanceType"))
            {
                distanceType = InputProperties["DistanceType"].Value.ParseInt(0);
            }
            // The same mode sets both the measured value and the guide line. For centres (10,20)
            // and (13,24), mode 1 gives 3 with a line from (10,20) to (13,20), and mode 2 gives 4
            // with a line from (10,20) to (10,24).
            switch (distanceType)
            {
                case 0:
                    // The double result from DistanceUtility is cast to float to match the float
                    // values the other two cases store.
                    OutputProperties["Distance"].Value = (float)DistanceUtility.GetDistance4Point2Point(rCenter, sCenter);
                    _outputRoiDatas.Add(new RenderLine(rCenter, sCenter) { StrokeWidth = 2 });
                    break;
                case 1:
                    // The absolute value keeps the result non-negative whichever circle lies
                    // further left.
                    OutputProperties["Distance"].Value = Math.Abs(rCenter.X - sCenter.X);
                    _outputRoiDatas.Add(new RenderLine(rCenter, new PointF(sCenter.X, rCenter.Y)) { StrokeWidth = 2 });
                    break;
                case 2:
                    OutputProperties["Distance"].Value = Math.Abs(rCenter.Y - sCenter.Y);
                    _outputRoiDatas.Add(new RenderLine(rCenter, new PointF(rCenter.X, sCenter.Y)) { StrokeWidth = 2 });
                    // A mode other than 0, 1 or 2 matches no case, so this run assigns no Distance
                    // value and adds no guide line.
                    break;
            }

            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
