/*
 * Registers a position-correction tool that fits a circle to several edges found in its single
 * GraspCircle ROI and corrects other tools by the movement of that circle's center. LoadTemplate
 * preprocesses a clone of the reference image within the search region, fits the circle, and
 * stores its center as PositionCorrectionInfo.ReferencePoint. DoRun reloads that reference only
 * when it is still default or when edit mode asks for a reload. It then fits the circle on the
 * current Image and asks the circle correction instance for a matrix from the reference center and
 * the new center, using the 3x3 identity on failure. Finally it applies the matrix, publishes it
 * as comma-separated text, and adds the edge points, center and circle for display.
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
    [JsonSerializeFlag("391e3e5c-f69b-45b4-abcc-31751ab0cfa8")]
    [AlgorithmTool("PositionAdjustment", "PositionCorrectionByCircle",
        "圆心",  "检测范围内复数边缘，从复数边缘信息中计算出圆。将该工具作为位置偏移补正源，并根据检测到的圆心位置的变动，对补正对象工具进行位置偏移补正",
        999, true)]
    public class PositionCorrectionByCircle : AbstractPositionCorrectionAlgorithmTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// The smart-ROI settings of GraspCircleRoi come first, followed by the LoadTemplate flag,
        /// shared statically by every instance.
        /// </summary>
        private static readonly InputProperty[] InputList =
            new[] { AbstractAlgorithmCanvasTool.GetSmartRoiProperties<GraspCircleRoi>() }
                .SelectMany(array => array)
                .Union(new[]{
                    new InputProperty()
                    {
                        Code = nameof(LoadTemplate),
                        Name = "加载模板",
                        Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                        ValueType = PropertyValueType.BooleanValue,
                        DefaultValue = false,
                    }
                })
                .ToArray();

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

        [JsonIgnore]
        public EVSArithmCaller.PositionCorrection.ArithmType TemplateAlgorithmType { get; private set; }

        /// <summary>
        /// A single GraspCircle canvas tool, which supplies both the search region and the
        /// circle-fitting settings.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspCircleRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspCircle } };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Builds a CircleInfo from the first point only; an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        PositionCorrectCircle.CircleInfo PositionCorrectCircleInfo(PointF[] points)
        {
            return new PositionCorrectCircle.CircleInfo {
                center = points[0],
            };
        }
        protected override OperationResult DoRun(bool editMode = false)
        {
            _ = CanvasTools[0].RoiData;
            PointF circleCenter;
            float circleRadius;
            PointF[] publicPoints;
            try
            {
                // In edit mode a true LoadTemplate input clears the reference so the check below
                // remeasures it; outside edit mode the flag has no effect.
                if (editMode && InputProperties[nameof(LoadTemplate)].Value.ParseBool())
                {
                    PositionCorrectionInfo.ReferencePoint = default;
                }

                // An unset reference is default(PointF), so a center at exactly (0,0) is also
                // treated as missing and reloaded.
                if (PositionCorrectionInfo.ReferencePoint == default)
                {
                    var loadResult = LoadTemplate();
                    if (!loadResult.Success)
                    {
                        return loadResult;
                    }
                }
                publicPoints = null;
                // The current circle is fitted on Image with last argument false, whereas
                // LoadTemplate passes true when fitting on the reference.
                var positionResult = GraspCircle(Image, 0, false);
                if (!positionResult.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = positionResult.Message
                    };
                }
                circleCenter = positionResult.Data.Center;
                circleRadius = positionResult.Data.Radius;
                publicPoints = positionResult.Data.Points;
                // If the returned instance is not a PositionCorrectCircle, the as-cast gives null
                // and the call below throws, which the catch reports as a failed result.
                var positionCorrect = EVSArithmCaller.PositionCorrection.getInstance(TemplateAlgorithmType) 
                                            as PositionCorrectCircle;
                float[] matrix = new float[0];
                // The matrix depends only on the two centers, so the fitted radius does not affect
                // it.
                if (!positionCorrect.getCorrectMatrix(PositionCorrectionInfo.ReferencePoint, circleCenter, ref matrix))
                {
                    // A failed correction uses the row-major identity, leaving corrected tools in
                    // place; the run still reports success.
                    matrix = new float[] { 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
                    LoggerHelper.Debug($"PositionCorrectionByCircle.DoRun() 位置补正失败:{EVSArithm.LastError}");
                }
                PositionCorrectionInfo.TransformMatrix = matrix;
                TransformRoi(PositionCorrectionInfo);
                // Invariant culture keeps '.' for decimals so values do not clash with the ','
                // separator.
                OutputProperties[nameof(TransformMatrix)].Value =
 PositionCorrectionInfo.TransformMatrix
     .Select(x => x.ToString(CultureInfo.InvariantCulture)).Join(',');

                // Each detected edge point is drawn as a small blue dot, then the center and the
                // fitted circle are added.
                _outputRoiDatas.AddRange(publicPoints.Select(p => new RenderPoint(p)
                {
                    Radius = 2,
                    Color = Color.RoyalBlue
                }));
                _outputRoiDatas.Add(new RenderPoint(circleCenter));
                _outputRoiDatas.Add(new RenderCircle(circleCenter, circleRadius));

                return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
            }
            catch (Exception ex)
            {
                return new OperationResult { Success = false, Message = $"圆心位置补正出错:{ex.Message}" };
            }
        }

        public override object Clone()
        {
            var clone = (PositionCorrectionByCircle)base.Clone();

            // The clone keeps the measured center, so a nonzero reference is not remeasured on its
            // first run.
            clone.PositionCorrectionInfo.ReferencePoint = PositionCorrectionInfo.ReferencePoint;
            return clone;
        }

        #region Template
        public OperationResult LoadTemplate()
        {
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult { Success = false, Message = "缺少基准图像" };
            }

            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult { Success = false, Message = "基准图像不是8位或24位" };
            }

            using (var clone = DetectionReferenceImage.BitmapImage.CloneBitmap())
            {
                DetectionRegion searchRegion = null;
                // Only an AbstractAlgorithmCanvasTool supplies a search region; otherwise null
                // goes to the preprocessors.
                if (this is AbstractAlgorithmCanvasTool item)
                {
                    searchRegion = item.GetSearchRoiRegion();
                }
                var preRet = Preprocessors.Run(clone, DetectionReferenceImage.BitmapImage, searchRegion);
                if (!preRet.Success)
                {
                    return new OperationResult { Success = false, Message = "基准图像预处理出错" };
                }

                var preprocessImage = preRet.Data;
                try
                {
                    var positionResult = GraspCircle(preprocessImage, 0, true);
                    if (!positionResult.Success)
                    {
                        return new OperationResult { Success = false, Message = positionResult.Message };
                    }

                    // The reference center is stored only after a successful fit; on failure the
                    // previous value stays.
                    PositionCorrectionInfo.ReferencePoint = positionResult.Data.Center;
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
                    // When preprocessing returns the clone itself, the using block disposes it;
                    // any other result bitmap is disposed here.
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
