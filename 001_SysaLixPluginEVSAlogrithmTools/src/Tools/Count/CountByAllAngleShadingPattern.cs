/*
 * Counts the places in the current image that match a template cut from the reference image, at
 * any rotation, and draws each match. The first canvas rectangle marks the template region on the
 * reference image, and the second one limits the search. DoRun calls LoadTemplate whenever
 * TemplateID is negative, runs the match, merges near-duplicate hits and writes Count. For each
 * match it adds a rectangle, a center point and the template's feature points to the output
 * shapes. TemplateID is the shared state: -1 means no template is registered, and Clone copies it
 * so that clones reuse the registered template.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib.Common;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Count
{

    /// <summary>
    /// TemplateID is JSON-ignored and starts at -1, so a deserialized instance has no template
    /// until its first DoRun or Clone registers one.
    /// </summary>
    [AlgorithmTool("Count", "CountByAllAngleShadingPattern", "模板（全角度）", "复数搜索与预先注册的图形相似的部分，并输出检测个数", 999, true)]
    [JsonSerializeFlag("a6100860-f0e7-4364-8999-24573bcbb6ba")]
    public class CountByAllAngleShadingPattern : AbstractAlgorithmCanvasTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// 模板Id
        /// </summary>
        [JsonIgnore]
        public int TemplateID { get; private set; } = -1;

        /// <summary>
        /// 获取输入参数
        /// </summary>
        /// <returns></returns>
        private static readonly InputProperty[] InputList = new InputProperty[]
        {
            new InputProperty { Code = "BoundaryConsistency", Name = "边界浓淡差", Description = "特征区域跟周围的像素浓淡差，取值范围[10-200]", ValueType = PropertyValueType.Integer, DefaultValue = 30, MinValue = 10, MaxValue = 200 },
            new InputProperty { Code = "MinProfileMatchRatio", Name = "轮廓最小匹配度", Description = "检测物体的轮廓匹配度小于此值则认为没找到需要匹配的图形，取值范围[0-1]", ValueType = PropertyValueType.Decimal, DefaultValue = 0.85, MinValue = 0, MaxValue = 1 },
            new InputProperty { Code = "MinReliability", Name = "最小可信度", Description = "找到对象的可信度小于此值，则认为没找到", ValueType = PropertyValueType.Decimal, DefaultValue =0.85, MinValue=0, MaxValue=1 },
            new InputProperty { Code = "LoadTemplate", Name = "加载模板", Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True", ValueType = PropertyValueType.Bool, DefaultValue=false },
        }.Union(new InputProperty[][] {
             new InputProperty[]{ } ,
        }.SelectMany(array => array)).ToArray();

        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty{ Code = "Count", Name = "个数", Description = "检测出的对象个数", ValueType = PropertyValueType.Decimal, IsJudgeCondition = true },
        };


        /// <summary>
        /// 工具集合
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi(),Guid.NewGuid().ToString())
            {
                // The template rectangle can be resized but not moved, deleted or disabled, and
                // its shape is fixed. The search rectangle below can also be moved and is marked
                // as shape variable.
                CanDisable = false,
                CanMove = false,
                CanAdjust = true,
                CanDelete = false,
                Prompt = "选择区域作为模板",
                IsGo = null,
                FormLocationKey = "roi",
                IsShapeVariable=false,
            },
             new CanvasToolInfo(new SetRectRoi(),Guid.NewGuid().ToString())
            {
                CanDisable = false,
                CanMove = true,
                CanAdjust = true,
                CanDelete = false,
                Prompt = "用于限制搜索范围",
                IsGo = null,
                FormLocationKey = "searchRoi",
                IsShapeVariable=true,
            },
        };

        /// <summary>
        /// 获取输入参数
        /// </summary>
        /// <returns></returns>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 获取返回结果
        /// </summary>
        /// <returns></returns>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="editMode">是否编辑模式</param>
        /// <returns></returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // DoRun reads AutoRoiData for both rectangles, while LoadTemplate cuts the template
            // using the first rectangle's RoiData.
            var templateRoi = CanvasTools[0].AutoRoiData;                       //模板
            var searchRoi = CanvasTools[1].AutoRoiData;                         //搜索区域
            //重新载入模板
            if (editMode && InputProperties["LoadTemplate"].Value.ParseBool())
            {
                // The reload flag is honored only in edit mode. Clearing the ID forces the
                // LoadTemplate call below even when a template is already registered.
                TemplateID = -1;
            }
            // A negative ID means no template is registered. On failure the LoadTemplate result is
            // returned as is, and TemplateID stays negative, so the next run tries again.
            if (TemplateID < 0)
            {
                var loadTemplateRet = LoadTemplate();
                if (!loadTemplateRet.Success)
                {
                    return loadTemplateRet;
                }
            }
            float minProfileMatchRatio = InputProperties["MinProfileMatchRatio"].Value.ParseFloat(0);
            float minReliability = InputProperties["MinReliability"].Value.ParseFloat(0);
            float searchAngle = 180f;            //角度范围，这里先不考虑参数传递，直接固定用180
            int maxresults = -1;                                            //最多输出个数,这里选择全部输出
            EVSArithm.MatchInfo[] matchInfos = null;
            // Matching runs on the current Image inside the search rectangle, rounded to whole
            // pixels, with 0 as the parse fallback for both thresholds. On failure, the library's
            // LastError becomes the message.
            if (!EVSArithm.Instance.matchGray8Ext(TemplateID, Image, searchAngle, minProfileMatchRatio, minReliability, maxresults, Rectangle.Round(searchRoi.Rectangle), ref matchInfos))
            {
                return new OperationResult { Success = false, Message = EVSArithm.LastError };
            }
            /*****对搜索结果进行排重*****/
            float maxXYOffset = templateRoi.Width / 10;
            // The comparer treats two matches as equal when both their X and their Y offsets
            // differ by less than a tenth of the template width. For example, a 120-pixel-wide
            // template gives 12 pixels, so hits at OffX 5 and 14 with close Y count once.
            matchInfos = matchInfos.Distinct(new
            InlineComparer<EVSArithm.MatchInfo>((x, y) => Math.Abs(x.OffX - y.OffX) < maxXYOffset && (Math.Abs(x.OffY - y.OffY) < maxXYOffset))).ToArray();

            // Count is taken from the merged array before the loop below skips entries that are
            // null or have no positive reliability for drawing.
            OutputProperties["Count"].Value = matchInfos.Length;

            #region 输出结果位置
            var point = new[] { 0 };
            // The single key "0" matches the text order that LoadTemplate registers, so list holds
            // that template's feature points, which the loop treats as positions inside the
            // template.
            var list = point.SelectMany(a => EVSArithmCallerUtility.PositionCorrectMatchGetCharactors(a.ToString(), TemplateID)).ToArray();
            foreach (var item in matchInfos)
            {
                if (item == null || item.Reliability <= 0)
                {
                    continue;
                }

                // OffX and OffY are offsets from the image center. For example, in a 640x480
                // image, OffX 10 and OffY -20 put the match at (330, 220). The rectangle uses the
                // template size and the match angle.
                var renderRectangle = new RenderRectangle(new PointF(Image.Width / 2 + item.OffX, Image.Height / 2 + item.OffY), templateRoi.Width, templateRoi.Height, item.Angle);

                _outputRoiDatas.Add(renderRectangle);
                var renderPoint = new RenderPoint
                {
                    Location = new PointF(Image.Width / 2 + item.OffX, Image.Height / 2 + item.OffY),
                    Radius = 5
                };
                _outputRoiDatas.Add(renderPoint);
                foreach (var characterPoint in list)
                {
                    // Each feature point is made relative to the template center, rotated by the
                    // match angle, then added to the match center. With a 100x60 template, the
                    // point (70, 30) becomes (20, 0), and at angle 0 it lands at (350, 220) for
                    // the match above.
                    var x = (double)characterPoint.X - templateRoi.Width / 2;
                    var y = (double)characterPoint.Y - templateRoi.Height / 2;

                    VectorUtility.RotateVector(ref x, ref y, item.Angle);
                    var renderPoint2 = new RenderPoint
                    {
                        Location = new PointF((float)(x + renderPoint.CenterX), (float)(y + renderPoint.CenterY)),
                        Radius = 3
                    };
                    _outputRoiDatas.Add(renderPoint2);
                }
            }
            #endregion

            return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
        }


        /// <summary>
        /// 克隆一个实例
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // TemplateID is JSON-ignored and has a private setter, so it is copied here so that a
            // clone keeps using the same loaded template.
            // A template not registered yet (after a restart) is registered here, once, so that the
            // clones detection makes for each part share it.
            if (TemplateID < 0)
            {
                LoadTemplate();
            }
            // If the load above failed, the clone gets -1 and registers its own template on its
            // first DoRun.
            var result = (CountByAllAngleShadingPattern)base.Clone();
            result.TemplateID = TemplateID;
            return result;
        }

        /// <summary>
        /// 加载模板
        /// </summary>
        /// <returns></returns>
        public OperationResult LoadTemplate()
        {
            // Registration needs an 8- or 24-bit reference image. Every failure path returns a
            // message and leaves TemplateID unchanged.
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult { Success = false, Message = "缺少基准图像" };
            }
            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult { Success = false, Message = "基准图像不是8位或24位" };
            }
            var roi = CanvasTools[0].RoiData;   //模板区域
            Bitmap bitmap = null;                                   //获取模板区域的图像
            // getSub cuts the rotated template rectangle out of the reference image, with its
            // center and size truncated to integers.
            EVSArithm.Instance.getSub(DetectionReferenceImage.BitmapImage, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width, (int)roi.Height
                , roi.Angle, ref bitmap);
            if (bitmap != null)
            {
                #region 对模板图像区域进行预处理
                // The preprocessing region is the same rectangle re-centered in the cut-out
                // bitmap, so (Width/2, Height/2) is its middle.
                DetectionRegion region = new DetectionRegion
                {
                    Region = new SetRectRoi
                    {
                        Location = new PointF(roi.Width / 2, roi.Height / 2),
                        Width = roi.Width,
                        Height = roi.Height,
                        Angle = roi.Angle,
                    }
                };
                var templateResult = Preprocessors.Run(bitmap, DetectionReferenceImage.BitmapImage, region);
                if (!templateResult.Success)
                {
                    return new OperationResult { Success = false, Message = "模板区域预处理出错" };
                }
                #endregion
                var preImage = templateResult.Data;
                int textOrder = 0;
                int thresholdOffset = InputProperties["BoundaryConsistency"].Value.ParseInt(0);
                // The current TemplateID is passed in and the returned ID replaces it. Text order
                // "0" is the key DoRun later uses to read the feature points back.
                TemplateID = EVSArithmCallerUtility.PositionCorrectMatchLoadTemplate(preImage, thresholdOffset,
                     textOrder.ToString(), TemplateID);
                // Preprocessors.Run may return the input bitmap itself, so its result is disposed
                // separately only when it is a different object. Both bitmaps are released only
                // after registration has used them.
                if (preImage != bitmap)
                {
                    preImage.Dispose();
                }
                bitmap.Dispose();
                return new OperationResult { Success = true };
            }
            return new OperationResult { Success = false, Message = "获取模板图像出错" };
        }
    }
}
