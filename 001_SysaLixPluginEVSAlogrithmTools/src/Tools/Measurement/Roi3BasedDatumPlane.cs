/*
 * Builds a datum plane from three rectangular regions of a 3D image. Each region yields one height
 * from getApproximateValue, and its integer pixel centre, scaled by the X/Y/Z resolutions, becomes
 * a 3D point. The three points are passed to ShapeUtility.GetApproximatePlane, and the resulting
 * A, B, C and D are stored in DatumPlane. The resolutions and CalculationType are stored too;
 * HeightOnDatumPlane reads members of these same names from its DatumPlaneAlgorithmTool. DoRun
 * also reports each point's distance to the plane, the maximum, the minimum and their spread as
 * flatness.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.Geometry;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("814ca96e-8537-4e36-998f-74d00b0025fe")]
    [AlgorithmTool("Measurement3d", "Roi3BasedDatumPlane", "基准平面-3点法", "根据三个区域的平均值得到三个点，通过这三个点计算一个平面", 999, true)]
    public class Roi3BasedDatumPlane : AbstractDatumPlaneAlgorithmTool
    {
        private static readonly InputProperty[] InputList = new InputProperty[]
        {
        }
            .Union(
                new InputProperty[]
                {
                    new InputProperty()
                    {
                        // The chosen value is passed to getApproximateValue and also stored in
                        // CalculationType after the plane is built.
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
                        Code="ResolutionX",
                        Name="X轴像素分辨率（mm）",
                        Description="X轴像素分辨率，单位mm",
                        ValueType=PropertyValueType.Float,
                        DefaultValue=0.001d,
                        MinValue=0,
                        MaxValue=100,
                    },
                    new InputProperty()
                    {
                        Code="ResolutionY",
                        Name="Y轴像素分辨率（mm）",
                        Description="Y轴像素分辨率，单位mm",
                        ValueType=PropertyValueType.Float,
                        DefaultValue=0.001d,
                        MinValue=0,
                        MaxValue=100,
                    },
                    new InputProperty()
                    {
                        Code="ResolutionZ",
                        Name="Z轴像素分辨率（mm）",
                        Description="Z轴像素分辨率，单位mm",
                        ValueType=PropertyValueType.Float,
                        DefaultValue=0.001d,
                        MinValue=0,
                        MaxValue=100,
                    }
                }
            ).ToArray();

        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty(){ Code = "DatumPlan_A",Name = "基准平面参数A",Description = "基准平面参数A",ValueType = PropertyValueType.Float},
            new OutputProperty(){ Code = "DatumPlan_B",Name = "基准平面参数B",Description = "基准平面参数B",ValueType = PropertyValueType.Float},
            new OutputProperty(){ Code = "DatumPlan_C",Name = "基准平面参数C",Description = "基准平面参数C",ValueType = PropertyValueType.Float},
            new OutputProperty(){ Code = "DatumPlan_D",Name = "基准平面参数D",Description = "基准平面参数D",ValueType = PropertyValueType.Float},
            new OutputProperty(){ Code = "Flatness",Name = "平面度",Description = "平面度",ValueType = PropertyValueType.Float},
            new OutputProperty(){ Code = "MaxHeight",Name = "平面距离最高值",Description = "用于计算平面的各点中最高的点跟平面的距离",ValueType = PropertyValueType.Float},
            new OutputProperty(){ Code = "MinHeight",Name = "平面距离最低值",Description = "用于计算平面的各点中最低的点跟平面的距离",ValueType = PropertyValueType.Float},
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
        /// Exactly three rectangle tools, named 区域1 to 区域3. DoRun indexes 0 to 2, so all three must
        /// be present.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 3)
            .Select(i => new CanvasToolInfo(new SetRectRoi { DisplayName = "区域" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect }).ToList();

        public override bool CanChangeRoi => true;

        public override bool SupportMaskRoi => false;

        protected override OperationResult DoRun(bool editMode = false)
        {
            if (Image3D == null)
            {
                return new OperationResult() { Success = false, Message = "缺少3D数据" };
            }
            // The resolutions are stored on the tool itself, not kept as locals, so they are kept
            // with DatumPlane after the run.
            ResolutionX = InputProperties["ResolutionX"].Value.ParseFloat();
            ResolutionY = InputProperties["ResolutionY"].Value.ParseFloat();
            ResolutionZ = InputProperties["ResolutionZ"].Value.ParseFloat();
            int count = 3;
            List<Rectangle> rois = new List<Rectangle>();
            for (int i = 0; i < count; i++)
            {
                var roi3d = CanvasTools[i].AutoRoiData as SetRectRoi;
                rois.Add(Rectangle.Round(roi3d.BoundingBox));
            }
            var calcuType = InputProperties["CalculationType"].Value.ParseInt();
            // A ratio of 0 is passed. Only the first output array is used as the region heights;
            // d1 and d2 are ignored.
            EVSArithm.Instance.getApproximateValue(Image3D.Z3DImage, rois.ToArray(), out double[] heightArr, out double[] d1, out double[] d2, 0, calcuType);
            List<double> N_CoordQue = new List<double>();
            for (int i = 0; i < heightArr.Length; i++)
            {
                var roi = rois[i];
                // Width / 2 and Height / 2 use integer division before the conversion to double.
                // For example, Left 10 and Width 11 give px = 10 + 5 = 15.
                double px = roi.Left + roi.Width / 2;
                double py = roi.Top + roi.Height / 2;
                N_CoordQue.Add(px * ResolutionX);
                N_CoordQue.Add(py * ResolutionY);
                N_CoordQue.Add(heightArr[i] * ResolutionZ);
            }
            var texts = N_CoordQue.ToArray();
            // Points are laid out flat as x, y, z triplets, so the point count is the length / 3,
            // which is 3 here.
            ShapeUtility.GetApproximatePlane(texts.Length / 3, texts, out double m_param1, out double m_param2, out double m_param3, out double m_param4);
            DatumPlane = new DatumPlane() { A = (float)m_param1, B = (float)m_param2, C = (float)m_param3, D = (float)m_param4 };
            // The mode is stored with the plane so that consumers can aggregate their own regions
            // the same way.
            CalculationType = calcuType;

            var distanceValues = new List<float>();
            for (int i = 0; i < heightArr.Length; i++)
            {
                var roi = rois[i];
                float px = roi.Left + roi.Width / 2;
                float py = roi.Top + roi.Height / 2;
                // The same integer-division centres are used as when building the points. The
                // residual is the point's scaled height minus the plane height at that centre.
                var h1 = Image3DHelper.GetHeight(DatumPlane, px * ResolutionX, py * ResolutionY);
                var disTemp = (float)(heightArr[i] * ResolutionZ - h1);

                distanceValues.Add(disTemp);
            }

            // Example: distances of 0.02, −0.01 and 0.00 give MaxHeight 0.02, MinHeight −0.01 and
            // Flatness 0.03.
            var max = distanceValues.Max();
            var min = distanceValues.Min();
            OutputProperties["DatumPlan_A"].Value = DatumPlane.A;
            OutputProperties["DatumPlan_B"].Value = DatumPlane.B;
            OutputProperties["DatumPlan_C"].Value = DatumPlane.C;
            OutputProperties["DatumPlan_D"].Value = DatumPlane.D;
            OutputProperties["Flatness"].Value = max - min;
            OutputProperties["MaxHeight"].Value = max;
            OutputProperties["MinHeight"].Value = min;
            // Each reported ROI is 2 smaller in width and height than the drawn one. The
            // calculations above used the unshrunk bounding boxes.
            for (int i = 0; i < count; i++)
            {
                var roi = CanvasTools[i].AutoRoiData.GetOutputRoiData();
                roi.Width = roi.Width - 2;
                roi.Height = roi.Height - 2;
                _outputRoiDatas.Add(roi);
            }

            return new OperationResult() { Success = true };
        }
    }
}
