using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.CoordinateSystem
{
    /// <summary>
    /// 基于抓线工具的直接构建坐标系算法工具
    /// </summary>
    [JsonSerializeFlagAttribute("6bb965a5-b769-413a-a34e-4d08c1bc0cb7")]
    [AlgorithmTool("CoordinateSystem", "CoordinateSystemWith2Lines", "坐标系", "建立抓边建立坐标系")]
    public class CoordinateSystemWith2Lines : AbstractCoordinateSystemAlgorithmTool
    {
        /// <summary>
        /// 输出属性
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty()
            {
                // The six outputs are three points, the origin, the X-axis end and the Y-axis end,
                // each split into X and Y.
                Code = "Origin_X",
                Name = "原点坐标 X",
                Description = "原点坐标 X",
                ValueType = PropertyValueType.Float,
            },
            new OutputProperty()
            {
                Code = "Origin_Y",
                Name = "原点坐标 Y",
                Description = "原点坐标 Y",
                ValueType = PropertyValueType.Float,
            },
            new OutputProperty()
            {
                Code = "X_Axis_X",
                Name = "X轴坐标 X",
                Description = "X轴坐标 X",
                ValueType = PropertyValueType.Float,
            },
            new OutputProperty()
            {
                Code = "X_Axis_Y",
                Name = "X轴坐标 Y",
                Description = "X轴坐标 Y",
                ValueType = PropertyValueType.Float,
            },
            new OutputProperty()
            {
                Code = "Y_Axis_X",
                Name = "Y轴坐标 X",
                Description = "Y轴坐标 X",
                ValueType = PropertyValueType.Float,
            },
            new OutputProperty()
            {
                Code = "Y_Axis_Y",
                Name = "Y轴坐标 Y",
                Description = "Y轴坐标 Y",
                ValueType = PropertyValueType.Float,
            },
        };

        /// <summary>
        /// 输入属性
        /// </summary>
        private static readonly InputProperty[] InputList =
            new[]
            {
                GetSmartRoiProperties<GraspLineRoi>(0, 1),
                GetSmartRoiProperties<GraspLineRoi>(1, 2)
            }
                     .SelectMany(array => array)
                     .Union(new InputProperty[]
                     {
                         new InputProperty()
                         {
                             // These two properties are appended with Union after the two ROI
                             // arrays are flattened, so an element equal to one already present is
                             // dropped rather than repeated. Type 0 is right-handed and type 1 is
                             // left-handed.
                             Code = "CoordinateSystemType",
                             Name = "坐标系类型",
                             Description = "坐标系类型",
                             ValueType = PropertyValueType.Enum,
                             EnumItems = new EnumItem[]
                                {
                                    new EnumItem(){Name = "右手坐标系",Value = 0},
                                    new EnumItem(){Name = "左手坐标系",Value = 1}
                                },
                             DefaultValue = 0
                         },
                         new InputProperty()
                         {
                             Code = "AxisLength",
                             Name = "坐标轴长度",
                             Description = "坐标轴像素长度，范围[100-2000]",
                             ValueType = PropertyValueType.Int,
                             MinValue = 100,
                             MaxValue = 2000,
                             DefaultValue = 400
                         }
                     })
                     .ToArray();

        /// <summary>
        /// 获取输入属性定义
        /// </summary>
        /// <returns>输入属性定义</returns>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 获取输出属性列表
        /// </summary>
        /// <returns>输出属性列表</returns>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// 获取画布工具
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "边缘搜索线 1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "边缘搜索线 2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        /// <summary>
        /// 执行坐标系构建
        /// </summary>
        /// <param name="editMode">是否编辑模式</param>
        /// <returns>运行结果</returns>
        protected override OperationResult DoRun(bool editMode = false)
        {
            #region 抓取参考边

            // Index 0 is passed to GraspLine for the reference edge and 1 later for the output
            // edge, the same first arguments used to build the two ROI property groups.
            var index = 0;
            var refLine = new PointF[2];
            var refFixture = new PointF[] { };
            var line1Result = GraspLine(Image, index, 0, false);
            // Data is copied out before Success is checked, but the failure return below discards
            // it either way.
            if (line1Result.Data != null)
            {
                refLine = line1Result.Data.Line;
                refFixture = line1Result.Data.Points;
            }

            if (!line1Result.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = line1Result.Message
                };
            }
            #endregion

            #region 抓取输出边
            index = 1;
            var opLine = new PointF[2];
            var opFixture = new PointF[] { };
            var line2Result = GraspLine(Image, index, 0, false);
            if (line2Result.Data != null)
            {
                opLine = line2Result.Data.Line;
                opFixture = line2Result.Data.Points;
            }

            if (!line2Result.Success)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = line2Result.Message
                };
            }
            #endregion

            #region 计算构建坐标系
            // Points a and b lie on the reference line and c and d on the output line; origin
            // receives their intersection through the ref parameter.
            var a = refLine[0];
            var b = refLine[1];
            var c = opLine[0];
            var d = opLine[1];

            var origin = new PointF();
            PointUtility.GetIntersection4Lines(a, b, c, d, ref origin);
            // These are copies of the reference endpoints, so dx and dy below point from the first
            // reference point to the second.
            var realLineP1 = new PointF(refLine[0].X, refLine[0].Y);
            var realLineP2 = new PointF(refLine[1].X, refLine[1].Y);

            var dx = realLineP2.X - realLineP1.X;
            var dy = realLineP2.Y - realLineP1.Y;
            var distance = DistanceUtility.GetDistance4Point2Point(a, b);
            var len = (InputProperties["AxisLength"].Value as object).ParseInt();
            // The X-axis end is the origin plus the reference line's unit direction times len. For
            // example, with endpoints (0,0) and (30,40) the distance is 50, and with len 400 the
            // offsets are 240 and 320, so xAxis = origin + (240, 320).
            var xAxis = new PointF((float)(dx / distance * len + origin.X), (float)(dy / distance * len + origin.Y));

            // These lines rebuild the X-axis vector from the origin and widen it to double,
            // because RotateVector takes its components by ref.
            var dx1 = xAxis.X - origin.X;
            var dy1 = xAxis.Y - origin.Y;
            var dx2 = (double)dx1;
            var dy2 = (double)dy1;
            // CoordinateSystemType 0 selects -90 and any other value selects 90, so the two
            // handedness choices rotate the X-axis vector in opposite directions.
            var angle = (InputProperties["CoordinateSystemType"].Value as object).ParseInt() == 0 ? -90 : 90;
            SysaLix.Geometry.VectorUtility.RotateVector(ref dx2, ref dy2, angle);
            var yAxis = new PointF((float)(origin.X + dx2), (float)(origin.Y + dy2));
            // CoordinateSystemInfo is assigned before rendering, which reads it below.
            CoordinateSystemInfo = new CoordinateSystemInfo(origin, xAxis, yAxis);
            #endregion

            #region 填充输出
            OutputProperties["Origin_X"].Value = origin.X;
            OutputProperties["Origin_Y"].Value = origin.Y;

            OutputProperties["X_Axis_X"].Value = xAxis.X;
            OutputProperties["X_Axis_Y"].Value = xAxis.Y;

            OutputProperties["Y_Axis_X"].Value = yAxis.X;
            OutputProperties["Y_Axis_Y"].Value = yAxis.Y;


            #endregion

            // The two grasped lines are drawn only in edit mode; the coordinate system itself is
            // added in both modes.
            if (editMode)
            {
                _outputRoiDatas.Add(new RenderLine(refLine[0], refLine[1]));
                _outputRoiDatas.Add(new RenderLine(opLine[0], opLine[1]));
            }
            _outputRoiDatas.Add(new RenderCoordinateSystem(CoordinateSystemInfo));

            // Success is returned only after both grasps have succeeded.
            return new OperationResult { Success = true };
        }
    }
}
