/*
 * Finds two template images in the live image and turns their found positions into a nine-float
 * correction matrix, which is then applied to the ROIs of the tools being corrected. LoadTemplate
 * cuts both templates out of the reference image, runs the preprocessors on them and finds each
 * one's reference point there. DoRun calls LoadTemplate whenever either template bitmap is
 * missing, then matches both templates against Image. The template bitmaps and the two reference
 * points are shared state between these calls, and Clone and DisposeImage keep that state in step.
 */
using Newtonsoft.Json;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using System.Drawing;
using SysaLix.EVSCore.Common.Property;
using System.Linq;
using EVSArithmCaller;
using SysaLix.EVSCore.Shape;
using System.Globalization;
using SysaLix.EVSCore.GraspRoi;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.PositionCorrection
{
	/// <summary>
	/// 双小角度模板匹配
	/// </summary>
	[JsonSerializeFlag("aef0c4b5-57b4-4360-bf01-d4a9689831ff")]
	[AlgorithmTool("PositionAdjustment", "PositionCorrectionByDoubleSmallAngleTemplateMatch", "双模板补正",
		"搜索与预先注册的2个模板信息最为相似的部分，并输出其位置、倾斜度。将该工具作为位置偏移补正源，并根据检测到的图形位置和倾斜度的变动，对补正对象工具进行位置偏移补正",
		999, true)]
	public class PositionCorrectionByDoubleSmallAngleTemplateMatch : AbstractPositionCorrectionAlgorithmTool, ITemplateAlgorithmTool
	{
		/// <summary>
		/// Key passed to PositionCorrection.getInstance in both DoRun and DoLoadTemplate; the
		/// instance returned is cast to PositionCorrectDoubleFindMark.
		/// </summary>
		[JsonIgnore]
		public EVSArithmCaller.PositionCorrection.ArithmType TemplateAlgorithmType { get; private set; }

		[JsonIgnore]
		public Bitmap TemplateBitmap1 { get; private set; }

		[JsonIgnore]
		public Bitmap TemplateBitmap2 { get; private set; }


		/// <summary>
		/// The empty leading array adds nothing, so the list holds just the two properties below,
		/// in this order.
		/// </summary>
		private static readonly InputProperty[] InputList = new[] { new InputProperty[0] }.SelectMany(array => array).Union(new[] {
			new InputProperty
			{
				Code = "AccelerateDegree",
				Name = "加速等级",
				Description = "通过缩小图像来实现检测加速，取值范围[0-5]，增大此值会提高速度，但会降低精度",
				ValueType = PropertyValueType.Int,
				DefaultValue = 2,
				MinValue = 0,
				MaxValue = 5,
			},
			new InputProperty
			{
				Code = "LoadTemplate",
				Name = "加载模板",
				Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
				ValueType = PropertyValueType.Bool,
				DefaultValue = false,
			}
		}).ToArray();

		private static readonly OutputProperty[] OutputList =
		{
			new OutputProperty
			{
				Code = "TemplateMatchResult",
				Name = "模板匹配结果",
				Description = "模板匹配结果",
				ValueType = PropertyValueType.Bool
			},
			new OutputProperty
			{
				Code = "TransformMatrix",
				Name = "补正矩阵",
				Description = "补正矩阵的9个float值(','分割)",
				ValueType = PropertyValueType.String
			},
			new OutputProperty
			{
				Code = "Template1MatchRatio",
				Name = "模板1匹配度",
				Description = "模板1匹配度",
				ValueType = PropertyValueType.Double,
				IsJudgeCondition = true
			},
			new OutputProperty
			{
				Code = "Template1ReferencePointX",
				Name = "基准图像模板1基准点坐标 X",
				Description = "基准图像模板1基准点坐标 X",
				ValueType = PropertyValueType.Double
			},
			new OutputProperty
			{
				Code = "Template1ReferencePointY",
				Name = "基准图像模板1基准点坐标 Y",
				Description = "基准图像模板1基准点坐标 Y",
				ValueType = PropertyValueType.Double
			},
			new OutputProperty
			{
				Code = "Template2MatchRatio",
				Name = "模板2匹配度",
				Description = "匹配度",
				ValueType = PropertyValueType.Double,
				IsJudgeCondition = true
			},
			new OutputProperty
			{
				Code = "Template2ReferencePointX",
				Name = "基准图像模板2基准点坐标 X",
				Description = "基准图像模板2基准点坐标 X",
				ValueType = PropertyValueType.Double
			},
			new OutputProperty
			{
				Code = "Template2ReferencePointY",
				Name = "基准图像模板2基准点坐标 Y",
				Description = "基准图像模板2基准点坐标 Y",
				ValueType = PropertyValueType.Double
			}
		};

        /// <summary>
        /// Order is fixed: DoRun reads index 0 as search area 1, 1 as template 1, 2 as search area
        /// 2 and 3 as template 2. Each new instance gets fresh GUIDs.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "模板范围1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "模板范围2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
        };
		/// <summary>
		/// Getter-only with no initializer, so this and SupportMaskRoi are always false.
		/// </summary>
		public override bool CanChangeRoi { get; }
        public override bool SupportMaskRoi { get; }

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Written by LoadTemplate through DoLoadTemplate and read by DoRun. These are each
        /// template's location in the reference image, which getCorrectMatrix compares with where
        /// the template is found in Image.
        /// </summary>
        private PointF _referencePoint1;
		private PointF _referencePoint2;

		protected override OperationResult DoRun(bool editMode = false)
		{
			IRoiData searchRegionData1 = CanvasTools[0].RoiData;
			IRoiData templateRegionData1 = CanvasTools[1].RoiData;
			IRoiData searchRegionData2 = CanvasTools[2].RoiData;
			IRoiData templateRegionData2 = CanvasTools[3].RoiData;

			// LoadTemplate is honoured only in edit mode. Disposing and nulling both bitmaps here
			// forces the reload at the next check.
			if (editMode && InputProperties["LoadTemplate"].Value.ParseBool(false))
			{
				TemplateBitmap1?.Dispose();
				TemplateBitmap1 = null;
				TemplateBitmap2?.Dispose();
				TemplateBitmap2 = null;
			}

			// Templates load lazily on the first run, after DisposeImage, or after a failed load.
			// A load failure ends the run before any matching.
			if (TemplateBitmap1 == null || TemplateBitmap2 == null)
			{
				OperationResult result = LoadTemplate();
				if (!result.Success)
				{
					return result;
				}
			}

			PositionCorrectDoubleFindMark arithm = EVSArithmCaller.PositionCorrection.getInstance(TemplateAlgorithmType) as PositionCorrectDoubleFindMark;

			// An unparseable value falls back to 0, meaning no downscaling.
			var degree = InputProperties["AccelerateDegree"].Value.ParseInt(0);
			var matrix = new float[0];
			float findScore1 = 0, findScore2 = 0;
			bool ret =
				arithm.getCorrectMatrix(Image, TemplateBitmap1, _referencePoint1, Rectangle.Round(searchRegionData1.Rectangle), TemplateBitmap2, _referencePoint2, Rectangle.Round(searchRegionData2.Rectangle), degree, false,
					ref matrix, ref findScore1, ref findScore2);

			// When matching fails, the identity matrix is used instead, so the correction step
			// below leaves ROIs unchanged rather than applying a partial matrix.
			if (!ret)
			{
				matrix = new float[]{ 1, 0, 0, 0, 1, 0, 0, 0, 1 };
			}
			PositionCorrectionInfo.TransformMatrix = matrix;

			//根据补正矩阵变化ROI
			this.TransformRoi(PositionCorrectionInfo);

			OutputProperties["TemplateMatchResult"].Value = ret;
			// InvariantCulture keeps '.' as the decimal mark, so the ',' separator cannot collide
			// with it. The identity fallback serialises as "1,0,0,0,1,0,0,0,1".
			OutputProperties["TransformMatrix"].Value =
				PositionCorrectionInfo.TransformMatrix
					.Select(x => x.ToString(CultureInfo.InvariantCulture))
					.Join(',');

			OutputProperties["Template1MatchRatio"].Value = findScore1;
			OutputProperties["Template2MatchRatio"].Value = findScore2;

			// Maps template 1's reference-image centre through the matrix to show where it was
			// found. The (int) casts truncate: with the identity matrix, a centre of (120.7, 80.2)
			// is drawn at (120, 80).
			var x1 = templateRegionData1.CenterX;
			var y1 = templateRegionData1.CenterY;

			EVSArithmCaller.PositionCorrection.transform(matrix, ref x1, ref y1);

            var region1 = new RenderRectangle(new Point((int)x1, (int)y1), templateRegionData1.Width, templateRegionData1.Height, templateRegionData1.Angle);
			_outputRoiDatas.Add(region1);

			var x2 = templateRegionData2.CenterX;
			var y2 = templateRegionData2.CenterY;
			EVSArithmCaller.PositionCorrection.transform(matrix, ref x2, ref y2);

            var region2 = new RenderRectangle(new Point((int)x2, (int)y2), templateRegionData2.Width, templateRegionData2.Height, templateRegionData2.Angle);
			_outputRoiDatas.Add(region2);

            // Success mirrors the match result, but outputs and rectangles are filled either way,
            // using the identity matrix on failure.
            return new OperationResult
			{
				Success = ret,
				Code = "0",
				Message = ret ? "SUCCESS" : $"模板匹配失败"
			};
		}

		/// <summary>
		/// The bitmaps are copied, not shared, so disposing templates on one instance cannot
		/// invalidate the other's.
		/// </summary>
		public override object Clone()
		{
			PositionCorrectionByDoubleSmallAngleTemplateMatch result = (PositionCorrectionByDoubleSmallAngleTemplateMatch)base.Clone();
			result.TemplateBitmap1 = TemplateBitmap1 == null ? null : ImageUtility.CloneBitmap(TemplateBitmap1);
			result.TemplateBitmap2 = TemplateBitmap2 == null ? null : ImageUtility.CloneBitmap(TemplateBitmap2);
			result._referencePoint1 = new PointF(_referencePoint1.X, _referencePoint1.Y);
			result._referencePoint2 = new PointF(_referencePoint2.X, _referencePoint2.Y);
			return result;
		}

		public OperationResult LoadTemplate()
		{
			// Checked before any cropping, since GetSubBitmap and the preprocessors both read this
			// image.
			if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
			{
				return new OperationResult { Success = false, Message = $"缺少基准图像" };
			}

			if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
			{
				return new OperationResult { Success = false, Message = $"基准图像不是8位或24位" };
			}

			// The local names are swapped relative to DoLoadTemplate's parameters. In effect, the
			// template is cut from CanvasTools[1] and searched for within CanvasTools[0], which
			// matches DoRun's layout. Indices 3 and 2 are used the same way below.
			IRoiData templateRegionData1 = CanvasTools[0].RoiData;
			IRoiData searchRegionData1 = CanvasTools[1].RoiData;

			Bitmap templateBitmap1 = TemplateBitmap1;
			var result = DoLoadTemplate(searchRegionData1, templateRegionData1, ref templateBitmap1, ref _referencePoint1);
			if (!result.Success)
			{
				// DoLoadTemplate has already disposed the bitmap the property held. Nulling the
				// property stops later code from using that disposed object. Template 2 is left
				// untouched on this path.
				templateBitmap1?.Dispose();
				TemplateBitmap1 = null;
				return result;
			}
			OutputProperties["Template1ReferencePointX"].Value = _referencePoint1.X;
			OutputProperties["Template1ReferencePointY"].Value = _referencePoint1.Y;
			TemplateBitmap1 = templateBitmap1;

			IRoiData templateRegionData2 = CanvasTools[2].RoiData;
			IRoiData searchRegionData2 = CanvasTools[3].RoiData;

			Bitmap templateBitmap2 = TemplateBitmap2;
			var result1 = DoLoadTemplate(searchRegionData2, templateRegionData2, ref templateBitmap2, ref _referencePoint2);
			if (!result1.Success)
			{
				templateBitmap2?.Dispose();
				TemplateBitmap2 = null;
				return result1;
			}
			OutputProperties["Template2ReferencePointX"].Value = _referencePoint2.X;
			OutputProperties["Template2ReferencePointY"].Value = _referencePoint2.Y;
			TemplateBitmap2 = templateBitmap2;

			// The correction pivot is the midpoint of the two reference points. For example, (100,
			// 200) and (300, 400) give (200, 300).
			PositionCorrectionInfo.ReferencePoint = new PointF((_referencePoint1.X + _referencePoint2.X) / 2, (_referencePoint1.Y + _referencePoint2.Y) / 2);
			return new OperationResult() { Success = true };
		}

		private OperationResult DoLoadTemplate(IRoiData templateRegion, IRoiData searchRegion
			, ref Bitmap templateBitmap, ref PointF referencePoint)
		{
			// Releases the previously loaded template before a replacement is cut.
			templateBitmap?.Dispose();
			templateBitmap = DetectionReferenceImage.BitmapImage.GetSubBitmap(Rectangle.Round(templateRegion.Rectangle));
			if (templateBitmap != null)
			{
				// The region is expressed in the cut-out's own coordinates, centred at half its
				// width and height, so the preprocessors treat the whole template as their area.
				var region = new DetectionRegion
				{
					Region = new SetRectRoi()
					{
						Location = new PointF(templateRegion.Width / 2, templateRegion.Height / 2),
						Width = templateRegion.Width,
						Height = templateRegion.Height,
						Angle = templateRegion.Angle
					}
				};
				var ret1 = Preprocessors.Run(templateBitmap, DetectionReferenceImage.BitmapImage, region);
				if (!ret1.Success)
				{
					return new OperationResult { Success = false, Message = $"{templateRegion.DisplayName}预处理出错" };
				}
				// The preprocessors may return a new bitmap. When they do, the cut-out is disposed
				// and the new one takes its place, so exactly one bitmap is handed back through
				// the ref parameter.
				if (templateBitmap != ret1.Data)
				{
					templateBitmap.Dispose();
					templateBitmap = ret1.Data;
				}

				int degree = InputProperties["AccelerateDegree"].Value.ParseInt(0);
				PositionCorrectDoubleFindMark arithm = EVSArithmCaller.PositionCorrection.getInstance(TemplateAlgorithmType) as PositionCorrectDoubleFindMark;
				// Uses the same acceleration level as DoRun, so the reference point is found at
				// the scale that matching later uses; this is why changing the level calls for a
				// reload.
				arithm.findMark(DetectionReferenceImage.BitmapImage, templateBitmap, Rectangle.Round(searchRegion.Rectangle), degree, false, ref referencePoint);
			}

			return new OperationResult() { Success = true };
		}

		/// <summary>
		/// After this call, the next DoRun reloads both templates from the reference image.
		/// </summary>
		public override void DisposeImage()
		{
			TemplateBitmap1?.Dispose();
			TemplateBitmap1 = null;
			TemplateBitmap2?.Dispose();
			TemplateBitmap2 = null;
			base.DisposeImage();
		}
	}
}
