/*
 * Builds a position-correction tool that finds one edge line in the search ROI and works out a
 * correction matrix from how that line has moved since a template line was found on the reference
 * image. DoRun loads the template when none is cached. In edit mode it reloads the template when
 * the LoadTemplate input is true. It then detects the current line and passes both lines'
 * endpoints to the single-border correction algorithm. The matrix goes into
 * PositionCorrectionInfo, the ROIs are transformed with it, and it is published as a
 * comma-separated string. LoadTemplate sets TemplateLine and the reference point, and DoRun cannot
 * correct until a load succeeds.
 */
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Log;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.PositionCorrection
{
    [JsonSerializeFlag("2bab0874-3cc5-4ef5-90ae-549de01455d0")]
    [AlgorithmTool("PositionAdjustment", "PositionCorrectionByEdge", "边缘的位置", "检测范围内的边缘（X或者Y方向），并输出其位置。将该工具作为位置偏移补正源，并根据检测边缘位置的变动，对补正对象工具进行位置偏移补正", 999, true)]
    public class PositionCorrectionByEdge : AbstractPositionCorrectionAlgorithmTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// Shared by every instance and built once in the static constructor: the GraspLine ROI
        /// smart properties followed by the LoadTemplate flag.
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// Shared output definitions: the matrix string and the reference point coordinates written
        /// by LoadTemplate.
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// 模板线定义
        /// </summary>
        [JsonIgnore]
        public PointF[] TemplateLine { get; private set; }

        /// <summary>
        /// Chooses which position-correction algorithm instance DoRun requests; DoRun treats that
        /// instance as the single-border type.
        /// </summary>
        [JsonIgnore]
        public EVSArithmCaller.PositionCorrection.ArithmType TemplateAlgorithmType { get; private set; }

        static PositionCorrectionByEdge()
        {
            // Output codes here must match the keys DoRun and LoadTemplate write through
            // OutputProperties.
            OutputList = new OutputProperty[]
            {
                new OutputProperty()
                {
                    Code = "TransformMatrix",
                    Name = "补正矩阵",
                    Description = "补正矩阵的值(','分割)",
                    ValueType = PropertyValueType.String,
                },
                new OutputProperty()
                {
                    Code = "ReferencePointX",
                    Name = "基准图像基准点坐标 X",
                    Description = "基准图像基准点坐标 X",
                    ValueType = PropertyValueType.Double,
                },
                new OutputProperty()
                {
                    Code = "ReferencePointY",
                    Name = "基准图像基准点坐标 Y",
                    Description = "基准图像基准点坐标 Y",
                    ValueType = PropertyValueType.Double,
                },
            };

            // SelectMany flattens the ROI property array, and Union appends LoadTemplate, dropping
            // any element equal to one already present under InputProperty's equality.
            InputList = new[] { GetSmartRoiProperties<GraspLineRoi>() }.SelectMany(array => array).Union(new[] {
                new InputProperty()
                {
                    // Read only when DoRun runs in edit mode; outside edit mode a cached template
                    // is kept regardless of this value.
                    Code = "LoadTemplate",
                    Name = "加载模板",
                    Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                    ValueType = PropertyValueType.Boolean,
                    DefaultValue = false,
                },
            }).ToArray();
        }

        /// <summary>
        /// Each instance starts with one GraspLine canvas tool under a fresh GUID, which is the ROI
        /// used for edge detection.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new GraspLineRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine } };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// 图像检测端点拟合算法的数据结构 转换为 位置补正算法的数据结构
        /// </summary>
        private EVSArithmCaller.PositionCorrectSingleBorder.LineInfo PositionCorrectLineInfo(PointF[] points)
        {
            // Uses only the first two points as the line's start and end, so the array needs at
            // least two elements; any extra points are ignored.
            return new EVSArithmCaller.PositionCorrectSingleBorder.LineInfo()
            {
                start = points[0],
                end = points[1],
            };
        }

        /// <summary>
        /// 运算程序
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                #region 在编辑模式下，重新加载模板
                // Clearing the cached line is what makes the null check below reload the template.
                if (editMode && InputProperties["LoadTemplate"].Value.ParseBool())
                {
                    TemplateLine = null;
                }

                if (TemplateLine == null)//加载模板
                {
                    // A failed load is returned unchanged, so no matrix is computed or published
                    // on that run.
                    var result = LoadTemplate();
                    if (!result.Success)
                    {
                        return result;
                    }
                }
                #endregion 在编辑模式下，重新加载模板

                PointF[] tmpLine = new PointF[2];
                PointF[] tmpOuputPoints = null;

                //边缘线检测
                var iEdgeNum = 0;
                {
                    // Detects edge index 0 on the current image; LoadTemplate makes the same call
                    // on the reference image, so both lines come from the same detection.
                    var tmpGraspLineResult = GraspLine(base.Image, iEdgeNum);

                    // Data can be present even when Success is false, so the detected points are
                    // drawn before the failure check, letting a failed run still show what was
                    // found.
                    if (tmpGraspLineResult.Data != null)
                    {
                        tmpLine = tmpGraspLineResult.Data.Line;
                        tmpOuputPoints = tmpGraspLineResult.Data.Points;
                        _outputRoiDatas.AddRange(tmpOuputPoints.Select(point =>
                        {
                            var tmp = new RenderPoint(point) { Radius = 2 };
                            tmp.Color = Color.RoyalBlue;
                            return tmp;
                        }));
                    }

                    if (!tmpGraspLineResult.Success)
                    {
                        return new OperationResult()
                        {
                            Success = false,
                            Message = tmpGraspLineResult.Message,
                        };
                    }

                    // Read again after the success check so that tmpLine and the points come from
                    // a result known to be successful.
                    tmpLine = tmpGraspLineResult.Data.Line;
                    tmpOuputPoints = tmpGraspLineResult.Data.Points;
                }

                EVSArithmCaller.PositionCorrectSingleBorder matcher = EVSArithmCaller.PositionCorrection.getInstance(this.TemplateAlgorithmType) as EVSArithmCaller.PositionCorrectSingleBorder;
                // A 3x3 identity matrix stored row by row in nine floats, for example row 0 is
                // 1,0,0.
                var transformMatrix = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

                // 计算补正矩阵以及补正以后的边线端点
                if (!matcher.getCorrectMatrix(PositionCorrectLineInfo(TemplateLine), PositionCorrectLineInfo(tmpLine), ref transformMatrix))
                {
                    //补正失败时Matrix为单位矩阵
                    transformMatrix = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
                    // A failed correction only logs; DoRun still reports success, with the
                    // identity matrix meaning no offset is applied.
                    LoggerHelper.Debug($"PositionCorrectionByEdge.DoRun() 位置补正失败:{EVSArithmCaller.EVSArithm.LastError}");
                }

                // 保存补正矩阵（将补正操作视为可运行工具进行管理，所以要保存矩阵）
                base.PositionCorrectionInfo.TransformMatrix = transformMatrix;

                // 补正基准点，区域和Rect
                TransformRoi(base.PositionCorrectionInfo);

                // 设置输出参数
                OutputProperties["TransformMatrix"].Value = transformMatrix.Select(x => x.ToString(CultureInfo.InvariantCulture)).Join(',');

                // Adds the detected points for rendering together with the fitted line drawn
                // below.
                _outputRoiDatas.AddRange(tmpOuputPoints.Select(p =>
                {
                    var tmp = new RenderPoint(p) { Radius = 2 };
                    tmp.Color = Color.RoyalBlue;
                    return tmp;
                }));

                // Draws the fitted current edge between its two endpoints.
                _outputRoiDatas.Add(new RenderLine(tmpLine[0], tmpLine[1]));

                return new OperationResult()
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS",
                };
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result, but steps that already ran, such as
                // storing the matrix or adding render data, keep their effects.
                return new OperationResult()
                {
                    Success = false,
                    Message = $"边缘的位置补正出错：{ex.Message}",
                };
            }
        }

        /// <summary>
        /// 克隆工具
        /// </summary>
        public override object Clone()
        {
            // The base clone is followed by an element-wise copy of TemplateLine so the clone gets
            // its own array; PointF is a value type, so each point is copied by value.
            PositionCorrectionByEdge tool = (PositionCorrectionByEdge)base.Clone();

            tool.TemplateLine = TemplateLine == null ? null : new PointF[TemplateLine.Length];

            if (TemplateLine != null)
            {
                for (int i = 0; i < TemplateLine.Length; i++)
                {
                    tool.TemplateLine[i] = TemplateLine[i];
                }
            }

            return tool;
        }

        /// <summary>
        /// 加载模板
        /// </summary>
        public OperationResult LoadTemplate()
        {
            // A template cannot be made without a reference bitmap.
            if (this.DetectionReferenceImage == null || this.DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "缺少基准图像"
                };
            }

            // Only 8-bit or 24-bit reference bitmaps are accepted.
            if (!this.DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "基准图像不是8位或24位"
                };
            }

            // Preprocessing runs on a copy, so the stored reference bitmap is never altered; the
            // copy is disposed when the using block ends.
            using (var source = ImageUtility.CloneBitmap(DetectionReferenceImage.BitmapImage))
            {
                /* 模板定义 */
                // 如果这个取得的区域是范围ROI的话，取得的结果还应该是有外倾角的长方形
                DetectionRegion detectionRegion = null;
                {
                    // When this tool is a canvas tool, its search ROI region limits preprocessing;
                    // otherwise the region stays null.
                    var small = this as AbstractAlgorithmCanvasTool;
                    if (small != null)
                    {
                        detectionRegion = small.GetSearchRoiRegion();
                    }
                }

                // 对基准图像做预处理
                var result = this.Preprocessors.Run(source, this.DetectionReferenceImage.BitmapImage, detectionRegion);
                // A preprocessing failure is reported as a generic message, and any earlier
                // TemplateLine is kept.
                if (!result.Success)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = "基准图像预处理出错"
                    };
                }

                // 对基准图像预处理的结果，做后边逻辑相关的预处理
                Bitmap referenceImage = result.Data;
                try
                {
                    var iEdgeNum = 0;
                    // Uses the same edge index as DoRun so that the template and current lines
                    // describe the same edge.
                    var tmpGraspLineResult = GraspLine(referenceImage, iEdgeNum, 0, true);

                    if (!tmpGraspLineResult.Success)
                    {
                        return new OperationResult()
                        {
                            Success = false,
                            Message = tmpGraspLineResult.Message,
                        };
                    }

                    // TemplateLine is replaced only after detection succeeds; after a reload
                    // request that then fails, it stays null and the next run tries again.
                    TemplateLine = tmpGraspLineResult.Data.Line;

                    // 获取基准图像的基准位置
                    this.PositionCorrectionInfo.ReferencePoint = new PointF(
                        (TemplateLine[0].X + TemplateLine[1].X) / 2,
                        (TemplateLine[0].Y + TemplateLine[1].Y) / 2);

                    // The reference point set above is the line's midpoint, for example endpoints
                    // (10,20) and (30,60) give (20,40); the outputs are written only when the
                    // ReferencePointX key exists.
                    if (OutputProperties.ContainsKey("ReferencePointX"))
                    {
                        OutputProperties["ReferencePointX"].Value = PositionCorrectionInfo.ReferencePoint.X;
                        OutputProperties["ReferencePointY"].Value = PositionCorrectionInfo.ReferencePoint.Y;
                    }
                }
                catch (Exception ex)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = ex.Message,
                    };
                }
                finally
                {
                    // A preprocessor may hand back the source bitmap itself, which the using block
                    // disposes, so only a separately created result is disposed here.
                    if (referenceImage != source)
                    {
                        referenceImage.Dispose();
                    }
                }
            }
            // Success here means only that TemplateLine and the reference point are now set.
            return new OperationResult()
            {
                Success = true
            };
        }
    }
}
