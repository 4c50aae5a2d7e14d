/*
 * Measures the height step between two rectangular regions of a 3D image, as measurement-region
 * height minus reference-region height, scaled to millimetres. DoRun reads the image's Z data and
 * makes one getApproximateValue call per region, passing a single rectangle each time. From the
 * max, average and min arrays that come back, it picks one per region according to that region's
 * calculation mode. It writes the scaled difference to the DeltaHeight output and appends both
 * input ROIs to _outputRoiDatas. The canvas tool order is fixed: index 0 is the reference region
 * and index 1 the measurement region.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("0ae3c01c-992d-40d6-b90e-0af153be4c62")]
    [AlgorithmTool("Measurement3d", "HeightDifference", "三维点高度差", "计算相邻两个区域平均高度的差值", 999, true)]
    public class HeightDifference : Abstract3DAlgorithmTool
    {
        /// <summary>
        /// Each Code here is the key that DoRun uses to read InputProperties. The Union with an
        /// empty array simply yields the listed items, which ToArray then turns into the array this
        /// tool exposes.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
        {
        }
            .Union(
                new InputProperty[]
                {
                    new InputProperty()
                    {
                        // DoRun multiplies the raw height difference by this value, so the result
                        // is in the same unit the description gives, millimetres.
                        Code="ResolutionZ",
                        Name="Z轴像素分辨率（mm）",
                        Description="Z轴像素分辨率，单位mm",
                        ValueType=PropertyValueType.Float,
                        DefaultValue=0.001d,
                        MinValue=0,
                        MaxValue=100,
                    },
                    new InputProperty()
                    {
                        Code="CalculationType",
                        Name="计算类型",
                        Description="使用区域内所有点的均值还是中值作为参与计算的值",
                        ValueType=PropertyValueType.Enum,
                        EnumItems=new EnumItem[]
                        {
                            new EnumItem(){Name="均值",Value=(int)EnumCalculationType.Avg },
                            new EnumItem(){Name="中值",Value=(int)EnumCalculationType.Mid },
                        },
                        DefaultValue=(int)EnumCalculationType.Mid,
                    },
                    new InputProperty()
                    {
                        Code="CalculationType1",
                        Name="基准面计算方式",
                        Description="基准面高度计算时采用的方式",
                        ValueType=PropertyValueType.Enum,
                        EnumItems=new EnumItem[]
                        {
                            new EnumItem(){Name="最大值",Value=(int)EnumCalculationType.Max },
                            new EnumItem(){Name="均值",Value=(int)EnumCalculationType.Avg },
                            new EnumItem(){Name="最小值",Value=(int)EnumCalculationType.Min },
                        },
                        DefaultValue=(int)EnumCalculationType.Avg,
                    },
                    new InputProperty()
                    {
                        Code="SampleRatio1",
                        Name="基准面采样比例",
                        Description="基准面采样数据占整个数据的比例，0.1表示10%",
                        ValueType=PropertyValueType.Float,
                        DefaultValue=0.1d,
                        MinValue=0,
                        MaxValue=1,
                        VisibilityDependencies=new VisibilityDependency[]
                        {
                            new VisibilityDependency()
                            {
                                // SampleRatio1 is shown only while CalculationType1 is set to Avg.
                                // SampleRatio2 below follows the same rule against
                                // CalculationType2.
                                Code="CalculationType1",
                                Value=(int)EnumCalculationType.Avg,
                                Type=VisibilityType.BeEqual,
                            }
                        }
                    },
                    new InputProperty()
                    {
                        Code="CalculationType2",
                        Name="测量面计算方式",
                        Description="测量面高度计算时采用的方式",
                        ValueType=PropertyValueType.Enum,
                        EnumItems=new EnumItem[]
                        {
                            new EnumItem(){Name="最大值",Value=(int)EnumCalculationType.Max },
                            new EnumItem(){Name="均值",Value=(int)EnumCalculationType.Avg },
                            new EnumItem(){Name="最小值",Value=(int)EnumCalculationType.Min },
                        },
                        DefaultValue=(int)EnumCalculationType.Avg,
                    },
                    new InputProperty()
                    {
                        Code="SampleRatio2",
                        Name="测量面采样比例",
                        Description="采样数据占整个数据的比例，0.1表示10%",
                        ValueType=PropertyValueType.Float,
                        DefaultValue=0.1d,
                        MinValue=0,
                        MaxValue=1,
                        VisibilityDependencies=new VisibilityDependency[]
                        {
                            new VisibilityDependency()
                            {
                                Code="CalculationType2",
                                Value=(int)EnumCalculationType.Avg,
                                Type=VisibilityType.BeEqual,
                            }
                        }
                    },
                }
            ).ToArray();

        /// <summary>
        /// DeltaHeight is the only output, and DoRun sets it on every successful run.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new PhysicalLengthUnitOutputProperty()
            {
                Code = "DeltaHeight",
                Name = "高度差",
                Description = "两个区域高度的差值",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition = true
            },
        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// DoRun reads these by index, so their order must not change: element 0 is the reference
        /// region and element 1 the measurement region. Each instance gets new GUIDs for its two
        /// tools.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "基准区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "测量区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
        };

        public override bool CanChangeRoi => true;

        public override bool SupportMaskRoi => false;

        protected override OperationResult DoRun(bool editMode = false)
        {
            // This is set before the image check, so it already holds when the method returns a
            // failure.
            LengthPerPixel = 1;
            if (Image3D == null)
            {
                return new OperationResult() { Success = false, Message = "缺少3D数据" };
            }
            // CalculationType is passed unchanged to both getApproximateValue calls. The
            // per-region modes read below only decide which returned array is used.
            var m_calcuType = InputProperties["CalculationType"].Value.ParseInt(); //计算方式
            var m_Z = InputProperties["ResolutionZ"].Value.ParseFloat();// 单位像素，单位mm
            List<Rectangle> rois = new List<Rectangle>();
            var sampleCalcuType = InputProperties["CalculationType1"].Value.ParseInt();
            var sampleRatio = InputProperties["SampleRatio1"].Value.ParseFloat();
            // When the reference mode's integer value is 0, the configured ratio is replaced by
            // 1.0 before the call. Otherwise SampleRatio1 is passed as entered.
            if (sampleCalcuType == 0)
            {
                sampleRatio = 1.0f;
            }
            // The same list is cleared before each call so it holds exactly one rectangle. That
            // way element 0 of each returned array belongs to that one region.
            rois.Clear();
            rois.Add(Rectangle.Round(CanvasTools[0].AutoRoiData.BoundingBox));
            EVSArithm.Instance.getApproximateValue(Image3D.Z3DImage, rois.ToArray(), out double[] avgArr, out double[] maxArr, out double[] minArr, sampleRatio, m_calcuType);

            var sampleCalcuType2 = InputProperties["CalculationType2"].Value.ParseInt();
            var sampleRatio2 = InputProperties["SampleRatio2"].Value.ParseFloat();
            if (sampleCalcuType2 == 0)
            {
                sampleRatio2 = 1.0f;
            }
            rois.Clear();
            rois.Add(Rectangle.Round(CanvasTools[1].AutoRoiData.BoundingBox));
            EVSArithm.Instance.getApproximateValue(Image3D.Z3DImage, rois.ToArray(), out double[] avgArr1, out double[] maxArr2, out double[] minArr3, sampleRatio2, m_calcuType);

            // For each region, Max selects the max array, Avg selects the average array, and any
            // other value falls through to the min array.
            var height1 = sampleCalcuType == (int)EnumCalculationType.Max ? maxArr[0] : (sampleCalcuType == (int)EnumCalculationType.Avg ? avgArr[0] : minArr[0]);
            var height2 = (sampleCalcuType2 == (int)EnumCalculationType.Max ? maxArr2[0] : (sampleCalcuType2 == (int)EnumCalculationType.Avg ? avgArr1[0] : minArr3[0]));

            // Example: a measurement height of 1500 and a reference height of 1200 at ResolutionZ
            // 0.001 give (1500 − 1200) × 0.001 = 0.3. The result is positive when the measurement
            // region reads higher than the reference.
            float delatHeight = (float)(height2 - height1) * m_Z;
            OutputProperties["DeltaHeight"].Value = delatHeight;

            // Both input ROIs are appended, reference first and measurement second.
            var roi = CanvasTools[0].AutoRoiData.GetOutputRoiData();
            var roi1 = CanvasTools[1].AutoRoiData.GetOutputRoiData();
            _outputRoiDatas.Add(roi);
            _outputRoiDatas.Add(roi1);

            return new OperationResult() { Success = true };
        }
    }
}
