/*
 * Finds the best match of a template inside a search rectangle and turns it into a 3x3 transform
 * matrix that moves the ROIs of tools corrected by this one. LoadTemplate cuts and preprocesses
 * the template and runs findMark on the reference image to record a reference point. When a
 * preprocessor is active, that search runs on a copy of the reference image with the processed
 * template pasted back in. DoRun matches the current image against the same template relative to
 * that point and, on failure, publishes an identity matrix. TemplateBitmap belongs to the instance
 * and is disposed on reload and in DisposeImage, and copied in Clone.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Count
{
    using PositionCorrection = EVSArithmCaller.PositionCorrection;
    /// <summary>
    /// 模板匹配补正算法
    /// </summary>
    [AlgorithmTool("PositionAdjustment", "PositionCorrectionBySmallAngleTemplateMatch", "小角度模板补正", "搜索与预先注册的模板信息最为相似的部分，并输出其位置、倾斜度。将该工具作为位置偏移补正源，并根据检测到的图形位置和倾斜度的变动，对补正对象工具进行位置偏移补正。此算法适用于目标物的旋转角度较小，一般小于10°。注意：模板占搜索区域的比例越大，搜索速度越快。模板过小，搜索时间会很长", 999, true)]
    [JsonSerializeFlag("f4ce0cfe-a83d-4c97-ba77-0e82c6e24c82")]
    public class PositionCorrectionBySmallAngleTemplateMatch : AbstractPositionCorrectionAlgorithmTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// The trailing Union takes an array built from one empty array, so it adds nothing to the
        /// three inputs.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
{
            new InputProperty()
            {
                 // Used both when LoadTemplate computes the reference point and when DoRun
                 // computes the matrix.
                 Code = "AccelerateDegree",
                  Name = "加速等级",
                   Description = "通过缩小图像来实现检测加速，取值范围[0-5]，增大此值会提高速度，但会降低精度" ,
                   ValueType = PropertyValueType.Uint,
                   DefaultValue = 2,
                   MinValue = 0,
                   MaxValue = 5
            },
            new InputProperty()
            {
                Code = "LoadTemplate",
                Name = "加载模板",
                Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                ValueType = PropertyValueType.Boolean,
                DefaultValue = false
            },new InputProperty()
            {
                Code = "MatchWithoutAngle",
                Name = "无角度匹配",
                Description = "无角度匹配。如果为true，则匹配时不带角度，特定情况下可以增加匹配精准度",
                ValueType = PropertyValueType.Boolean,
                DefaultValue = false
            },
        }.Union(new InputProperty[][] { new InputProperty[0] }.SelectMany(array => { return array; })).ToArray();

        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty()
            {
                // Holds the raw match flag; when it is false the TransformMatrix output holds the
                // identity matrix.
                Code = "TemplateMatchResult",
                Name = "模板匹配结果",
                Description = "模板匹配结果",
                ValueType = PropertyValueType.Boolean
            },
            new OutputProperty()
            {
                Code = "TransformMatrix",
                Name = "补正矩阵",
                Description = "补正矩阵的9个float值(','分割)",
                ValueType = PropertyValueType.String
            },
            new OutputProperty()
            {
                 Code = "MatchRatio",
                 Name = "匹配度",
                 Description = "匹配度",
                 ValueType = PropertyValueType.Single,
                 IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Angle",
                Name = "旋转角度",
                Description = "旋转角度",
                  ValueType =  PropertyValueType.Single,
                 IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "ReferencePointX",
                Name = "基准图像基准点坐标 X",
                Description = "基准图像基准点坐标 X",
                 ValueType = PropertyValueType.Single
            },
            new OutputProperty()
            {
                Code = "ReferencePointY",
                Name = "基准图像基准点坐标 Y",
                Description = "基准图像基准点坐标 Y",
                 ValueType = PropertyValueType.Single
            },
        };

        /// <summary>
        /// Order matters: index 0 is the template and index 1 the search area in both DoRun and
        /// LoadTemplate.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "模板" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
        };

        public override bool CanChangeRoi => false;

        public override bool SupportMaskRoi => false;

        /// <summary>
        /// Chooses the implementation that PositionCorrection.getInstance returns; DoRun and
        /// LoadTemplate cast it to PositionCorrectFindMark.
        /// </summary>
        [JsonIgnore]
        public PositionCorrection.ArithmType TemplateAlgorithmType { get; private set; } = PositionCorrection.ArithmType.small_transform_match;

        /// <summary>
        /// Not serialized, so after deserialization DoRun rebuilds the template and the reference
        /// point through LoadTemplate.
        /// </summary>
        [JsonIgnore]
        public Bitmap TemplateBitmap { get; private set; }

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
            var templateInfo = CanvasTools[0].RoiData;          // 模板区域信息
            var searchInfo = CanvasTools[1].RoiData;            // 搜索区域信息
            var acceDegree = InputProperties["AccelerateDegree"].Value.ParseInt();      // 加速等级
            // The input is inverted: MatchWithoutAngle true means matchAngle false.
            var matchAngle = !InputProperties["MatchWithoutAngle"].Value.ParseBool();       // 使用角度匹配
            // The LoadTemplate flag only counts in edit mode; it clears the cache so the template
            // and reference point are rebuilt.
            if (editMode && InputProperties["LoadTemplate"].Value.ParseBool(false))
            {
                TemplateBitmap?.Dispose();
                TemplateBitmap = null;
            }
            if (TemplateBitmap == null)
            {
                var result = LoadTemplate();
                if (!result.Success)
                {
                    return result;
                }
            }
            var algorithm = PositionCorrection.getInstance(TemplateAlgorithmType) as PositionCorrectFindMark;
            float[] outMatrix = new float[0];
            float cof;
            // Matching runs on the full Image with the rounded search rectangle rather than a
            // crop, and is measured against the reference point stored by LoadTemplate.
            bool success = algorithm.getCorrectMatrix(Image, TemplateBitmap, PositionCorrectionInfo.ReferencePoint,
                        Rectangle.Round(searchInfo.Rectangle), acceDegree, false, out outMatrix, out cof, matchAngle);
            // On failure the 3x3 identity matrix is used, under which every point maps to itself.
            if (!success) outMatrix = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            PositionCorrectionInfo.TransformMatrix = outMatrix;
            TransformRoi(PositionCorrectionInfo);       // 关联位置补正
            OutputProperties["TemplateMatchResult"].Value = success;
            // The invariant culture keeps '.' as the decimal mark, so it cannot be confused with
            // the comma that separates the nine values.
            OutputProperties["TransformMatrix"].Value = PositionCorrectionInfo.TransformMatrix.Select(x => x.ToString(CultureInfo.InvariantCulture)).Join(',');
            // cof is written even when matching failed, so MatchRatio shows whatever value
            // getCorrectMatrix returned.
            OutputProperties["MatchRatio"].Value = cof;
            OutputProperties["Angle"].Value = PositionCorrectionInfo.Angle;
            float ox = templateInfo.CenterX, oy = templateInfo.CenterY;
            // Maps the template centre through the matrix so the drawn box sits where the template
            // was found; with the identity matrix it stays on the template rectangle.
            PositionCorrection.transform(outMatrix, ref ox, ref oy);
            // 绘制补正框
            var rectDd = new RenderRectangle(new PointF((int)ox, (int)oy),
                templateInfo.Width, templateInfo.Height, PositionCorrectionInfo.Angle);
            _outputRoiDatas.Add(rectDd);
            // Success follows the match result, while Code is "0" in both cases.
            return new OperationResult()
            {
                Success = success,
                Code = "0",
                Message = success ? "SUCCESS" : "模板匹配失败"
            };
        }

        public override object Clone()
        {
            var result = (PositionCorrectionBySmallAngleTemplateMatch)base.Clone();
            // The bitmap is copied so that disposing the template on one instance cannot break the
            // other.
            result.TemplateBitmap = TemplateBitmap == null ? null : TemplateBitmap.CloneBitmap();
            return result;
        }

        /// <summary>
        /// 加载模板
        /// </summary>
        public OperationResult LoadTemplate()
        {
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "缺少基准图像",
                };
            }
            // The template must come from an 8-bit or 24-bit reference image; other formats stop
            // here before the old template is touched.
            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "基准图像不是8位或24位",
                };
            }
            var templateInfo = CanvasTools[0].RoiData;          // 模板区域信息
            var searchInfo = CanvasTools[1].RoiData;            // 搜索区域信息
            // The old template is disposed and cleared before extraction. If getSub fails, no
            // template remains and preprocessing is skipped.
            TemplateBitmap?.Dispose();
            TemplateBitmap = null;
            Bitmap tempBitmap = null;
            // 获取模板图像
            if (EVSArithm.Instance.getSub(DetectionReferenceImage.BitmapImage,
                (int)templateInfo.CenterX, (int)templateInfo.CenterY, (int)templateInfo.Width, (int)templateInfo.Height,
                templateInfo.Angle, out tempBitmap))
            {
                // getSub cuts a rotated region centred on the truncated template centre.
                TemplateBitmap = tempBitmap;
            }
            // 对模板预处理
            if (TemplateBitmap != null)
            {
                // The region is in template-local coordinates, centred at half width and half
                // height, covering the whole extracted bitmap.
                var reg = new DetectionRegion();
                reg.Region = new SetRectRoi()
                {
                    Location = new PointF(templateInfo.Width / 2, templateInfo.Height / 2),
                    Width = templateInfo.Width,
                    Height = templateInfo.Height,
                    Angle = templateInfo.Angle,
                };
                var preResult = Preprocessors.Run(TemplateBitmap, DetectionReferenceImage.BitmapImage, reg);
                if (!preResult.Success)
                {
                    TemplateBitmap.Dispose();
                    TemplateBitmap = null;
                    return new OperationResult()
                    {
                        Success = false,
                        Message = "模板区域预处理出错",
                    };
                }
                var inputBitmap = preResult.Data;
                // A new bitmap from the preprocessors replaces and disposes the unprocessed one;
                // the same instance is kept without disposal.
                if (TemplateBitmap != inputBitmap)
                {
                    TemplateBitmap.Dispose();
                    TemplateBitmap = preResult.Data;
                }
                // 输入图像预处理
                var bitmap = DetectionReferenceImage.BitmapImage;
                // Only when a preprocessor is active is the reference image copied and the
                // processed template pasted back, so findMark sees the template in the form DoRun
                // will match; the reference bitmap itself is never modified.
                if (Preprocessors.Processors.Count(x => x.IsActive) > 0)
                {
                    bitmap = bitmap.CloneBitmap();
                    var topLeft = Rectangle.Round(templateInfo.Rectangle).Location;
                    // Paste centre is the rounded top-left plus half the size: top-left (100,40)
                    // with width 60 and height 30 gives (130,55).
                    EVSArithm.Instance.setSub(ref bitmap, TemplateBitmap, (int)(topLeft.X + templateInfo.Width / 2),
                        (int)(topLeft.Y + templateInfo.Height / 2), templateInfo.Angle);
                }
                var accelerateDegree = InputProperties["AccelerateDegree"].Value.ParseInt(0);     // 加速等级
                PointF referPoint = new PointF(0, 0);
                // 计算基准点
                (PositionCorrection.getInstance(TemplateAlgorithmType) as PositionCorrectFindMark).findMark(bitmap,
                    TemplateBitmap, Rectangle.Round(searchInfo.Rectangle), accelerateDegree, false, out referPoint);
                // Disposes the copy only; the shared reference bitmap stays alive.
                if (bitmap != DetectionReferenceImage.BitmapImage)
                {
                    bitmap.Dispose();
                }
                // This point becomes the origin against which getCorrectMatrix measures
                // displacement in later runs.
                PositionCorrectionInfo.ReferencePoint = referPoint; // 更新基准点
                // The ContainsKey check skips the reference point outputs when they are not in
                // OutputProperties.
                if (OutputProperties.ContainsKey("ReferencePointX"))
                {
                    OutputProperties["ReferencePointX"].Value = PositionCorrectionInfo.ReferencePoint.X;
                    OutputProperties["ReferencePointY"].Value = PositionCorrectionInfo.ReferencePoint.Y;
                }
            }
            // A failed getSub skips preprocessing and the reference point, so the only sign of it
            // is Success false with no message.
            return new OperationResult()
            {
                Success = TemplateBitmap != null
            };
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public override void DisposeImage()
        {
            // The template is released before the base class releases its own images.
            TemplateBitmap?.Dispose();
            TemplateBitmap = null;
            base.DisposeImage();
        }
    }
}
