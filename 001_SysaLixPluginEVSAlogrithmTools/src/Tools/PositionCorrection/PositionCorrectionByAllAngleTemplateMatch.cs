/*
 * Locates a registered template in the current image at any rotation and turns the match into a
 * 3x3 correction matrix that is used to correct the position of the tool's ROIs. LoadTemplate cuts
 * the template ROI out of the reference image, preprocesses it and registers it with the matching
 * engine, which returns a TemplateID. DoRun registers a template whenever TemplateID is negative,
 * then searches the search-area ROI and writes the matrix into PositionCorrectionInfo before
 * calling TransformRoi. It then publishes the outputs and render points. Clone registers the
 * template first so that each copy carries the same TemplateID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using PositionCorrectionArithm = EVSArithmCaller.PositionCorrection;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.PositionCorrection
{
    /// <inheritdoc cref="IPositionCorrectionAlgorithmTool"/>
    [JsonSerializeFlag("0b362020-cd1a-4d70-a2c7-39fec57d93f3")]
    [AlgorithmTool("PositionAdjustment", "PositionCorrectionByAllAngleTemplateMatch", "全角度模板补正",
        "搜索与预先注册的模板信息最为相似的部分，并输出其位置、倾斜度。将该工具作为位置偏移补正源，并根据检测到的图形位置和倾斜度的变动，对补正对象工具进行位置偏移补正")]
    public class PositionCorrectionByAllAngleTemplateMatch : AbstractPositionCorrectionAlgorithmTool,
        ITemplateAlgorithmTool
    {
        /// <summary>
        /// Both tables are static and built once in the static constructor, so every instance
        /// returns the same arrays.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// Output codes built here are looked up by string in DoRun and LoadTemplate, so renaming a
        /// Code requires changing those lookups too.
        /// </summary>
        static PositionCorrectionByAllAngleTemplateMatch()
        {
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    // Set from the engine's boolean result, and false when no match was found.
                    Code = "TemplateMatchResult",
                    Name = "模板匹配结果",
                    Description = "模板匹配结果",
                    ValueType = PropertyValueType.Bool,
                },
                new OutputProperty
                {
                    Code = "TransformMatrix",
                    Name = "补正矩阵",
                    Description = "补正矩阵的9个float值(','分割)",
                    ValueType = PropertyValueType.String
                },
                new OutputProperty
                {
                    Code = "MatchRatio",
                    Name = "匹配度",
                    Description = "匹配度",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "Angle",
                    Name = "旋转角度",
                    Description = "旋转角度",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "ReferencePointX",
                    Name = "基准图像基准点坐标 X",
                    Description = "基准图像基准点坐标 X",
                    ValueType = PropertyValueType.Float
                }
                ,
                new OutputProperty
                {
                    Code = "ReferencePointY",
                    Name = "基准图像基准点坐标 Y",
                    Description = "基准图像基准点坐标 Y",
                    ValueType = PropertyValueType.Float
                }
            };

            // Contributes no entries, so the Union below produces just the four properties defined
            // here.
            InputProperty[][] array =
            {
                new InputProperty[0]
            };

            InputList = new[]
            {
                new InputProperty
                {
                    // The range and default here only describe the input; LoadTemplate reads the
                    // value with ParseInt and falls back to 0 when parsing fails.
                    Code = "BoundaryConsistency", Name = "边界浓淡差", Description = "特征区域跟周围的像素浓淡差，取值范围[10-200]",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 30,
                    MinValue = 10,
                    MaxValue = 200,
                },
                new InputProperty
                {
                    Code = "MinProfileMatchRatio", Name = "最小匹配度", Description = "最小匹配度，取值范围[0-1]",
                    ValueType = PropertyValueType.Float,
                    DefaultValue = 0.85,
                    MinValue = 0,
                    MaxValue = 1,
                },
                new InputProperty()
                {
                    Code = "AccelerateDegree", Name = "加速等级", Description = "通过缩小图像来实现检测加速，取值范围[0-3]，增大此值会提高速度，但会降低精度",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 2,
                    MinValue = 0,
                    MaxValue = 3
                },
                new InputProperty()
                {
                    Code = "LoadTemplate", Name = "加载模板", Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                    ValueType = PropertyValueType.Bool,
                    DefaultValue = false,
                },
            }.Union(array.SelectMany(array2 => array2)).ToArray();
        }

        /// <summary>
        /// Order matters: index 0 is read as the template rectangle and index 1 as the search area
        /// by both DoRun and LoadTemplate.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "模板" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
        };

        public override bool CanChangeRoi { get; } = true;
        public override bool SupportMaskRoi { get; } = true;

        /// <summary>
        /// Not serialized, so a deserialized tool starts at -1 and its template is registered again
        /// on the first DoRun or Clone.
        /// </summary>
        [JsonIgnore]
        public int TemplateID { get; private set; } = -1;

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
                var roiData = CanvasTools[0].RoiData;
                var maskRoiData = CanvasTools[1].RoiData;
                // The fixed 0 is converted into the ArithmType enum to select the engine instance
                // below.
                var type = 0;
                var accelerateDegree = GetAccelerateDegree();

                //Enum type
                if (!Enum.TryParse(type.ToString(), out PositionCorrectionArithm.ArithmType arithmType))
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = $"未知的补正算法类型：{InputProperties["TemplateAlogrithmType"].Value}"
                    };
                }

                var instance = (PositionCorrectionArithm.getInstance(arithmType)) as PositionCorrectMatch;
                // In edit mode the LoadTemplate input forces registration again: resetting to -1
                // makes the branch below call LoadTemplate.
                if (editMode && InputProperties["LoadTemplate"].Value.ParseBool(false)) TemplateID = -1;

                //如果模板序号未初始化，进行初始化
                if (TemplateID < 0)
                {
                    var result = LoadTemplate();
                    if (!result.Success)
                        return result;
                }

                //ROI的区域
                RectangleF roiRectangle = RectangleF.Empty;
                // Converts the centre-based search ROI to a top-left rectangle; for example,
                // centre (100,80) with size 40x20 gives (80,70,40,20). With no search ROI, the
                // empty rectangle is passed instead.
                if (maskRoiData != null)
                    roiRectangle = new RectangleF(maskRoiData.CenterX - maskRoiData.Width / 2,
                        maskRoiData.CenterY - maskRoiData.Height / 2, maskRoiData.Width,
                        maskRoiData.Height);

                var destImage = Image;
                // Passed by ref, so whatever value the call leaves in this variable is what gets
                // published as MatchRatio.
                var minProfileMatchRatio =
                    InputProperties["MinProfileMatchRatio"].Value.ParseFloat(0.8f);
                var transform = new float[0];

                //获取补正矩阵
                var res = instance.getCorrectMatrix(
                    TemplateID,
                    PositionCorrectionInfo.ReferencePoint,
                    destImage,
                    180,
                    ref minProfileMatchRatio,
                    Rectangle.Round(roiRectangle),
                    ref transform,
                    accelerateDegree);

                //没有获取到时，使用一个默认值
                if (!res)
                {
                    // A row-major 3x3 identity matrix, so the ROIs and the drawn template points
                    // stay where they are when matching fails.
                    transform = new[] { 1f, 0, 0, 0, 1, 0, 0, 0, 1 };
                }

                PositionCorrectionInfo.TransformMatrix = transform;

                TransformRoi(PositionCorrectionInfo);

                OutputProperties["TemplateMatchResult"].Value = res;
                // Emitted as nine culture-invariant numbers joined by commas; for the identity
                // matrix this gives "1,0,0,0,1,0,0,0,1".
                OutputProperties["TransformMatrix"].Value =
                    PositionCorrectionInfo.TransformMatrix.Select(x =>
                        x.ToString(CultureInfo.InvariantCulture)).Join(',');
                OutputProperties["MatchRatio"].Value = minProfileMatchRatio;
                OutputProperties["Angle"].Value = PositionCorrectionInfo.Angle;
                _outputRoiDatas.Add(CanvasTools[0].AutoRoiData.GetOutputRoiData());


                if (TemplateID >= 0)
                    foreach (var point in instance.getCharactors(TemplateID, accelerateDegree))
                    {
                        // Feature points arrive relative to the template ROI's top-left corner;
                        // adding that corner and applying the matrix places each point where the
                        // matched template lies in the current image.
                        float X = roiData.TopLeft.X + point.X;
                        float Y = roiData.TopLeft.Y + point.Y;
                        PositionCorrectionArithm.transform(transform, ref X, ref Y);

                        var renderPoint = new RenderPoint()
                        {
                            Location = new PointF(X, Y),
                            Radius = 3
                        };
                        _outputRoiDatas.Add(renderPoint);
                    }


                // A failed match still returns normally with outputs filled in, but Success is
                // false.
                return new OperationResult
                {
                    Success = res,
                    Code = "0",
                    Message = res ? "SUCCESS" : "模板匹配失败"
                };
            }
            catch (Exception ex)
            {
                return new OperationResult { Success = false, Message = "模板位置补正出错:" + ex.Message };
            }
        }

        public override object Clone()
        {
            // A template not registered yet (after a restart) is registered here, once, so that the
            // clones detection makes for each part share it.
            if (TemplateID < 0)
            {
                LoadTemplate();
            }
            var ret = (PositionCorrectionByAllAngleTemplateMatch)base.Clone();
            ret.TemplateID = TemplateID;
            return ret;
        }

        public OperationResult LoadTemplate()
        {
            // The template can only be cut from the detection reference image, so without it no
            // TemplateID can be produced.
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult { Success = false, Message = "缺少基准图像" };
            }

            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult { Success = false, Message = "基准图像不是8位或24位" };
            }

            var roiToolData = CanvasTools[0].RoiData;
            // ROI and mask outlines are still in full-image coordinates here and are shifted into
            // sub-image coordinates further down.
            var roiPoints = roiToolData.GetRoiPoints(true);
            var maskRoiPoints = CanvasTools.GetNgRoiPoints();


            var type = 0;
            var boundaryConsistency =
                InputProperties["BoundaryConsistency"].Value.ParseInt(0);

            var accelerateDegree = GetAccelerateDegree();

            //Enum type
            if (!Enum.TryParse(type.ToString(), out PositionCorrectionArithm.ArithmType arithmType))
            {
                return new OperationResult
                {
                    Success = false,
                    Message = $"未知的补正算法类型：{InputProperties["TemplateAlogrithmType"].Value}"
                };
            }

            var instance = (PositionCorrectionArithm.getInstance(arithmType)) as PositionCorrectMatch;

            Bitmap subImage = null;

            // 获取模板子图
            var res = EVSArithm.Instance.getSub(DetectionReferenceImage.BitmapImage,
                (int)roiToolData.CenterX, (int)roiToolData.CenterY,
                (int)roiToolData.Width, (int)roiToolData.Height, roiToolData.Angle,
                ref subImage);
            // On failure the subimage may not exist, so the else branch returns without disposing
            // anything.
            if (res)
            {
                DetectionRegion detectionRegion = null;
                // Preprocessors run on the cut-out template, and the template is registered from
                // the preprocessed bitmap.
                OperationResult<Bitmap> opr = Preprocessors.Run(subImage, DetectionReferenceImage.BitmapImage,
                    detectionRegion);
                if (!opr.Success)
                {
                    return new OperationResult() { Success = false, Message = "基准图像预处理出错" };
                }

                var subResultImage = opr.Data;

                try
                {
                    // The unrotated top-left corner of the ROI. For example, centre (200,150) with
                    // size 100x60 gives px=150 and py=120, so ROI point (160,130) becomes (10,10)
                    // in the subimage.
                    int px = (int)(roiToolData.CenterX - roiToolData.Width / 2.0f);
                    int py = (int)(roiToolData.CenterY - roiToolData.Height / 2.0f);
                    roiPoints = roiPoints.Select(x => new Point(x.X - px, x.Y - py)).ToArray();
                    var maskTroiPoints = new List<Point[]>();
                    for (int i = 0; i < maskRoiPoints.Length; ++i)
                    {
                        maskTroiPoints.Add(maskRoiPoints[i].Select(x => new Point(x.X - px, x.Y - py)).ToArray());
                    }

                    maskRoiPoints = maskTroiPoints.ToArray();
                    // The current TemplateID is handed back to the engine, and its return value
                    // becomes the new ID that DoRun and Clone test against zero.
                    TemplateID = instance.loadTemplate(TemplateID, subResultImage, boundaryConsistency, roiPoints, maskRoiPoints, accelerateDegree);
                    // The ROI centre, truncated to integers, becomes the reference point that
                    // getCorrectMatrix measures the displacement against.
                    PositionCorrectionInfo.ReferencePoint = new Point((int)roiToolData.CenterX, (int)roiToolData.CenterY);
                    if (OutputProperties.ContainsKey("ReferencePointX"))
                    {
                        OutputProperties["ReferencePointX"].Value = PositionCorrectionInfo.ReferencePoint.X;
                        OutputProperties["ReferencePointY"].Value = PositionCorrectionInfo.ReferencePoint.Y;
                    }
                }
                catch (Exception ex)
                {
                    return new OperationResult() { Success = false, Message = $"{ex.Message}" };
                }
                finally
                {
                    // Preprocessing may return the same bitmap it was given; this check stops
                    // subImage from being disposed twice.
                    if (subResultImage != subImage) subResultImage?.Dispose();
                }

                subImage.Dispose();
                return new OperationResult() { Success = true };
            }
            else
            {
                return new OperationResult { Success = false, Message = "从基准图像中获取模板子图失败" };
            }
        }

        /// <summary>
        /// Reads the acceleration level from whichever key is present. If both are present,
        /// AccelerateRatio wins, because it is read second; if neither is present, the result is 0.
        /// </summary>
        public int GetAccelerateDegree()
        {
            var key1 = "AccelerateDegree";
            var key2 = "AccelerateRatio";
            var accelerateDegree = 0;
            if (InputProperties.ContainsKey(key1)) accelerateDegree = InputProperties[key1].Value.ParseInt(0);
            if (InputProperties.ContainsKey(key2)) accelerateDegree = InputProperties[key2].Value.ParseInt(0);
            return accelerateDegree;
        }
    }
}
