/*
 * Finds a stored template inside a search rectangle of the current image and reports the match
 * reliability, centre and rotation angle; small rotations are tolerated. The template is cut once
 * from the reference image with the second canvas rectangle, passed through the preprocessors and
 * kept in TemplateBitmap. DoRun reuses that template until it is null or a reload is requested in
 * edit mode. Each run cuts the first canvas rectangle from Image and passes it with the template
 * to findMarkWithSmallAngle. It then writes the outputs and, on a positive reliability, adds a
 * point and a rectangle to the rendered results.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Presence_Discrimination
{
    [JsonSerializeFlag("790e3a93-5e05-4fee-a20b-85bef64c4475")]
    [AlgorithmTool("PresenceDiscrimination", "SmallAngleTemplateMatchSimple", "模板（小角度）",
        "在图片中寻找预先设定的图形模板，外形非对称的实物旋转角度小于10°可以比较好的检测到，大于10°的话，即使实物存在也有可能检测不到。注意：模板占搜索区域的比例越大，搜索速度越快。模板过小/搜索范围过大，搜索时间会很长。加速等级每减小1，速度耗时增加10倍以上",
        999, true
        )]
    public class SmallAngleTemplateMatchSimple : AbstractAlgorithmCanvasTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance, so each tool returns
        /// the same array objects from GetInputProperties and GetOutputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static SmallAngleTemplateMatchSimple()
        {

            // The Code strings are the keys DoRun uses to write results into OutputProperties.
            OutputList = new OutputProperty[]
            {
                new OutputProperty(){ Code = "Reliability", Name = "可信度", Description = "检测结果的可信度", ValueType = PropertyValueType.Double, IsJudgeCondition = true },
                new OutputProperty(){ Code = "Center_X", Name = "中心点坐标X", Description = "中心点坐标X", ValueType = PropertyValueType.Double, IsJudgeCondition = true },
                new OutputProperty(){ Code = "Center_Y", Name = "中心点坐标Y", Description = "中心点坐标Y", ValueType = PropertyValueType.Double, IsJudgeCondition = true },
                new OutputProperty(){ Code = "Angle", Name = "旋转角度", Description = "旋转角度", ValueType = PropertyValueType.Double, IsJudgeCondition = true },
            };

            // The first part flattens an array holding one empty array, so it contributes nothing
            // and the result holds just the two properties listed below.
            InputList = 

           (
               new InputProperty[][]
               {
                   new InputProperty[0]
               }.SelectMany(array=>array))
               .Union(new InputProperty[]
               {
                   new InputProperty(){ Code = "AccelerateDegree", Name = "加速等级", Description = "通过缩小图像来实现检测加速，取值范围[0-5]，增大此值会提高速度，但会降低精度", ValueType = PropertyValueType.Int, DefaultValue = 2 ,MinValue = 0,MaxValue = 5},
                   new InputProperty(){ Code = "LoadTemplate", Name = "加载模板", Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True", ValueType = PropertyValueType.Bool, DefaultValue = false },
               })
               .ToArray();
        }

        /// <summary>
        /// Not serialized, so a deserialized tool starts with no template and the first DoRun
        /// builds it through LoadTemplate.
        /// </summary>
        [JsonIgnore]
        public Bitmap TemplateBitmap { get; private set; } = null;
        /// <summary>
        /// Order matters: DoRun and LoadTemplate use index 0 as the search region and index 1 as
        /// the template range.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo("Detection", "搜索区域", "设置模板搜索区域"
                 , new SetRectRoi()
                 , new InputProperty[]
                 {
                     new InputProperty(){ Code="Enable",Name="启用",Description="是否启用设置搜索区域",ValueType=PropertyValueType.Bool,DefaultValue=true}
                 }
                 ),
            new CanvasToolInfo("ModelRange", "模板范围", "设置模板"
                 , new SetRectRoi()
                 , new InputProperty[]
                 {
                     new InputProperty(){ Code="SyncModelRange",Name="设为基准",Description="是否将效果区域同步到基准图像显示的坐标系中",ValueType=PropertyValueType.Bool,DefaultValue=false}
                 }
                 ),
        };

        public override SysaLix.EVSCore.Common.Property.InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override SysaLix.EVSCore.Common.Property.OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        protected override OperationResult DoRun(bool editMode = false)
        {
            var searchRegion = CanvasTools[0].AutoRoiData;
            // From the template rectangle only the width and height are used here, to size the
            // drawn result rectangle.
            var searRectRegion = CanvasTools[1].AutoRoiData;
            var loadTemplate = InputProperties["LoadTemplate"].Value.ParseBool();
            // The LoadTemplate flag only has an effect in edit mode; outside it the cached
            // template is kept whatever the flag says.
            if (editMode && loadTemplate)
            {
                TemplateBitmap?.Dispose();
                TemplateBitmap = null;
            }
            // Also covers the first run and a freshly deserialized or constructed tool.
            if (TemplateBitmap == null)
            {
                var mr = LoadTemplate();
                if (!mr.Success)
                {
                    return mr;
                }
            }
            var accelerateDegree = InputProperties["AccelerateDegree"].Value.ParseInt();
            // The sub-image belongs to this method; the finally block disposes it on every return
            // path, including the early failures.
            Bitmap matchedImage = null;
            try
            {
                // The rotated search rectangle is cut from the current image by centre, size and
                // angle, with coordinates truncated to int, e.g. a centre X of 100.7 becomes 100.
                if (!EVSArithm.Instance.getSub(Image, (int)searchRegion.CenterX, (int)searchRegion.CenterY, (int)searchRegion.Width, (int)searchRegion.Height, searchRegion.Angle, ref matchedImage))
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败",
                    };
                }
                // The acceleration level is passed for both level arguments; a null result means
                // the match failed and the message is taken from EVSArithm.LastError.
                var temp = EVSArithm.Instance.findMarkWithSmallAngle(matchedImage, TemplateBitmap, accelerateDegree, accelerateDegree, false, false, false);
                if (temp==null)
                {
                    return new OperationResult()
                    {
                        Success=false,
                        Message=EVSArithm.LastError
                    };
                }

                OutputProperties["Reliability"].Value = temp.Reliability;
                // Match offsets are relative to the cut sub-image; adding the region's top-left
                // corner maps them into image coordinates, e.g. TopLeft.X 50 plus OffX 12.5 gives
                // 62.5.
                OutputProperties["Center_X"].Value = searchRegion.TopLeft.X+ temp.OffX;
                OutputProperties["Center_Y"].Value = searchRegion.TopLeft.Y+ temp.OffY;
                OutputProperties["Angle"].Value = temp.Angle;

                // Outputs are written even when reliability is zero; only the drawing of the match
                // depends on a positive value.
                if (temp.Reliability>0.0)
                {
                    var pt = new RenderPoint
                    {
                        Location = new PointF(OutputProperties["Center_X"].Value.ParseFloat(), OutputProperties["Center_Y"].Value.ParseFloat()),
                        Radius = 5
                    };
                    _outputRoiDatas.Add(pt);
                    // The drawn rectangle has the template range's size, is centred on the match
                    // point and is turned by the found angle.
                    var rectOutRoi = new RenderRectangle(pt.Location, searRectRegion.Width, searRectRegion.Height, temp.Angle);
                    _outputRoiDatas.Add(rectOutRoi);
                }
                // A completed search returns success even with zero reliability; accepting the
                // result is left to the judge conditions on the outputs.
                return new OperationResult()
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS",
                };
            }
            finally
            {
                matchedImage?.Dispose();
            }
        }

        #region overrides

        public override object Clone()
        {
            var cloned = (SmallAngleTemplateMatchSimple)base.Clone();
            // The copy gets its own bitmap, so disposing or reloading the template in one tool
            // leaves the other's intact.
            cloned.TemplateBitmap = TemplateBitmap == null ? null : TemplateBitmap.CloneBitmap();
            return cloned;
        }

        #endregion

        /// <summary>
        /// Returns failure and leaves TemplateBitmap unchanged when there is no usable reference
        /// image; past those checks the old template is discarded before the new one is built.
        /// </summary>
        public OperationResult LoadTemplate()
        {
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "缺少基准图像",
                };
            }

            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "基准图像不是8位或24位"
                };
            }

            var image = DetectionReferenceImage.BitmapImage;
            try
            {
                var roi = CanvasTools[1].RoiData;
                if (ColorPickUpInfo != null)
                {
                    // Colour pick-up works on a copy so the reference bitmap itself is not
                    // altered; the finally block disposes that copy.
                    image = (Bitmap)image.Clone();
                    var cp = ProcessColorPickUp(ref image, "");
                    if (!cp.Success)
                    {
                        return cp;
                    }
                }
                // The previous template is released first, so a failed cut leaves TemplateBitmap
                // null.
                TemplateBitmap?.Dispose();
                TemplateBitmap = null;
                Bitmap templateBit = null;
                // The template is cut from the reference image with the ModelRange rectangle,
                // CanvasTools[1]; a failed cut leaves TemplateBitmap null and returns failure.
                if (EVSArithm.Instance.getSub(DetectionReferenceImage.BitmapImage, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width, (int)roi.Height, roi.Angle, ref templateBit))
                {
                    TemplateBitmap = templateBit;
                }


                if (TemplateBitmap != null)
                {
                    //寻找最佳匹配时用到的预处理逻辑，处理范围为整个模板，而不是CanvasTools[1]指定范围
                    var detectionRegion = new DetectionRegion
                    {
                        Region = new SetRectRoi
                        {
                            Location=new PointF(roi.Width/2,roi.Height/2),
                            Width=roi.Width,
                            Height=roi.Height,
                            Angle=roi.Angle
                        }
                    };
                    // The preprocessors get the cut template, the possibly colour-processed
                    // reference image, and a region whose centre is half the template size, e.g.
                    // (40, 20) for an 80×40 rectangle.
                    var pre = Preprocessors.Run(TemplateBitmap, image, detectionRegion);
                    if (!pre.Success)
                    {
                        TemplateBitmap.Dispose();
                        TemplateBitmap = null;
                        return new OperationResult
                        {
                            Success = false,
                            Message = "模板区域预处理出错",
                        };
                    }
                    var new_spicBitmap = pre.Data;
                    // The preprocessors may return the same bitmap they were given; disposing it
                    // in that case would destroy the result, so replacement happens only when a
                    // new bitmap came back.
                    if (TemplateBitmap != new_spicBitmap)
                    {
                        TemplateBitmap.Dispose();
                        TemplateBitmap = new_spicBitmap;
                    }
                }


                // Success reflects only whether a template exists at this point.
                return new OperationResult
                {
                    Success = TemplateBitmap != null
                };
            }
            finally
            {
                // Disposes only the copy made for colour pick-up, never the reference bitmap
                // itself.
                if (image != DetectionReferenceImage.BitmapImage)
                {
                    image.Dispose();
                }
            }
        }

    }
}
