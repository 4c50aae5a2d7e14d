/*
 * Registers a position-correction tool that finds the barycenter of a color-extracted blob and
 * turns the blob's movement into a transform matrix for the tools it corrects. LoadTemplate
 * measures the barycenter on the preprocessed reference image and stores it as
 * PositionCorrectionInfo.ReferencePoint. DoRun calls LoadTemplate only when that point is still
 * default or when edit mode asks for a reload. It then measures the barycenter on the current
 * Image and asks the barycenter correction instance for a matrix, using the 3x3 identity if that
 * fails. It applies the matrix through TransformRoi and publishes it as text. Both methods read
 * the first canvas rectangle as the measuring area and the second as the compensation area.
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
using LoggerHelper = SysaLix.Log.LoggerHelper;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.PositionCorrection
{
    [JsonSerializeFlag("2f0723fa-fe42-40ff-ba21-eb982aba3bc7")]
    [AlgorithmTool("PositionAdjustment", "PositionCorrectionByBaryCenter",
        "块状物的重心", "检测抽取颜色的块状物，并输出其重心位置。将该工具作为位置偏移补正源，并根据检测到的块状物的重心位置的变动，对补正对象工具进行位置偏移补正",
        999, true)]
    public class PositionCorrectionByBaryCenter : AbstractPositionCorrectionAlgorithmTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// Union with an empty first sequence leaves just these four properties, in this order; the
        /// array is static, so every instance shares the same definitions.
        /// </summary>
        private static readonly InputProperty[] InputList = new[] { new InputProperty[0] }
                .SelectMany(array => array)
                .Union(new[]{
                    new InputProperty
                    {
                        // Value 0 (white) becomes true in the detectType flag passed to
                        // getBarycenter, and any other value becomes false.
                        Code = "DetectType",
                        Name = "颜色",
                        ValueType = PropertyValueType.EnumValue,
                        Description = "在二值化的图像中，选择检测[白]、[黑]中某一色的面积。",
                        EnumItems = new[]
                        {
                            new EnumItem { Name = "白色", Value = 0 },
                            new EnumItem { Name = "黑色", Value = 1 },
                        },
                        DefaultValue = 0
                    } ,
                    new InputProperty
                    {
                        Code = "Contrast",
                        Name = "浓淡差",
                        Description = "检测目标与周围的最小浓淡差",
                        ValueType = PropertyValueType.IntValue,
                        DefaultValue = 20,
                        MinValue = 0,
                        MaxValue = 255
                    },
                    new InputProperty
                    {
                        Code = "Inversion",
                        Name = "反相",
                        ValueType = PropertyValueType.BooleanValue,
                        Description = "反相",
                        DefaultValue = false,
                    },
                    new InputProperty()
                    {
                        Code = nameof(LoadTemplate),
                        Name = "加载模板",
                        Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                        ValueType = PropertyValueType.BooleanValue,
                        DefaultValue = false,
                    }
                }).ToArray();

        /// <summary>
        /// DoRun writes TransformMatrix, and LoadTemplate writes the two reference coordinates.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty
            {
                Code = nameof(TransformMatrix),
                Name = "补正矩阵",
                Description = "补正矩阵的值(','分割)",
                ValueType = PropertyValueType.Text,
            },
            new OutputProperty
            {
                Code = nameof(ReferencePointX),
                Name = "基准图像基准点坐标 X",
                Description = "基准图像基准点坐标 X",
                ValueType = PropertyValueType.FloatValue,
            },
            new OutputProperty
            {
                Code = nameof(ReferencePointY),
                Name = "基准图像基准点坐标 Y",
                Description = "基准图像基准点坐标 Y",
                ValueType = PropertyValueType.FloatValue,
            },
        };

        /// <summary>
        /// JsonIgnore keeps this out of serialized data; DoRun passes it to
        /// PositionCorrection.getInstance, and if the returned instance is not a
        /// PositionCorrectBaryCenter, the as-cast yields null and the call throws, which the catch
        /// in DoRun reports as a failed result.
        /// </summary>
        [JsonIgnore]
        public EVSArithmCaller.PositionCorrection.ArithmType TemplateAlgorithmType { get; private set; }

        /// <summary>
        /// Order matters: index 0 is the measuring rectangle and index 1 the compensation
        /// rectangle, and both DoRun and LoadTemplate read them by position.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "测量区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "补正区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
        };
        public override bool SupportMaskRoi => false;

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
            IRoiData measureRegion = CanvasTools[0].RoiData;
            IRoiData compensateRegion = CanvasTools[1].RoiData;
            try
            {
                // Outside edit mode the LoadTemplate flag is ignored; in edit mode a true value
                // clears the reference so the next check remeasures it.
                if (editMode && InputProperties[nameof(LoadTemplate)].Value.ParseBool())
                {
                    PositionCorrectionInfo.ReferencePoint = default;
                }

                // An unset reference equals default(PointF), which is (0,0), so a reference that
                // really lies at exactly (0,0) also counts as missing and is remeasured on every
                // run.
                if (PositionCorrectionInfo.ReferencePoint == default)
                {
                    var loadResult = LoadTemplate();
                    if (!loadResult.Success)
                    {
                        return loadResult;
                    }
                }

                var roiPoints = measureRegion.GetRoiPoints(true);
                var excludedRegions = CanvasTools.GetNgRoiPoints();
                var detectType = InputProperties["DetectType"].Value.ParseInt() == 0;
                var contrast = InputProperties["Contrast"].Value.ParseInt();
                PointF pos = new PointF();
                // pos receives the barycenter of the current image by ref; it is later drawn as a
                // point but is not passed to getCorrectMatrix.
                if (!EVSArithm.Instance.getBarycenter(
                        Image, contrast, detectType, ref pos,
                        roiPoints, excludedRegions))
                {
                    return new OperationResult {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }

                var positionCorrect = EVSArithmCaller.PositionCorrection.getInstance(TemplateAlgorithmType) 
                                            as PositionCorrectBaryCenter;
                var inversion = InputProperties["Inversion"].Value.ParseBool();
                // Starts empty and is filled by getCorrectMatrix through ref.
                float[] matrix = new float[0];
                // The matrix is computed from the current Image, the inversion flag, the stored
                // reference point and the measuring rectangle rounded to integer pixels.
                if (!positionCorrect.getCorrectMatrix(
                        Image,
                        inversion,
                        PositionCorrectionInfo.ReferencePoint,
                        Rectangle.Round(measureRegion.Rectangle), ref matrix))
                {
                    // A failed correction falls back to the row-major 3x3 identity, so corrected
                    // tools stay where they were and the run still succeeds; the failure only
                    // reaches the debug log.
                    matrix = new float[] { 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
                    LoggerHelper.Debug($"PositionCorrectionByBaryCenter.DoRun() 位置补正失败:{EVSArithm.LastError}");
                }
                PositionCorrectionInfo.TransformMatrix = matrix;
                TransformRoi(PositionCorrectionInfo);
                // Invariant culture keeps '.' as the decimal mark so it cannot clash with the ','
                // separator; the identity fallback prints as "1,0,0,0,1,0,0,0,1".
                OutputProperties[nameof(TransformMatrix)].Value =
                    PositionCorrectionInfo.TransformMatrix.Select(x => x.ToString(CultureInfo.InvariantCulture)).Join(',');

                // The compensation region and the measured barycenter are both added to the output
                // shapes for display.
                _outputRoiDatas.Add(compensateRegion.GetOutputRoiData());
                _outputRoiDatas.Add(new RenderPoint(pos));
                return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
            }
            catch (Exception ex)
            {
                return new OperationResult { Success = false, Message = $"块状物的重心补正出错:{ex.Message}" };
            }
        }

        public override object Clone()
        {
            var clone = (PositionCorrectionByBaryCenter)base.Clone();

            // Copying the reference point to the clone means a clone with a nonzero reference
            // skips LoadTemplate on its first DoRun.
            clone.PositionCorrectionInfo.ReferencePoint = PositionCorrectionInfo.ReferencePoint;
            return clone;
        }

        #region Template
        public OperationResult LoadTemplate()
        {
            var reference = new PointF();
            // The reference image must exist and be 8-bit or 24-bit before any measuring starts;
            // otherwise a failed result is returned without touching the stored reference.
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult { Success = false, Message = "缺少基准图像" };
            }

            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult { Success = false, Message = "基准图像不是8位或24位" };
            }

            var measureRegion = CanvasTools[0].RoiData;
            IRoiData compensateRegion = CanvasTools[1].RoiData;
            using (var clone = DetectionReferenceImage.BitmapImage.CloneBitmap())
            {
                // SetRectRoi takes a center location, so the compensation rectangle's top-left is
                // shifted by half its size: X=10, Y=20, W=100, H=40 gives center (60, 40), with
                // the ROI's angle kept.
                var region = new DetectionRegion()
                {
                    Region = new SetRectRoi
                    {
                        Location = new PointF(
                            compensateRegion.Rectangle.X +  compensateRegion.Rectangle.Width / 2,
                            compensateRegion.Rectangle.Y +  compensateRegion.Rectangle.Height / 2),
                        Width = compensateRegion.Rectangle.Width,
                        Height = compensateRegion.Rectangle.Height,
                        Angle = compensateRegion.Angle,
                    }
                };
                // Preprocessing runs on a clone of the reference bitmap and is limited to the
                // compensation region built above.
                var preRet = Preprocessors.Run(clone, DetectionReferenceImage.BitmapImage, region);
                if (!preRet.Success)
                {
                    return new OperationResult { Success = false, Message = "基准图像预处理出错" };
                }

                var preprocessImage = preRet.Data;
                try
                {
                    var roiPoints = measureRegion.GetRoiPoints(true);
                    var excludedRegions = CanvasTools.GetNgRoiPoints();
                    var detectType = InputProperties["DetectType"].Value.ParseInt() == 0;
                    var contrast = InputProperties["Contrast"].Value.ParseInt();
                    // The reference barycenter uses the same DetectType, Contrast and exclusion
                    // regions as DoRun, so the two points are comparable.
                    if (!EVSArithm.Instance.getBarycenter(
                            preprocessImage, contrast, detectType, ref reference,
                            roiPoints, excludedRegions))
                    {
                        return new OperationResult { Success = false, Message = EVSArithm.LastError };
                    }
                    PositionCorrectionInfo.ReferencePoint = reference;
                    // The coordinate outputs are written only when those keys exist in
                    // OutputProperties.
                    if (OutputProperties.ContainsKey(nameof(ReferencePointX)))
                    {
                        OutputProperties[nameof(ReferencePointX)].Value = PositionCorrectionInfo.ReferencePoint.X;
                        OutputProperties[nameof(ReferencePointY)].Value = PositionCorrectionInfo.ReferencePoint.Y;
                    }
                }
                catch (Exception ex)
                {
                    return new OperationResult { Success = false, Message = ex.Message };
                }
                finally
                {
                    // Preprocessing may return the clone itself, which the using block already
                    // disposes; only a separate result bitmap is disposed here.
                    if (preprocessImage != clone)
                    {
                        preprocessImage.Dispose();
                    }
                }
            }

            return new OperationResult { Success = true };
        }
        #endregion
    }
}
