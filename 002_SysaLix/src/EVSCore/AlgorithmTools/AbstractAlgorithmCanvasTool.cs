using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EVSArithmCaller;
using Newtonsoft.Json;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Base of the tools that work on regions drawn on the image (CanvasTools) and hand out shapes
    /// for their result (_outputRoiDatas). Before each run the regions follow the position
    /// correction tool, when the tool has one.
    /// </summary>
    public abstract class AbstractAlgorithmCanvasTool : AbstractAlgorithmTool, ICanvasToolRequired
    {
        protected List<IOutputRoiData> _outputRoiDatas = new List<IOutputRoiData>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public virtual List<CanvasToolInfo> CanvasTools { get; set; }

        public virtual bool SupportMaskRoi => false;

        public virtual bool CanChangeRoi => true;

        /// <summary>The shapes the last run handed out.</summary>
        [JsonIgnore]
        public IList<IOutputRoiData> OutputRoiData => _outputRoiDatas;

        /// <summary>The default regions of a tool: one detection rectangle.</summary>
        public static List<CanvasToolInfo> GetRoiToolInfos()
        {
            return new List<CanvasToolInfo>
            {
                new CanvasToolInfo(new SetRectRoi(), System.Guid.NewGuid().ToString())
                {
                    CanvasToolType = CanvasToolType.Rectangle,
                    RoiMode = CanvasToolMode.Roi,
                },
            };
        }

        /// <summary>
        /// The scan settings of a grasp region of type TRoi (GraspLineRoi, GraspPointRoi or
        /// GraspCircleRoi; none for other types). Codes end in "_index", the index of the region in
        /// CanvasTools; a number puts them in a group named after it.
        /// </summary>
        public static InputProperty[] GetRoiProperties<TRoi>(int index = 0, int? number = null) where TRoi : IRoiData
        {
            bool isCircle = typeof(GraspCircleRoi).IsAssignableFrom(typeof(TRoi));
            bool isPoint = typeof(GraspPointRoi).IsAssignableFrom(typeof(TRoi));
            if (!isCircle && !isPoint && !typeof(GraspLineRoi).IsAssignableFrom(typeof(TRoi)))
            {
                return new InputProperty[0];
            }
            var properties = new List<InputProperty>();
            if (isCircle)
            {
                properties.Add(new InputProperty { Code = "InnerToOuter", Name = "由内向外扫描", Description = "勾选时从内半径向外半径扫描，否则从外向内", ValueType = PropertyValueType.Bool, DefaultValue = true });
            }
            properties.Add(new InputProperty
            {
                Code = "ScanType",
                Name = "边缘类型",
                Description = "沿扫描方向要找的边缘：由暗到明、由明到暗或任意",
                ValueType = PropertyValueType.Enum,
                DefaultValue = 0,
                EnumItems = new[]
                {
                    new EnumItem { Name = "任意", Value = 0 },
                    new EnumItem { Name = "由暗到明", Value = 1 },
                    new EnumItem { Name = "由明到暗", Value = -1 },
                },
            });
            properties.Add(new InputProperty { Code = "ContrastThreshold", Name = "浓淡差", Description = "边缘两侧的亮度差达到此值才算边缘", ValueType = PropertyValueType.Int, DefaultValue = 30, MinValue = 1, MaxValue = 255 });
            properties.Add(new InputProperty { Code = "ScanLineGroup", Name = "扫描线数", Description = "检测范围内均匀分布的扫描线条数", ValueType = PropertyValueType.Int, DefaultValue = isCircle ? 36 : 20, MinValue = isCircle ? 3 : isPoint ? 1 : 2, MaxValue = 1000 });
            properties.Add(new InputProperty { Code = "DenoiseWidth", Name = "除噪宽度", Description = "比较边缘两侧此宽度内的平均亮度，窄于此宽度的干扰被减弱", ValueType = PropertyValueType.Int, DefaultValue = 1, MinValue = 1, MaxValue = 50 });
            properties.Add(new InputProperty { Code = "Stabilize", Name = "稳定化", Description = "边缘之后的亮度须保持稳定化宽度，否则视为干扰继续寻找", ValueType = PropertyValueType.Bool, DefaultValue = false });
            properties.Add(new InputProperty
            {
                Code = "StabilizeWidth",
                Name = "稳定化宽度",
                Description = "边缘之后亮度须保持的像素数",
                ValueType = PropertyValueType.Int,
                DefaultValue = 10,
                MinValue = 1,
                MaxValue = 100,
                VisibilityDependencies = new[] { new VisibilityDependency("Stabilize", true) },
            });
            properties.Add(new InputProperty { Code = "SubPixelDegree", Name = "亚像素精度", Description = "大于0时以亚像素精度求边缘位置", ValueType = PropertyValueType.Int, DefaultValue = 1, MinValue = 0, MaxValue = 10 });
            if (isPoint)
            {
                properties.Add(new InputProperty
                {
                    Code = "PointType",
                    Name = "抓点方式",
                    Description = "从抓到的边缘点中取哪一点（最远、最近指离检测范围中心线的距离）",
                    ValueType = PropertyValueType.Enum,
                    DefaultValue = 3,
                    EnumItems = new[]
                    {
                        new EnumItem { Name = "平均点", Value = 0 },
                        new EnumItem { Name = "最远点", Value = 1 },
                        new EnumItem { Name = "最近点", Value = 2 },
                        new EnumItem { Name = "中值点", Value = 3 },
                    },
                });
            }
            return properties.Select(x => ForRoi(x, index, number, isCircle ? "抓圆" : isPoint ? "抓点" : "边缘搜索线")).ToArray();
        }

        /// <summary>
        /// GetRoiProperties with the settings of the smart grasp: for a line the smart switch and the
        /// width of a line-like border, for a circle the line-like border width and interpolation.
        /// </summary>
        public static InputProperty[] GetSmartRoiProperties<TRoi>(int index = 0, int? number = null) where TRoi : IRoiData
        {
            var properties = GetRoiProperties<TRoi>(index, number).ToList();
            bool isLine = typeof(GraspLineRoi).IsAssignableFrom(typeof(TRoi));
            bool isCircle = typeof(GraspCircleRoi).IsAssignableFrom(typeof(TRoi));
            var smart = new List<InputProperty>();
            if (isLine)
            {
                smart.Add(new InputProperty { Code = "SmartGraspLine", Name = "智能抓边", Description = "自动选取边缘阈值", ValueType = PropertyValueType.Bool, DefaultValue = false });
            }
            if (isLine || isCircle)
            {
                smart.Add(new InputProperty
                {
                    Code = "ThreadBorderWidth",
                    Name = "线状边界宽度",
                    Description = "边界为细线时的线宽，0为普通边界",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 0,
                    MinValue = 0,
                    MaxValue = 100,
                    VisibilityDependencies = isLine ? new[] { new VisibilityDependency("SmartGraspLine", true) } : null,
                });
            }
            if (isCircle)
            {
                smart.Add(new InputProperty { Code = "Interpolate", Name = "插值", Description = "是否插值", ValueType = PropertyValueType.Bool, DefaultValue = false });
            }
            string group = isCircle ? "抓圆" : "边缘搜索线";
            return properties.Concat(smart.Select(x => ForRoi(x, index, number, group))).ToArray();
        }

        /// <summary>Binds a region setting to the region at index: code (and dependencies) suffixed "_index", grouped by number.</summary>
        private static InputProperty ForRoi(InputProperty property, int index, int? number, string group)
        {
            property.Code = property.Code + "_" + index;
            property.RoiToolIndex = (uint)index;
            if (number != null)
            {
                property.Group = group + " " + number;
            }
            foreach (VisibilityDependency dependency in property.VisibilityDependencies ?? new VisibilityDependency[0])
            {
                dependency.Code = dependency.Code + "_" + index;
            }
            return property;
        }

        public void ResetOutputRoiData()
        {
            _outputRoiDatas.Clear();
        }

        /// <summary>Moves every region by the position correction (TransformedRoiData, read through AutoRoiData).</summary>
        public void TransformRoi(PositionCorrectionInfo positionCorrectionInfo)
        {
            foreach (CanvasToolInfo canvasTool in CanvasTools ?? new List<CanvasToolInfo>())
            {
                canvasTool.TransformedRoiData = canvasTool.RoiData is RoiData roi && positionCorrectionInfo?.TransformMatrix != null
                    ? roi.Transform(positionCorrectionInfo)
                    : null;
            }
        }

        /// <summary>The first active search region (the first active region when there is none).</summary>
        public DetectionRegion GetSearchRoiRegion()
        {
            List<CanvasToolInfo> active = (CanvasTools ?? new List<CanvasToolInfo>()).Where(x => x.IsActived && x.AutoRoiData != null).ToList();
            CanvasToolInfo canvasTool = active.FirstOrDefault(x => x.RoiMode == CanvasToolMode.Search) ?? active.FirstOrDefault();
            return canvasTool == null ? null : new DetectionRegion { Region = canvasTool.AutoRoiData };
        }

        /// <summary>
        /// Grasps a line in the GraspLineRoi at roiIndex of CanvasTools with the settings of that
        /// region ("_roiIndex"): scan lines run along the region's width (its Angle), spread over its
        /// height. ignoreNumber points farthest from the line are left out of the fit. editMode
        /// grasps in the region as drawn (on the reference image), otherwise in the region moved by
        /// the position correction. Data holds the points found even when the grasp fails.
        /// </summary>
        protected OperationResult<GraspLineResult> GraspLine(Bitmap image, int roiIndex, int ignoreNumber = 0, bool editMode = false)
        {
            if (!(GetCanvasRoi(roiIndex, editMode) is GraspLineRoi roi))
            {
                return new OperationResult<GraspLineResult> { Success = false, Message = string.Format("抓边{0}失败：没有抓边检测范围", roiIndex + 1) };
            }
            PointF[] line = null;
            PointF[] points = null;
            float msd = 0;
            bool success = EVSArithm.Instance.GraspLine(image, (int)(roi.Width / 2), (int)(roi.Height / 2),
                (int)Math.Round(roi.CenterX), (int)Math.Round(roi.CenterY), roi.Angle,
                RoiInput(roiIndex, "ScanLineGroup").ParseInt(), RoiInput(roiIndex, "DenoiseWidth").ParseInt(),
                RoiInput(roiIndex, "ContrastThreshold").ParseInt(), RoiInput(roiIndex, "ScanType").ParseInt(), ignoreNumber,
                RoiInput(roiIndex, "Stabilize").ParseBool(), RoiInput(roiIndex, "StabilizeWidth").ParseInt(),
                RoiInput(roiIndex, "SubPixelDegree").ParseInt(), 0, ref line, ref points, ref msd);
            return new OperationResult<GraspLineResult>
            {
                Success = success,
                Message = success ? null : string.Format("抓边{0}失败：{1}", roiIndex + 1, EVSArithm.LastError),
                Data = new GraspLineResult { Line = line, Points = points, Distance = msd },
            };
        }

        /// <summary>
        /// Grasps a circle in the GraspCircleRoi at roiIndex of CanvasTools with the settings of that
        /// region: radial scan lines between InnerRadius and OuterRadius, from StartAngle to EndAngle
        /// (turned by the region's Angle). editMode as for GraspLine.
        /// </summary>
        protected OperationResult<GraspCircleResult> GraspCircle(Bitmap image, int roiIndex, bool editMode = false)
        {
            if (!(GetCanvasRoi(roiIndex, editMode) is GraspCircleRoi roi))
            {
                return new OperationResult<GraspCircleResult> { Success = false, Message = string.Format("抓圆{0}失败：没有抓圆检测范围", roiIndex + 1) };
            }
            bool success = EVSArithm.Instance.GraspCircle(image, (int)Math.Round(roi.CenterX), (int)Math.Round(roi.CenterY),
                (int)roi.OuterRadius, (int)roi.InnerRadius, roi.StartAngle + roi.Angle, roi.EndAngle + roi.Angle,
                RoiInput(roiIndex, "InnerToOuter").ParseBool(), RoiInput(roiIndex, "ScanLineGroup").ParseInt(),
                RoiInput(roiIndex, "DenoiseWidth").ParseInt(), RoiInput(roiIndex, "ContrastThreshold").ParseInt(),
                RoiInput(roiIndex, "ScanType").ParseInt(), 0, RoiInput(roiIndex, "Stabilize").ParseBool(),
                RoiInput(roiIndex, "StabilizeWidth").ParseInt(), RoiInput(roiIndex, "SubPixelDegree").ParseInt(), 0,
                out PointF center, out float radius, out PointF[] points, out float msd);
            return new OperationResult<GraspCircleResult>
            {
                Success = success,
                Message = success ? null : string.Format("抓圆{0}失败：{1}", roiIndex + 1, EVSArithm.LastError),
                Data = new GraspCircleResult { Center = center, Radius = radius, Points = points, Distance = msd },
            };
        }

        /// <summary>
        /// Grasps the edge points in the GraspPointRoi at roiIndex of CanvasTools (scanned as for
        /// GraspLine) and picks one by the region's PointType: 0 their average, 1 the farthest from
        /// and 2 the nearest to the region's centre line (across the scan), 3 the median along the scan.
        /// </summary>
        protected OperationResult<GraspPointResult> GraspPoint(Bitmap image, int roiIndex)
        {
            if (!(GetCanvasRoi(roiIndex, false) is GraspPointRoi roi))
            {
                return new OperationResult<GraspPointResult> { Success = false, Message = string.Format("抓点{0}失败：没有抓点检测范围", roiIndex + 1) };
            }
            bool success = EVSArithm.Instance.GraspPoint(image, (int)(roi.Width / 2), (int)(roi.Height / 2),
                (int)Math.Round(roi.CenterX), (int)Math.Round(roi.CenterY), roi.Angle,
                RoiInput(roiIndex, "ScanLineGroup").ParseInt(), RoiInput(roiIndex, "DenoiseWidth").ParseInt(),
                RoiInput(roiIndex, "ContrastThreshold").ParseInt(), RoiInput(roiIndex, "ScanType").ParseInt(),
                RoiInput(roiIndex, "Stabilize").ParseBool(), RoiInput(roiIndex, "StabilizeWidth").ParseInt(),
                RoiInput(roiIndex, "SubPixelDegree").ParseInt(), out PointF[] points);
            if (!success)
            {
                return new OperationResult<GraspPointResult>
                {
                    Success = false,
                    Message = string.Format("抓点{0}失败：{1}", roiIndex + 1, EVSArithm.LastError),
                    Data = new GraspPointResult { Points = points },
                };
            }

            // Position of each point along the scan direction, measured from the region's centre.
            double radian = roi.Angle * Math.PI / 180.0;
            Func<PointF, double> along = p => (p.X - roi.CenterX) * Math.Cos(radian) + (p.Y - roi.CenterY) * Math.Sin(radian);
            PointF point;
            switch (RoiInput(roiIndex, "PointType").ParseInt())
            {
                case 0:
                    point = new PointF(points.Average(p => p.X), points.Average(p => p.Y));
                    break;
                case 1:
                    point = points.OrderByDescending(p => Math.Abs(along(p))).First();
                    break;
                case 2:
                    point = points.OrderBy(p => Math.Abs(along(p))).First();
                    break;
                default:
                    point = points.OrderBy(along).ElementAt(points.Length / 2);
                    break;
            }
            return new OperationResult<GraspPointResult>
            {
                Success = true,
                Data = new GraspPointResult { Point = point, Points = points },
            };
        }

        /// <summary>The region at index of CanvasTools: as drawn (editMode) or as moved by the position correction.</summary>
        private IRoiData GetCanvasRoi(int index, bool editMode)
        {
            if (CanvasTools == null || index < 0 || index >= CanvasTools.Count)
            {
                return null;
            }
            return editMode ? CanvasTools[index].RoiData : CanvasTools[index].AutoRoiData;
        }

        /// <summary>The value of the setting code of the region at index (input "code_index").</summary>
        private object RoiInput(int index, string code)
        {
            return InputProperties[code + "_" + index].Value;
        }

        protected override void BeforeRun()
        {
            _outputRoiDatas.Clear();
            if (PositionCorrectionAlgorithmTool != null && PositionCorrectionAlgorithmTool != this)
            {
                TransformRoi(PositionCorrectionAlgorithmTool.PositionCorrectionInfo);
            }
        }

        /// <summary>The preprocessors work in the first active detection region.</summary>
        protected override DetectionRegion GetPreprocessRegion()
        {
            CanvasToolInfo canvasTool = (CanvasTools ?? new List<CanvasToolInfo>())
                .FirstOrDefault(x => x.IsActived && x.AutoRoiData != null && x.RoiMode == CanvasToolMode.Roi);
            return canvasTool == null ? null : new DetectionRegion { Region = canvasTool.AutoRoiData };
        }
    }
}
