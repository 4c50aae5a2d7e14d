/*
 * Registers an image patch, cut from the reference image, as a template with the native matcher,
 * then searches each run image for it at any rotation and reports reliability, center and angle.
 * TemplateID holds the native handle, and -1 means nothing is registered. DoRun and Clone call
 * LoadTemplate whenever the handle is negative, and edit mode with LoadTemplate set to true forces
 * that state. LoadTemplate crops the first canvas ROI, preprocesses the crop and registers it.
 * DoRun matches inside the second canvas ROI and writes the outputs. When reliability is above
 * zero, it also draws the template ROI, the match center and the template's feature points.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.EVSLib.Common;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    /// <summary>
    /// 在图像中寻找针对判定区域设定的图像模板，输出匹配的位置坐标及旋转角度
    /// </summary>
    [JsonSerializeFlag("a2c99fb9-349d-4e96-87ba-71b37617d4a8")]
    [AlgorithmTool("PositionAngle", "AllAngleShadingPattern", "模板（全角度）", "在图片中寻找预先设定的图形模板，实物旋转角度可以是任意角度", 999, true)]
    public class AllAngleShadingPattern : AbstractAlgorithmCanvasTool, ITemplateAlgorithmTool
    {
        #region 输入输出参数定义

        /// <summary>
        /// The flattened part is an empty array, so the list is made of the three properties passed
        /// to Union.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[][] { new InputProperty[0] }
            .SelectMany(array => array)
            .Union(new InputProperty[]
            {
                new InputProperty()
                {
                    // Read only in LoadTemplate, so a new value takes effect once the template is
                    // registered again, not on the next run alone.
                    Code = "BoundaryConsistency",
                    Name = "边界浓淡差",
                    Description = "特征区域跟周围的像素浓淡差，取值范围[10-200]",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = (int) 30,
                    MinValue = 10,
                    MaxValue = 200
                },
                new InputProperty()
                {
                    Code = "MinProfileMatchRatio",
                    Name = "轮廓最小匹配度",
                    Description = "检测物体的轮廓匹配度小于此值则认为没找到需要匹配的图形，取值范围[0-1]",
                    ValueType = PropertyValueType.Float,
                    DefaultValue = 0.85,
                    MinValue = 0,
                    MaxValue =1
                },
                new InputProperty()
                {
                    Code = "LoadTemplate",
                    Name = "加载模板",
                    Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                    ValueType = PropertyValueType.Bool,
                    DefaultValue = false
                },
            }).ToArray();

        /// <summary>
        /// Outputs are written in this order on every successful match call, including when
        /// Reliability is zero.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty()
            {
                Code = "Reliability",
                Name = "可信度",
                Description = "检测结果的可信度",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition =true
            }, //0
            new OutputProperty()
            {
                Code = "Center_X",
                Name = "模板中心点X坐标",
                Description = "检测到的模板中心点在整个图像中的Y坐标",
                ValueType = PropertyValueType.Int,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Center_Y",
                Name = "模板中心点Y坐标",
                Description = "检测到的模板中心点在整个图像中的Y坐标",
                ValueType = PropertyValueType.Int,
                IsJudgeCondition = true
            },
            new OutputProperty()
            {
                Code = "Angle",
                Name = "角度",
                Description = "检测到的模板旋转的角度",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition = true
            }
        };

        #endregion 输入输出参数定义

        /// <summary>
        /// Not serialized, so a deserialized tool starts at -1 and registers its template on its
        /// first DoRun or Clone.
        /// </summary>
        [JsonIgnore]
        public int TemplateID
        {
            get;
            private set;
        } = -1;

        /// <summary>
        /// 获取输入参数列表
        /// </summary>
        /// <returns></returns>
        public override InputProperty[] GetInputProperties() => InputList;

        /// <summary>
        /// 获取输出参数列表
        /// </summary>
        /// <returns></returns>
        public override OutputProperty[] GetOutputProperties() => OutputList;


        /// <summary>
        /// Ensures a template handle exists, matches it in the search area, publishes the result
        /// and adds render shapes. It fails only when loading the template or the native match
        /// fails.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // The template ROI is used here only for drawing. The search-area rectangle limits
            // where matchGray8 looks.
            var algrogmRoiData = this.CanvasTools[0].AutoRoiData;//算法区域
            var detectionRoiData = this.CanvasTools[1].AutoRoiData;//检测区域
            // Outside edit mode the LoadTemplate input is ignored, so a changed template only
            // takes effect through an edit-mode run or a fresh instance.
            if (editMode && this.InputProperties["LoadTemplate"].Value.ParseBool(false))
            {
                TemplateID = -1;
            }
            if (TemplateID < 0)
            {
                // On failure the run returns the load result unchanged and leaves every output
                // untouched.
                var loadResult = this.LoadTemplate();
                if (!loadResult.Success)
                {
                    return loadResult;
                }
            }
            //获得参数值
            float maxAngle = 180;
            var minProfileMatchRatio = this.InputProperties["MinProfileMatchRatio"].Value.ParseFloat();
            int matchSpeed = -1;
            var matchInfo = EVSArithmCaller.EVSArithm.Instance.matchGray8(TemplateID, this.Image, maxAngle, minProfileMatchRatio, matchSpeed, Rectangle.Round(detectionRoiData.Rectangle));
            // A null result means the native call failed, and its last error text becomes the
            // message.
            if (matchInfo == null)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = EVSArithmCaller.EVSArithm.LastError
                };
            }
            this.OutputProperties["Reliability"].Value = matchInfo.Reliability;
            // The offsets are relative to the image center. For example, in a 640-wide image OffX
            // = -20 gives 320 - 20 = 300. Integer division and the int cast both truncate.
            this.OutputProperties["Center_X"].Value = (int)(matchInfo.OffX + this.Image.Width / 2);
            this.OutputProperties["Center_Y"].Value = (int)(matchInfo.OffY + this.Image.Height / 2);
            this.OutputProperties["Angle"].Value = matchInfo.Angle;
            // Reliability 0 still counts as a successful run. Only the drawing is skipped, and
            // judging is left to the Reliability output.
            if (matchInfo.Reliability > 0)//如果找到了模板
            {
                // This draws the template ROI where it was set, not at the matched position.
                OutputRoiData.Add(new RenderRectangle(new Point((int)algrogmRoiData.CenterX, (int)algrogmRoiData.CenterY), algrogmRoiData.Width, algrogmRoiData.Height, algrogmRoiData.Angle));//添加算法区域
                var centerPoint = new RenderPoint()
                {
                    Location = new PointF(this.OutputProperties["Center_X"].Value.ParseFloat(), this.OutputProperties["Center_Y"].Value.ParseFloat()),
                    Radius = 5
                };
                OutputRoiData.Add(centerPoint);//添加模板的中心点
                int index = 0;
                // Each feature point is shifted so it is relative to the template ROI's center,
                // rotated by the match angle and moved onto the match center. For a 100x60
                // template, the point (70,30) becomes (20,0). At angle 0 with the center at
                // (300,200), it is drawn at (320,200).
                foreach (var featurePoint in EVSArithmCallerUtility.PositionCorrectMatchGetCharactors(index.ToString(), TemplateID))
                {
                    float x = featurePoint.X - algrogmRoiData.Width / 2f;
                    float y = featurePoint.Y - algrogmRoiData.Height / 2f;
                    VectorUtility.RotateVector(ref x, ref y, matchInfo.Angle);
                    var matchAnchorPoint = new RenderPoint() { Location = new PointF(x + centerPoint.CenterX, y + centerPoint.CenterY), Radius = 3 };
                    OutputRoiData.Add(matchAnchorPoint);//添加模板的特征点
                }
            }
            return new OperationResult() { Success = true, Code = "0", Message = "SUCCESS" };
        }

        /// <summary>
        /// Order matters: DoRun and LoadTemplate read index 0 as the template and index 1 as the
        /// search area.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "模板" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
        };


        public override object Clone()
        {
            // A template not registered yet (after a restart) is registered here, once, so that the
            // clones detection makes for each part share it.
            if (TemplateID < 0)
            {
                LoadTemplate();
            }
            // The copy takes over the same handle, so it does not register a template of its own.
            var copy = base.Clone() as AllAngleShadingPattern;
            copy.TemplateID = this.TemplateID;
            return copy;
        }

        /// <summary>
        /// Crops the template ROI from the reference image, runs the preprocessors on the crop and
        /// registers the result. The handle that comes back becomes TemplateID.
        /// </summary>
        public OperationResult LoadTemplate()
        {
            // A reference image is required. Without one, TemplateID stays as it was.
            if (this.DetectionReferenceImage == null || this.DetectionReferenceImage.BitmapImage == null)
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "缺少基准图像"
                };
            }
            // Only 8-bit or 24-bit reference bitmaps are accepted.
            if (!this.DetectionReferenceImage.BitmapImage.Is8Or24Bitmap())
            {
                return new OperationResult()
                {
                    Success = false,
                    Message = "基准图像不是8位或24位"
                };
            }
            //获取子图
            var algrogmRoiData = this.CanvasTools[0].RoiData;//算法区域
            // The stored RoiData is used, not AutoRoiData, and its bounding rectangle is rounded
            // to whole pixels before cropping.
            Rectangle algrogmRoiDataRectangle = Rectangle.Round(this.CanvasTools[0].RoiData.Rectangle);
            var bitmap = ImageUtility.GetSubBitmap(this.DetectionReferenceImage.BitmapImage, algrogmRoiDataRectangle);
            if (bitmap != null)
            {
                //获取预处理过的图像,预处理区域
                var rotateRoiData = new SetRectRoi()
                {
                    Location = new PointF(algrogmRoiData.Width / 2f, algrogmRoiData.Height / 2f),
                    Width = algrogmRoiData.Width,
                    Height = algrogmRoiData.Height,
                    Angle = algrogmRoiData.Angle
                };
                // The region passed to the preprocessors is the template ROI re-centered in the
                // crop's own coordinates, keeping its size and angle.
                var detectionRegion = new DetectionRegion()
                {
                    Region = rotateRoiData
                };
                // The preprocessors receive both the crop and the full reference image, along with
                // the local region.
                var preprocessResult = this.Preprocessors.Run(bitmap, this.DetectionReferenceImage.BitmapImage, detectionRegion);
                if (!preprocessResult.Success)
                {
                    return new OperationResult()
                    {
                        Success = false,
                        Message = "模板区域预处理出错"
                    };
                }
                var preprocessedBitmap = preprocessResult.Data;
                //载入模板
                int index = 0;
                var boundaryConsistency = this.InputProperties["BoundaryConsistency"].Value.ParseInt();
                // The current handle is passed in as well, and the value returned replaces it.
                TemplateID = EVSArithmCallerUtility.PositionCorrectMatchLoadTemplate(preprocessedBitmap, boundaryConsistency, index.ToString(), TemplateID);
                // The preprocessed bitmap is disposed separately only when it is a different
                // object from the crop, so the same bitmap is not disposed twice.
                bitmap.Dispose();
                if (preprocessedBitmap != bitmap)
                {
                    preprocessedBitmap.Dispose();
                }
                return new OperationResult()
                {
                    Success = true
                };
            }
            // Reached when the crop returned null.
            return new OperationResult()
            {
                Success = false,
                Message = "获取模板图像出错"
            };
        }
    }
}
