/*
 * Finds stain or flaw regions inside the active ROI of the tool's image and reports how many there
 * are, their total size, and the size and extent of the largest and smallest ones. DoRun cuts a
 * rotated sub-image and a matching mask sub-image out of the full image, runs contrast-based flaw
 * detection on them, then extracts areas filtered by minimum and maximum size and merged by
 * distance. Areas are sorted by size to fill the outputs. Each area's center is rotated back by
 * the ROI angle into an axis-aligned rectangle added to _outputRoiDatas. The input and output
 * tables are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using EVSArithmCaller;

using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    [JsonSerializeFlag("ab73124b-ad94-400d-a3a4-ec99b533d539")]
    [AlgorithmToolAttribute("StainFlaw", "EachStain", "细节侦测", "将检测范围内存在一定程度浓淡差的位置识别为瑕疵/污点。如瑕疵本身的尺寸大于检测方向上ROI尺寸的1/3，则在该方向检测效果较差。区域经过最大最小面积过滤之后再进行合并", 999, true)]
    public class EachStain : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// DoRun reads input values using these same Code strings, so renaming a Code here means
        /// changing the matching lookup in DoRun as well.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
        {
            new InputProperty
            {
                Code = "ScanDirection",
                Name = "检测方向",
                Description = "检测方向",
                ValueType = PropertyValueType.Enum,
                EnumItems = new[]
                {
                    new EnumItem
                    {
                        // The values act as bit flags: DoRun tests bit 1 for X and bit 2 for Y, so
                        // XY (3) turns both on.
                        Name = "X", Value = 1
                    },
                    new EnumItem
                    {
                        Name = "Y", Value = 2
                    },
                     new EnumItem
                    {
                        Name = "XY", Value = 3
                    }
                },
                DefaultValue = 3
            },
              new InputProperty
            {
                Code = "DetectionType",
                Name = "检测类型",
                Description = "检测类型",
                ValueType = PropertyValueType.Enum,
                EnumItems = new[]
                {
                    new EnumItem
                    {
                        // The values are tested as bits as well: 1 enables bright detection, 2
                        // enables dark detection, and 3 enables both.
                        Name = "明处细节", Value = 1
                    },
                    new EnumItem
                    {
                        Name = "暗处类型", Value = 2
                    },
                     new EnumItem
                    {
                        Name = "明暗细节", Value = 3
                    }
                },
                DefaultValue = 3
            },
              new InputProperty() {Code="MinThickness",Name = "最小瑕疵粗细", Description = "最小瑕疵粗细", ValueType = PropertyValueType.Integer, DefaultValue=0, MinValue=0,MaxValue=20 },

                          new InputProperty() {Code="MaxThickness",Name = "最大瑕疵粗细", Description = "最大瑕疵粗细", ValueType = PropertyValueType.Integer, DefaultValue=50, MinValue=1, MaxValue=int.MaxValue },

                                      new InputProperty() {Code="Contrast",Name = "浓淡差", Description = "瑕疵与周围背景的浓淡差", ValueType = PropertyValueType.Integer, DefaultValue=30, MinValue=1, MaxValue=255},

                           new InputProperty() {Code="MinSize",Name = "最小瑕疵面积", Description = "最小瑕疵面积，单个瑕疵检测结果小于此值就忽略不作为瑕疵", ValueType = PropertyValueType.Integer, DefaultValue=50, MinValue=0, MaxValue=int.MaxValue },
                        new InputProperty() {Code="MaxSize",Name = "最大瑕疵面积", Description = "最大瑕疵面积，单个瑕疵检测结果大于此值就忽略不作为瑕疵", ValueType = PropertyValueType.Integer, DefaultValue=1000000, MinValue=1, MaxValue=int.MaxValue },
                                          new InputProperty() {Code="MinDistance",Name = "区域合并最小边界",ValueType=PropertyValueType.Integer, Description = "两个区域边界之间的最小距离小于此值就合并为一个区域", DefaultValue=0, MinValue=0,MaxValue=50 },

                      new InputProperty(){Code="IncludeBoundaryArea",Name = "包括边界上的区域",Description = "边界上的区域是否需要统计在内", ValueType = PropertyValueType.Bool, DefaultValue=true },
                      new InputProperty(){Code="AccelerateDegree",Name = "加速等级", Description="通过缩小图像来实现检测加速，取值范围[0-3]，增大此值会提高速度，但会降低精度", ValueType = PropertyValueType.Integer, DefaultValue=2, MinValue=0,MaxValue=3 },

        };


        /// <summary>
        /// DoRun writes the raw area values from getAreas into these outputs, including the ones
        /// typed as physical length or area.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty
            {
                Code = "Count",
                Name = "分组数",
                Description = "分组数",
                ValueType = PropertyValueType.Integer,
                IsJudgeCondition=true
            },
              new OutputProperty
              {
                  Code="Size",
                  Name="瑕疵量",
                  Description="瑕疵量",
                ValueType=PropertyValueType.Integer,
                IsJudgeCondition=true
              },

              new PhysicalAreaUnitOutputProperty
            {
                Code = "BiggestAreaSize",
                Name = "最大面积",
                Description = "最大面积",
                ValueType = PropertyValueType.PhysicalLength,
                IsJudgeCondition=true
            },
              new PhysicalLengthUnitOutputProperty
              {
                  Code="BiggestAreaWidth",
                  Name="最大面积宽度",
                  Description="最大面积宽度",
                ValueType=PropertyValueType.PhysicalLength,
                  IsJudgeCondition = true
              },
              new PhysicalLengthUnitOutputProperty
              {
                  Code="BiggestAreaHeight",
                  Name="最大面积高度",
                  Description="最大面积高度",
                ValueType=PropertyValueType.PhysicalLength,
                  IsJudgeCondition = true
              },
              new PhysicalAreaUnitOutputProperty
            {
                Code = "SmallestAreaSize",
                Name = "最小面积",
                Description = "最小面积",
                ValueType = PropertyValueType.PhysicalLength,
                IsJudgeCondition=true
            },
              new PhysicalLengthUnitOutputProperty
              {
                  Code="SmallestAreaWidth",
                  Name="最小面积宽度",
                  Description="最小面积宽度",
                ValueType=PropertyValueType.PhysicalLength,
                      IsJudgeCondition = true
              },
              new PhysicalLengthUnitOutputProperty
              {
                  Code="SmallestAreaHeight",
                  Name="最小面积高度",
                  Description="最小面积高度",
                ValueType=PropertyValueType.PhysicalLength,
                      IsJudgeCondition = true
              }
        };

        public override InputProperty[] GetInputProperties()
        {
            // Returns the shared static array, so any change to its elements affects every
            // instance of the tool.
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }



        /// <summary>
        /// Each failure point returns an unsuccessful result with a message and no outputs set. In
        /// editMode the detection image is also pasted back into Image.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            //获取ROI区域
            var roiData = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            // These points describe the ROI polygon and are passed with the NG ROI points to
            // createMask to build the full-size mask.
            var roiPoints = roiData.GetRoiPoints(true);
            var ngRoiPoints = this.CanvasTools.GetNgRoiPoints();
            // The bitmaps are declared outside the try so the finally block can dispose whichever
            // of them were created, including on the early returns.
            Bitmap subImage = null;
            Bitmap mask = null;
            Bitmap subMask = null;
            Bitmap resultSubImage = null;
            try
            {
                // Crops a rotated rectangle, given by its center, size and angle, into subImage
                // through the ref argument. The center and size are truncated to int before the
                // crop.
                if (!EVSArithm.Instance.getSub(Image, (int)roiData.CenterX, (int)roiData.CenterY, (int)roiData.Width, (int)roiData.Height, roiData.Angle, ref subImage))
                {
                    return new OperationResult<Bitmap>()
                    {
                        Success = false,
                        Message = "子图获取失败"
                    };
                }
                // The mask has the full image's size so the same getSub call cuts it. That keeps
                // subMask aligned pixel for pixel with subImage.
                mask = new Bitmap(Image.Width, Image.Height, PixelFormat.Format8bppIndexed);
                EVSArithm.Instance.createMask(mask, roiPoints, ngRoiPoints);
                //切除遮罩子图
                if (!EVSArithm.Instance.getSub(mask, (int)roiData.CenterX, (int)roiData.CenterY, (int)roiData.Width, (int)roiData.Height, roiData.Angle, ref subMask))
                {
                    return new OperationResult<Bitmap>()
                    {
                        Success = false,
                        Message = "遮罩子图获取失败"
                    };
                }
                // Example: ScanDirection 2 gives 2&1=0, so direX is false, and 2&2=2, so direY is
                // true.
                var direX = ((InputProperties["ScanDirection"].Value).ParseInt() & 1) == 1;
                var direY = ((InputProperties["ScanDirection"].Value).ParseInt() & 2) == 2;


                // Same bit test as above: DetectionType 1 turns on bright only, 2 turns on dark
                // only, and 3 turns on both.
                var typeDetectionBright = ((InputProperties["DetectionType"].Value).ParseInt() & 1) == 1;
                var typeDetectionDark = ((InputProperties["DetectionType"].Value).ParseInt() & 2) == 2;

                var minThickness = InputProperties["MinThickness"].Value.ParseInt();
                var maxThickness = InputProperties["MaxThickness"].Value.ParseInt();
                var contrast = InputProperties["Contrast"].Value.ParseInt();
                // Reads from either of two possible keys; see GetAccelerateDegree.
                var accelerateDegree = GetAccelerateDegree();


                // The argument order differs from the property table: maxThickness comes before
                // contrast, and minThickness after it. The detection result comes back through
                // resultSubImage.
                if (!EVSArithm.Instance.detectFlawWithContrast(subImage, ref resultSubImage, maxThickness, contrast, minThickness, typeDetectionBright, typeDetectionDark, direX, direY, accelerateDegree, subMask))
                {
                    return new SysaLix.EVSCore.Common.OperationResult()
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }
                // The call can report success and still leave resultSubImage null. That case is
                // treated as a failure, since every later step reads this bitmap.
                if (resultSubImage == null)
                {
                    return new SysaLix.EVSCore.Common.OperationResult()
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }

                var roiCenterX = (int)roiData.CenterX;
                var roiCenterY = (int)roiData.CenterY;

                if (editMode && subMask != null)
                {
                    // Image goes through a local because a property cannot be passed by ref.
                    // Assigning back afterwards stores whatever setSub produced.
                    var dest = Image;
                    EVSArithm.Instance.setSub(ref dest, resultSubImage, roiCenterX, roiCenterY, roiData.Angle);
                    Image = dest;
                }
                // The ROI's top-left corner in full-image coordinates is added to each area
                // position below.
                var x = (int)roiData.TopLeft.X;
                var y = (int)roiData.TopLeft.Y;
                var minSize = InputProperties["MinSize"].Value.ParseInt();
                var maxSize = InputProperties["MaxSize"].Value.ParseInt();
                var minDistance = InputProperties["MinDistance"].Value.ParseInt();
                var includeBoundaryArea = InputProperties["IncludeBoundaryArea"].Value.ParseBool();
                // Overwritten by the out parameter of getAreas. The initial empty array only
                // matters if that call fails.
                EVSArithm.AreaInfo[] areaInfos = new EVSArithm.AreaInfo[0];


                // The final argument is the negation of IncludeBoundaryArea. Contrast is passed
                // again here along with the size limits and merge distance.
                if (!EVSArithm.Instance.getAreas(resultSubImage, contrast, true, minSize, maxSize, minDistance, out areaInfos, !includeBoundaryArea))
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }
                // An empty result is still a success, with Count, Size and the extreme-size outputs
                // set to 0.
                if (areaInfos.Length == 0)
                {
                    // Returning here means the indexing into areaInfos below never runs on an
                    // empty array.
                    SetNumericOutputsToZero();
                    return new SysaLix.EVSCore.Common.OperationResult()
                    {
                        Success = true,
                        Code = "0",
                        Message = "SUCCESS"
                    };
                }

                // Puts the largest area at index 0 and the smallest at the end. OrderByDescending
                // is stable, so equal sizes keep the order getAreas produced. Example: sizes 30,
                // 120 and 75 become 120, 75, 30, giving Biggest 120, Smallest 30 and Size 225.
                areaInfos = areaInfos.OrderByDescending(a => a.size).ToArray();

                OutputProperties["Count"].Value = areaInfos.Length;
                OutputProperties["Size"].Value = areaInfos.Sum(a => a.size);
                OutputProperties["BiggestAreaSize"].Value = areaInfos[0].size;
                OutputProperties["BiggestAreaWidth"].Value = areaInfos[0].w;
                OutputProperties["BiggestAreaHeight"].Value = areaInfos[0].h;
                // With a single area, the smallest and biggest outputs come from the same element.
                OutputProperties["SmallestAreaSize"].Value = areaInfos[areaInfos.Length - 1].size;
                OutputProperties["SmallestAreaWidth"].Value = areaInfos[areaInfos.Length - 1].w;
                OutputProperties["SmallestAreaHeight"].Value = areaInfos[areaInfos.Length - 1].h;

                foreach (var areaInfo in areaInfos)
                {
                    // Area positions are relative to the sub-image, so they are shifted to be
                    // relative to its center and rotated by the ROI angle. Example with angle 0 on
                    // a 200x100 result: an area at (150,50) gives v2D (50,0) and maps back to
                    // (150,50).
                    Vector2D v2D = new Vector2D((double)(areaInfo.x - resultSubImage.Width / 2), (double)(areaInfo.y - resultSubImage.Height / 2));
                    v2D = VectorUtility.RotateVector(v2D, roiData.Angle);
                    var outputCenterX = resultSubImage.Width / 2 + (float)v2D.X;
                    var outputCenterY = resultSubImage.Height / 2 + (float)v2D.Y;

                    // The position is the ROI top-left plus the rotated point plus half the area's
                    // width and height. The last argument is 0, so the rectangle stays
                    // axis-aligned whatever the ROI angle.
                    var rect = new RenderRectangle
                    (
                        x + outputCenterX + areaInfo.w / 2,
                        y + outputCenterY + areaInfo.h / 2,
                       areaInfo.w, areaInfo.h, 0
                    );
                    // Rectangles are appended in the sorted order, largest area first.
                    _outputRoiDatas.Add(rect);
                }

                return new OperationResult()
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS"
                };
            }
            finally
            {
                // Runs on success, on every early return and on exceptions. Only the bitmaps
                // created in this method are disposed.
                subImage?.Dispose();
                mask?.Dispose();
                subMask?.Dispose();
                resultSubImage?.Dispose();
            }
        }

        /// <summary>
        /// Returns the AccelerateRatio value when that key exists, otherwise the AccelerateDegree
        /// value, and 0 when neither key is present. Both keys are checked in turn, so the later
        /// one overrides the earlier one when both exist.
        /// </summary>
        public int GetAccelerateDegree()
        {
            string key_oldversion = "AccelerateDegree";
            string key_newversion = "AccelerateRatio";
            var t= 0;
            if (InputProperties.ContainsKey(key_oldversion))
            {
                t = (InputProperties[key_oldversion].Value).ParseInt();
            }

            if (InputProperties.ContainsKey(key_newversion))
            {
                t = (InputProperties[key_newversion].Value).ParseInt();
            }

            return t;
        }

        /// <summary>
        /// DoRun takes its ROI from the first entry in this list whose IsActived is true.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        public override bool CanChangeRoi { get; } = true;

        /// <summary>
        /// Enabled because DoRun passes the NG ROI points into createMask together with the ROI
        /// polygon.
        /// </summary>
        public override bool SupportMaskRoi { get; } = true;

        public override bool SupportMaskImage { get; } = true;

    }
}
