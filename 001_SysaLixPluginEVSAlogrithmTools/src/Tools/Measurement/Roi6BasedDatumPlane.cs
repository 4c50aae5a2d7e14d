/*
 * Fits a datum plane to six rectangular regions of a 3D height image and reports how far those
 * regions lie from it. DoRun reads the three resolutions and the calculation type from
 * InputProperties, collects the bounding boxes of the six canvas ROIs, asks the arithmetic caller
 * for one representative value per box, and turns each box centre plus that value into an (x, y,
 * z) point in mm. The points go to the plane fit, and the coefficients are stored in DatumPlane.
 * Each point's signed offset from that plane then gives the flatness, maximum and minimum outputs.
 * The input and output codes used in DoRun must match the static property lists.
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
    [JsonSerializeFlag("a21fbc13-16f6-48fb-9b1c-345fbaf1027a")]
    [AlgorithmTool(category: "Measurement3d", code: "Roi6BasedDatumPlane",
        name: "基准平面-6点法", description: "根据六个区域的平均值得到六个点，通过这六个点计算一个平面", sortOrder: 999, defaultSaveImage: true)]
    public class Roi6BasedDatumPlane : AbstractDatumPlaneAlgorithmTool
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
                    // DoRun parses this value with ParseInt and passes it to getApproximateValue,
                    // so by the enum items 0 picks the mean and 1 the median of each region; the
                    // default is the median.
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
                // DoRun writes every output by these exact codes, so a renamed code here needs the
                // matching change in DoRun.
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
        /// Six rectangle tools are built when the instance is created, each with a fresh GUID
        /// string as its id; DoRun indexes CanvasTools[0] to CanvasTools[5] and uses only those
        /// whose AutoRoiData is a SetRectRoi.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = Enumerable.Range(1, 6).Select(i => new CanvasToolInfo(new SetRectRoi { DisplayName = "区域" + i }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle }).ToList();

        public override bool CanChangeRoi => false;
        
        public override bool SupportMaskRoi => false;

        protected override OperationResult DoRun(bool editMode = false)
        {
            //校验数据
            if (Image3D == null) return new OperationResult() {Success = false, Message = "缺少3D数据"};
            // Resolutions are re-read on every run and kept on the tool; they scale pixel X/Y and
            // raw Z values into mm for both the fit and the offsets below.
            ResolutionX = InputProperties["ResolutionX"].Value.ParseFloat();
            ResolutionY = InputProperties["ResolutionY"].Value.ParseFloat();
            ResolutionZ = InputProperties["ResolutionZ"].Value.ParseFloat();
            var list = new List<Rectangle>();
            int count = 6;
            // 获取区域均值
            for (int i = 0; i < count; i++)
            {
                // Regions whose data is not a SetRectRoi are skipped, so list holds rounded
                // bounding boxes in canvas order, and the later loops pair means[i] with list[i].
                if (CanvasTools[i].AutoRoiData is SetRectRoi setRectRoi)
                    list.Add(Rectangle.Round(setRectRoi.BoundingBox));
            }
        
            int calculationType = InputProperties["CalculationType"].Value.ParseInt();
            // Fills means with one value per rectangle of list, the mean or median according to
            // calculationType.
            EVSArithmCaller.EVSArithm.Instance.getApproximateValue(Image3D.Z3DImage, list.ToArray(), out var means, out var stds,out var levels, 0, calculationType);
            var ls = new List<double>();
            //转换为XYZ，单位mm
            for (int i = 0; i < means.Length; i++)
            {
                var rect = list[i];
                // Centre in double pixels: a box with Left 100 and Width 21 gives px = 100 + 10.5
                // = 110.5, and with ResolutionX 0.001 the stored X is 0.1105 mm.
                var px = rect.Left + rect.Width / 2d;//X
                var py = rect.Top + rect.Height / 2d;//Y
                ls.Add(px * ResolutionX);
                ls.Add(py * ResolutionY);
                ls.Add(means[i] * ResolutionZ); //转换为z值，计算时，再转换为为白灰度值
            }
            // points is a flat x, y, z sequence, so six regions give 18 values and points.Length /
            // 3 passes the point count 6 to the fit.
            var points = ls.ToArray();
            // 通过最小二乘法计算平面
            ShapeUtility.GetApproximatePlane(points.Length / 3, points, out double a, out double b, out double c, out double d);
            // Coefficients are narrowed from double to float here, and the offset loop below
            // measures against this float plane; the chosen calculation type is kept on the tool
            // alongside it.
            DatumPlane = new DatumPlane() {A = (float) a, B = (float) b , C = (float)c, D = (float)d};
            CalculationType = calculationType;
            var maxHeights = new List<float>();
            for (int i = 0; i < means.Length; i++)
            {
                var rect = list[i];
                var px = rect.Left + rect.Width / 2f;
                var py = rect.Top + rect.Height / 2f;
                // Centre computed again in float pixels; scaled to mm like the points of the fit.
                var planeZ = Image3DHelper.GetHeight(DatumPlane, px * ResolutionX, py * ResolutionY); //考虑像素的mm与白灰度换算的缩放情况
                // Signed offset in mm of the region's value from the plane at its centre: positive
                // where the measured z exceeds the plane's z, negative where it is lower.
                var zx = (float) (means[i] * ResolutionZ - planeZ);
                maxHeights.Add(zx);
            }

            var max = maxHeights.Max();
            var min = maxHeights.Min();
            OutputProperties["DatumPlan_A"].Value = DatumPlane.A;
            OutputProperties["DatumPlan_B"].Value = DatumPlane.B;
            OutputProperties["DatumPlan_C"].Value = DatumPlane.C;
            OutputProperties["DatumPlan_D"].Value = DatumPlane.D;
            // Flatness is the spread of the offsets: values 0.02, -0.01 and 0.005 give max 0.02,
            // min -0.01 and flatness 0.03.
            OutputProperties["Flatness"].Value = max - min;
            OutputProperties["MaxHeight"].Value = max;
            OutputProperties["MinHeight"].Value = min;
            
            // Only in edit mode, GetOutputRoiData is called on each of the six ROIs, after all
            // outputs are written.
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
