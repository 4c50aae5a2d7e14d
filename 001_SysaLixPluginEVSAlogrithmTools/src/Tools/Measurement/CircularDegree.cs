/*
 * Measures roundness as the gap between the largest and smallest radius found on a circle's edge
 * inside a rotated rectangle. DoRun crops that rectangle from Image and passes the crop, with the
 * threshold, noise width and brightness setting, to EVSArithm.getRoundness. It maps the returned
 * centre back to image coordinates, writes the radius difference, both radii and the centre to the
 * outputs, and queues two concentric circles for drawing. The cropped bitmap is disposed in a
 * finally block on every exit path, and the property lists are static and shared by all instances.
 */
using System.Collections.Generic;
using System.Drawing;
using SysaLix.EVSCore.Common;
using System.Linq;
using EVSArithmCaller;
using SysaLix.EVSCore;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.AlgorithmTools;
using System;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("c10aee52-62ff-40b3-a73f-e2773564c4fe")]
    [AlgorithmTool("GeometricMeasurementCircle",
        "CircularDegree",
        "圆度",
        "检测范围内复数边缘，从复数边缘的信息计算出外圆和内圆的半径差，并输出它们的中心坐标、半径",
         999, true)]
    public class CircularDegree : AbstractAlgorithmCanvasTool
    {
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static CircularDegree()
        {
            // The radius difference and both radii are physical-length outputs flagged as judge
            // conditions; the centre coordinates are plain numbers without that flag.
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "CircularDegree",
                    Name = "圆度",
                    Description = "外圆和内圆的半径差",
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
                    Code = "CenterX",
                    Name = "圆心坐标 X",
                    Description = "圆心坐标 X",
                    ValueType = PropertyValueType.Number,
                },
                new OutputProperty()
                {
                    Code = "CenterY",
                    Name = "圆心坐标 Y",
                    Description = "圆心坐标 Y",
                    ValueType = PropertyValueType.Number,
                }
            };

            // An empty array and the three detection settings are flattened, so the tool exposes
            // exactly three inputs: DetectType, Threshold and MaxNoiseWidth.
            InputList = new[]
            {
                new InputProperty[]
                {
                }, new[]
                {
                    new InputProperty()
                    {
                        // Value 0 is the first item and the default; DoRun turns value 0 into a
                        // true brightness flag for getRoundness.
                        Code = "DetectType",
                        Name = "检测类型",
                        Description = "检测圆与背景的明暗关系",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new[]
                        {
                            new EnumItem()
                            {
                                Name = "圆亮背景暗",
                                Value = 0
                            },
                            new EnumItem()
                            {
                                Name="圆暗背景亮",
                                Value=1
                            }
                        },
                        DefaultValue = 0
                    },
                    new InputProperty()
                    {
                        Code = "Threshold",
                        Name = "阈值",
                        Description = "像素灰度值大于阈值的为白色，小于阈值的为黑色",
                        ValueType = PropertyValueType.Int,
                        DefaultValue = 128,
                        MinValue = 0,
                        MaxValue = 255
                    },
                    new InputProperty()
                    {
                        Code = "MaxNoiseWidth",
                        Name = "最大干扰宽度",
                        Description = "圆周上小于此宽度的瑕疵会被忽略",
                        ValueType = PropertyValueType.Int,
                        DefaultValue = 30,
                        MinValue = 0,
                        MaxValue = 10000
                    },
                }
            }.SelectMany(array => array).ToArray().ToArray();
        }

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        public override bool SupportMaskRoi { get; }
        /// <summary>
        /// Has no initializer here. DoRun reads entry 0, so this must be set with at least one
        /// entry whose AutoRoiData is a SetRectRoi before a run.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The as cast yields null for any other ROI type. The rectangle's centre, size and
            // angle describe the crop, with centre and size truncated to int before the call.
            var roi = CanvasTools[0].AutoRoiData as SetRectRoi;
            // Declared outside the try so the finally block can dispose whatever getSub fills in;
            // it stays null if getSub never assigns it.
            Bitmap sub = null;
            try
            {
                if (!EVSArithm.Instance.getSub(Image, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width,
                        (int)roi.Height, roi.Angle, ref sub))
                {
                    // A crop failure ends the run with a fixed message, and the finally block
                    // still runs.
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败"
                    };
                }

                // ParseInt is applied to each stored value. The declared ranges are 0 to 255 for
                // Threshold and 0 to 10000 for MaxNoiseWidth.
                int Threshold = InputProperties["Threshold"].Value.ParseInt();
                int MaxNoiseWidth = InputProperties["MaxNoiseWidth"].Value.ParseInt();
                // True only when DetectType is 0.
                bool BrightBgDarkObj = InputProperties["DetectType"].Value.ParseInt() == 0;
                // On failure the message is taken from EVSArithm.LastError and no outputs are
                // written.
                if (!EVSArithm.Instance.getRoundness(sub, Threshold, MaxNoiseWidth, BrightBgDarkObj,
                        out var pt, out var minRadius, out var maxRadius))
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }

                // The centre comes back in crop coordinates, so adding the ROI's top-left corner
                // maps it to image coordinates. For example, (40,25) with top-left (100,200)
                // becomes (140,225). A centre of exactly (0,0), or one with no positive
                // coordinate, is left unshifted.
                if (pt.X > 0 || pt.Y > 0)
                {
                    pt = new PointF(pt.X + roi.TopLeft.X,
                        pt.Y + roi.TopLeft.Y);
                }

                // Roundness is the outer radius minus the inner one; for example, radii 52.5 and
                // 50 give 2.5.
                OutputProperties["CircularDegree"].Value = maxRadius - minRadius;
                OutputProperties["OuterRadius"].Value = maxRadius;
                OutputProperties["InnerRadius"].Value = minRadius;
                OutputProperties["CenterX"].Value = pt.X;
                OutputProperties["CenterY"].Value = pt.Y;
                
                // Both circles share the mapped centre, so they draw as a concentric pair with the
                // outer one first.
                _outputRoiDatas.Add(new RenderCircle(pt, maxRadius));
                _outputRoiDatas.Add(new RenderCircle(pt, minRadius));

                return new OperationResult
                {
                    Success = true
                };
            }
            finally
            {
                // Runs on success and on each early return, releasing the crop produced by getSub.
                sub?.Dispose();
            }
        }
    }
}
