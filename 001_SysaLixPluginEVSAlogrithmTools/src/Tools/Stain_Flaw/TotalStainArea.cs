/*
 * Measures stain or flaw regions inside the active ROI. DoRun crops the source image, and an
 * optional detection mask, to the ROI and runs a contrast-based flaw threshold on the crop. It
 * then groups the thresholded pixels into areas that are filtered by size and merged by distance.
 * The areas are sorted by size to fill the count, total, biggest and smallest outputs, and each
 * one becomes a rectangle in _outputRoiDatas. The static property arrays define which keys DoRun
 * reads from InputProperties and writes to OutputProperties. Temporary bitmaps are released in a
 * finally block whichever way DoRun returns.
 */
using EVSArithmCaller;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    /// <summary>
    /// 瑕疵的总面积
    /// </summary>
    [AlgorithmTool("StainFlaw", "TotalStainArea", "瑕疵的总面积", "将检测范围内存在一定程度浓淡差的位置视为瑕疵/污点，并输出该瑕疵/污点的总量（大小）。如瑕疵本身的尺寸大于检测方向上ROI尺寸的1/3，则在该方向检测效果较差。区域经过最大最小面积过滤之后再进行合并", 999, true)]
    [SysaLix.PluginCore.Json.JsonSerializeFlag("27106bde-57cc-4312-9c23-00cd01bcea77")]
    public class TotalStainArea : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// 获取输入属性例表
        /// </summary>
        /// <returns>输入属性例表</returns>
        public override InputProperty[] GetInputProperties() => inputList;

        /// <summary>
        /// 获取输出属性例表
        /// </summary>
        /// <returns>输出属性对象组</returns>
        public override OutputProperty[] GetOutputProperties() => outputList;

        /// <summary>
        /// 输入属性集合
        /// </summary>
        static readonly InputProperty[] inputList = new InputProperty[]
        {
            new InputProperty { Code = "ScanDirection", Name = "检测方向", ValueType = PropertyValueType.Enum, Description = "检测方向", EnumItems = new EnumItem[]
            {
                new EnumItem { Name = "X", Value = 1 },
                new EnumItem { Name= "Y", Value = 2 },
                new EnumItem { Name = "XY", Value = 3 },
            },DefaultValue = 3},
            new InputProperty { Code = "DetectionType", Name="检测类型", Description= "检测类型", ValueType = PropertyValueType.Enum, EnumItems = new EnumItem[]
            {
                new EnumItem { Name = "明处细节", Value = 1 },
                new EnumItem{ Name = "暗处类型", Value = 2},
                new EnumItem{ Name = "明暗细节", Value = 3}
            },DefaultValue = 3},
            new InputProperty { Code = "MinThickness", Name = "最小瑕疵粗细" , ValueType = PropertyValueType.Int32, Description = "最小瑕疵粗细", DefaultValue = 0, MinValue = 0, MaxValue = 10 },
            new InputProperty { Code = "MaxThickness", Name = "最大瑕疵粗细", ValueType = PropertyValueType.Int32, Description = "最大瑕疵粗细",DefaultValue = 300,MinValue = 1,MaxValue = int.MaxValue },
            new InputProperty { Code = "Contrast", Name = "浓淡差", ValueType = PropertyValueType.Int32, Description = "瑕疵与周围背景的浓淡差",DefaultValue = 30, MinValue = 1, MaxValue = 255 },
            new InputProperty { Code = "MinSize",  Name = "最小瑕疵面积", ValueType = PropertyValueType.Int32, Description = "最小瑕疵面积，单个瑕疵检测结果小于此值就忽略不作为瑕疵", DefaultValue = 50,MinValue = 0,  MaxValue = int.MaxValue },
            new InputProperty { Code = "MaxSize", Name = "最大瑕疵面积", ValueType = PropertyValueType.Int32, Description = "最大瑕疵面积，单个瑕疵检测结果大于此值就忽略不作为瑕疵", DefaultValue = 1000000,MinValue = 1,MaxValue = int.MaxValue },
            new InputProperty { Code = "MinDistance", Name = "区域合并最小边界", ValueType = PropertyValueType.Int32, Description = "两个区域边界之间的最小距离小于此值就合并为一个区域", DefaultValue = 0,MinValue = 0,MaxValue = 50 },
            new InputProperty { Code = "IncludeBoundaryArea", Name = "包括边界上的区域", Description = "边界上的区域是否需要统计在内", ValueType = PropertyValueType.Boolean, DefaultValue = true },
            new InputProperty { Code = "AccelerateDegree", Name = "加速等级", Description = "通过缩小图像来实现检测加速，取值范围[0-3]，增大此值会提高速度，但会降低精度", ValueType = PropertyValueType.Int32, DefaultValue = 2, MinValue = 0, MaxValue = 3 },
        };

        /// <summary>
        /// 输出属性集合
        /// </summary>
        static readonly OutputProperty[] outputList = new OutputProperty[]
        {
            new OutputProperty { Code = "Count", Name = "分组数", Description = "分组数", ValueType = PropertyValueType.Int32, IsJudgeCondition = true },
            new OutputProperty { Code = "Size", Name = "瑕疵量", Description = "瑕疵量", ValueType = PropertyValueType.Int32, IsJudgeCondition = true },
            new PhysicalAreaUnitOutputProperty { Code = "BiggestAreaSize", Name = "最大面积", Description = "最大面积", ValueType = PropertyValueType.Result, IsJudgeCondition = true },
            new PhysicalLengthUnitOutputProperty { Code = "BiggestAreaWidth", Name = "最大面积宽度", Description = "最大面积宽度", ValueType = PropertyValueType.Result, IsJudgeCondition = true },
            new PhysicalLengthUnitOutputProperty { Code = "BiggestAreaHeight", Name = "最大面积高度", Description = "最大面积高度", ValueType = PropertyValueType.Result, IsJudgeCondition = true },
            new PhysicalAreaUnitOutputProperty { Code = "SmallestAreaSize", Name = "最小面积", Description = "最小面积", ValueType = PropertyValueType.Result, IsJudgeCondition = true },
            new PhysicalLengthUnitOutputProperty { Code = "SmallestAreaWidth", Name = "最小面积宽度", Description = "最小面积宽度", ValueType = PropertyValueType.Result, IsJudgeCondition = true },
            new PhysicalLengthUnitOutputProperty { Code = "SmallestAreaHeight", Name = "最小面积高度", Description = "最小面积高度", ValueType = PropertyValueType.Result, IsJudgeCondition = true },
        };

        /// <summary>
        /// 执行算法
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // Only the first activated canvas tool supplies the ROI. Its centre, size, angle and
            // top-left drive both the cropping and the later coordinate shifts.
            var roi = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            // ROI必须是实心区域
            Point[] roiPoints = roi.GetRoiPoints(true);
            // These are the ROI's polygon and the masked (NG) polygons, still in full-image
            // coordinates. Lines below shift them into the sub-image frame before getAreas uses
            // them.
            Point[][] ngPoints = CanvasTools.GetNgRoiPoints();

            // All three bitmaps are declared outside the try so the finally block can dispose
            // whichever of them were created, including on the early failure returns.
            Bitmap srcSub = null, mask = null, subImage = null;
            try
            {
                // 使用ROI将图像和区域裁剪为子图
                if (!EVSArithmCaller.EVSArithm.Instance.getSub(Image, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width, (int)roi.Height, roi.Angle, ref srcSub))
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "子图获取失败" };
                }
                // The mask crop is optional; when no DetectionMaskImage is set, mask stays null
                // and is passed as null to detectFlawWithContrast.
                if(DetectionMaskImage != null)
                {
                    if (!EVSArithmCaller.EVSArithm.Instance.getSub(DetectionMaskImage, (int)roi.CenterX, (int)roi.CenterY, (int)roi.Width, (int)roi.Height, roi.Angle, ref mask))
                    {
                        return new OperationResult<Bitmap> { Success = false, Message = "遮罩子图获取失败" };
                    }
                }

                // ScanDirection is read as bit flags. X=1 sets only scanX, Y=2 sets only scanY,
                // and XY=3 sets both, since 3 & 1 == 1 and 3 & 2 == 2.
                bool scanX = (InputProperties["ScanDirection"].Value.ParseInt() & 1) == 1;
                bool scanY = (InputProperties["ScanDirection"].Value.ParseInt() & 2) == 2;
                // DetectionType uses the same bit scheme: 1 enables bright detection, 2 enables
                // dark detection, and 3 enables both.
                bool detectBright = (InputProperties["DetectionType"].Value.ParseInt() & 1) == 1;
                bool detectDark = (InputProperties["DetectionType"].Value.ParseInt() & 2) == 2;
                // The 8-bit indexed target is sized like the cropped source and handed by ref to
                // the threshold call. The null check after that call covers the call leaving it
                // null.
                subImage = new Bitmap(srcSub.Width, srcSub.Height, PixelFormat.Format8bppIndexed);
                int maxThickness = InputProperties["MaxThickness"].Value.ParseInt();
                int contrast = InputProperties["Contrast"].Value.ParseInt();
                int minThickness = InputProperties["MinThickness"].Value.ParseInt();
                // The acceleration level comes from GetAccelerateDegree, not straight from the
                // property list, so a newer key can override the declared one.
                int accelerateDegree = GetAccelerateDegree();
                //阈值处理
                if (!EVSArithmCaller.EVSArithm.Instance.detectFlawWithContrast(srcSub, ref subImage, maxThickness, contrast, minThickness, detectBright, detectDark, scanX, scanY, accelerateDegree, mask) || subImage == null)
                {
                    return new OperationResult { Success = false, Message = EVSArithmCaller.EVSArithm.LastError };
                }
                // Only in edit mode, and only when a mask crop exists, is the thresholded
                // sub-image pasted back into Image so the editor shows the extracted flaws.
                if (editMode && mask != null)
                {
                    // 编辑模式显示阈值子图，即编辑画面中显示的瑕疵提取的样子
                    Bitmap source = Image;
                    // SetSubBitmap takes the image by ref, so the possibly updated bitmap is read
                    // back from source and assigned to Image on the next line.
                    ImageUtility.SetSubBitmap(ref source, subImage, (int)(roi.CenterX - srcSub.Width / 2), (int)(roi.CenterY - roi.Height / 2f));
                    Image = source;
                }

                // 将ROI区域点和瑕疵数据区域点的坐标统一到图像坐标系，以方便后续绘制结果    
                int cx = (int)roi.TopLeft.X;
                int cy = (int)roi.TopLeft.Y;
                // Subtracting the ROI top-left moves the ROI polygon into the sub-image frame. For
                // example, with TopLeft (100, 50), point (130, 70) becomes (30, 20).
                roiPoints = roiPoints.Select(x => new Point(x.X - cx, x.Y - cy)).ToArray();
                for (int i = 0; i < ngPoints.Length; i++)
                {
                    // Each NG polygon is shifted by the same offset and replaced in place within
                    // the ngPoints array.
                    ngPoints[i] = ngPoints[i].Select(x => new Point(x.X - cx, x.Y - cy)).ToArray();
                }
                // 面积过滤控制量
                int minSize = InputProperties["MinSize"].Value.ParseInt();
                int maxSize = InputProperties["MaxSize"].Value.ParseInt();
                // 斑点合并边界系数
                int minDistance = InputProperties["MinDistance"].Value.ParseInt();
                // When this is true, the inverted value false is passed to getAreas. Areas
                // touching the border are then kept in the statistics.
                bool includeAreaContactsWithBorder = InputProperties["IncludeBoundaryArea"].Value.ParseBool();
                EVSArithmCaller.EVSArithm.AreaInfo[] areaInfos = new EVSArithmCaller.EVSArithm.AreaInfo[0];
                // getAreas receives the sub-image, the size limits, the merge distance and the
                // shifted polygons, and fills areaInfos. On failure, the library's LastError
                // becomes the result message.
                if (!EVSArithmCaller.EVSArithm.Instance.getAreas(subImage, contrast, true, minSize, maxSize, minDistance, out areaInfos, !includeAreaContactsWithBorder, roiPoints, ngPoints))
                {
                    return new OperationResult { Success = false, Message = EVSArithmCaller.EVSArithm.LastError };
                }
                // 瑕疵处理结果展示
                if (areaInfos.Length > 0)
                {
                    // 按面积大小排序
                    areaInfos = areaInfos.OrderByDescending(x => x.size).ToArray();
                    // 总块数
                    OutputProperties["Count"].Value = areaInfos.Length;
                    // 总面积
                    OutputProperties["Size"].Value = areaInfos.Sum(a => a.size);
                    // 最大斑点信息
                    OutputProperties["BiggestAreaSize"].Value = areaInfos[0].size;
                    // After the descending sort, index 0 holds the largest area. Its bounding
                    // width and height are reported with it.
                    OutputProperties["BiggestAreaWidth"].Value = areaInfos[0].w;
                    OutputProperties["BiggestAreaHeight"].Value = areaInfos[0].h;
                    // 最小斑点信息
                    OutputProperties["SmallestAreaSize"].Value = areaInfos[areaInfos.Length - 1].size;
                    // The last element is the smallest area. With a single area, the biggest and
                    // smallest outputs come from the same element.
                    OutputProperties["SmallestAreaWidth"].Value = areaInfos[areaInfos.Length - 1].w;
                    OutputProperties["SmallestAreaHeight"].Value = areaInfos[areaInfos.Length - 1].h;

                    // Every surviving area is drawn, not only the biggest and smallest ones.
                    foreach (var areaInfo in areaInfos)
                    {
                        // Area x and y are sub-image coordinates, so cx and cy are added back and
                        // half the size is added to get the box centre. For example, cx=100, x=10
                        // and w=20 give a centre X of 120.
                        _outputRoiDatas.Add(new RenderRectangle(cx + areaInfo.x + areaInfo.w / 2, cy + areaInfo.y + areaInfo.h / 2, areaInfo.w, areaInfo.h, 0));
                    }
                }
                else
                {
                    // This branch runs when getAreas returns no areas; no rectangles are added to
                    // _outputRoiDatas.
                    SetNumericOutputsToZero();
                }

                return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
            }
            finally
            {
                // The finally block runs on every return, including the failure results. mask is
                // null here when no DetectionMaskImage was set.
                srcSub?.Dispose();
                mask?.Dispose();
                subImage?.Dispose();
            }
        }

        /// <summary>
        /// 取得加速等级
        /// </summary>
        public int GetAccelerateDegree()
        {
            // The declared input list only contains this older key.
            string key = "AccelerateDegree";//废弃老key
            string acceleratKeyNew = "AccelerateRatio";//启用新key
            // If neither key is present, the level stays 0.
            int accelerateDegree = 0;
            if (InputProperties.ContainsKey(key))
            {
                accelerateDegree = InputProperties[key].Value.ParseInt();
            }

            if (InputProperties.ContainsKey(acceleratKeyNew))
            {
                // This check comes second, so when both keys exist the new key's value wins. For
                // example, AccelerateDegree=2 and AccelerateRatio=1 return 1.
                accelerateDegree = InputProperties[acceleratKeyNew].Value.ParseInt();
            }

            return accelerateDegree;
        }

        /// <summary>
        /// 模板工具集信息
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();
        /// <summary>
        /// 是否可以选择ROI形状 
        /// </summary>
        public override bool CanChangeRoi { get; } = true;

        /// <summary>
        /// 是否支持设置屏蔽区域
        /// </summary>
        public override bool SupportMaskRoi { get; } = true;

        /// <summary>
        /// 是否支持设置检测区域
        /// </summary>
        public override bool SupportMaskImage { get; } = true;
    }
}
