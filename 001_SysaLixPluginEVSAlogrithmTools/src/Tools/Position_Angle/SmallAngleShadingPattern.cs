/*
 * Searches the current image for a template crop, allowing small rotations, and reports the match
 * reliability, the match offset from the image centre and the angle. The template is cut from the
 * reference image by the first canvas rectangle, passed through the preprocessors and cached in
 * TemplateBitmap across runs. DoRun builds it with LoadTemplate when it is null, and first
 * discards it in edit mode when the LoadTemplate input is true. Each run crops the second canvas
 * rectangle from the image, hands both bitmaps and the acceleration degree to
 * findMarkWithSmallAngle, and turns the result into outputs plus a rendered point and a rotated
 * outline.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    /// <summary>
    /// 模板（小角度）
    /// 用于检测图像中是否存在制定图案
    /// 用于设置需在检测范围内检测的图案形状样本。
    /// 　由于边缘延伸无法处理，对外形非对称的实物推荐作为使用。
    /// 由于背景机械差（光照不同）等等要素，有可能无法输出稳定数值。
    /// </summary>
    [JsonSerializeFlag("407e1221-ae59-4a0e-896d-86515f0a67c7")]
    [AlgorithmTool("PositionAngle", "SmallAngleShadingPattern", "模板（小角度）", "在图片中寻找预先设定的图形模板，外形非对称的实物旋转角度小于10°可以比较好的检测到，大于10°的话，即使实物存在也有可能检测不到", 999, true)]
    public class SmallAngleShadingPattern : AbstractAlgorithmCanvasTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// Four outputs, each usable as a judge condition; Offset_X and Offset_Y are ints, while
        /// Reliability and Angle are doubles.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {
            new OutputProperty
            {
                Code = "Reliability", Name = "可信度", Description = "检测结果的可信度",
                ValueType = PropertyValueType.Double, IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "Offset_X", Name = "模板中心点X偏移量",
                Description = "模板中心点相对整个图像中心点的X方向偏移量", ValueType = PropertyValueType.Int,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "Offset_Y", Name = "模板中心点Y偏移量",
                Description = "模板中心点相对整个图像中心点的Y方向偏移量", ValueType = PropertyValueType.Int,
                IsJudgeCondition = true
            },
            new OutputProperty
            {
                Code = "Angle", Name = "旋转角度", Description = "旋转角度", ValueType = PropertyValueType.Double,
                IsJudgeCondition = true
            }
        };

        /// <summary>
        /// The empty inner array contributes nothing, so the flattened union yields just
        /// AccelerateDegree and LoadTemplate, in that order.
        /// </summary>
        private static readonly InputProperty[] InputList =
        (new InputProperty[][]
            {
                new InputProperty[]
                {
                }
            })
            .SelectMany(array => array)
            .Union(new[]
            {
                new InputProperty
                {
                    Code = "AccelerateDegree", Name = "加速等级",
                    Description = "通过缩小图像来实现检测加速，取值范围[0-5]，增大此值会提高速度，但会降低精度",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 2, MinValue = 0, MaxValue = 5
                },
                new InputProperty
                {
                    Code = "LoadTemplate", Name = "加载模板",
                    Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                    ValueType = PropertyValueType.Boolean, DefaultValue = false
                }
            })
            .ToArray();

        /// <summary>
        /// Excluded from JSON, so a deserialized tool starts with a null template and DoRun builds
        /// it through LoadTemplate on its first run.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public Bitmap TemplateBitmap { get; private set; }

        /// <summary>
        /// Order is relied on by index: entry 0 is the template rectangle cropped from the
        /// reference image, and entry 1 is the search rectangle cropped from each run's image.
        /// </summary>
        public override System.Collections.Generic.List<CanvasToolInfo> CanvasTools { get; set; } = new System.Collections.Generic.List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "模板" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
        };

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
            var roiData = CanvasTools[0].AutoRoiData;
            var searchData = CanvasTools[1].AutoRoiData;

            //编辑模式下重载模板
            if (editMode)
            {
                // The LoadTemplate flag is only read in edit mode; outside it the cached template
                // is reused for as long as it is not null.
                if (InputProperties["LoadTemplate"].Value.ParseBool())
                {
                    TemplateBitmap?.Dispose();
                    TemplateBitmap = null;
                }
            }

            // This covers the first run and a template discarded just above; a load that failed
            // after cropping also leaves it null, so it is retried here on the next run.
            if (TemplateBitmap == null)
            {
                var loadResult = LoadTemplate();
                if (!loadResult.Success)
                    return loadResult;
            }

            var accelerateDegreeData = InputProperties["AccelerateDegree"].Value;
            // The same degree is passed twice to findMarkWithSmallAngle; the input is limited to 0
            // through 5.
            var accelerateDegree = accelerateDegreeData.ParseInt();

            // Only the search rectangle, rounded to whole pixels, is searched, which is why the
            // offsets below add the search ROI's top-left corner back.
            var sourceBitmap = Image.GetSubBitmap(Rectangle.Round(searchData.Rectangle));
            if (sourceBitmap == null)
            {
                return new OperationResult { Success = false, Message = "搜索区域获取失败" };
            }

            var result = EVSArithm.Instance.findMarkWithSmallAngle(sourceBitmap, TemplateBitmap, accelerateDegree, accelerateDegree);
            // The crop is released as soon as the search returns and before the result is checked,
            // so it is freed on both the failure and the success path.
            sourceBitmap.Dispose();

            if (result == null)
            {
                // A null result is reported with the library's LastError message, and no output is
                // written on this path.
                return new OperationResult { Success = false, Message = EVSArithm.LastError };
            }

            //设置输出内容
            OutputProperties["Reliability"].Value = result.Reliability;
            // Offset is the match centre relative to the image centre: OffX plus the search ROI's
            // left edge minus half the image width. For OffX 3, left 400 and width 640, the offset
            // is 3 + 400 - 320 = 83.
            OutputProperties["Offset_X"].Value = (int)(result.OffX + CanvasTools[1].RoiData.TopLeft.X - Image.Width / 2);
            OutputProperties["Offset_Y"].Value = (int)(result.OffY + CanvasTools[1].RoiData.TopLeft.Y - Image.Height / 2);
            OutputProperties["Angle"].Value = result.Angle;

            //设置渲染元素
            var p = new RenderPoint
            {
                Location = new PointF(result.OffX + CanvasTools[1].RoiData.TopLeft.X, result.OffY + CanvasTools[1].RoiData.TopLeft.Y),
                Radius = 5
            };
            // The marker sits at the match in full-image pixels: it uses the same sum as the
            // offsets without subtracting half the image size, e.g. 3 + 400 = 403.
            _outputRoiDatas.Add(p);
            // The outline takes the template ROI's width and height, is turned by the detected
            // angle, and is anchored at the marker location.
            var r = new RenderRectangle(p.Location, roiData.Width, roiData.Height, result.Angle);
            _outputRoiDatas.Add(r);

            return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
        }

        public override object Clone()
        {
            var result = (SmallAngleShadingPattern)base.Clone();
            // DoRun and LoadTemplate dispose TemplateBitmap, so the clone is given the bitmap
            // returned by ImageUtility.CloneBitmap instead of the original's reference; a null
            // template stays null.
            result.TemplateBitmap = TemplateBitmap == null ? null : ImageUtility.CloneBitmap(TemplateBitmap);
            return result;
        }

        /// <summary>
        /// 重新读取模板
        /// </summary>
        public OperationResult LoadTemplate()
        {
            // Requires a reference image that is 8-bit or 24-bit; both failures return before the
            // current template is touched.
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult { Success = false, Message = ("缺少基准图像") };
            }
            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult { Success = false, Message = ("基准图像不是8位或24位") };
            }
            // Uses RoiData of the template rectangle, while DoRun sizes its render outline from
            // AutoRoiData.
            var roiData = CanvasTools[0].RoiData;
            TemplateBitmap?.Dispose();
            TemplateBitmap = DetectionReferenceImage.BitmapImage.GetSubBitmap(Rectangle.Round(roiData.Rectangle));
            // A null crop returns a failure, leaving TemplateBitmap null so the next run tries
            // to load again.
            if (TemplateBitmap == null)
            {
                return new OperationResult { Success = false, Message = ("模板区域获取失败") };
            }
            // The preprocessors get a region located at half the ROI's width and height, with the
            // ROI's size and angle, e.g. (50,30) for a 100×60 ROI. This expresses the region in
            // the crop's own coordinates, and the whole reference image is passed alongside it.
            if (TemplateBitmap != null)
            {
                // 判断是否设置了模板预处理算法工具，如果是,用当前工程的检测参考图像进行处理
                var detectionRegion = new DetectionRegion
                {
                    Region = new SetRectRoi
                    {
                        Location = new PointF(roiData.Width / 2, roiData.Height / 2),
                        Width = roiData.Width,
                        Height = roiData.Height,
                        Angle = roiData.Angle
                    }
                };

                var preproRes = Preprocessors.Run(TemplateBitmap, DetectionReferenceImage.BitmapImage, detectionRegion);
                if (!preproRes.Success)
                {
                    // On failure the crop is disposed and the template cleared, so the next DoRun
                    // retries the load.
                    TemplateBitmap.Dispose();
                    TemplateBitmap = null;
                    return new OperationResult { Success = false, Message = ("模板区域预处理出错") };
                }

                var result = preproRes.Data;
                // A preprocessor may hand back the crop itself or a new bitmap; the crop is
                // disposed only when a different bitmap replaces it, so a returned input stays
                // usable.
                if (TemplateBitmap != result)
                {
                    TemplateBitmap.Dispose();
                    TemplateBitmap = result;
                }
            }

            return new OperationResult { Success = true };
        }
    }
}
