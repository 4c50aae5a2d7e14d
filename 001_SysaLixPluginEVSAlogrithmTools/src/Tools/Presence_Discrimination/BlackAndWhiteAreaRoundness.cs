/*
 * Binarizes the tool's image, finds the white or black regions inside the active ROI, and reports
 * their count, total area, largest and smallest region sizes and dimensions, and highest and
 * lowest roundness. Input and output property definitions are built once in the static constructor
 * and shared by every instance. DoRun reads the inputs and binarizes the image, either with an
 * automatic threshold or with the user's start/end range. It then asks the arithmetic library for
 * region measurements and writes the outputs, or returns a failed OperationResult when a library
 * call reports failure.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Presence_Discrimination
{
    /// <summary>
    /// 黑白面积圆度检测工具
    /// </summary>
    [JsonSerializeFlag("db98c99e-7c7c-41f8-bdd6-dcb2385a1b51"),
    AlgorithmTool("StainFlaw", "BlackAndWhiteAreaRoundness", "黑白面积圆度", "将图像二值化（黑白化）后，检测【白色】或者【黑色】的圆度，该工具可以判别对象物的面积和形状，以及检测对象物的有无。区域经过最大最小面积过滤之后再进行合并", 999, true)]
    public class BlackAndWhiteAreaRoundness : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once per type in the static constructor and shared by all instances;
        /// GetInputProperties hands out this same array.
        /// </summary>
        private static readonly InputProperty[] InputList;
        /// <summary>
        /// Shared output definitions; DoRun writes values through OutputProperties using these Code
        /// keys, so a renamed Code must be renamed there too.
        /// </summary>
        private static readonly OutputProperty[] OutputList;
        /// <summary>
        /// Fills both static arrays before any instance exists, so the property getters never see
        /// null.
        /// </summary>
        static BlackAndWhiteAreaRoundness()
        {
            // Area and Size both hold the summed region size, Count the number of regions, and the
            // Biggest/Smallest entries describe single regions picked by DoRun's two sorts.
            OutputList = new OutputProperty[]
            {
                new PhysicalAreaUnitOutputProperty(){Code="Area",Name="面积",Description="所有区域的总面积",ValueType=PropertyValueType.PhysicalUnit,IsJudgeCondition=true},
                new OutputProperty(){Code="Count",Name="分组数",Description="分组数"   ,IsJudgeCondition=true          ,ValueType=PropertyValueType.Number},
                new OutputProperty(){Code="Size",Name="瑕疵量",Description="所有区域的总瑕疵量"   ,IsJudgeCondition=true,ValueType=PropertyValueType.Number},
                new OutputProperty(){Code="BiggestAreaRoundness",Name="最大圆度",Description="最大圆度"   ,IsJudgeCondition=true              ,ValueType=PropertyValueType.Number},
                new PhysicalAreaUnitOutputProperty(){Code="BiggestAreaSize",Name="最大面积",Description="最大面积",ValueType=PropertyValueType.PhysicalUnit   ,IsJudgeCondition=true},
                new PhysicalLengthUnitOutputProperty(){Code="BiggestAreaWidth",Name="最大面积宽度",Description="最大面积宽度",ValueType=PropertyValueType.PhysicalUnit   ,IsJudgeCondition=true},
                new PhysicalLengthUnitOutputProperty(){Code="BiggestAreaHeight",Name="最大面积高度",Description="最大面积高度",ValueType=PropertyValueType.PhysicalUnit   ,IsJudgeCondition=true},
                new OutputProperty(){Code="SmallestAreaRoundness",Name="最小圆度",Description="最小圆度"   ,IsJudgeCondition=true          ,ValueType=PropertyValueType.Number},
                new PhysicalAreaUnitOutputProperty(){Code="SmallestAreaSize",Name="最小面积",Description="最小面积",ValueType=PropertyValueType.PhysicalUnit   ,IsJudgeCondition=true},
                new PhysicalLengthUnitOutputProperty(){Code="SmallestAreaWidth",Name="最小面积宽度",Description="最小面积宽度",ValueType=PropertyValueType.PhysicalUnit   ,IsJudgeCondition=true},
                new PhysicalLengthUnitOutputProperty(){Code="SmallestAreaHeight",Name="最小面积高度",Description="最小面积高度",ValueType=PropertyValueType.PhysicalUnit   ,IsJudgeCondition=true},
            };
            // Flattening an empty nested array and taking Union with the literal list yields just
            // the listed inputs; every entry is a new object, so Union drops none of them.
            InputList = new InputProperty[][] { new InputProperty[0] }.SelectMany((it) => it).Union(new InputProperty[]
            {
                    new InputProperty(){    Code="ThresholdType" ,
                        Name="阈值取值方式",
                        Description="阈值取值方式",
                        ValueType= PropertyValueType.Enumeration,
                        EnumItems=new EnumItem[]{
                            new EnumItem(){Name="自动计算",Value=0},
                            new EnumItem(){Name="人为设定",Value=1}
                        },
                        DefaultValue=0 },
                    new InputProperty(){ Code="StartThreshold", Name="起始阈值",Description="像素灰度值大于等于起始阈值的为白色",ValueType= PropertyValueType.Number,DefaultValue=100,MinValue=0,MaxValue=255 },//设置初始阈值
                    new InputProperty(){ Code="EndThreshold", Name="结束阈值",Description="像素灰度值小于等于结束阈值的为白色",ValueType= PropertyValueType.Number,DefaultValue=200  ,MinValue=0,MaxValue=255},//设置结束阈值

                    new InputProperty(){ Code="Inverse", Name="黑白反转",Description="这个值如果为true，则像素灰度值在阈值中间的为黑色，阈值之外的为白色",ValueType= PropertyValueType.Boolean ,DefaultValue=false},//黑白反转

                    new InputProperty(){ Code="DetectType", Name="检查类型",Description="检测白色面积还是黑色面积",ValueType= PropertyValueType.Enumeration  ,
                        EnumItems=new EnumItem[]{
                            new EnumItem(){Name="白色",Value=0},
                            new EnumItem(){Name="黑色",Value=1}
                        },
                        DefaultValue=0},

                    new InputProperty(){ Code="MinSize", Name="最小瑕疵大小" ,ValueType= PropertyValueType.Number   ,Description="最小瑕疵大小",DefaultValue=10},
                    new InputProperty(){ Code="MaxSize", Name="最大瑕疵大小" ,ValueType= PropertyValueType.Number   ,Description="最大瑕疵大小",DefaultValue=1000000},

                    new InputProperty(){ Code="IncludeBoundaryArea", Name="包括边界上的区域" ,Description="边界上的区域是否需要统计在内",ValueType= PropertyValueType.Boolean   ,DefaultValue=true},//包括边界上的区域

                    new InputProperty(){ Code="MinDistance", Name="区域合并最小边界" ,ValueType= PropertyValueType.Number   ,Description="两个区域边界之间的最小距离小于此值就合并为一个区域",DefaultValue=0,MinValue=0,MaxValue=50},
                    new InputProperty(){ Code="SmoothEdge", Name="光滑边界" ,ValueType= PropertyValueType.Number   ,Description="光滑区域边界，值越大，光滑力度越大",DefaultValue=1,MinValue=0,MaxValue=3},
            }).ToArray();
        }

        /// <summary>
        /// Returns the static array itself, so changes a caller makes to its elements are seen by
        /// every instance.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }
        /// <summary>
        /// Returns the shared static output array, as GetInputProperties does for inputs.
        /// </summary>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Control runs binarize, fail-fast check, region extraction, fail-fast check, then output
        /// filling; any exception becomes a failed result with Code "99".
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                // ThresholdType 0 is the "自动计算" enum item; any other value takes the manual
                // Gray2Mono path.
                bool isAutomatic = InputProperties["ThresholdType"].Value.ParseInt() == 0;
                // Both thresholds are parsed on every run but used only by the manual branch
                // below.
                int startThreshold = InputProperties["StartThreshold"].Value.ParseInt();
                int endThreshold = InputProperties["EndThreshold"].Value.ParseInt();

                bool IncludeBoundaryArea = InputProperties["IncludeBoundaryArea"].Value.ParseBool();
                bool isSuccess = true;
                if (isAutomatic)
                {
                    // The automatic branch receives only the image, so StartThreshold,
                    // EndThreshold and Inverse have no effect in this mode.
                    isSuccess = EVSArithmCaller.EVSArithm.Instance.AutoThreshold(Image);
                }
                else
                {
                    // Per the input descriptions, pixels with gray values from startThreshold to
                    // endThreshold inclusive become white, and Inverse swaps that so in-range
                    // pixels become black.
                    bool Inverse = InputProperties["Inverse"].Value.ParseBool();
                    //调用灰度转黑白接口
                    isSuccess = PictureProcessCaller.PictureProcessArithm.Gray2Mono(Image, startThreshold, endThreshold, Inverse);
                }

                // Stops before region extraction, leaving the outputs unwritten for this run; the
                // message is taken from EVSArithm.LastError.
                if (!isSuccess)
                {
                    return new OperationResult { Success = false, Message = EVSArithmCaller.EVSArithm.LastError };
                }
                else
                {
                    //获取自动计算的ROI
                    IRoiData roiData = CanvasTools.FirstOrDefault((x) => x.IsActived)?.AutoRoiData;
                    // The active canvas tool's automatic ROI bounds the search, while the NG ROI
                    // points passed alongside it mark areas to mask out.
                    Point[] roi = roiData.GetRoiPoints();//获取有效区域
                    Point[][] ngRoiPoints = base.CanvasTools.GetNgRoiPoints();//获取屏蔽区域

                    int iMinDistance = InputProperties["MinDistance"].Value.ParseInt();  // 用来设置区域之间边界的距离，如果边界距离小于这个值就认为他们连通了
                    int iSmooth = InputProperties["SmoothEdge"].Value.ParseInt(); // 设置光滑区域边界  0 不光滑   1，2，3 光滑力度依次增大
                    // Starts empty and is filled by the ref call below; DetectType 1 selects black
                    // regions, MinSize/MaxSize filter by area before regions closer than
                    // MinDistance are merged, and SmoothEdge 0 to 3 sets edge smoothing.
                    EVSArithmCaller.EVSArithm.AreaRoundness[] AreaOut = new EVSArithmCaller.EVSArithm.AreaRoundness[0];
                    //调用黑白获取区域接口

                    isSuccess = EVSArithmCaller.EVSArithm.Instance.getAreaRoundness(Image, ref AreaOut, InputProperties["MinSize"].Value.ParseInt(),
                        InputProperties["MaxSize"].Value.ParseInt(), iMinDistance, iSmooth, IncludeBoundaryArea, InputProperties["DetectType"].Value.ParseInt()==1, roi, ngRoiPoints);
                    // A failed extraction ends the run here without writing any output values.
                    if (!isSuccess)
                    {
                        return new OperationResult { Success = false, Message = EVSArithmCaller.EVSArithm.LastError };
                    }
                    // When no region survives filtering, every numeric output is set to 0
                    // and the step still returns success.
                    if (AreaOut.Length > 0)
                    {
                        // Sorting by size descending makes index 0 the largest region and the last
                        // index the smallest; for sizes 30, 120, 50 the order is 120, 50, 30,
                        // giving Area 200, Count 3, BiggestAreaSize 120 and SmallestAreaSize 30.
                        AreaOut = AreaOut.OrderByDescending((x) => x.size).ToArray();
                        OutputProperties["Area"].Value = AreaOut.Sum((a) => a.size);
                        OutputProperties["Count"].Value = AreaOut.Length;
                        OutputProperties["Size"].Value = AreaOut.Sum((a) => a.size);
                        OutputProperties["BiggestAreaSize"].Value = AreaOut[0].size;
                        OutputProperties["BiggestAreaWidth"].Value = AreaOut[0].w;
                        OutputProperties["BiggestAreaHeight"].Value = AreaOut[0].h;
                        OutputProperties["SmallestAreaSize"].Value = AreaOut[AreaOut.Length - 1].size;
                        OutputProperties["SmallestAreaWidth"].Value = AreaOut[AreaOut.Length - 1].w;
                        OutputProperties["SmallestAreaHeight"].Value = AreaOut[AreaOut.Length - 1].h;

                        //按圆度排序
                        AreaOut = AreaOut.OrderByDescending((x) => x.roundness).ToArray();
                        // After the re-sort, index 0 is the roundest region, not necessarily the
                        // largest; with a size-120 region of roundness 0.4 and a size-30 region of
                        // roundness 0.9, BiggestAreaRoundness is 0.9. The size outputs must be
                        // written before this because AreaOut is reassigned.
                        OutputProperties["BiggestAreaRoundness"].Value = AreaOut[0].roundness;
                        OutputProperties["SmallestAreaRoundness"].Value = AreaOut[AreaOut.Length - 1].roundness;
                        RoiExtentions.GetOutputRoiData(roiData);
                        // x and y are the region's top-left corner, so the rectangle is built from
                        // its center; x=10, w=20, y=4, h=8 gives center (20, 8). Rectangles are
                        // added in roundness order.
                        _outputRoiDatas.AddRange(AreaOut.Select((a) => new RenderRectangle(a.x + a.w / 2, a.y + a.h / 2, a.w, a.h)));
                    }
                    else
                    {
                        SetNumericOutputsToZero();
                    }
                }

                // Success with Code "0" is returned both when regions were found and when none
                // survived filtering.
                return new OperationResult { Success = true, Code = "0", Message = "SUCCESS" };
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown by any step above, including input parsing and the
                // library calls, and reports them as Code "99" with the exception message.
                return new OperationResult { Success = false, Code = "99", Message = "Error:" + ex.Message };
            }
        }

        /// <summary>
        /// 设定画布工具，用来获取用户输入的区域信息
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();
        /// <summary>
        /// 设置布尔值为 true 的话，在最终效果上配置工具的画布元素区域
        /// </summary>
        public override bool CanChangeRoi { get; } = true;
        /// <summary>
        /// 是否支持ROI区域外的掩模检测
        /// </summary>
        public override bool SupportMaskRoi { get; } = true;


    }
}
