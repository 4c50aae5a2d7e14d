/*
 * Finds concave dents along a border traced near a user-drawn polygon and reports them as flaws.
 * DoRun needs the search rectangle, reads the polygon from the first canvas tool, and either
 * reuses the border cached in PathVertexes or rebuilds it by subdividing the polygon and running
 * edge detection. It then finds concaves on that border, drops any whose deepest point lies inside
 * a MaskAreas tool's rectangle, and sorts the rest by depth. Finally it writes the counts,
 * extremes and a text list to the outputs and adds render lines. PathVertexes and PathVertexes2
 * persist between runs, and Clone carries both to the copy.
 */
using EVSArithmCaller;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Drawing;
using System.Linq;
using System.Text;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{

    [JsonSerializeFlag("ece4b9e9-a8d3-4c65-9e3a-25dc941f9d74")]
    [AlgorithmTool("StainFlaw", "ConcaveOnConvexPath", "凸路径凹陷", "检测凸路径上的凹陷瑕疵", 999, true)]
    public class ConcaveOnConvexPath : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Border found by detectEdgeByPoly, kept between runs; when RedetectBorder is false and
        /// this is non-empty, DoRun searches it again without new edge detection.
        /// </summary>
        public PointF[] PathVertexes { get; set; }

        /// <summary>
        /// Set only in edit mode after a redetect: a copy of the subdivided polygon passed to
        /// expandPoly. It is drawn in purple, and stays drawn on later edit runs until replaced.
        /// </summary>
        public PointF[] PathVertexes2 { get; set; }


        /// <summary>
        /// These get-only properties have no initializer, so each returns false.
        /// </summary>
        public override bool CanChangeRoi { get; }
        public override bool SupportMaskRoi { get; }
        public override bool SupportMaskImage { get; }

        /// <summary>
        /// Built once in the static constructor; every instance returns this same array.
        /// </summary>
        private static readonly InputProperty[] InputList;
        /// <summary>
        /// Shared by the four inputs that feed detectEdgeByPoly.
        /// </summary>
        private static string GroupBorder = "边界";

        /// <summary>
        /// DoRun writes these values by Code. FlawInfo holds "x,y,depth" entries joined by
        /// semicolons.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {
            new OutputProperty{Code="Count", Name="瑕疵数", Description="瑕疵数", ValueType=PropertyValueType.整数, IsJudgeCondition=true},
            new PhysicalAreaUnitOutputProperty { Code="Size", Name = "面积", Description = "瑕疵面积", ValueType = PropertyValueType.实数, IsJudgeCondition = true },

            new PhysicalAreaUnitOutputProperty() { Code = "BiggestAreaSize", Name = "最大面积", Description = "最大面积", ValueType = PropertyValueType.实数, IsJudgeCondition = true },
            new PhysicalAreaUnitOutputProperty() { Code = "SmallestAreaSize", Name = "最小面积", Description = "最小面积", ValueType = PropertyValueType.实数, IsJudgeCondition = true },

            new PhysicalLengthUnitOutputProperty() { Code = "FlawMaxHeight", Name = "最大高度", Description = "最大高度", ValueType = PropertyValueType.实数, IsJudgeCondition = true },
            new PhysicalLengthUnitOutputProperty() { Code = "FlawMinHeight", Name = "最小高度", Description = "最小高度", ValueType = PropertyValueType.实数, IsJudgeCondition = true },

            new PhysicalLengthUnitOutputProperty() { Code = "FlawMaxWidth", Name = "最大宽度", Description = "最大宽度", ValueType = PropertyValueType.实数, IsJudgeCondition = true },
            new PhysicalLengthUnitOutputProperty() { Code = "FlawMinWidth", Name = "最小宽度", Description = "最小宽度", ValueType = PropertyValueType.实数, IsJudgeCondition = true },

            new OutputProperty() { Code = "FlawInfo", Name = "瑕疵信息", Description = "瑕疵位置，宽高，面积，用逗号和分号分隔", ValueType = PropertyValueType.字符串 },

        };

        static ConcaveOnConvexPath()
        {
            // The empty seed array adds nothing after SelectMany, so the list is the properties
            // below in their written order. IgnorePoints and MinHeight go to findPolyConcave, and
            // RedetectBorder decides whether the cached border is reused.
            InputList = new[] { new InputProperty[0] }
                .SelectMany(array => array)
                .Union(
                    new[]
                    {
                        new InputProperty
                        {
                            Group = GroupBorder,
                            Code = "ExpandOrShrinkLength",
                            Name = "外扩或内缩距离",
                            Description = "需要检测的边界在控制点的外部或内部。大于0表示往外抓取，小于0表示往内抓取",
                            ValueType = PropertyValueType.整数,
                            DefaultValue = 20,
                        },
                        new InputProperty
                        {
                            Group = GroupBorder,
                            Code = "BorderType",
                            Name = "边界检测方式",
                            Description = "从内向外或从外向内抓去边界的明暗类型",
                            ValueType = PropertyValueType.枚举,
                            EnumItems = new []
                            {
                                new EnumItem{ Name = "暗到明", Value = 1 },
                                new EnumItem{ Name = "明到暗", Value = -1 },
                                new EnumItem{ Name = "不区别", Value = 0 },
                            },
                            DefaultValue = 0,
                        },
                        new InputProperty
                        {
                            Group = GroupBorder,
                            Code = "DenoiseWidth",
                            Name = "去噪宽度",
                            ValueType = PropertyValueType.整数,
                            Description = "去噪宽度",
                            DefaultValue = 5,
                            MinValue = 1,
                            MaxValue = 999,

                        },
                        new InputProperty
                        {
                            Group = GroupBorder,
                            Code = "BorderContrast",
                            Name = "边界对比度",
                            Description = "边界两侧的明暗差异。明暗差异大于此值，边界才能被检测出来",
                            ValueType = PropertyValueType.整数,
                            DefaultValue = 30,
                            MinValue = 3,
                            MaxValue = 255,
                        },
                        new InputProperty
                        {
                            Code = "IgnorePoints",
                            Name = "忽略点数",
                            Description = "每个凹陷忽略凹陷最严重的点的数量（如果凹陷处顶点数量不大于该忽略数量，则该凹陷忽略）",
                            ValueType = PropertyValueType.整数,
                            DefaultValue = 0,
                            MinValue = 0,
                            MaxValue = int.MaxValue,
                        },
                        new InputProperty
                        {
                            Code = "MinHeight",
                            Name = "凹陷最小高度",
                            Description = "凹陷最高点到边界的距离，像素单位",
                            ValueType = PropertyValueType.整数,
                            DefaultValue = 5,
                            MinValue = 1,
                            MaxValue = int.MaxValue,
                        },
                        new InputProperty
                        {
                            Code = "RedetectBorder",
                            Name = "重新检测边界",
                            Description = "如果为true，则每次运行都会检测边界。否则就直接使用已经检测到的边界",
                            ValueType = PropertyValueType.布尔,
                            DefaultValue = true
                        },
                    }
                ).ToArray();

        }
        /// <summary>
        /// Returns the shared static array, not a copy.
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Order matters: DoRun reads index 0 as the SetPolygonRoi path and looks up the search
        /// rectangle by its RestrictedAreasOrAreas mode.
        /// </summary>
        public override System.Collections.Generic.List<CanvasToolInfo> CanvasTools
        { get; set; } = new System.Collections.Generic.List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetPolygonRoi { DisplayName = "路径" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Polygon },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle, RoiMode = CanvasToolMode.RestrictedAreasOrAreas },
        };

        /// <summary>
        /// Fails only when the search region is missing; a run that finds no concaves still
        /// succeeds.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            IRoiData maskData = CanvasTools.FirstOrDefault(x => x.RoiMode == CanvasToolMode.RestrictedAreasOrAreas)?.AutoRoiData;
            // Covers both a missing RestrictedAreasOrAreas tool and one whose AutoRoiData is null.
            if (maskData == null)
            {
                return new OperationResult { Success = false, Message = "搜索区域为空" };
            }
            maskData.GetRoiPoints(true);
            CanvasTools.GetNgRoiPoints();


            // The path polygon must be CanvasTools[0]; if that entry is not a SetPolygonRoi, the
            // cast gives null and reading Points throws.
            int i = 0;

            var vertexes = (CanvasTools[i].AutoRoiData as SetPolygonRoi).Points;

            //检测外框或内框
            if (InputProperties["RedetectBorder"].Value.ParseBool(false) || PathVertexes == null || PathVertexes.Length < 1)
            {
                // Border detection runs when RedetectBorder is true or no border is cached yet.
                // The polygon is first subdivided, with 3 passed as given.
                vertexes = EVSArithm.Instance.subdevidePoly(vertexes, 3);

                // Any value that fails to parse falls back to 0.
                int expand = InputProperties["ExpandOrShrinkLength"].Value.ParseInt(0);
                int borderType = InputProperties["BorderType"].Value.ParseInt(0);
                int widthOfDenose = InputProperties["DenoiseWidth"].Value.ParseInt(0);
                int borderRange = InputProperties["BorderContrast"].Value.ParseInt(0);
                PointF[] vertexesDetected;
                EVSArithm.Instance.detectEdgeByPoly(Image, vertexes, expand, widthOfDenose, borderRange, borderType, out vertexesDetected);
                // Replaces the cached border; later runs with RedetectBorder false search this
                // array.
                PathVertexes = vertexesDetected;


                if (editMode)
                {
                    //变形检测用的外框或内框
                    float polyMinX = vertexes.Min(x => x.X), polyMinY = vertexes.Min(y => y.Y);
                    // Bounding-box centre of the subdivided polygon, e.g. X from 10 to 50 gives a
                    // centre X of 30.
                    float polyMaxX = vertexes.Max(x => x.X), polyMaxY = vertexes.Max(y => y.Y);

                    // ToArray gives a separate array, so whatever expandPoly does to PathVertexes2
                    // leaves vertexes alone.
                    PathVertexes2 = vertexes.ToArray();
                    // Uses the same ExpandOrShrinkLength value as edge detection, around the
                    // bounding-box centre.
                    EVSArithm.Instance.expandPoly(PathVertexes2, new PointF((polyMinX + polyMaxX) / 2, (polyMinY + polyMaxY) / 2), expand);
                }
            }

            //画多边形
            if (PathVertexes.Length != 0 & editMode)
            {

                // Draws the border as a closed outline: four vertices give segments 0-1, 1-2 and
                // 2-3 here, and the closing 3-0 below.
                for (int j = 0; j < PathVertexes.Length - 1; j++)
                {
                    _outputRoiDatas.Add(new RenderLine(PathVertexes[j], PathVertexes[j + 1]));
                }

                // The closing segment joins the last vertex back to the first.
                _outputRoiDatas.Add(new RenderLine(PathVertexes[PathVertexes.Length - 1], PathVertexes[0]));
            }

            // Null-checked because PathVertexes2 is assigned only on edit-mode redetects.
            if (PathVertexes2 != null && PathVertexes2.Length != 0 && editMode)
            {
                //变形检测用的外框
                for (int j = 0; j < PathVertexes2.Length - 1; j++)
                {
                    // Purple sets the expanded outline apart from the detected border.
                    _outputRoiDatas.Add(new RenderLine(PathVertexes2[j], PathVertexes2[j + 1]) { Color = Color.Purple });
                }

                _outputRoiDatas.Add(new RenderLine(PathVertexes2[PathVertexes2.Length - 1], PathVertexes2[0]) { Color = Color.Purple });
            }

            //获取变形检测的各种参数
            int ignorePoints = InputProperties["IgnorePoints"].Value.ParseInt(0);
            // Both values pass unchanged to findPolyConcave; a value that fails to parse becomes
            // 0.
            int minHeight = InputProperties["MinHeight"].Value.ParseInt(0);

            //检测变形
            var info_x_delimit = ",";
            // Each concave becomes "x,y,depth;", e.g. PosInConcave (12.5, 40) with ConcaveVal 7
            // gives "12.5,40,7;".
            var info_y_delimit = ";";
            // Searches the current cached border, whether it was just detected or reused.
            EVSArithm.ConcaveInfo[] concaves = EVSArithm.Instance.findPolyConcave(PathVertexes, ignorePoints, minHeight);
            //结果处理输出
            if (concaves.Length != 0)
            {
                // Collects the concaves that survive mask filtering.
                System.Collections.Generic.List<EVSArithm.ConcaveInfo> list = new System.Collections.Generic.List<EVSArithm.ConcaveInfo>();
                foreach (EVSArithm.ConcaveInfo concaveInfo in concaves)
                {
                    bool flag = false;
                    // Drops a concave when its PosInConcave lies inside the bounding Rectangle of
                    // any MaskAreas tool; one match is enough.
                    foreach (CanvasToolInfo canvasToolInfo in CanvasTools)
                    {
                        if (canvasToolInfo.RoiMode == CanvasToolMode.MaskAreas && canvasToolInfo.AutoRoiData.Rectangle.Contains(concaveInfo.PosInConcave))
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        list.Add(concaveInfo);
                    }
                }
                // Filtering can empty the array, which the zero fallbacks below cover.
                concaves = list.ToArray();
                // Deepest first, so FlawInfo lists the most severe dent first.
                concaves = concaves.OrderByDescending(x => x.ConcaveVal).ToArray<EVSArithm.ConcaveInfo>();
                StringBuilder stringBuilder;
                stringBuilder = new StringBuilder();
                foreach (EVSArithm.ConcaveInfo concaveInfo2 in concaves)
                {
                    stringBuilder.Append(string.Format("{0}{1}{2}{3}{4}{5}", new object[]
                    {
                        concaveInfo2.PosInConcave.X,
                        info_x_delimit,
                        concaveInfo2.PosInConcave.Y,
                        info_x_delimit,
                        concaveInfo2.ConcaveVal,
                        info_y_delimit
                    }));
                }
                // Removes the final semicolon, e.g. "1,2,3;4,5,6;" becomes "1,2,3;4,5,6"; skipped
                // when every concave was masked.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Remove(stringBuilder.Length - 1, 1);
                }
                // Count is taken after masking, so masked concaves are not counted.
                OutputProperties["Count"].Value = concaves.Length;
                OutputProperties["BiggestAreaSize"].Value = ((concaves.Length != 0) ? concaves.Max(x => x.AreaSize) : 0f);
                OutputProperties["SmallestAreaSize"].Value = ((concaves.Length != 0) ? concaves.Min(x => x.AreaSize) : 0f);
                // Height outputs come from ConcaveVal, the same value used for sorting and for the
                // third FlawInfo field.
                OutputProperties["FlawMaxHeight"].Value = ((concaves.Length != 0) ? concaves.Max(x => x.ConcaveVal) : 0f);
                OutputProperties["FlawMinHeight"].Value = ((concaves.Length != 0) ? concaves.Min(x => x.ConcaveVal) : 0f);
                // Width outputs come from each concave's Width.
                OutputProperties["FlawMaxWidth"].Value = ((concaves.Length != 0) ? concaves.Max(x => x.Width) : 0f);
                OutputProperties["FlawMinWidth"].Value = ((concaves.Length != 0) ? concaves.Min(x => x.Width) : 0f);
                OutputProperties["FlawInfo"].Value = stringBuilder.ToString();
                // One orange-red line per kept concave, from its point on the path to its deepest
                // point.
                _outputRoiDatas.AddRange(from f in concaves
                                         select new RenderLine(f.PosInPath, f.PosInConcave)
                                         {
                                             Color = Color.OrangeRed
                                         });
            }
            else
            {
                // Taken only when findPolyConcave returns nothing; if every concave is masked
                // instead, the branch above writes zeros and an empty FlawInfo.
                SetNumericOutputsToZero();
            }

            return new OperationResult { Success = true };
        }

        /// <summary>
        /// Starts from the base clone, then replaces both path arrays with SerializingClone
        /// results.
        /// </summary>
        public override object Clone()
        {
            ConcaveOnConvexPath tool = (ConcaveOnConvexPath)base.Clone();

            tool.PathVertexes = PathVertexes.SerializingClone();
            tool.PathVertexes2 = PathVertexes2.SerializingClone();

            return tool;
        }

    }
}
