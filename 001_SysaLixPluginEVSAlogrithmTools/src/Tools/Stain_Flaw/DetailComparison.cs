/*
 * Compares the active search region of the current image with a preprocessed reference image using
 * the native `EVSArithm.CompareDetail` sliding-window comparison, and reports each spot whose
 * match falls short as a flaw. The preprocessed reference is kept in
 * `_preprocessedReferenceImage`. `LoadTemplate` fills it by copying the reference bitmap, running
 * the tool's preprocessors on the copy and storing the result. `DoRun` refreshes the template when
 * needed, builds one ROI for the search region and one for the reference, then calls the
 * comparison. It sorts the returned flaws by match, writes the outputs and adds render shapes.
 * `Clone` loads the template first and hands the same bitmap to the copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using EVSArithmCaller;

using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <summary>
    /// 细节比对检测工具
    /// </summary>
    [JsonSerializeFlag("f9967c43-d552-4008-8462-941f48587958")]
    [AlgorithmTool("StainFlaw", "DetailComparison", "细节比对", "使用滑动窗口跟基准图像进行对比，查找不同")]
    public class DetailComparison : AbstractAlgorithmCanvasTool, ITemplateAlgorithmTool
    {
        #region InputOutput

        /// <summary>
        /// DoRun reads the search region from the active entry's AutoRoiData, but places the
        /// reference region at the centre of entry 0's RoiData.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        /// <summary>
        /// The query over the inner array contributes no items because that array is empty, so the
        /// Union yields just the properties listed below, in their written order.
        /// </summary>
        private static readonly InputProperty[] InputList =
           (from array in new[]
                {
                    new InputProperty[]
                    {
                    }
                }
                from item in array // The collection item
                select item)
                .Union(
                    new[]
                    {
                        new InputProperty
                        {
                            // Parsed as a float in DoRun and passed to CompareDetail; the allowed
                            // range is 0.01 to 1.
                            Code = "MinMatchRatio",
                            Name = "最小匹配度",
                            Description = "滑动窗口内的内容跟基准图像内的内容匹配度低于此值，就会被认为是瑕疵",
                            ValueType = PropertyValueType.Double,
                            DefaultValue = 0.85,
                            MinValue = 0.01,
                            MaxValue = 1
                            },
                        new InputProperty
                        {
                            Code = "GraySensitivity",
                            Name = "灰度敏感度",
                            ValueType=PropertyValueType.Integer,
                            Description = "滑动窗口内最大亮度和最小亮度之间的差如果小于此值，则认为他们没有差别。比如此值为30，则明暗亮度在30之间的都认为是同样的像素",
                            DefaultValue = 10,
                            MinValue = 0,
                            MaxValue = 255
                            },
                        new InputProperty
                            {
                                Code = "MinFlawLength",
                                Name = "最小瑕疵长度",
                                ValueType=PropertyValueType.Integer,
                                Description = "像素单位的最小瑕疵长度",
                                DefaultValue = 3,
                                MinValue = 1,
                                MaxValue = 999
                            },
                              new InputProperty
                              {
                                  Code = "TryRadiusHorizon",
                                  Name = "模板的最大水平偏移",
                                  Description = "和模板在尺寸上的公差导致的不匹配程度",
                                  ValueType = PropertyValueType.Integer,
                                  DefaultValue = 3,
                                  MinValue = 1,
                                  MaxValue = 10
                              },
                              new InputProperty
                              {
                                  Code = "TryRadiusVertical",
                                  Name = "模板的最大垂直偏移",
                                  ValueType=PropertyValueType.Integer,
                                  Description = "和模板在尺寸上的公差导致的不匹配程度",
                                  DefaultValue = 3,
                                  MinValue = 1,
                                  MaxValue = 10
                              },
                              new InputProperty
                              {
                                  Code = "AccelerateDegree",
                                  Name = "加速等级",
                                  Description = "通过缩小图像来实现检测加速，取值范围[1-5]，增大此值会提高速度，但会降低精度",
                                  ValueType=PropertyValueType.Integer,
                                  DefaultValue = 1,
                                  MinValue = 1,
                                  MaxValue = 5
                              },
                            new InputProperty
                        {
                           Code = "LoadTemplate",
                            Name = "加载模板",
                                Description = "重新加载模板。如果预处理算法参数已经改变，需设为True；如果没有预处理算法，可以忽略此参数",
                            ValueType=PropertyValueType.Bool,
                            DefaultValue = false
                        },
                        new InputProperty
                        {
                            Code = "InverseSensative",
                                Name = "反相敏感",
                                Description = "图片反相后跟基准图像匹配，期望匹配度不变，则此值需要设为false；反之反相后期望匹配度大大降低的，则此值需要为true" ,
                                ValueType=PropertyValueType.Bool,
                                DefaultValue = true,
                                IsAdvanced=true
                        }
                    }
                     )
           .ToArray();

        /// <summary>
        /// Count, BiggestRatio, SmallestRatio and Flaws are written only when CompareDetail returns
        /// at least one flaw; a run with no flaws does not assign them.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[] {
                    new OutputProperty
                    {
                        Code = "Count",
                        Name = "分组数",
                        Description = "分组数",
                        ValueType = PropertyValueType.Integer,
                        IsJudgeCondition = true
                    },
                    new OutputProperty
                    {
                        Code = "BiggestRatio",
                        Name = "最大匹配度",
                        Description = "最大匹配度",
                        ValueType = PropertyValueType.Double,
                        IsJudgeCondition = true
                    },
                    new OutputProperty
                    {
                        Code = "SmallestRatio",
                        Name = "最小匹配度",
                        Description = "最小匹配度",
                        ValueType = PropertyValueType.Double,
                        IsJudgeCondition = true
                    },
                    new OutputProperty
                    {
                        Code = "Flaws",
                        Name = "瑕疵数据",
                        Description = "瑕疵数据格式，x,y,raito;x,y,ratio",
                        ValueType=PropertyValueType.String,
                        IsJudgeCondition=false
                    }
                };

        /// <summary>
        /// Returns the static array, so every instance of the tool shares the same property
        /// definitions.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        #endregion InputOutput


        /// <summary>
        /// Reference bitmap after preprocessing. It is null until LoadTemplate succeeds, is
        /// disposed and replaced on each successful reload, and is shared by reference with clones.
        /// </summary>
        private Bitmap _preprocessedReferenceImage;


        /// <summary>
        /// When editMode is true the template block below is always entered, so LoadTemplate and
        /// preprocessing can run on every edit-mode run.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                // A null result means either no canvas tool is active or the active one has no
                // AutoRoiData; both end the run with a failure message.
                var data = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;

                if (data == null)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "搜索区域为空"
                    };
                }


                // Outside edit mode the template is loaded only when the tool has none yet (after a
                // restart).
                if (editMode || _preprocessedReferenceImage == null)
                {
                    // The LoadTemplate input is read only when this block is entered; outside edit
                    // mode, an already held template is never reloaded even if this flag is true.
                    bool reload = InputProperties["LoadTemplate"].Value.ParseBool();

                    if (reload)
                    {
                        // Setting the field to null forces the next condition true, so
                        // LoadTemplate builds a fresh template.
                        _preprocessedReferenceImage?.Dispose();
                        _preprocessedReferenceImage = null;
                    }


                    // With any preprocessor configured, the template is rebuilt every time this
                    // block runs. Without preprocessors, an existing template is kept unless the
                    // reload flag cleared it.
                    if (_preprocessedReferenceImage == null || Preprocessors.Processors.Count() > 0)
                    {
                        // A failed load is returned unchanged, so the comparison never runs
                        // without a template.
                        var result = LoadTemplate();

                        if (!result.Success)
                        {
                            return result;
                        }
                    }
                }

                // These points and the points from GetNgRoiPoints are passed unchanged as the last
                // two arguments of CompareDetail.
                var points = data.GetRoiPoints(true);

                var ngpoints = CanvasTools.GetNgRoiPoints();

                float searchRegionCenterX = data.CenterX;

                float searchRegionCenterY = data.CenterY;

                // Only the search ROI receives the position-correction angle; the reference ROI
                // keeps angle 0.
                float angleShift = 0;

                // Indexing entry 0 throws if CanvasTools is empty; the catch below turns that into
                // a code "99" failure.
                float referImageMovedX = CanvasTools[0].RoiData.CenterX;

                float referImageMovedY = CanvasTools[0].RoiData.CenterY;

                if (PositionCorrectionAlgorithmTool != null)
                {
                    angleShift = angleShift + PositionCorrectionAlgorithmTool.PositionCorrectionInfo.Angle;
                }

                float minMatchRatio = InputProperties["MinMatchRatio"].Value.ParseFloat();

                int graySensitivity = InputProperties["GraySensitivity"].Value.ParseInt();

                // The window radius is twice the minimum flaw length. For example, the default 3
                // gives 6, which is also the radius of the circles drawn around each flaw.
                int windowRadius = InputProperties["MinFlawLength"].Value.ParseInt() * 2;

                int tryRadiusHorizon = InputProperties["TryRadiusHorizon"].Value.ParseInt();

                int tryRadiusVertical = InputProperties["TryRadiusVertical"].Value.ParseInt();

                int accelerateDegree = InputProperties["AccelerateDegree"].Value.ParseInt();

                bool inverseSensative = InputProperties["InverseSensative"].Value.ParseBool();

                // The int casts truncate the centre and size. For example, a centre X of 120.7
                // becomes 120 and a width of 80.9 becomes 80.
                var ROI = new EVSArithm.ROI
                {
                    CenX = (int)searchRegionCenterX,
                    CenY = (int)searchRegionCenterY,
                    Width = (int)data.Width,
                    Height = (int)data.Height,
                    Angle = angleShift
                };

                // The reference ROI uses the same width and height as the search ROI, so both
                // windows cover equally sized areas.
                var ROI2 = new EVSArithm.ROI
                {
                    CenX = (int)referImageMovedX,
                    CenY = (int)referImageMovedY,
                    Width = (int)data.Width,
                    Height = (int)data.Height,
                    Angle = 0
                };

                // On a false return, the native error text from LastError becomes the failure
                // message.
                if (!EVSArithm.Instance.CompareDetail(Image,
                   ROI,
                   _preprocessedReferenceImage,
                     ROI2,
                   accelerateDegree,
                   minMatchRatio,
                   graySensitivity,
                   windowRadius,
                   tryRadiusHorizon,
                   tryRadiusVertical,
                   inverseSensative,
                   out EVSArithm.DetailFlawInfo[] detectData,
                   points,
                   ngpoints
                   ))
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }

                if (detectData.Length > 0)
                {

                    // Sorting by match in descending order makes element 0 the largest ratio and
                    // the last element the smallest. For example, matches 0.4, 0.7 and 0.2 become
                    // 0.7, 0.4, 0.2, giving BiggestRatio 0.7 and SmallestRatio 0.2.
                    detectData = detectData.OrderByDescending(x => x.match).ToArray();

                    OutputProperties["Count"].Value = detectData.Length;
                    OutputProperties["BiggestRatio"].Value = detectData[0].match;
                    OutputProperties["SmallestRatio"].Value = detectData[detectData.Length-1].match;
                    // Each flaw becomes "x,y,ratio" with the ratio at two decimals, and flaws are
                    // joined by ';'. For example, (10, 20, 0.734) and (5, 6, 0.5) give
                    // "10,20,0.73;5,6,0.50".
                    OutputProperties["Flaws"].Value = string.Join(";", detectData.Select(x => string.Format("{0},{1},{2:F2}", x.x, x.y, x.match)).ToArray());
                    _outputRoiDatas.AddRange(detectData.Select(f => new RenderCircle(new PointF(f.x, f.y), windowRadius)));
                }
                else
                {
                    // With no flaws, the search region is drawn as a rectangle on the same centre,
                    // 4 pixels narrower and 4 pixels lower.
                    _outputRoiDatas.Add(new RenderRectangle(data.CenterX, data.CenterY, data.Width - 4, data.Height - 4));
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
                // Any exception, including a parse failure or an index error above, ends the run
                // as failure code "99" with the exception message.
                return new OperationResult
                {
                    Success = false,
                    Code = "99",
                    Message = "Error:" + ex.Message
                };
            }
        }

        public override object Clone()
        {
            // The template is loaded here when there is none yet, so that the clones detection
            // makes for each part share it rather than load one each.
            if (_preprocessedReferenceImage == null)
            {
                // The result of LoadTemplate is ignored here. If loading fails, the field stays
                // null and the clone also receives null.
                LoadTemplate();
            }
            var clone = (DetailComparison)base.Clone();

            // The clone shares the same bitmap instance. Disposing it through one copy in
            // LoadTemplate also affects the other.
            clone._preprocessedReferenceImage = _preprocessedReferenceImage;

            return clone;
        }

        public override bool CanChangeRoi { get; } = true;

        public override bool SupportMaskRoi { get; } = true;

        public override bool SupportMaskImage { get; } = true;

        /// <summary>
        /// On any failure the previously held template is left untouched; it is disposed and
        /// replaced only after preprocessing succeeds.
        /// </summary>
        public OperationResult LoadTemplate()
        {
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "缺少基准图像"
                };
            }

            // Only 8-bit or 24-bit reference bitmaps are accepted; others fail before any copy is
            // made.
            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "基准图像不是8位或24位"
                };
            }
            // No detection region is passed to the preprocessors.
            DetectionRegion roi = null;

            // The preprocessors run on a copy of the reference bitmap, with the original passed
            // alongside it as the second argument.
            var detectReferenceImage = DetectionReferenceImage.BitmapImage.CloneBitmap();

            var preprocessResult = Preprocessors.Run(detectReferenceImage, DetectionReferenceImage.BitmapImage, roi);

            if (!preprocessResult.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "基准图像预处理出错"
                };
            }

            _preprocessedReferenceImage?.Dispose();

            // The preprocessor's output bitmap becomes the template, and DoRun compares against
            // it.
            _preprocessedReferenceImage = preprocessResult.Data;


            return new OperationResult { Success = true };
        }

    }
}
