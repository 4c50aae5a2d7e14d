/*
 * Finds small bright or dark flaws attached to an object border inside a search rectangle and
 * reports their count, size ranges and positions. The user draws a polygon near the border. DoRun
 * calls detectEdgeByPoly to turn that polygon into a closed border polyline and keeps it in
 * PathVertexes, so later runs reuse it. It then masks the image to the search rectangle and the NG
 * regions and calls detectBorderBurrs on that border. Each flaw found becomes an output value, a
 * text record and a rectangle to draw; an empty result sets the numeric outputs to zero. Clone
 * copies the cached border along with the tool.
 */
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
	/// <summary>
	/// 路径毛刺
	/// </summary>
	[JsonSerializeFlag("54c7ee1e-72c4-47e1-902b-227493bd67ca")]
	[AlgorithmTool("StainFlaw", "FlawOnPath", "路径毛刺", "路径毛刺检测工具，瑕疵必须和边界相连", 999, true)]
	public class FlawOnPath : AbstractAlgorithmCanvasTool
	{
		private static readonly InputProperty[] InputList;
		private static string GroupBorder = "边界";
		private static string GroupFlaw = "瑕疵";

		static FlawOnPath()
		{
			// The query over the single empty inner array yields nothing, so the Union result
			// holds only the properties listed below, in the order they are written.
			InputList = (
				from array in new InputProperty[][]
				{
					new InputProperty[0],
				}
				from p in array
				select p
					).Union(new []
					{
						new InputProperty{ Group = GroupBorder, Code = "ExpandOrShrinkLength", Name = "外扩或内缩距离", Description = "需要检测的边界在控制点的外部或内部。大于0表示往外抓取，小于0表示往内抓取", ValueType = PropertyValueType.INT, DefaultValue = 20, },
						new InputProperty{ Group = GroupBorder, Code = "BorderType", Name = "边界检测方式", Description = "从内向外或从外向内抓去边界的明暗类型", ValueType = PropertyValueType.ENUM, DefaultValue = 0, EnumItems = new[]
							{
								new EnumItem { Name = "暗到明", Value = 1 },
								new EnumItem { Name = "明到暗", Value = -1 },
								new EnumItem { Name = "不区别", Value = 0 },
							}, },
						new InputProperty{ Group = GroupBorder, Code = "DenoiseWidth", Name = "去噪宽度", ValueType = PropertyValueType.INT, Description = "去噪宽度", DefaultValue = 5, MinValue = 1, MaxValue = 999},
						new InputProperty{ Group = GroupBorder, Code = "BorderContrast", Name = "边界对比度", Description = "边界两侧的明暗差异。明暗差异大于此值，边界才能被检测出来", ValueType = PropertyValueType.INT, DefaultValue = 30, MinValue = 3, MaxValue = 255},
						new InputProperty{ Group = GroupFlaw, Code = "DetectType", Name = "检查类型", Description = "检测亮瑕疵还是暗瑕疵", ValueType = PropertyValueType.ENUM, DefaultValue = 3, EnumItems = new[]
							{
								new EnumItem { Name = "只检亮", Value = 1 },
								new EnumItem { Name = "只检暗", Value = 2 },
								new EnumItem { Name = "明暗都检", Value = 3 },
							}, },
						new InputProperty{ Group = GroupFlaw, Code = "FlawPosition", Name = "瑕疵位置", Description = "瑕疵在边界的内部还是外部", ValueType = PropertyValueType.ENUM, DefaultValue = 3, EnumItems = new[]
							{
								new EnumItem { Name = "只检内部", Value = 1 },
								new EnumItem { Name = "只检外部", Value = 2 },
								new EnumItem { Name = "内外都检", Value = 3 },
							}, },
						new InputProperty{ Group = GroupFlaw, Code = "MinThickness", Name = "瑕疵最小粗细", Description = "如检测出的瑕疵粗细小于此数值，则瑕疵会被忽略", ValueType = PropertyValueType.INT, DefaultValue = 1, MinValue = 1, MaxValue = int.MaxValue},
						new InputProperty{ Group = GroupFlaw, Code = "MaxThickness", Name = "瑕疵最大粗细", Description = "如检测出的瑕疵粗细大于此数值，则瑕疵会被忽略", ValueType = PropertyValueType.INT, DefaultValue = 10, MinValue = 3, MaxValue = 100},
						new InputProperty{ Group = GroupFlaw, Code = "MinHeight", Name = "瑕疵最小高度", Description = "如检测出的瑕疵高度小于此数值，则瑕疵会被忽略", ValueType = PropertyValueType.INT, DefaultValue = 0, MinValue = 0, MaxValue = int.MaxValue},
						new InputProperty{ Group = GroupFlaw, Code = "MaxHeight", Name = "瑕疵最大高度", Description = "如检测出的瑕疵高度大于此数值，则瑕疵会被忽略", ValueType = PropertyValueType.INT, DefaultValue = 10, MinValue = 3, MaxValue = int.MaxValue},
						new InputProperty{ Group = GroupFlaw, Code = "MinSize", Name = "瑕疵最小面积", Description = "如检测出的瑕疵面积小于此面积，则瑕疵会被忽略", ValueType = PropertyValueType.INT, DefaultValue = 5, MinValue = 0, MaxValue = int.MaxValue},
						new InputProperty{ Group = GroupFlaw, Code = "Contrast", Name = "浓淡差", Description = "瑕疵和背景的明暗差异大于此值，瑕疵才会被检出", ValueType = PropertyValueType.INT, DefaultValue = 30, MinValue = 3, MaxValue = 255 },
						new InputProperty{ Group = GroupFlaw, Code = "AdhesionStrength", Name = "附着强度", Description = "此值用于判断瑕疵跟边界是否相连。如果瑕疵和边界中间的浓淡差小于此值，表示瑕疵跟边界相连，就会被检测出来。100表示检测区域内所有瑕疵都会被检测出来，即使瑕疵没有跟边界相连", ValueType = PropertyValueType.INT, DefaultValue = 100, MinValue = 0, MaxValue = 100 },
						new InputProperty{ Code = "RedetectBorder", Name = "重新检测边界", Description = "如果为true，则每次运行都会检测边界。否则就直接使用已经检测到的边界", ValueType = PropertyValueType.BOOL, DefaultValue = false },
					}).ToArray();
		}

		/// <summary>
		/// Closed border polyline: its last point repeats the first. It persists between runs and
		/// is rebuilt only when RedetectBorder is set or it is null or empty.
		/// </summary>
		public System.Drawing.PointF[] PathVertexes { get; set; }

		/// <summary>
		/// Control polygon pushed out or in by ExpandOrShrinkLength. It is built only in edit mode
		/// and drawn in purple as a debug aid.
		/// </summary>
		public System.Drawing.PointF[] PathVertexes2 { get; set; }

		public override bool CanChangeRoi { get; }
		public override bool SupportMaskRoi { get; }
		public override bool SupportMaskImage { get; }

		public override InputProperty[] GetInputProperties()
		{
			return InputList;
		}
		private static readonly OutputProperty[] OutputList = {
			new OutputProperty{ Code = "Count", Name = "瑕疵数", Description = "瑕疵数", ValueType = PropertyValueType.INT, IsJudgeCondition = true},
			new PhysicalAreaUnitOutputProperty{ Code = "Size", Name = "面积", Description = "瑕疵面积", ValueType = PropertyValueType.REAL, IsJudgeCondition = true},

			new PhysicalAreaUnitOutputProperty{ Code = "BiggestAreaSize", Name = "最大面积", Description = "最大面积", ValueType = PropertyValueType.REAL, IsJudgeCondition = true},
			new PhysicalAreaUnitOutputProperty{ Code = "SmallestAreaSize", Name = "最小面积", Description = "最小面积", ValueType = PropertyValueType.REAL, IsJudgeCondition = true},

			new PhysicalLengthUnitOutputProperty{ Code = "FlawMaxHeight", Name = "最大高度", Description = "最大高度", ValueType = PropertyValueType.REAL, IsJudgeCondition = true},
			new PhysicalLengthUnitOutputProperty{ Code = "FlawMinHeight", Name = "最小高度", Description = "最小高度", ValueType = PropertyValueType.REAL, IsJudgeCondition = true},

			new PhysicalLengthUnitOutputProperty{ Code = "FlawMaxWidth", Name = "最大宽度", Description = "最大宽度", ValueType = PropertyValueType.REAL, IsJudgeCondition = true},
			new PhysicalLengthUnitOutputProperty{ Code = "FlawMinWidth", Name = "最小宽度", Description = "最小宽度", ValueType = PropertyValueType.REAL, IsJudgeCondition = true},
			new OutputProperty{ Code = "FlawInfo", Name = "瑕疵信息", Description = "瑕疵位置，宽高，面积，用逗号和分号分隔", ValueType = PropertyValueType.STRING},
		};

		public override OutputProperty[] GetOutputProperties()
		{
			return OutputList;
		}
		/// <summary>
		/// The order matters: DoRun reads the path polygon as CanvasTools[0] and finds the search
		/// rectangle by its Search mode.
		/// </summary>
		public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
		{
			new CanvasToolInfo(new SetPolygonRoi { DisplayName = "路径" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Polygon },
			new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle, RoiMode = CanvasToolMode.Search },
		};

		/// <summary>
		/// The steps run in order: get the ROIs, detect or reuse the border, draw debug lines in
		/// edit mode, mask the image and detect flaws, then write the outputs and the flaw
		/// rectangles.
		/// </summary>
		protected override OperationResult DoRun(bool editMode = false)
		{
			// A missing Search tool or a null AutoRoiData both end the run as a failure, before
			// any border work.
			var searchRoi = CanvasTools.FirstOrDefault(x => x.RoiMode == CanvasToolMode.Search)?.AutoRoiData;
			if (searchRoi == null)
			{
				return new OperationResult()
				{
					Success = false,
					Message = "搜索区域为空",
				};
			}
			//所有需要检测作为NG检测的瑕疵区域（不包括用来指定路径的，用来指定路径的区域放在了PathVertexes属性中）
			Point[] searchRoiRect = searchRoi.GetRoiPoints(true);
			// These polygons go to createMask with the search rectangle to form the detection
			// mask.
			Point[][] ngRoiArray = CanvasTools.GetNgRoiPoints();
			//用来搜索边界的四边形
			var pathRoi = CanvasTools[0].AutoRoiData as SetPolygonRoi;
			PointF[] pathRoiVerts = pathRoi.Points;

			#region 检测边界
			// The cached border is reused unless it is absent or empty, or the user forces
			// redetection.
			if ((InputProperties["RedetectBorder"].Value.ParseBool()) || PathVertexes == null || PathVertexes.Length < 1)
			{
				var expandOrShrinkLength = InputProperties["ExpandOrShrinkLength"].Value.ParseInt();
				var borderType = InputProperties["BorderType"].Value.ParseInt();
				var denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt();
				var borderContrast = InputProperties["BorderContrast"].Value.ParseInt();
				EVSArithmCaller.EVSArithm.Instance.detectEdgeByPoly(
					Image, pathRoiVerts
					, expandOrShrinkLength
					, denoiseWidth
					, borderContrast
					, borderType
					, out var edgeVerts);

				PathVertexes = edgeVerts;
				// The first vertex is appended to close the polyline. For example, 4 edge points
				// become 5, with the last equal to the first. The length check keeps an empty
				// result from indexing PathVertexes[0].
				if (PathVertexes.Length != 0)
				{
					var newVerts = PathVertexes.Concat(new[] { PathVertexes[0] }).ToArray();
					PathVertexes = newVerts;
				}

				if (editMode)
				{
					// The bounding-box center of the control points is the origin for expandPoly.
					// For (0,0), (10,0) and (10,20) it is (5,10).
					float minx = pathRoiVerts.Min(x => x.X);
					float miny = pathRoiVerts.Min(y => y.Y);
					float maxx = pathRoiVerts.Max(x => x.X);
					float maxy = pathRoiVerts.Max(y => y.Y);
					// ToArray hands expandPoly a separate array, not the ROI's own Points.
					PathVertexes2 = pathRoiVerts.ToArray();
					EVSArithmCaller.EVSArithm.Instance.expandPoly(PathVertexes2,
						new PointF((minx + maxx) / 2, (miny + maxy) / 2),
						expandOrShrinkLength);
				}
			}
			#endregion

			#region 显示调试用的控制点
			// Each consecutive pair becomes a line, plus one from the last point back to the
			// first.
			if (PathVertexes.Length != 0 & editMode)
			{
				for (int i = 0; i < PathVertexes.Length - 1; i++)
				{
					_outputRoiDatas.Add(new RenderLine(PathVertexes[i], PathVertexes[i + 1]));
				}
				_outputRoiDatas.Add(new RenderLine(PathVertexes[PathVertexes.Length - 1], PathVertexes[0]));
			}
			// && binds looser than &, so this reads PathVertexes2 != null && (Length != 0 &
			// editMode). The null check runs before Length is read.
			if (PathVertexes2 != null && PathVertexes2.Length != 0 & editMode)
			{
				for (int i = 0; i < PathVertexes2.Length - 1; i++)
				{
					_outputRoiDatas.Add(new RenderLine(PathVertexes2[i], PathVertexes2[i + 1]) { Color = Color.Purple });
				}
				_outputRoiDatas.Add(new RenderLine(PathVertexes2[PathVertexes2.Length - 1], PathVertexes2[0]) { Color = Color.Purple });
			}
			#endregion
			#region 检测瑕疵

			// Each flag is true only when every bit of its mask is present in the chosen option. A
			// combined option such as "both" can therefore set two flags.
			bool isTestBright = (InputProperties["DetectType"].Value.ParseInt() & (int)FlatBorderDetectType.BRIGHT_MASK) == (int)FlatBorderDetectType.BRIGHT_MASK;
			bool isTestDark = (InputProperties["DetectType"].Value.ParseInt() & (int)FlatBorderDetectType.DARK_MASK) == (int)FlatBorderDetectType.DARK_MASK;
			bool isInner = (InputProperties["FlawPosition"].Value.ParseInt() & (int)FlatBorderDetectPosition.Internal) == (int)FlatBorderDetectPosition.Internal;
			bool isOuter = (InputProperties["FlawPosition"].Value.ParseInt() & (int)FlatBorderDetectPosition.External) == (int)FlatBorderDetectPosition.External;

			string SplitBtFlaw = ",";
			string SplitFlaws = ";";
			int minFlawThickness = InputProperties["MinThickness"].Value.ParseInt();
			int minSize = InputProperties["MinSize"].Value.ParseInt();
			// The configured maximum is doubled before it goes to detectBorderBurrs. For example,
			// 10 is passed as 20.
			int maxFlawThickness = InputProperties["MaxThickness"].Value.ParseInt() * 2;
			int minHeight = InputProperties["MinHeight"].Value.ParseInt();
			int maxHeight = InputProperties["MaxHeight"].Value.ParseInt();
			int contrast = InputProperties["Contrast"].Value.ParseInt();
			var adhesionStrength = InputProperties["AdhesionStrength"].Value.ParseInt();
			// The array starts empty and non-null because detectBorderBurrs fills it through ref.
			var edgeFlaws = new EVSArithmCaller.EVSArithm.FlawInfo[] { };

			//擦除掉检测区域外的部分
			using (var mask = ImageUtility.CloneBitmap(Image))
			{
				// createMask writes into a clone of Image. The using block disposes that clone
				// after detection, so the source image is left as it was.
				EVSArithmCaller.EVSArithm.Instance.createMask(mask, searchRoiRect, ngRoiArray);

				// On failure, the native layer's LastError text becomes the run's message and no
				// outputs are written.
				if (!EVSArithmCaller.EVSArithm.Instance.detectBorderBurrs(
						Image, PathVertexes
						, minFlawThickness, minSize, maxFlawThickness, minHeight, maxHeight, contrast, adhesionStrength
						, isTestBright, isTestDark, isInner, isOuter, ref edgeFlaws, mask
					))
				{
					return new OperationResult()
					{
						Success = false,
						Message = EVSArithmCaller.EVSArithm.LastError,
					};
				}
			}
			#endregion

			#region 瑕疵结果输出
			// With no flaws found, the numeric outputs are set to 0. Max and Min on an empty
			// array would throw.
			if (edgeFlaws.Length != 0)
			{


				// Sorting by size, largest first, sets the order of the FlawInfo text.
				edgeFlaws = edgeFlaws.OrderByDescending(x => x.size).ToArray();

				var sbFlawInfo = new StringBuilder();
				foreach (var flaw in edgeFlaws)
				{
					// Each flaw is written as x,y,width,height,size followed by ";". Two flaws
					// give "x1,y1,w1,h1,s1;x2,y2,w2,h2,s2;" before trimming.
					sbFlawInfo.Append($"{flaw.x}{SplitBtFlaw}" +
									   $"{flaw.y}{SplitBtFlaw}" +
									   $"{flaw.width}{SplitBtFlaw}" +
									   $"{flaw.height}{SplitBtFlaw}" +
									   $"{flaw.size}{SplitFlaws}");
				}
				if (sbFlawInfo.Length > 0)
				{
					// Drops the trailing ";" after the last flaw.
					sbFlawInfo.Remove(sbFlawInfo.Length - 1, 1);
				}

				OutputProperties["Count"].Value = edgeFlaws.Length;
				OutputProperties["Size"].Value = edgeFlaws.Sum(f => f.size);
				OutputProperties["BiggestAreaSize"].Value = edgeFlaws.Max(x => x.size);
				OutputProperties["SmallestAreaSize"].Value = edgeFlaws.Min(x => x.size);

				OutputProperties["FlawMaxHeight"].Value = edgeFlaws.Max(x => x.height);
				OutputProperties["FlawMinHeight"].Value = edgeFlaws.Min(x => x.height);

				OutputProperties["FlawMaxWidth"].Value = edgeFlaws.Max(x => x.width);
				OutputProperties["FlawMinWidth"].Value = edgeFlaws.Min(x => x.width);

				OutputProperties["FlawInfo"].Value = sbFlawInfo.ToString();

				// Each flaw is drawn as a rectangle rotated by its angle, next to any debug lines
				// added above.
				_outputRoiDatas.AddRange(edgeFlaws.Select(
					f => new RenderRectangle(f.x,f.y,f.width,f.height,f.angle)));
			}
			else
			{
				SetNumericOutputsToZero();
			}
			#endregion
			return new OperationResult() { Success = true };
		}
		public override object Clone()
		{
			// Both vertex arrays are given to the clone as SerializingClone copies. A clone
			// therefore starts with the border already detected and skips detection unless
			// RedetectBorder is set.
			var that = (FlawOnPath)base.Clone();
			that.PathVertexes = PathVertexes.SerializingClone();
			that.PathVertexes2 = PathVertexes2.SerializingClone();
			return that;
		}
	}
}
