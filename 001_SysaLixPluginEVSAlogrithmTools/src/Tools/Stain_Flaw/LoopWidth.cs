/*
 * Measures the thickness of a ring-shaped region along its skeleton. The image is binarized with
 * the user threshold, then a skeleton of the white or black loop area is extracted inside the
 * active ROI, excluding the mask ROIs, with the requested number of samples. Each skeleton sample
 * has a position and a radius. The largest and smallest radii are doubled and scaled by
 * LengthPerPixel to give the maximum and minimum widths, and every sample is drawn as a marker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <inheritdoc cref="AbstractAlgorithmCanvasTool"/>
    [JsonSerializeFlag("b7df103c-2e7b-4438-b975-44cf612b9d1b")]
    [AlgorithmTool("GeometricMeasurementWidth", "LoopWidth", "环状粗细", "检测环状形态的路径粗细的最大值和最小值")]
    public class LoopWidth : AbstractAlgorithmCanvasTool
    {
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static LoopWidth()
        {
            OutputList = new OutputProperty[]
            {
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "BiggestWidth",
                    Name = "最大宽度",
                    Description = "最大宽度",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true,
                },
                new PhysicalLengthUnitOutputProperty()
                {
                    Code = "SmallestWidth",
                    Name = "最小宽度",
                    Description = "最小宽度",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true,
                },
            };

            InputProperty[][] array =
            {
                new InputProperty[0]
            };

            // The empty array contributes nothing, so InputList is exactly the three properties
            // listed here.
            InputList = array.SelectMany(array2 => array2)
                .Union(new[]
                {
                    new InputProperty()
                    {
                        Code = "DetectType",
                        Name = "检查类型",
                        Description = "检测白色面积还是黑色面积",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new[]
                        {
                            new EnumItem() {Name = "白色", Value = 0},
                            new EnumItem() {Name = "黑色", Value = 1}
                        },
                        DefaultValue = 0,
                    },
                    new InputProperty()
                    {
                        Code = "Threshold",
                        Name = "阈值",
                        Description = "像素灰度值大于阈值的为白色，小于阈值的为黑色",
                        ValueType = PropertyValueType.Int,
                        DefaultValue = 128,
                        MinValue = 0,
                        MaxValue = 255,
                    },
                    new InputProperty()
                    {
                        Code = "SampleCount",
                        Name = "采样数",
                        Description = "路径中采样点的个数",
                        ValueType = PropertyValueType.Int,
                        DefaultValue = 100,
                        MinValue = 5,
                        MaxValue = short.MaxValue
                    },
                })
                .ToArray();
        }

        /// <summary>
        /// The ROI list comes from a shared helper, and DoRun uses the first of these tools that is
        /// activated.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        public override bool CanChangeRoi { get; } = true;

        public override bool SupportMaskRoi { get; } = true;

        public override bool SupportMaskImage { get; } = true;

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                // Only the first activated canvas tool defines the search region; if none is
                // active, the run fails without touching the image.
                var roi = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
                if (roi == null)
                    return new OperationResult() { Success = false, Message = "搜索区域为空" };
                var roiPoints = roi.GetRoiPoints(true);
                var maskRoiPoints = CanvasTools.GetNgRoiPoints();

                // DetectType 0 (white) yields true here, and the skeleton call receives the
                // negation, so a black selection passes true.
                var whiteBlack = InputProperties["DetectType"].Value.ParseInt(0) == 0;

                var threshold = InputProperties["Threshold"].Value.ParseInt(0);
                var num = InputProperties["SampleCount"].Value.ParseInt(0);

                // Binarizes the image with the user threshold; its result is not captured, and the
                // skeleton is extracted from Image afterwards.
                PictureProcessCaller.PictureProcessArithm.Gray2Mono(Image, threshold, 255);

                // 采集轮廓骨架
                EVSArithm.Bone bone = new EVSArithm.Bone();
                // Fills bone with parallel arrays, Pos and Radius, indexed by sample; on failure,
                // the engine's last error text becomes the message.
                if (!EVSArithm.Instance.getLoopAreaBone(Image, ref bone, 128, !whiteBlack, num, roiPoints, maskRoiPoints))
                {
                    return new OperationResult() { Success = false, Message = EVSArithm.LastError };
                }

                // With no samples, the width outputs are not written and the run still reports
                // success.
                if (bone.Radius.Length > 0)
                {
                    int biggestID = 0, smallestID = 0;
                    float biggest = bone.Radius[biggestID];
                    float smallest = bone.Radius[smallestID];
                    // Starting from index 0 means the first sample is compared with itself; the
                    // strict comparisons keep the earliest index when radii tie.
                    for (int i = 0; i < bone.Radius.Length; ++i)
                    {
                        var node = bone.Radius[i];
                        if (biggest < node)
                        {
                            biggest = node;
                            biggestID = i;
                        }

                        if (smallest > node)
                        {
                            smallest = node;
                            smallestID = i;
                        }

                        // Every skeleton sample is drawn as a small blue dot, so the whole sampled
                        // path is visible.
                        _outputRoiDatas.Add(new RenderCircle(bone.Pos[i], 1) { Color = Color.RoyalBlue });
                    }

                    // 输出最大，最小点
                    _outputRoiDatas.Add(new RenderCircle(bone.Pos[biggestID], biggest));
                    _outputRoiDatas.Add(new RenderCircle(bone.Pos[biggestID], 1));
                    _outputRoiDatas.Add(new RenderCircle(bone.Pos[smallestID], smallest));
                    _outputRoiDatas.Add(new RenderCircle(bone.Pos[smallestID], 1));
                    // Radius is in pixels, so width is 2 × radius × LengthPerPixel; for example,
                    // radius 4.5 with 0.02 per pixel gives 0.18.
                    OutputProperties["BiggestWidth"].Value = biggest * 2 * LengthPerPixel;
                    OutputProperties["SmallestWidth"].Value = smallest * 2 * LengthPerPixel;
                }

                return new OperationResult
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS"
                };
            }
            catch (Exception ex)
            {
                // Exceptions are reported with code "99", unlike the failure returns above, which
                // set no code.
                return new OperationResult
                {
                    Success = false,
                    Code = "99",
                    Message = "Error:" + ex.Message
                };
            }
        }
    }
}
