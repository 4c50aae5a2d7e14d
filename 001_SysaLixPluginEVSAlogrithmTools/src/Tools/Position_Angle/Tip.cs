/*
 * Finds edge points along a rectangular ROI with GraspLine and reports the two extreme points
 * along the chosen scan direction. DoRun derives the half-sizes, scan length and angle from the
 * first canvas rectangle and ScanDirection, then passes them with the edge inputs to the library.
 * The returned points are compared in X or Y after rotation by the negative position-correction
 * angle when a correction tool is set. The points written to the outputs and rendered are the
 * unrotated ones.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    /// <summary>
    /// 检测范围内复数边缘，并输出其中最大点（最小点）的位置，该工具适用于检测对象物顶部的突出点或凹陷点
    /// </summary>
    [JsonSerializeFlag("ab6b53b9-d6de-4d28-a873-99a6bb1ed373")]
    [AlgorithmTool("PositionAngle", "Tip", "凹凸点", "检测范围内复数边缘，并输出其中最大点（最小点）的位置，该工具适用于检测对象物顶部的突出点或凹陷点", 999, true)]
    public class Tip : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Only entry 0 of this list is read, as the scan rectangle.
        /// </summary>
        public override System.Collections.Generic.List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        /// <summary>
        /// Coordinates of the two extreme edge points, each usable as a judge condition.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {
            new OutputProperty
            {
                Code = "Tip_Min_X", Name = "凹凸点最小值的坐标X", Description = "凹凸点最小值的坐标X", ValueType = PropertyValueType.Double, IsJudgeCondition = true },
            new OutputProperty
            {
                Code = "Tip_Min_Y", Name = "凹凸点最小值的坐标Y", Description = "凹凸点最小值的坐标Y", ValueType = PropertyValueType.Double, IsJudgeCondition = true },
            new OutputProperty
            {
                Code = "Tip_Max_X", Name = "凹凸点最大值的坐标X", Description = "凹凸点最大值的坐标X", ValueType = PropertyValueType.Double, IsJudgeCondition = true },
            new OutputProperty
            {
                Code = "Tip_Max_Y", Name = "凹凸点最大值的坐标Y", Description = "凹凸点最大值的坐标Y", ValueType = PropertyValueType.Double, IsJudgeCondition = true },
        };

        /// <summary>
        /// Seven inputs, all read on every run; ScanType reaches GraspLine as 1, -1 or 0, and
        /// ScanDirection's enum offers only 0 and 1.
        /// </summary>
        private static readonly InputProperty[] InputList = new[]
            {
                new InputProperty[]
                {

                }
            }
            .SelectMany(array => array)
            .Union(new[]
            {
                new InputProperty { Code = "ScanDirection", Name = "检测方向", ValueType = PropertyValueType.Enum, Description = "检测方向", EnumItems = new EnumItem[] { new EnumItem { Name = "X方向", Value = 0 }, new EnumItem { Name = "Y方向", Value = 1 }, }, DefaultValue = 0 },
                new InputProperty { Code = "ScanType", Name = "检测方式", ValueType = PropertyValueType.Enum, Description = "检测方式", EnumItems = new EnumItem[] { new EnumItem { Name = "暗到明", Value = 1 }, new EnumItem { Name = "明到暗", Value = -1 }, new EnumItem { Name = "不区别", Value = 0 }, }, DefaultValue = 0 },
                new InputProperty { Code = "SubPixelDegree", Name = "亚像素级别", ValueType = PropertyValueType.Int, Description = "取值范围[0-5]，值越大，重复性越好。0不使用亚像素", DefaultValue = 0, MinValue = 0, MaxValue = 5 },
                new InputProperty { Code = "DenoiseWidth", Name = "去噪宽度", ValueType = PropertyValueType.Int, Description = "去噪宽度", DefaultValue = 5 },
                new InputProperty { Code = "ContrastThreshold", Name = "浓淡差", ValueType = PropertyValueType.Int, Description = "目标与周围的最小浓淡差", DefaultValue = 30 },
                new InputProperty { Code = "Stabilize", Name = "增强抓边稳定性", ValueType = PropertyValueType.Boolean, Description = "增强抓边稳定性，用于边界较毛糙的情况", DefaultValue = false },
                new InputProperty { Code = "StabilizeWidth", Name = "边界去干扰宽度", ValueType = PropertyValueType.Int, Description = "边界附近干扰的最大宽度", DefaultValue = 10 },
            })
            .ToArray();

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        protected override OperationResult DoRun(bool editMode = false)
        {
            var rect = CanvasTools[0].AutoRoiData;

            PointF[] position1 = new PointF[2];
            PointF[] graspPos = null;

            // For the X direction the half-sizes go in as width then height, and the scan angle is
            // just the ROI angle; e.g. a 200×80 ROI gives 100 and 40 with a length of 80.
            int x1s = (int)(rect.Width / 2);
            int x1e = (int)(rect.Height / 2);
            float angle = 0;
            // Length is the ROI height for X and the ROI width for Y.
            int length = (int)rect.Height;
            int dirCheck = InputProperties["ScanDirection"].Value.ParseInt();

            // The Y direction swaps the half-sizes and the length and adds 90° to the ROI angle,
            // so the same 200×80 ROI gives 40 and 100 with a length of 200, at the ROI angle plus
            // 90.
            if (dirCheck == 1) //Y方向
            {
                x1s = (int)(rect.Height / 2);
                x1e = (int)(rect.Width / 2);
                angle = 90f;
                length = (int)rect.Width;
            }

            float width = 0;
            // Two arguments are fixed at 0, and the call fills position1, graspPos and width by
            // ref; a false return ends the run with the library's LastError.
            if (!EVSArithm.Instance.GraspLine
            (
                Image, x1s, x1e,
                (int)rect.CenterX,
                (int)rect.CenterY,
                angle + rect.Angle,
                length,
                InputProperties["DenoiseWidth"].Value.ParseInt(),
                InputProperties["ContrastThreshold"].Value.ParseInt(),
                InputProperties["ScanType"].Value.ParseInt(),
                0,
                InputProperties["Stabilize"].Value.ParseBool(),
                InputProperties["StabilizeWidth"].Value.ParseInt(),
                InputProperties["SubPixelDegree"].Value.ParseInt(),
                0,
                ref position1,
                ref graspPos,
                ref width
            ))
            {
                return new OperationResult { Success = false, Message = EVSArithm.LastError };
            }

            var list = new List<PointF>();

            foreach (var tip in graspPos)
            {
                var px = tip.X;
                var py = tip.Y;

                // With a position-correction tool set, each point is rotated by the negative
                // correction angle only for comparison; list keeps these rotated copies at the
                // same indices as graspPos.
                if (PositionCorrectionAlgorithmTool != null) //有位置补正算法工具是需要转换坐标点
                {
                    VectorUtility.RotateVector(ref px, ref py, -PositionCorrectionAlgorithmTool.PositionCorrectionInfo.Angle);
                }

                list.Add(new PointF(px, py));
            }

            // Seeding from index 0 needs GraspLine to have returned at least one point; minPoint
            // and maxPoint are taken from graspPos, so the outputs stay in unrotated coordinates.
            var minPoint = graspPos[0];
            var maxPoint = graspPos[0];

            // top and right hold the rotated running minimum and maximum, in X or in Y depending
            // on the direction.
            var top = list[0];
            var right = list[0];

            // Only 0 takes the X branch, and any other value compares Y. Strict comparisons keep
            // the first point on ties; e.g. X values 10, 4, 7 give the minimum at index 1 and the
            // maximum at index 0.
            if (dirCheck == 0) //X方向取最左和最右
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    //最左
                    if (item.X < top.X)
                    {
                        top = item;
                        minPoint = graspPos[i];
                    }

                    //最右
                    if (item.X > right.X)
                    {
                        right = item;
                        maxPoint = graspPos[i];
                    }
                }
            }
            else //Y方轴取最上和最下
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    //最上
                    if (item.Y < top.Y)
                    {
                        top = item;
                        minPoint = graspPos[i];
                    }

                    //最下
                    if (item.Y > right.Y)
                    {
                        right = item;
                        maxPoint = graspPos[i];
                    }
                }
            }

            OutputProperties["Tip_Min_X"].Value = minPoint.X;
            OutputProperties["Tip_Min_Y"].Value = minPoint.Y;

            OutputProperties["Tip_Max_X"].Value = maxPoint.X;
            OutputProperties["Tip_Max_Y"].Value = maxPoint.Y;

            // Renders the ROI outline and both extreme points; with a single edge point found, the
            // min and max points are the same point.
            _outputRoiDatas.Add(rect.GetOutputRoiData());
            _outputRoiDatas.Add(new RenderPoint(minPoint));
            _outputRoiDatas.Add(new RenderPoint(maxPoint));

            return new OperationResult { Success = true };
        }
    }
}
