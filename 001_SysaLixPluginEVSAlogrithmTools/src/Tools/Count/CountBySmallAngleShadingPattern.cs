/*
 * Counts how many times a template cut from the reference image appears inside a search rectangle
 * of the current image, and draws each hit. The first canvas rectangle defines the template and
 * the second the search area. DoRun builds TemplateBitmap through LoadTemplate when none is
 * cached, crops the search area, calls findMarkExt, merges hits closer than a tenth of the
 * template width, then writes the count and render shapes. LoadTemplate cuts the rotated template
 * region from DetectionReferenceImage and runs the tool's preprocessors on it. TemplateBitmap
 * belongs to the instance: it is disposed before a reload and copied in Clone.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib.Common;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Count
{
    /// <summary>
    /// 模板匹配个数检测
    /// </summary>
    [AlgorithmTool("Count", "CountBySmallAngleShadingPattern", "模板（小角度）", "复数搜索与预先注册的图形相似的部分，并输出检测个数。实物旋转角度小于10°可以比较好的检测到，大于10°的话，即使实物存在也有可能检测不到。注意：模板占搜索区域的比例越大，搜索速度越快。模板过小，搜索时间会很长", 999, true)]
    [JsonSerializeFlag("861f9c94-7cb4-4e4d-ab13-b1adfa531c70")]
    public class CountBySmallAngleShadingPattern : AbstractAlgorithmCanvasTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// The trailing Union takes an array built from one empty array, so it contributes no
        /// entries to the four inputs above.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
        {
            new InputProperty()
            {
                 // Read again on every run and passed as both level arguments of findMarkExt.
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
                Code = "UseMask",
                Name = "是否使用遮罩功能",
                Description = "模板图形是否使用遮罩功能",
                ValueType = PropertyValueType.Boolean,
                DefaultValue = false
            },
            new InputProperty()
            {
                Code = "MinReliability",
                Name = "最小可信度",
                Description = "找到对象的可信度小于此值，则认为没找到",
                ValueType = PropertyValueType.Single,
                DefaultValue = 0.85,
                MinValue = 0,
                MaxValue = 1
            },
            new InputProperty()
            {
                Code = "LoadTemplate",
                Name = "加载模板",
                Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                ValueType = PropertyValueType.Boolean,
                DefaultValue = false
            },
        }.Union(new InputProperty[][] { new InputProperty[0] }.SelectMany(array => { return array; })).ToArray();

        /// <summary>
        /// Count is the only output and is filled with the number of matches left after merging
        /// near-duplicates.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
              new OutputProperty()
            {
                Code = "Count",
                Name = "个数",
                Description = "检测出的对象个数",
                ValueType = PropertyValueType.Single,
                IsJudgeCondition = true
            }
        };

        /// <summary>
        /// Order matters: DoRun and LoadTemplate read index 0 as the template and index 1 as the
        /// search area.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "模板" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
        };

        /// <summary>
        /// Not serialized, so a deserialized tool starts with no template and its first DoRun
        /// rebuilds one through LoadTemplate.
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
            var templateInfo = CanvasTools[0].AutoRoiData;            // 获取模板区域
            var searchInfo = CanvasTools[1].AutoRoiData;           // 获取搜索区域
            // The LoadTemplate flag only counts in edit mode; outside it the cached template is
            // reused even when the flag is true.
            if (editMode && InputProperties["LoadTemplate"].Value.ParseBool(false))
            {
                TemplateBitmap?.Dispose();
                TemplateBitmap = null;
            }
            // The template is extracted once and kept; later runs skip extraction until it is
            // cleared again.
            if (TemplateBitmap == null)
            {
                var result = LoadTemplate();
                if (!result.Success)
                {
                    return result;
                }
            }
            var acceDegree = InputProperties["AccelerateDegree"].Value.ParseInt(0);     // 加速等级
            var useMask = InputProperties["UseMask"].Value.ParseBool(false);       // 使用遮罩
            var reliabilityValue = InputProperties["MinReliability"].Value.ParseFloat();    // 最小可信度
            EVSArithm.MatchInfo[] matchInfos = null;
            // 模板匹配
            var searchBitmap = ImageUtility.GetSubBitmap(Image, Rectangle.Round(searchInfo.Rectangle));
            // A null crop ends the run with failure before any matching or output.
            if (searchBitmap == null)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "搜索区域获取失败",
                };
            }
            // Match offsets come back relative to the cropped search bitmap, which is why the
            // search area's TopLeft is added when drawing.
            var success = EVSArithm.Instance.findMarkExt(searchBitmap, TemplateBitmap, acceDegree, acceDegree, reliabilityValue,
                false, useMask, false, out matchInfos);
            // The crop is disposed right after matching, before the success check, so it is
            // released on both paths.
            searchBitmap.Dispose();
            if (!success)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = EVSArithm.LastError,
                };
            }
            // 去重
            var limitDis = templateInfo.Width / 10;
            // Two matches count as one when both their X and Y offsets differ by less than
            // limitDis. With a template 100 wide, limitDis is 10, so (50,50) and (57,44) merge
            // while (50,50) and (61,50) stay separate.
            matchInfos = matchInfos.Distinct(new InlineComparer<EVSArithm.MatchInfo>((x, y) =>
            {
                return Math.Abs(x.OffX - y.OffX) < limitDis &&
                    Math.Abs(x.OffY - y.OffY) < limitDis;
            })).ToArray();
            OutputProperties["Count"].Value = matchInfos.Length;
            // The template rectangle is drawn at its own position with the centre truncated to
            // whole pixels.
            var inputRectDd = new RenderRectangle(new PointF((int)templateInfo.CenterX, (int)templateInfo.CenterY),
                templateInfo.Width, templateInfo.Height, templateInfo.Angle);
            _outputRoiDatas.Add(inputRectDd);
            foreach (var matchInfo in matchInfos)
            {
                // Turns a crop-relative offset into image coordinates: OffX 30 in a search area
                // whose left edge is 200 gives X 230.
                var center = new RenderPoint()
                {
                    Location = new PointF(matchInfo.OffX + searchInfo.TopLeft.X, matchInfo.OffY + searchInfo.TopLeft.Y),
                    Radius = 5
                };
                _outputRoiDatas.Add(center);
                // Each hit is outlined with a template-sized rectangle turned by the angle
                // findMarkExt reported.
                var rectDd = new RenderRectangle(center.Location,
                    templateInfo.Width, templateInfo.Height, matchInfo.Angle);
                _outputRoiDatas.Add(rectDd);
            }
            // Finding no matches still counts as success, with Count set to 0.
            return new OperationResult()
            {
                Success = true,
                Code = "0",
                Message = "SUCCESS"
            };
        }

        public override object Clone()
        {
            var result = (CountBySmallAngleShadingPattern)base.Clone();
            // The bitmap is copied so that disposing the template on one instance cannot break the
            // other.
            result.TemplateBitmap = TemplateBitmap == null ? null : TemplateBitmap.CloneBitmap();
            return result;
        }

        /// <summary>
        /// Uses RoiData of the template rectangle, while DoRun reads AutoRoiData.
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
            var templateInfo = CanvasTools[0].RoiData;            // 获取区域信息
            // The old template is disposed before extraction. If getSub fails, no template is kept
            // and the method reports failure.
            TemplateBitmap?.Dispose();
            TemplateBitmap = null;
            Bitmap tempBitmap = null;
            // getSub cuts a rotated region centred on the truncated centre with the truncated
            // width and height.
            if (EVSArithm.Instance.getSub(DetectionReferenceImage.BitmapImage,
                (int)templateInfo.CenterX, (int)templateInfo.CenterY, (int)templateInfo.Width, (int)templateInfo.Height,
                templateInfo.Angle, out tempBitmap))
            {
                TemplateBitmap = tempBitmap;
            }
            else
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "模板区域获取失败",
                };
            }
            if (TemplateBitmap != null)
            {
                // The region is in template-local coordinates, centred at half width and half
                // height, so it covers the whole extracted bitmap.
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
                // When the preprocessors return a new bitmap the unprocessed one is disposed and
                // replaced; when they return the same instance it is kept as is.
                if (TemplateBitmap != inputBitmap)
                {
                    TemplateBitmap.Dispose();
                    TemplateBitmap = preResult.Data;
                }
            }
            return new OperationResult()
            {
                Success = true
            };
        }
    }
}
