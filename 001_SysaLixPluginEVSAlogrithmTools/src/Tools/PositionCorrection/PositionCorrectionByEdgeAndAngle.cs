/*
 * Corrects the position of other tools by finding two straight edges, once in the reference image
 * and once in the current image, and comparing them. LoadTemplate finds both lines in the
 * preprocessed reference image and stores their intersection as the reference point. DoRun loads
 * that template if it is missing, then finds the same two lines in the current image. It asks the
 * position-correction geometry for a matrix that maps the template lines onto the current lines,
 * and applies that matrix to the tool's ROIs. It also publishes the matrix, the reference point
 * and the current intersection, and adds the lines and points to the render list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Shape;
using System.Drawing;
using SysaLix.EVSCore.Common.Property;
using EVSArithmCaller;
using SysaLix.EVSCore.GraspRoi;
using System.Globalization;
using SysaLix.Log;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using ArithmType = EVSArithmCaller.PositionCorrection.ArithmType;


namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.PositionCorrection
{
    [JsonSerializeFlag("e5d167b5-601f-4951-b152-bf9197bc7a3d")]
    [AlgorithmTool("PositionAdjustment", "PositionCorrectionByEdgeAndAngle", "直线的位置和角度", "检测范围内复数边缘，从复数边缘的信息计算出直线。将该工具作为位置偏移补正源，并根据检测到的直线位置和倾斜的变动，对补正对象工具进行位置偏移补正", 999, true)]
    /// <summary>
    /// 直线的位置和角度
    /// </summary>
    public class PositionCorrectionByEdgeAndAngle : AbstractPositionCorrectionAlgorithmTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// Shared by every instance; the static constructor fills both arrays once, and
        /// GetInputProperties and GetOutputProperties return these same arrays.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        /// <summary>
        /// The template lines are not serialized, so a deserialized tool starts with them null and
        /// DoRun then rebuilds them through LoadTemplate.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public PointF[] TemplateLine1 { get; private set; }

        [Newtonsoft.Json.JsonIgnore]
        public PointF[] TemplateLinePoints1 { get; private set; }

        [Newtonsoft.Json.JsonIgnore]
        public PointF[] TemplateLine2 { get; private set; }

        [Newtonsoft.Json.JsonIgnore]
        public PointF[] TemplateLinePoints2 { get; private set; }

        /// <summary>
        /// Selects which PositionCorrection instance DoRun asks for the correction matrix.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ArithmType TemplateAlgorithmType { get; private set; }

        static PositionCorrectionByEdgeAndAngle()
        {
            // The matrix is published as a comma-separated string, and each point as separate X
            // and Y doubles.
            OutputList = new OutputProperty[]
            {
                // 输出的变形矩阵
                new OutputProperty
                {
                    Code = "TransformMatrix",
                    Name = "补正矩阵",
                    Description = "补正矩阵的值(','分割)",
                    ValueType = PropertyValueType.String
                },
                // ============ 补正基准图像基准坐标信息
                new OutputProperty
                {
                    Code = "ReferencePointX",
                    Name = "基准图像基准点坐标 X",
                    Description = "基准图像基准点坐标 X",
                    ValueType = PropertyValueType.Double
                },
                new OutputProperty
                {
                    Code = "ReferencePointY",
                    Name = "基准图像基准点坐标 Y",
                    Description = "基准图像基准点坐标 Y",
                    ValueType = PropertyValueType.Double
                },
                // ============ 当前图像未补正时基准位置
                new OutputProperty
                {
                    Code = "IntersectionX",
                    Name = "当前图像基准点坐标 X",
                    Description = "当前图像基准点坐标 X",
                    ValueType = PropertyValueType.Double
                },
                new OutputProperty
                {
                    Code = "IntersectionY",
                    Name = "当前图像基准点坐标 Y",
                    Description = "当前图像基准点坐标 Y",
                    ValueType = PropertyValueType.Double
                },
            };

            
            // The input list is the smart-ROI properties of the two grasp-line ROIs, followed by
            // the LoadTemplate flag that DoRun reads in edit mode.
            InputList 
                = GetSmartRoiProperties<GraspLineRoi>(0, 1)//1,	"边缘搜索线 1"			
                    .Concat(GetSmartRoiProperties<GraspLineRoi>(1, 2))//2,	"边缘搜索线 2"
                    .Union(new InputProperty[]
                    {
                        new InputProperty
                        {
                            Code = "LoadTemplate",
                            Name = "加载模板",
                            Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                            ValueType = PropertyValueType.Bool,
                            DefaultValue = false
                        }
                    })
                    .ToArray();
        }

        /// <summary>
        /// 加载模板
        /// </summary>
        /// <returns>加载是否成功</returns>
        public OperationResult LoadTemplate()
        {
            // A reference image is required, and it must be 8-bit or 24-bit, before any line
            // search runs.
            if (DetectionReferenceImage == null || DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "缺少基准图像"
                };
            }
            if (!DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "基准图像不是8位或24位"
                };
            }

            // Preprocessing works on a clone, so the reference bitmap itself is not changed; the
            // using block disposes the clone.
            using (var bitmap = DetectionReferenceImage.BitmapImage.CloneBitmap())
            {
                DetectionRegion region = null;
                // Only canvas tools supply a search region; otherwise the preprocessors get a null
                // region.
                if (this is AbstractAlgorithmCanvasTool tool)
                {
                    region = tool.GetSearchRoiRegion();
                }

                //获取预处理的图片
                var preprocessResult = Preprocessors.Run(bitmap, DetectionReferenceImage.BitmapImage, region);
                if (!preprocessResult.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "基准图像预处理出错"
                    };
                }

                var processedImage = preprocessResult.Data;

                try
                {
                    var index = 0;
                    // The first search line is found in the preprocessed reference image; any
                    // failure returns at once and leaves the template incomplete.
                    var result = GraspLine(processedImage, index, 0, true);
                    if (!result.Success)
                    {
                        return new OperationResult
                        {
                            Success = false,
                            Message = "基准图像" + result.Message
                        };
                    }
                    
                    // Line holds the two endpoints of the fitted line, and Points holds the edge
                    // points found along the search.
                    TemplateLine1 = result.Data.Line;
                    TemplateLinePoints1 = result.Data.Points;

                    index = 1;
                    result = GraspLine(processedImage, index, 0, true);
                    if (!result.Success)
                    {
                        return new OperationResult
                        {
                            Success = false,
                            Message = "基准图像" + result.Message
                        };
                    }
                    
                    TemplateLine2 = result.Data.Line;
                    TemplateLinePoints2 = result.Data.Points;

                    PointF referencePoint;
                    
                    // The intersection of the two template lines becomes the reference point; if
                    // GetIntersection4Lines reports none, for example with parallel lines, the
                    // point falls back to (0,0).
                    if (PointUtility.GetIntersection4Lines(TemplateLine1[0], TemplateLine1[1], TemplateLine2[0], TemplateLine2[1], out referencePoint))
                    {
                        PositionCorrectionInfo.ReferencePoint = referencePoint;
                    }
                    else
                    {
                        PositionCorrectionInfo.ReferencePoint = new PointF();
                    }

                    // Only the X key is checked before the Y value is also written.
                    if (OutputProperties.ContainsKey("ReferencePointX"))
                    {
                        OutputProperties["ReferencePointX"].Value 
                            = PositionCorrectionInfo.ReferencePoint.X;
                        OutputProperties["ReferencePointY"].Value 
                            = PositionCorrectionInfo.ReferencePoint.Y;
                    }
                    
                    return new OperationResult
                    {
                        Success = true,
                    };
                }
                catch (Exception ex)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = ex.Message
                    };
                }
                finally
                {
                    // The preprocessors may return the clone itself; in that case the using block
                    // already disposes it, so only a separate result image is disposed here.
                    if (!ReferenceEquals(processedImage, bitmap))
                    {
                        processedImage.Dispose();
                    }
                }
            }
        }


        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                // In edit mode, setting LoadTemplate to true clears the template so it is rebuilt
                // from the reference image; outside edit mode the flag has no effect.
                if (editMode && InputProperties["LoadTemplate"].Value.ParseBool(false))
                {
                    TemplateLine1 = null;
                    TemplateLine2 = null;
                }

                // The template is loaded lazily, on the first run or after it was cleared or lost
                // through deserialization.
                if (TemplateLine1 == null || TemplateLine2 == null)
                {
                    var loadResult = LoadTemplate();
                    if (!loadResult.Success)
                    {
                        return loadResult;
                    }
                }

                PointF[] line1 = new PointF[2];
                PointF[] point1 = null;
                PointF[] line2 = new PointF[2];
                PointF[] point2 = null;
                var index = 0;
                var result = GraspLine(Image, index, 0, false);
                if (result.Data != null)
                {
                    line1 = result.Data.Line;
                    point1 = result.Data.Points;
                    // Edge points are drawn as blue dots with radius 2 before the success check,
                    // so a failed search still shows the points it did find.
                    _outputRoiDatas.AddRange(point1.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
                }
                if (!result.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = result.Message
                    };
                }

                index = 1;
                result = GraspLine(Image, index, 0, false);
                if (result.Data != null)
                {
                    line2 = result.Data.Line;
                    point2 = result.Data.Points;
                    _outputRoiDatas.AddRange(point2.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
                }
                if (!result.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = result.Message
                    };
                }
                line2 = result.Data.Line;
                point2 = result.Data.Points;

                PointF intersection;
                
                // The intersection outputs are updated only when the current lines intersect;
                // otherwise they keep their earlier values.
                if(PointUtility.GetIntersection4Lines(line1[0], line1[1], line2[0], line2[1],out intersection))
                {
                    OutputProperties["IntersectionX"].Value 
                        = intersection.X;
                    OutputProperties["IntersectionY"].Value 
                        = intersection.Y;
                }
                
                var cameraGeometry = global::EVSArithmCaller.PositionCorrection.getInstance(TemplateAlgorithmType) as PositionCorrectGeometry;

                var fMatrix = new float[0];

                // The matrix maps the template lines to the current lines; if it cannot be
                // computed, the identity matrix is used instead, so the ROIs stay where they are,
                // and the native error is logged.
                if (!cameraGeometry.getCorrectMatrix(PositionCorrectionGeometryLineInfo(TemplateLine1), PositionCorrectionGeometryLineInfo(TemplateLine2), PositionCorrectionGeometryLineInfo(line1), PositionCorrectionGeometryLineInfo(line2), ref fMatrix))
                {
                    // The 3x3 identity is stored row by row: 1,0,0 / 0,1,0 / 0,0,1.
                    fMatrix = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
                    LoggerHelper.Debug("PositionCorrectionByEdgeAndAngle.DoRun() 位置补正失败:" + EVSArithm.LastError);
                }

                PointF p1 = line1[0];
                PointF p2 = line1[1];
                PointF p3 = line2[0];
                PointF p4 = line2[1];
                // This intersection is used only to draw the connecting segments and the marker
                // below.
                PointUtility.GetIntersection4Lines(p1, p2, p3, p4, out PointF pIntersection);

                // TransformRoi reads the matrix from PositionCorrectionInfo, so it has to be
                // stored there before the call.
                PositionCorrectionInfo.TransformMatrix = fMatrix;

                TransformRoi(PositionCorrectionInfo);

                // Invariant culture keeps '.' as the decimal separator; under a German culture 1.5
                // would become "1,5" and clash with the ',' that separates values.
                OutputProperties["TransformMatrix"].Value = PositionCorrectionInfo.TransformMatrix.Select(x => x.ToString(CultureInfo.InvariantCulture)).Join(',');
               
                // The overlay draws both detected lines, segments from the intersection to each
                // line's two endpoints, and a radius-4 marker at the intersection.
                _outputRoiDatas.Add(new RenderLine(line1[0], line1[1]));
                _outputRoiDatas.Add(new RenderLine(line2[0], line2[1]));
                _outputRoiDatas.Add(new RenderLine(pIntersection, line1[0]));
                _outputRoiDatas.Add(new RenderLine(pIntersection, line1[1]));
                _outputRoiDatas.Add(new RenderLine(pIntersection, line2[0]));
                _outputRoiDatas.Add(new RenderLine(pIntersection, line2[1]));
                _outputRoiDatas.Add(new RenderPoint(pIntersection) { Radius = 4 });

                return new OperationResult
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS"
                };

            }
            catch (Exception ex)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "直线的位置和角度补正出错:" + ex.Message
                };
            }
        }

        /// <summary>
        /// The clone gets its own arrays for the two template lines, copied point by point, so
        /// changing one tool's template array does not change the other's.
        /// </summary>
        public override object Clone()
        {
            var result = (PositionCorrectionByEdgeAndAngle) base.Clone();

            result.TemplateLine1 = TemplateLine1 == null ? null : new PointF[TemplateLine1.Length];
            if (TemplateLine1 != null)
            {
                for (var i = 0; i < TemplateLine1.Length; i++)
                {
                    result.TemplateLine1[i] = TemplateLine1[i];
                }
            }

            result.TemplateLine2 = TemplateLine2 == null ? null : new PointF[TemplateLine2.Length];
            if (TemplateLine2 != null)
            {
                for (var i = 0; i < TemplateLine2.Length; i++)
                {
                    result.TemplateLine2[i] = TemplateLine2[i];
                }
            }

            return result;
        }

        /// <summary>
        /// There are two grasp-line ROIs, and each tool instance gives them new GUIDs.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "边缘搜索线 1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "边缘搜索线 2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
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
        /// Takes the first two points of the array as the start and end of the line; the array must
        /// hold at least two points.
        /// </summary>
        private PositionCorrectGeometry.LineInfo PositionCorrectionGeometryLineInfo(PointF[] points)
        {
            return new PositionCorrectGeometry.LineInfo
            {
                start = points[0],
                end = points[1]
            };
        }
    }
}
