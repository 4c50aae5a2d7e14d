/*
 * Runs a pooled AI detector on the image patch under the first canvas tool's ROI and keeps the
 * boxes whose confidence reaches the Confidence input. It maps those boxes back to full-image
 * pixels and counts the ones large enough. The millimetre thresholds are turned into pixels
 * through LengthPerPixel before filtering, and each kept box becomes a rendered rectangle. The
 * detector is borrowed with GetAIInstance and handed back with ReturnAIInstance after detection is
 * requested. In edit mode the model is loaded first if no instance is available.
 */
using SysaLix.AI.Yolo;
using SysaLix.AI.Yolo.Data;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Others {
    [JsonSerializeFlag("49529f57-5666-40f5-9202-bade1638220c")]
    [AlgorithmTool("Others", "AIBasedFlawDetection", "AI瑕疵检测", "基于AI的瑕疵检测")]
    public class AIBasedFlawDetection : AbstractAlgorithmCanvasTool, IAiBasedAlgorithmTool {
        /// <summary>
        /// Confidence is a fraction from 0.01 to 1. MinLength is in millimetres and MinSize in
        /// square millimetres, and both default to 0, so by default no box is rejected for its
        /// size.
        /// </summary>
        static readonly InputProperty[] InputList = new InputProperty[] { new InputProperty { Code = "Confidence", Name = "置信度", Description = "瑕疵检测值大于此值，则被认为是有效瑕疵", ValueType = PropertyValueType.Decimal, DefaultValue = 0.75, MinValue = 0.01, MaxValue = 1 } }
            .Union(new InputProperty[] {
             new InputProperty { Code="MinLength",Name="最小瑕疵物理长度", ValueType=PropertyValueType.Decimal, Description="最小瑕疵的高或宽必须有一个大于此值，单位：毫米", DefaultValue=0, MinValue=0, MaxValue=int.MaxValue},
             new InputProperty { Code="MinSize",Name="最小瑕疵物理面积", ValueType=PropertyValueType.Decimal, Description="最小瑕疵面积，单个瑕疵检测结果小于此值就忽略不作为瑕疵，单位：平方毫米", DefaultValue=0, MinValue=0, MaxValue=int.MaxValue}}).ToArray();
        static readonly OutputProperty[] OutputList = new OutputProperty[] {
            new OutputProperty { Code="Count",Name="个数", Description="检测出有效对象的个数", ValueType=  PropertyValueType.Int, IsJudgeCondition = true  },
            new PhysicalLengthUnitOutputProperty {Code="MinLength",Name="最小瑕疵物理长度", ValueType=PropertyValueType.Decimal, Description="最小瑕疵的高或宽必须有一个大于此值，单位：毫米", IsJudgeCondition = true },
            new PhysicalAreaUnitOutputProperty {Code="MinSize",Name="最小瑕疵物理面积", ValueType=PropertyValueType.Decimal, Description="最小瑕疵面积，单个瑕疵检测结果小于此值就忽略不作为瑕疵，单位：平方毫米", IsJudgeCondition = true },
            new OutputProperty { Code="Flaws",Name="瑕疵", Description="瑕疵", ValueType=  PropertyValueType.String }};
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        public override InputProperty[] GetInputProperties() => InputList;

        public override OutputProperty[] GetOutputProperties() => OutputList;

        protected override OperationResult DoRun(bool editMode = false) {
            // Only edit mode tries to load the model on demand, and a failed load's result is
            // returned unchanged.
            if (editMode && !MainDetectMgr.AIInstanceAvailable) {
                OperationResult r = MainDetectMgr.LoadAIModel(true);
                if (!r.Success)
                    return r;
            }

            var aiDetector = MainDetectMgr.GetAIInstance();
            if (aiDetector is null)
                return new OperationResult { Success = false, Message = "AI实例获取失败" };
            IRoiData roiData = CanvasTools[0].AutoRoiData;
            Bitmap bmp = Image.GetSubBitmap(roiData.Rectangle.Round());
            float confidence = InputProperties["Confidence"].Value.ParseFloat(0);
            // Example: with LengthPerPixel 0.1, a MinLength of 2 mm becomes 20 px and a MinSize of
            // 4 mm² becomes 400 px², because area divides by the square of the scale.
            double minLength = InputProperties["MinLength"].Value.ParseFloat(0) / LengthPerPixel;
            double minSize = InputProperties["MinSize"].Value.ParseFloat(0) / (LengthPerPixel * LengthPerPixel);
            // The detector works at its own input resolution, and this ratio scales its boxes back
            // to the ROI patch: a 1280-px-wide patch on a 640-px model gives 2.0. The same
            // width-based factor also scales Y and Height.
            float dataFocus = (float)bmp.Width / aiDetector.ImageWidth;
            IEnumerable<BoundingBox> boundingBoxes = aiDetector.DetectByMat(bmp).Where(x => x.Confidence >= confidence);
            bmp.Dispose();
            MainDetectMgr.ReturnAIInstance(aiDetector);
            int count = 0;
            double minLength1 = double.MaxValue;
            double minSize1 = double.MaxValue;
            foreach (BoundingBox boundingBox in boundingBoxes) {
                var rect = boundingBox.Bounds;
                // Example: with factor 2.0 and ROI top-left (100, 50), a box at (10, 5) lands at
                // (120, 60) in the full image. The int casts drop any fractions.
                rect.X = (int)(rect.X * dataFocus + roiData.TopLeft.X);
                rect.Y = (int)(rect.Y * dataFocus + roiData.TopLeft.Y);
                rect.Width = (int)(rect.Width * dataFocus);
                rect.Height = (int)(rect.Height * dataFocus);
                //根据筛选条件过滤
                int length = rect.Width > rect.Height ? rect.Width : rect.Height;
                int size = rect.Width * rect.Height;
                if (!(length < minLength) && !(size < minSize)) {
                    if (length < minLength1)
                        minLength1 = length;
                    if (size < minSize1)
                        minSize1 = size;
                    ++count;
                    // RenderRectangle takes the centre, so half the width and height are added to
                    // the top-left corner, with integer division rounding down.
                    _outputRoiDatas.Add(new RenderRectangle(rect.X + rect.Width / 2, rect.Y + rect.Height / 2, rect.Width, rect.Height, 0));
                }
            }
            OutputProperties["Count"].Value = count;
            // If no box passes, both minima stay double.MaxValue. The values written are pixel
            // lengths and pixel areas.
            OutputProperties["MinLength"].Value = minLength1;
            OutputProperties["MinSize"].Value = minSize1;
            // Flaws lists the class name and the confidence to two decimals for every box above
            // the confidence threshold, joined by semicolons. This includes boxes the size filter
            // rejected.
            OutputProperties["Flaws"].Value = string.Join(";", boundingBoxes.Select(x => string.Format("{0},{1:F2}", x.Class.Name, x.Confidence)));
            return new OperationResult { Success = true };
        }
    }
}
