/*
 * Finds the barycenter of areas brighter or darker than a background level by at least the
 * contrast, within the active ROI and outside the NG ROIs. The background level is computed by the
 * native code as the average or the median of the region, or taken from BackVal. The bright/dark
 * choice is a two-bit mask. The center is truncated to ints for output, and both the ROI and the
 * center point are always drawn after a successful call.
 */
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Shape;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    /// <summary>
    /// 暗（明）块状物
    /// </summary>
    [JsonSerializeFlag("90d40924-c167-4fc6-9340-e7ccb7a23bc4")]
    [AlgorithmTool("PositionAngle", "DarkOrBrightCluster", "暗（明）块状物", "检测出比背景暗或者亮的块状物，输出其重心位置。即使在对象物品形状和姿势不稳定的条件下，以及检测范围内亮度变化的条件下，也可以稳定测试", 999, true)]
    public class DarkOrBrightCluster : AbstractAlgorithmCanvasTool
    {
        #region 输入输出参数

        private static readonly InputProperty[] InputList = new InputProperty[]
        {
            new InputProperty()
            {
                // Values 0 and 1 make DoRun compute the background, while 2 leaves the BackVal
                // input in use.
                Code = "BackValType",
                Name = "背景亮度值获取方式",
                ValueType=PropertyValueType.Enum,
                Description = "背景亮度值获取方式",
                EnumItems =new EnumItem[]{
                    new EnumItem(){Name="平均值",Value=0},
                    new EnumItem(){Name="中值",Value=1},
                    new EnumItem(){Name="人为指定",Value=2},
                },
                DefaultValue =0
            },
            new InputProperty
            {
                Code="BackVal",
                Name="背景亮度指定值",
                ValueType=PropertyValueType.Int,
                Description ="背景亮度指定值",
                DefaultValue =128,

            }, new InputProperty()
            {
                Code = "BrightDarkFlag",
                Name = "检测方式",
                ValueType=PropertyValueType.Enum,
                Description = "检测方式",
                EnumItems =new EnumItem[]{
                    new EnumItem(){Name="只检明",Value=1},
                    new EnumItem(){Name="只检暗",Value=2},
                    new EnumItem(){Name="都检测",Value=3},
                },
                DefaultValue =3
            },
            new InputProperty()
            {
                Code = "Contrast",
                Name = "浓淡差",
                Description ="目标与周围的最小浓淡差",
                ValueType=PropertyValueType.Int,
                DefaultValue=20,
                MinValue=0,
                MaxValue=255
            },
        };


        /// <summary>
        /// Both outputs are ints, so the fractional part of the native center is dropped.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty()
            {
                Code = "Center_X",
                Name = "块状物中心点坐标X",
                Description = "检测到的模板中心点在整个图像中的坐标Y",
                ValueType = PropertyValueType.Int,
                IsJudgeCondition=true
            },
            new OutputProperty()
            {
                Code = "Center_Y",
                Name = "块状物中心点坐标Y",
                Description = "检测到的模板中心点在整个图像中的坐标Y",
                ValueType = PropertyValueType.Int,
                IsJudgeCondition=true
            }
        };
        #endregion



        public override InputProperty[] GetInputProperties() => InputList;

        public override OutputProperty[] GetOutputProperties() => OutputList;

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The first active canvas tool supplies the region, so at least one canvas tool must
            // be active.
            var RoiData = this.CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;
            var imageRoi = RoiData.GetRoiPoints(true);
            var ngRois = this.CanvasTools.GetNgRoiPoints();
            var backValType = this.InputProperties["BackValType"].Value.ParseInt();
            // BackVal is read first, so it is the value used whenever BackValType is neither 0 nor
            // 1.
            int backVal = this.InputProperties["BackVal"].Value.ParseInt();
            if (backValType == 0)//平均值 
            {
                // The native call overwrites backVal through its reference parameter, over the
                // same ROI and NG regions used for detection.
                EVSArithmCaller.EVSArithm.Instance.getGrayAverage(this.Image, ref backVal, imageRoi, ngRois);
            }
            else if (backValType == 1)//中值
            {
                EVSArithmCaller.EVSArithm.Instance.getGrayMidVal(this.Image, ref backVal, imageRoi, ngRois);
            }
            var brightDarkFlag = this.InputProperties["BrightDarkFlag"].Value.ParseInt();
            // The input is read as a bitmask: bit 1 selects bright and bit 2 selects dark. The
            // default 3 sets both, since 3 & 1 = 1 and 3 & 2 = 2.
            bool isDetectBright = ((brightDarkFlag & 1) == 1);
            bool isDetectDark = ((brightDarkFlag & 2) == 2);
            var constrast = this.InputProperties["Contrast"].Value.ParseInt();
            PointF center = default(PointF);
            // A false return fails the run and reports the native last error.
            if (!EVSArithmCaller.EVSArithm.Instance.getBarycenterOfBrightOrDarkArea(this.Image, backVal, isDetectBright, isDetectDark, constrast, ref center, imageRoi, ngRois))
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = EVSArithmCaller.EVSArithm.LastError
                };
            }
            // The cast truncates toward zero. For example, 12.7 becomes 12.
            this.OutputProperties["Center_X"].Value = (int)center.X; ;
            this.OutputProperties["Center_Y"].Value = (int)center.Y;
            var renderRoi = RoiData.GetOutputRoiData();
            this.OutputRoiData.Add(renderRoi);
            // Unlike Cluster, the point is drawn whatever its coordinates, using the unrounded
            // float center.
            this.OutputRoiData.Add(new RenderPoint(center));
            return new OperationResult
            {
                Success = true,
                Code = "0",
                Message = "SUCCESS",
            };
        }

        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        /// <summary>
        /// Enabling mask ROIs is what lets GetNgRoiPoints contribute excluded regions.
        /// </summary>
        public override bool SupportMaskRoi { get; } = true;

    }
}
