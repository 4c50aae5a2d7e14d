/*
 * Fits a datum plane to nine rectangular regions of a 3D height image and reports the spread of
 * those regions around it. DoRun takes the resolutions and calculation type from InputProperties,
 * gathers the bounding boxes of the nine canvas ROIs, and gets one mean or median value per box
 * from the arithmetic caller. Each box centre and its value become an (x, y, z) point in mm, the
 * points are fitted to a plane stored in DatumPlane, and the signed offset of each point from that
 * plane yields the flatness, highest and lowest outputs. The codes DoRun reads and writes must
 * match the static input and output lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;


namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    /// <summary>
    ///  取9个点位的均值，得到9个点，计算这9个点
    /// </summary>
    [JsonSerializeFlag("e8ba65c8-6fd0-4c0d-8fb9-1812051fcb13")]
    [AlgorithmTool(category: "Measurement3d", code: "Roi9BasedDatumPlane",
        name: "基准平面-9点法", description: "根据九个区域的平均值得到九个点，通过这九个点计算一个平面", sortOrder: 999, defaultSaveImage: true)]
    public class Roi9BasedDatumPlane : AbstractDatumPlaneAlgorithmTool
    {
        #region IAlgorithmTool 接口实现

        //4个输入属性
        private static readonly InputProperty[] InputList = new[]
            {
                new InputProperty[] { },
            }
            .SelectMany(array => array)
            .Union(new InputProperty[]
            {
                new InputProperty()
                {
                    // Parsed with ParseInt in DoRun and passed to getApproximateValue; by the enum
                    // items 0 selects each region's mean and 1 its median, with the median as
                    // default.
                    Code = "CalculationType",
                    Name = "计算类型",
                    Description = "使用区域内所有点的均值还是中值作为参与计算的值",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new EnumItem[]
                        { new EnumItem() {Name = "均值", Value = 0}, new EnumItem() {Name = "中值", Value = 1} },
                    DefaultValue = 1
                },
                new InputProperty()
                {
                    Code = "ResolutionX",
                    Name = "X轴像素分辨率（mm）",
                    Description = "X轴像素分辨率，单位mm",
                    ValueType = PropertyValueType.Float,
                    DefaultValue = 0.001d,
                    MinValue = 0,
                    MaxValue = 100
                },
                new InputProperty()
                {
                    Code = "ResolutionY",
                    Name = "Y轴像素分辨率（mm）",
                    Description = "Y轴像素分辨率，单位mm",
                    ValueType = PropertyValueType.Float,
                    DefaultValue = 0.001d,
                    MinValue = 0,
                    MaxValue = 100
                },
                new InputProperty()
                {
                    Code = "ResolutionZ",
                    Name = "Z轴像素分辨率（mm）",
                    Description = "Z轴像素分辨率，单位mm",
                    ValueType = PropertyValueType.Float,
                    DefaultValue = 0.001d,
                    MinValue = 0,
                    MaxValue = 100
                }
            })
            .ToArray();

        //7个输出属性
        private static readonly OutputProperty[] OutputList = new[]
        {
            new OutputProperty()
            {
                // Output values are assigned in DoRun by these codes, so any rename here must be
                // mirrored there.
                Code = "DatumPlan_A",
                Name = "基准平面参数A",
                Description = "基准平面参数A",
                ValueType = PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code = "DatumPlan_B",
                Name = "基准平面参数B",
                Description = "基准平面参数B",
                ValueType = PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code = "DatumPlan_C",
                Name = "基准平面参数C",
                Description = "基准平面参数C",
                ValueType = PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code = "DatumPlan_D",
                Name = "基准平面参数D",
                Description = "基准平面参数D",
                ValueType = PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code = "Flatness",
                Name = "平面度",
                Description = "平面度",
                ValueType = PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code = "MaxHeight",
                Name = "平面距离最高值",
                Description = "用于计算平面的各点中最高的点跟平面的距离",
                ValueType = PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code = "MinHeight",
                Name = "平面距离最低值",
                Description = "用于计算平面的各点中最低的点跟平面的距离",
                ValueType = PropertyValueType.Float
            },
        };

        public override InputProperty[] GetInputProperties() => InputList;

        public override OutputProperty[] GetOutputProperties() => OutputList;

        #endregion

        /// <summary>
        /// Nine SetRectRoi tools are created per instance, each with a new GUID string as id; DoRun
        /// walks CanvasTools[0] through CanvasTools[8] and uses only those whose AutoRoiData is a
        /// SetRectRoi.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 9)
            .Select(i => new CanvasToolInfo(new SetRectRoi { DisplayName = "区域" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect }).ToList();

        public override bool CanChangeRoi => false;
        
        public override bool SupportMaskRoi => false;

        protected override OperationResult DoRun(bool editMode = false)
        {
            //校验数据
            if (Image3D == null) return new OperationResult() {Success = false, Message = "缺少3D数据"};
             
            // Read again on each run and stored on the tool; X and Y turn pixel centres into mm, Z
            // turns the raw region values into mm.
            ResolutionX = InputProperties["ResolutionX"].Value.ParseFloat();
            ResolutionY = InputProperties["ResolutionY"].Value.ParseFloat();
            ResolutionZ = InputProperties["ResolutionZ"].Value.ParseFloat();

            var list = new List<Rectangle>();
            int count = 9;
            // 获取区域均值
            for (int i = 0; i < count; i++)
            {
                // A region whose data is not a SetRectRoi is left out, so list keeps the rounded
                // bounding boxes in canvas order and means[i] later lines up with list[i].
                if (CanvasTools[i].AutoRoiData is SetRectRoi setRectRoi)
                    list.Add(Rectangle.Round(setRectRoi.BoundingBox));
            }
        
            int calculationType = InputProperties["CalculationType"].Value.ParseInt();
            // Produces in means one value per rectangle of list, mean or median as calculationType
            // selects.
            EVSArithmCaller.EVSArithm.Instance.getApproximateValue(Image3D.Z3DImage, list.ToArray(), out var means, out var stds,out var levels, 0, calculationType);
            var ls = new List<double>();
            //转换为XYZ，单位mm
            for (int i = 0; i < means.Length; i++)
            {
                var rect = list[i];
                // Centre in double pixels: Top 40 and Height 15 give py = 40 + 7.5 = 47.5, and
                // with ResolutionY 0.002 the stored Y is 0.095 mm.
                var px = rect.Left + rect.Width / 2d;//X
                var py = rect.Top + rect.Height / 2d;//Y
                ls.Add(px * ResolutionX);
                ls.Add(py * ResolutionY);
                ls.Add(means[i] * ResolutionZ); //转换为z值，计算时，再转换为为白灰度值
            }
            // points holds x, y, z triples back to back, so nine regions give 27 values and
            // points.Length / 3 hands the count 9 to the fit.
            var points = ls.ToArray();
            // 通过最小二乘法计算平面
            ShapeUtility.GetApproximatePlane(points.Length / 3, points, out double a, out double b, out double c, out double d);
            // The double coefficients are cast to float for DatumPlane, and the offsets below are
            // measured against this float plane; the calculation type is saved on the tool with
            // it.
            DatumPlane = new DatumPlane() {A = (float) a, B = (float) b , C = (float)c, D = (float)d};
            CalculationType = calculationType;
            var maxHeights = new List<float>();
            for (int i = 0; i < means.Length; i++)
            {
                var rect = list[i];
                var px = rect.Left + rect.Width / 2f;
                var py = rect.Top + rect.Height / 2f;
                // Centre in float pixels, scaled to mm like the points of the fit.
                var planeZ = Image3DHelper.GetHeight(DatumPlane, px * ResolutionX, py * ResolutionY); //考虑像素的mm与白灰度换算的缩放情况
                // Offset in mm of the region's value from the plane's height at its centre;
                // positive means the measured z is above the plane's z, negative below.
                var zx = (float) (means[i] * ResolutionZ - planeZ);
                maxHeights.Add(zx);
            }

            var max = maxHeights.Max();
            var min = maxHeights.Min();
            OutputProperties["DatumPlan_A"].Value = DatumPlane.A;
            OutputProperties["DatumPlan_B"].Value = DatumPlane.B;
            OutputProperties["DatumPlan_C"].Value = DatumPlane.C;
            OutputProperties["DatumPlan_D"].Value = DatumPlane.D;
            // Flatness is highest minus lowest offset: offsets 0.03, -0.02 and 0.01 give max 0.03,
            // min -0.02 and flatness 0.05.
            OutputProperties["Flatness"].Value = max - min;
            OutputProperties["MaxHeight"].Value = max;
            OutputProperties["MinHeight"].Value = min;
            
            // Only when running in edit mode, GetOutputRoiData is called on all nine ROIs once the
            // outputs are set.
            if (editMode)
            {
                for (int i = 0; i < count; i++)
                {
                    var roiData = CanvasTools[i].AutoRoiData;
                    roiData.GetOutputRoiData();
                }
            }
            
            return new OperationResult() {Success = true};
        }
    }
}
