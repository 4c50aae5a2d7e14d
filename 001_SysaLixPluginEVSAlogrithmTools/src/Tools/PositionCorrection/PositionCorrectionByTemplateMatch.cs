/*
 * Registers a template cut from the reference image and, on each run, locates it in the current
 * image to produce a 3x3 correction matrix that is stored in PositionCorrectionInfo and applied to
 * the regions through TransformRoi. The first canvas rectangle marks the template area and the
 * second limits where the search looks. LoadTemplate fills the shared TemplateID and
 * PositionCorrectionInfo.ReferencePoint, and DoRun reads both, so a template must be registered
 * before matching can work. DoRun registers it in edit mode or while TemplateID is still -1, and
 * Clone does so before copying. Both methods work on images shrunk by AccelerateRatio+1, and DoRun
 * scales the results back to full-image pixels.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSCore.Common;
using SysaLix.Log;
using SysaLix.PluginCore.Json;
using EVSArithmCaller;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.PositionCorrection
{
    /// <summary>
    /// 模板匹配位置补正工具
    /// </summary>
    [JsonSerializeFlag("5da1dea9-f270-4364-b93f-33ebe292e8ce")]
    [AlgorithmTool("PositionAdjustment", "PositionCorrectionByTemplateMatch", "模板补正", "搜索与预先注册的模板信息最为相似的部分，并输出其位置、倾斜度。将该工具作为位置偏移补正源，并根据检测到的图形位置和倾斜度的变动，对补正对象工具进行位置偏移补正", 999, true)]
    public class PositionCorrectionByTemplateMatch : AbstractPositionCorrectionAlgorithmTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// 输出属性列表
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// 模板匹配工具ID
        /// </summary>
        [JsonIgnore]
        public int TemplateID { get; private set; } = -1;

        /// <summary>
        /// 算法小工具可用的画布小工具的名称
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SysaLix.EVSCore.GraspRoi.SetRectRoi { DisplayName = "模板范围" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
            new CanvasToolInfo(new SysaLix.EVSCore.GraspRoi.SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
        };

        /// <summary>
        /// 工具能否改变Roi
        /// </summary>
        public override bool CanChangeRoi => true;

        /// <summary>
        /// 是否支持 Mask Roi
        /// </summary>
        public override bool SupportMaskRoi => true;

        #region ------------Constructors and Destructor--------------

        /// <summary>
        /// Builds the property tables once per type, so every instance shares the same input and
        /// output definitions and reads its values by the Code strings declared here.
        /// </summary>
        static PositionCorrectionByTemplateMatch()
        {
            // The five outputs are the match flag, the comma-joined matrix, the match ratio and
            // the reference point. The reference point is written by LoadTemplate only when the
            // instance's OutputProperties contains these codes.
            OutputList = new OutputProperty[]
            {
                new OutputProperty
                {
                    Code = "TemplateMatchResult",
                    Name = "模板匹配结果",
                    Description = "模板匹配结果",
                    ValueType = PropertyValueType.Bool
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
                    ValueType = PropertyValueType.Double,
                    IsJudgeCondition = true
                },
                new OutputProperty
                {
                    Code = "ReferencePointX",
                    Name = "基准图像基准点坐标 X",
                    Description = "基准图像基准点坐标 X",
                    ValueType = PropertyValueType.Double
                },
                new OutputProperty
                {
                    Code = "ReferencePointY",
                    Name = "基准图像基准点坐标 Y",
                    Description = "基准图像基准点坐标 Y",
                    ValueType = PropertyValueType.Double
                }
            };
            //模板算法类型
            var templateAlogrithmType = new InputProperty
            {
                Code = "TemplateAlogrithmType",
                Name = "模板算法类型",
                Description = "模板算法类型",
                ValueType = PropertyValueType.Enum,
                EnumItems = new[]
                {
                    new EnumItem {Name = "轮廓", Value = 1},
                    new EnumItem {Name = "轮廓和内容", Value = 0}
                },
                DefaultValue = 0
            };
            //边界浓淡差
            var boundaryConsistency = new InputProperty
            {
                Code = "BoundaryConsistency",
                Name = "边界浓淡差",
                Description = "特征区域跟周围的像素浓淡差，取值范围[10-200]",
                ValueType = PropertyValueType.Int,
                DefaultValue = 30,
                MinValue = 10,
                MaxValue = 200,
            };
           
            //最小匹配度
            var minProfileMatchRatio = new InputProperty
            {
                Code = "MinProfileMatchRatio",
                Name = "最小匹配度",
                Description = "最小匹配度，取值范围[0-1]",
                ValueType = PropertyValueType.Double,
                DefaultValue = 0.85,
                MinValue = 0,
                MaxValue = 1
            };
            //加速率
            var accelerateRatio = new InputProperty
            {
                Code = "AccelerateRatio",
                Name = "加速率",
                Description = "图像高宽各缩小为原来的1/(1+AccelerateRatio)，算法速度加快但是精度会减小，取值范围[0-9]",
                ValueType = PropertyValueType.Int,
                DefaultValue = 0,
                MinValue = 0,
                MaxValue = 9,
            };
            // Appending an empty set of extra properties leaves exactly the four inputs above, in
            // this order.
            InputList = new[]
            {
                templateAlogrithmType, boundaryConsistency, minProfileMatchRatio, accelerateRatio
            }.Union(new InputProperty[][]
            {
                new InputProperty[0]
            }.SelectMany(array => array)).ToArray();
        }
        #endregion ------------Constructors and Destructor--------------

        public override InputProperty[] GetInputProperties()
        {
            // Returns the shared static array itself rather than a copy.
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// 执行工具处理过程
        /// </summary>
        /// <param name="editMode">是否编辑模式</param>
        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                // Index 0 is the template-range rectangle and index 1 is the search-area
                // rectangle, so the order of CanvasTools matters here and in LoadTemplate.
                var templateRoi = CanvasTools[0].RoiData;
                var maskRoi = CanvasTools[1].RoiData;

                var algoType = InputProperties["TemplateAlogrithmType"].Value.ParseInt(0);
                // The stored input is 0 to 9, so the divisor is 1 to 10. For example, an input of
                // 2 gives 3, which shrinks the image to a third of its width and height, and a
                // divisor of 1 leaves the image unscaled.
                var accelerateRatio = InputProperties["AccelerateRatio"].Value.ParseInt(0) + 1; //图像缩放速率
                //创建算法器

                EVSArithmCaller.PositionCorrection.ArithmType type;
                if (!Enum.TryParse(algoType.ToString(), out type))
                {
                    return new OperationResult { Success = false, Message = $"未知的补正算法类型：{InputProperties["TemplateAlogrithmType"].Value}" };
                }
                var correctProcessor = EVSArithmCaller.PositionCorrection.getInstance(type) as PositionCorrectMatch;
                #region 加载模板匹配
                // A template is registered again in edit mode, so changes to the template
                // rectangle or inputs take effect. Outside edit mode the registered template is
                // reused.
                if (editMode || TemplateID < 0)
                {
                    //状态为空 则加载图像
                    var result = LoadTemplate();
                    if (!result.Success)
                    {
                        return result;
                    }
                }
                #endregion
                // An empty rectangle is passed when there is no search area.
                var maskRect = RectangleF.Empty;
                if (maskRoi != null)
                {
                    // Converts the centre-based search rectangle to a top-left rectangle in
                    // scaled-image pixels. For example, centre X 300 and width 200 with a divisor
                    // of 3 give left (300-100)/3 ≈ 66.7 and width ≈ 66.7, which Rectangle.Round
                    // turns into 67.
                    maskRect = new RectangleF((maskRoi.CenterX - maskRoi.Width / 2f) / accelerateRatio, (maskRoi.CenterY - maskRoi.Height / 2f) / accelerateRatio, maskRoi.Width / accelerateRatio, maskRoi.Height / accelerateRatio);
                }
                var searchImage = Image;
                if (accelerateRatio > 1)
                {
                    searchImage = EVSArithmCaller.EVSArithm.Instance.scaleGray(searchImage, 1.0f / accelerateRatio);
                }

                //模板搜索
                var minRatio = InputProperties["MinProfileMatchRatio"].Value.ParseFloat(0.8f);
                float[] transformMatrix = new float[0];
                // ReferencePoint was stored by LoadTemplate already divided by the same ratio, so
                // it matches the scaled search image. minRatio is passed by reference, and the
                // value it holds after this call is what MatchRatio reports.
                var success = correctProcessor.getCorrectMatrix(TemplateID, PositionCorrectionInfo.ReferencePoint, searchImage, 180, ref minRatio, Rectangle.Round(maskRect), ref transformMatrix);
                if (!success)
                {
                    // On a failed match the identity matrix is used, so the later ROI transform
                    // leaves the regions where they are instead of moving them by a partial
                    // result.
                    transformMatrix = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
                    LoggerHelper.Debug($"{nameof(PositionCorrectionByTemplateMatch)}.{nameof(DoRun)}() 位置补正失败:{EVSArithmCaller.EVSArithm.LastError}");
                }
                if (accelerateRatio > 1)
                {
                    // Only the scaled copy made above is disposed. When no scaling is used,
                    // searchImage is the tool's own Image and is left alone.
                    searchImage.Dispose();
                    // Elements 6 and 7 are multiplied by the ratio, which brings the offset they
                    // hold from the reduced image back to full-image pixels. For example, an
                    // offset of 10 at a ratio of 3 becomes 30, and the other seven elements are
                    // left unchanged.
                    transformMatrix[6] *= accelerateRatio;
                    transformMatrix[7] *= accelerateRatio;
                }


                // The matrix is stored before TransformRoi runs because that call receives
                // PositionCorrectionInfo and reads the matrix from it.
                PositionCorrectionInfo.TransformMatrix = transformMatrix;

                //修正Roi
                this.TransformRoi(PositionCorrectionInfo);

                OutputProperties["TemplateMatchResult"].Value = success;
                // Invariant culture keeps '.' as the decimal mark on any system locale, so the ','
                // separator between the nine values stays unambiguous.
                OutputProperties["TransformMatrix"].Value =
                    string.Join(",",
                        PositionCorrectionInfo.TransformMatrix.Select(
                            x => x.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                OutputProperties["MatchRatio"].Value = minRatio;

                //输出roi区域
                var maskOutputData = (CanvasTools[0].AutoRoiData).GetOutputRoiData();
                // The template range is added to the output regions whether or not the match
                // succeeded.
                _outputRoiDatas.Add(maskOutputData);
                //输出特征点位置
                if (TemplateID >= 0)
                {
                    // Feature points are returned relative to the scaled template image.
                    var charactors = correctProcessor.getCharactors(TemplateID);
                    foreach (var charactor in charactors)
                    {
                        // Each feature point is multiplied back by the ratio and offset by the
                        // template's top-left corner to give reference-image coordinates. The
                        // correction matrix then maps that point into the current image, so the
                        // dots are drawn where the features were found.
                        var pX = templateRoi.TopLeft.X + charactor.X * accelerateRatio;
                        var pY = templateRoi.TopLeft.Y + charactor.Y * accelerateRatio;
                        EVSArithmCaller.PositionCorrection.transform(transformMatrix, ref pX, ref pY);
                        var point = new RenderPoint();
                        point.Location = new PointF(pX, pY);
                        point.Radius = 3;
                        _outputRoiDatas.Add(point);
                    }
                }

                // Code is "0" for both outcomes, so callers must check Success or Message to tell
                // a match from a miss.
                return new OperationResult { Success = success, Code = "0", Message = success ? "SUCCESS" : "模板匹配失败" };
            }
            catch (Exception ex)
            {
                // Any exception during loading, scaling or matching ends the run as a failure
                // carrying the exception's message, and the ROIs are not corrected.
                return new OperationResult { Success = false, Message = $"模板位置补正出错:{ex.Message}" };
            }
        }

        public override object Clone()
        {
            // TemplateID is not serialized (JsonIgnore) and has a private setter, so it is copied
            // by hand to let the clone reuse the loaded template.
            // A template not registered yet (after a restart) is registered here, once, so that the
            // clones detection makes for each part share it.
            if (TemplateID < 0)
            {
                // The result is ignored. If loading fails, TemplateID stays -1 and the clone tries
                // again on its first DoRun.
                LoadTemplate();
            }
            var prop = (PositionCorrectionByTemplateMatch)base.Clone();
            prop.TemplateID = TemplateID;
            return prop;
        }

        /// <summary>
        /// 生成模板信息
        /// </summary>
        public OperationResult LoadTemplate()
        {
            // The template is always cut from the detection reference image, never from the
            // current run image.
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult { Success = false, Message = "缺少基准图像" };
            }
            //检查位数
            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult { Success = false, Message = "基准图像不是8位或24位" };
            }

            var templateRoi = CanvasTools[0].RoiData;
            var templatePoints = templateRoi.GetRoiPoints(true);  //规划在Roi内的点
            var ngPointsArray = CanvasTools.GetNgRoiPoints(); //规划在Roi外的点

            var algoType = InputProperties["TemplateAlogrithmType"].Value.ParseInt(0);
            var boundaryConsistency = InputProperties["BoundaryConsistency"].Value.ParseInt(0);
            // The same divisor as in DoRun, parsed as a float here so the coordinate divisions
            // below keep their fractions until the explicit int casts.
            var accelerateRatio = InputProperties["AccelerateRatio"].Value.ParseFloat(0) + 1; //图像缩放速率

            //创建算法器
            EVSArithmCaller.PositionCorrection.ArithmType type;
            if (!Enum.TryParse(algoType.ToString(), out type))
            {
                return new OperationResult { Success = false, Message = $"未知的补正算法类型：{InputProperties["TemplateAlogrithmType"].Value}" };
            }

            var positionCorrection = EVSArithmCaller.PositionCorrection.getInstance(type) as PositionCorrectMatch;
            //截取模板内容
            var templateRect = Rectangle.Round(templateRoi.Rectangle);
            // The using block owns the cropped bitmap. Preprocessing may return a new bitmap or
            // this one, and the finally block below relies on that distinction.
            using (var tempBitmap = DetectionReferenceImage.BitmapImage.GetSubBitmap(templateRect))
            {
                //加载图像预处理

                var preResult = Preprocessors.Run(tempBitmap, DetectionReferenceImage.BitmapImage, null);
                // A preprocessing failure stops registration and leaves the previous TemplateID
                // untouched.
                if (!preResult.Success)
                {
                    return new OperationResult { Success = false, Message = "基准图像预处理出错" };
                }
                var tempBitmap2 = preResult.Data;
                var accTemplateBitmap = tempBitmap2;
                try
                {

                    if (accelerateRatio > 1)
                    {
                        accTemplateBitmap = EVSArithmCaller.EVSArithm.Instance.scaleGray(tempBitmap2, 1.0f / accelerateRatio);
                        // A null result from scaling is reported using the library's last error
                        // text.
                        if (accTemplateBitmap == null)
                        {
                            return new OperationResult { Success = false, Message = EVSArithmCaller.EVSArithm.LastError };
                        }
                    }

                    //加速处理
                    templatePoints = templatePoints.Select(x => new Point((int)((x.X - templateRect.X) / accelerateRatio), (int)((x.Y - templateRect.Y) / accelerateRatio))).ToArray();
                    // Each ROI point is shifted to template-local coordinates and then divided by
                    // the ratio. For example, a point at (250, 180) in a rectangle at (200, 150)
                    // with a divisor of 2 becomes (25, 15).
                    var tempList = new List<Point[]>();
                    for (int i = 0; i < ngPointsArray.Length; i++)
                    {
                        tempList.Add(ngPointsArray[i].Select(x => new Point((int)((x.X - templateRect.X) / accelerateRatio), (int)((x.Y - templateRect.Y) / accelerateRatio))).ToArray());
                    }
                    // The outside-ROI point sets are converted the same way so they line up with
                    // the scaled template bitmap.
                    ngPointsArray = tempList.ToArray();

                    // The current TemplateID (-1 before the first load) is passed in, and whatever
                    // id the library returns becomes the shared id used by DoRun and Clone.
                    TemplateID = positionCorrection.loadTemplate(TemplateID, accTemplateBitmap, boundaryConsistency, templatePoints, ngPointsArray);
                    //修正模板中心点
                    PositionCorrectionInfo.ReferencePoint = new Point((int)(templateRoi.CenterX / accelerateRatio), (int)(templateRoi.CenterY / accelerateRatio));

                    //如果有输出基准点的话，设置基准点X、Y

                    if (OutputProperties.ContainsKey("ReferencePointX"))
                    {
                        // These outputs hold the reduced-image coordinates. For example, a
                        // template centre of (400, 300) with a divisor of 2 is reported as (200,
                        // 150).
                        OutputProperties["ReferencePointX"].Value = PositionCorrectionInfo.ReferencePoint.X;
                        OutputProperties["ReferencePointY"].Value = PositionCorrectionInfo.ReferencePoint.Y;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here may leave TemplateID already updated while ReferencePoint
                    // still holds its previous value.
                    return new OperationResult { Success = false, Message = ex.Message };
                }
                finally
                {
                    //释放临时图像
                    if (accTemplateBitmap != null && !ReferenceEquals(accTemplateBitmap, tempBitmap2))
                    {
                        // Disposes the scaled bitmap only when scaling produced a separate object
                        // from the preprocessed one.
                        accTemplateBitmap.Dispose();
                    }
                    if (tempBitmap2 != null && !ReferenceEquals(tempBitmap2, tempBitmap))
                    {
                        // Disposes the preprocessed bitmap only when it is a new object, because
                        // the cropped original is disposed by the using block.
                        tempBitmap2.Dispose();
                    }


                }
            }
            // Success means a template id was stored and ReferencePoint was set in scaled-image
            // coordinates.
            return new OperationResult { Success = true };
        }


    }
}
