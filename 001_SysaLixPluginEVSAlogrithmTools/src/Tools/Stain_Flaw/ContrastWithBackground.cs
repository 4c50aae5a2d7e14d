/*
 * Detects grey-level flaws that stand out from a background brightness inside a search rectangle,
 * then reports their count, total size and the largest and smallest flaw. A static constructor
 * builds the input and output property tables once, and every instance shares them. DoRun reads
 * the two canvas ROIs and picks the background value, either measured from the image or taken from
 * the input. It crops the search area and has the native library produce a contrast image. It then
 * finds connected areas in that image, in sub-image coordinates, and maps them back to full-image
 * rectangles for display.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EVSArithmCaller;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <summary>
    /// 背景浓淡瑕疵检测算法工具
    /// </summary>
    [JsonSerializeFlag("48b87fba-2360-4428-b4a0-ae7e688222bb")]
    [AlgorithmTool("StainFlaw", "ContrastWithBackground", "背景浓淡瑕疵检测", "根据灰度图像中设定的背景值来检测瑕疵。区域经过最大最小面积过滤之后再进行合并", 999,true)]
    public class ContrastWithBackground : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// 输入设定
        /// </summary>
        private static readonly InputProperty[] InputList;
        /// <summary>
        /// Output codes here are the keys DoRun writes into OutputProperties, so renaming a Code
        /// means changing the matching assignment in DoRun.
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// Runs once per type, so both arrays are built before any instance exists and are then
        /// shared by all instances.
        /// </summary>
        static ContrastWithBackground()
        {
            OutputList = new OutputProperty[] {
                     new PhysicalAreaUnitOutputProperty(){ Code = "Area", Name = "面积", Description = "面积" ,ValueType  =PropertyValueType.Double,IsJudgeCondition = true},
                     new OutputProperty(){ Code = "Count", Name = "分组数", Description = "分组数" ,ValueType = PropertyValueType.Int,IsJudgeCondition = true},
                     new OutputProperty(){ Code = "Size", Name = "瑕疵量", Description = "瑕疵量",ValueType = PropertyValueType.Int ,IsJudgeCondition = true},
                     new PhysicalAreaUnitOutputProperty(){ Code = "BiggestAreaSize", Name = "最大面积", Description = "最大面积" ,ValueType  =PropertyValueType.Double,IsJudgeCondition = true},
                     new PhysicalLengthUnitOutputProperty(){ Code = "BiggestAreaWidth", Name = "最大面积宽度", Description = "最大面积宽度" ,ValueType  =PropertyValueType.Double,IsJudgeCondition = true},
                     new PhysicalLengthUnitOutputProperty(){ Code = "BiggestAreaHeight", Name = "最大面积高度", Description = "最大面积高度" ,ValueType  =PropertyValueType.Double,IsJudgeCondition = true},
                     new PhysicalAreaUnitOutputProperty(){ Code = "SmallestAreaSize", Name = "最小面积", Description = "最小面积" ,ValueType  =PropertyValueType.Double,IsJudgeCondition = true},
                     new PhysicalLengthUnitOutputProperty(){ Code = "SmallestAreaWidth", Name = "最小面积宽度", Description = "最小面积宽度" ,ValueType  =PropertyValueType.Double,IsJudgeCondition = true},
                     new PhysicalLengthUnitOutputProperty(){ Code = "SmallestAreaHeight", Name = "最小面积高度", Description = "最小面积高度" ,ValueType  =PropertyValueType.Double,IsJudgeCondition = true},
                };
            // Union with an empty array yields the listed properties in their order, and drops any
            // duplicates under default equality.
            InputList = new InputProperty[] { }
            .Union(new InputProperty[]
            {
                 new InputProperty(){ Code = "BackValueType", Name = "背景亮度值获取方式",  ValueType = PropertyValueType.Enum, Description = "背景亮度值获取方式",
                                      EnumItems = new EnumItem[]{new EnumItem{ Name ="平均值",Value = 0 },new EnumItem{ Name ="中值",Value = 1 }, new EnumItem{ Name ="人为指定",Value = 2 } },DefaultValue = 0 },
                 new InputProperty(){ Code = "BackValue", Name = "背景亮度指定值",  ValueType = PropertyValueType.Int, Description = "背景亮度指定值", DefaultValue = 128 },
                 new InputProperty(){ Code = "BrightDarkFlag", Name = "检测方式",  ValueType = PropertyValueType.Enum, Description = "检测方式",
                                      EnumItems = new EnumItem[]{ new EnumItem{ Name ="只检明",Value = 1 },new EnumItem{ Name ="只检暗",Value = 2 },new EnumItem{ Name ="都检测",Value = 3 } }, DefaultValue = 3 },
                 new InputProperty(){ Code = "MinSize", Name = "最小瑕疵大小",  ValueType = PropertyValueType.Int, Description = "最小瑕疵大小", DefaultValue = 10 },
                 new InputProperty(){ Code = "MaxSize", Name = "最大瑕疵大小",  ValueType = PropertyValueType.Int, Description = "最大瑕疵大小", DefaultValue = 1000000 },
                 new InputProperty(){ Code = "BrightnessDifference", Name = "亮度差",
                                      Description = "背景亮度值的基础上加上（检明）或减去（检暗）亮度差", ValueType = PropertyValueType.Int,DefaultValue = 20, MinValue = 0,MaxValue = 255},
                 new InputProperty(){ Code = "MinDistance", Name = "区域合并最小边界",
                                       ValueType = PropertyValueType.Int, Description = "两个区域边界之间的最小距离小于此值就合并为一个区域", DefaultValue = 0, MinValue = 0, MaxValue = 50},
                 new InputProperty(){ Code = "IncludeBoundaryArea", Name = "包括边界上的区域",
                                       Description = "边界上的区域是否需要统计在内", ValueType = PropertyValueType.Bool ,DefaultValue = true },
            }).ToArray();
        }

        /// <summary>
        /// 获取输入属性
        /// </summary>
        /// <returns></returns>
        public override InputProperty[] GetInputProperties()
        {
            // Hands out the shared static array itself, so a change to an element here is seen by
            // every instance of this tool.
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// DoRun relies on this order: index 0 is the detection region and index 1 is the search
        /// region that defines the cropped sub-image.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "检测区域" }, System.Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, System.Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
        };
        /// <summary>
        /// These flags let the host change ROIs and attach mask ROIs and a mask image. Mask ROIs
        /// reach DoRun through GetNgRoiPoints, and the mask image through DetectionMaskImage.
        /// </summary>
        public override bool CanChangeRoi { get; } = true;
        public override bool SupportMaskRoi { get; } = true;
        public override bool SupportMaskImage { get; } = true;

        protected override OperationResult DoRun(bool editMode = false)
        {
            IRoiData detectionRegion = CanvasTools[0].AutoRoiData;
            IRoiData searchRegion = CanvasTools[1].AutoRoiData;
            // The search ROI points and the exclusion polygons stay in full-image coordinates
            // because the background measurement below runs on the whole image.
            Point[] searchPointList = searchRegion.GetRoiPoints(true);
            Point[][] exclusionPointsList = CanvasTools.GetNgRoiPoints();
            // The bounding box is truncated to ints for the crop, so fractional ROI edges are cut
            // toward zero.
            RectangleF rect = searchRegion.BoundingBox;
            // 获得子图
            Bitmap subBitmap = base.Image.GetSubBitmap(new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height)); //获取输入图像ROI区域图像
            Bitmap dstBitmap = new Bitmap(subBitmap);                                   // 创建输入图像ROI区域图像副本
            // BackValueType 0 measures the mean and 1 the median over the search polygon minus the
            // exclusion polygons, overwriting backValue through ref; 2 keeps the BackValue input
            // unchanged.
            int backValueType = InputProperties["BackValueType"].Value.ParseInt(0);
            int backValue = InputProperties["BackValue"].Value.ParseInt(0);
            if (backValueType == 0)
            {
                EVSArithm.Instance.getGrayAverage(base.Image, ref backValue, searchPointList, exclusionPointsList);//平均灰度值
            }
            else if (backValueType == 1)
            {
                EVSArithm.Instance.getGrayMidVal(base.Image, ref backValue, searchPointList, exclusionPointsList);//中位灰度值
            }
            // BrightDarkFlag is treated as a bit mask: bit 1 means bright and bit 2 means dark.
            // For example, 3 gives 3&1=1 and 3&2=2, so both are checked, while 2 checks only dark.
            bool chkBright = (InputProperties["BrightDarkFlag"].Value.ParseInt(0) & 0b_1) == 1;
            bool chkDark = (InputProperties["BrightDarkFlag"].Value.ParseInt(0) & 0b_10) == 0b_10; //检测亮的区域或者检测暗的区域
            // Gray2BackContrast fills dstBitmap through ref. A false return or a null result ends
            // the run with the library's last error, after releasing whatever bitmaps exist.
            if (!EVSArithm.Instance.Gray2BackContrast(subBitmap, backValue, chkBright, chkDark, ref dstBitmap) || dstBitmap == null)
            {
                subBitmap.Dispose();
                dstBitmap?.Dispose();
                return new OperationResult()
                {
                    Success = false,
                    Message = EVSArithm.LastError
                };
            }

            // resultMap starts as the same reference as base.Image. setSub takes it by ref and
            // places the contrast sub-image at the search region's top-left corner.
            Bitmap resultMap = base.Image;
            //设置子图
            EVSArithm.Instance.setSub(ref resultMap, dstBitmap, (int)searchRegion.TopLeft.X, (int)searchRegion.TopLeft.Y);
            Bitmap maskImage = null;
            if (base.DetectionMaskImage != null)
            {
                // The mask image is cropped with the same bounding box as subBitmap, so mask
                // pixels line up with the contrast image passed to getAreas.
                if (!EVSArithm.Instance.getSub(base.DetectionMaskImage, (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height, ref maskImage))
                {
                    subBitmap.Dispose();
                    dstBitmap.Dispose();
                    maskImage?.Dispose();
                    return new OperationResult<Bitmap>()
                    {
                        Success = false,
                        Message = "遮罩子图获取失败"
                    };
                }
            }
            int brightnessDifference = InputProperties["BrightnessDifference"].Value.ParseInt(0);
            bool includeBoundaryArea = InputProperties["IncludeBoundaryArea"].Value.ParseBool(false);
            // getAreas works in sub-image coordinates. The detection polygon and each exclusion
            // polygon are therefore shifted by the search region's top-left. For example, with a
            // top-left of (100,50), the point (130,80) becomes (30,30).
            int offsetX = (int)searchRegion.TopLeft.X;
            int offsetY = (int)searchRegion.TopLeft.Y;
            var detectionPointsList = detectionRegion.GetRoiPoints(true).Select(x => new Point(x.X - offsetX, x.Y - offsetY)).ToArray();
            var exclusionArea = new List<Point[]>();
            foreach (var exclusionPoints in exclusionPointsList)
            {
                exclusionArea.Add(exclusionPoints.Select(x => new Point(x.X - offsetX, x.Y - offsetY)).ToArray());
            }
            EVSArithm.AreaInfo[] results;
            
            // The contrast image is analysed with brightnessDifference as the threshold,
            // MinSize/MaxSize as the area filter and MinDistance for merging nearby areas. The
            // inverted IncludeBoundaryArea flag tells it whether to drop areas touching the
            // border.
            bool ret = EVSArithm.Instance.getAreas(dstBitmap, brightnessDifference, true,
                InputProperties["MinSize"].Value.ParseInt(0),
                InputProperties["MaxSize"].Value.ParseInt(0),
                InputProperties["MinDistance"].Value.ParseInt(0),
                out results, !includeBoundaryArea, detectionPointsList, exclusionArea.ToArray(), 9999, maskImage, 0);
            // The bitmaps are disposed before ret is checked, so they are released on both the
            // failure path and the success path. The earlier failure returns dispose them as
            // well.
            subBitmap.Dispose();
            dstBitmap.Dispose();
            maskImage?.Dispose();
            if (!ret)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = EVSArithm.LastError
                };
            }
            // When no flaw is found, the numeric outputs are set to 0 and no ROI is added, and the
            // run still reports success.
            if (results.Length > 0)
            {
                // Sorting by size in descending order makes results[0] the largest area and the
                // last element the smallest. For example, sizes 40, 120 and 15 become 120, 40, 15,
                // giving Count 3, Size 175, Biggest 120 and Smallest 15.
                results = results.OrderByDescending(x => x.size).ToArray(); // 降序
                OutputProperties["Count"].Value = results.Length;
                OutputProperties["Size"].Value = results.Sum(a => a.size);
                OutputProperties["BiggestAreaSize"].Value = results[0].size;
                OutputProperties["BiggestAreaWidth"].Value = results[0].w;
                OutputProperties["BiggestAreaHeight"].Value = results[0].h;
                OutputProperties["SmallestAreaSize"].Value = results[results.Length - 1].size;
                OutputProperties["SmallestAreaWidth"].Value = results[results.Length - 1].w;
                OutputProperties["SmallestAreaHeight"].Value = results[results.Length - 1].h;
                // The search region is added first, followed by one rectangle per flaw.
                _outputRoiDatas.Add(searchRegion.GetOutputRoiData());

                // Each flaw's box is converted back to full-image coordinates by adding the
                // offsets, then turned into a center point for RenderRectangle. For example,
                // offsetX 100, x 10 and w 8 give a center X of 114. Every flaw reuses the search
                // region's angle.
                _outputRoiDatas.AddRange(results.Select(a => new RenderRectangle(offsetX + a.x + a.w / 2, offsetY + a.y + a.h / 2, a.w, a.h, searchRegion.Angle)));
            }
            else
            {
                SetNumericOutputsToZero();
            }
            return new OperationResult()
            {
                Success = true,
                Code = "0",
                Message = "SUCCESS"
            };
        }
    }
}
