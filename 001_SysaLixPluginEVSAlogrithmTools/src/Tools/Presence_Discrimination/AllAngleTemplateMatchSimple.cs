/*
 * Finds a template cut from a reference image inside the current image at any rotation, and
 * reports confidence, centre and angle. LoadTemplate cuts the first canvas rectangle out of
 * DetectionReferenceImage, preprocesses it and registers it with the native matcher, which returns
 * the TemplateID that DoRun and Clone share. DoRun loads the template on first use (TemplateID
 * below zero) and then matches inside the second canvas rectangle. When confidence is positive, it
 * draws the found centre and the template's feature points, rotated by the found angle. Resetting
 * TemplateID to -1 forces the next run to register the template again.
 */
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSLib.Common;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;


namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Presence_Discrimination
{
    /// <summary>
    /// 模板（全角度）
    /// 模板匹配通用（支持全角度）版本。
    /// 特征点不能太模糊或者太清楚，太模糊的话一个图可以有多个对象特征点识别不唯一，临界差异大，不能太清楚的话正常图像之间差异太小找不出对象候选
    /// 使用特征点来搜索对象的候选集合，特征点相似的就作为候选
    /// 轮廓边缘搜索所特征点在此感兴趣区域内选取特征点
    /// 考虑到光线不同或者光滑物体影射情况，用这种特征点+内容匹配的方式来实现
    /// </summary>
    [JsonSerializeFlag("5da3dea9-f270-4364-b93f-33ebe292e8ce")]
    [AlgorithmTool("PresenceDiscrimination", "AllAngleTemplateMatchSimple", "模板（全角度）", "在图片中寻找预先设定的图形模板，实物旋转角度可以是任意角度。特征点用于快速定位候选区域，找到候选区域后使用内容进行匹配。", 999, true)]
    public class AllAngleTemplateMatchSimple : AbstractAlgorithmCanvasTool, ITemplateAlgorithmTool
    {
        /// <summary>
        /// The nested array is flattened, then joined with an empty array, so the list is the three
        /// properties in this order. Their Code strings are the keys DoRun and LoadTemplate use to
        /// read InputProperties.
        /// </summary>
        static readonly InputProperty[] InputList = new[] { new[] { 
            new InputProperty
            {
                // Read only in LoadTemplate, where it is passed to template registration, so a
                // change takes effect only after the template is loaded again.
                Code = "BoundaryConsistency",
                Name = "边界浓淡差",
                Description = "特征区域跟周围的像素浓淡差，取值范围[10-200]",
                ValueType = PropertyValueType.INT,
                DefaultValue = 30,
                MinValue = 10,
                MaxValue = 200,
            },
            new InputProperty
            {
                Code = "MinMatchRation",
                Name = "最小轮廓匹配度",
                Description = "轮廓检测的匹配度小于此值则认为没找到需要匹配的图形，取值范围(0-1]",
                ValueType = PropertyValueType.FLOAT,
                DefaultValue = 0.85f,
                MinValue = 0.1f,
                MaxValue = 1f,
            },
            new InputProperty
            {
                Code = "LoadTemplate",
                Name = "加载模板",
                Description = "重新加载模板。如果模板或加速等级参数已经改变，需设为True",
                ValueType = PropertyValueType.BOOL,
                DefaultValue = false,
            },
        } }.SelectMany(array => array).Union(new InputProperty[] {
        }).ToArray();
        /// <summary>
        /// DoRun writes all four values on every successful match, including matches with zero
        /// reliability.
        /// </summary>
        static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new OutputProperty
            {
                // Any value above zero makes DoRun draw the centre and feature points.
                Code = "Reliability",
                Name = "可信度",
                ValueType = PropertyValueType.FLOAT,
                IsJudgeCondition = true,
                Description = "检测结果的可信度",
            },
            new OutputProperty
            {
                Code = "Center_X",
                Name = "中心点坐标X",
                ValueType = PropertyValueType.FLOAT,
                IsJudgeCondition = true,
                Description = "中心点坐标X",
            },
            new OutputProperty
            {
                Code = "Center_Y",
                Name = "中心点坐标Y",
                ValueType = PropertyValueType.FLOAT,
                IsJudgeCondition = true,
                Description = "中心点坐标Y",
            },
            new OutputProperty
            {
                Code = "Angle",
                Name = "旋转角度",
                ValueType = PropertyValueType.FLOAT,
                IsJudgeCondition = true,
                Description = "旋转角度",
            },
        };
        /// <summary>
        /// Order matters because both methods index this list. Index 0 is the rectangle cut from
        /// the reference image as the template, and index 1 is the rectangle passed to the matcher.
        /// </summary>
        public override System.Collections.Generic.List<CanvasToolInfo> CanvasTools { get; set; } = new System.Collections.Generic.List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "模板" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "搜索区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
        };

        /// <summary>
        /// Not serialized, so a deserialized tool starts at -1 and registers its template again on
        /// first run or clone.
        /// </summary>
        [JsonIgnore]
        public int TemplateID { get; private set; } = -1;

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
            var candidateRegion = CanvasTools[0].AutoRoiData; //候选区域
            var templateRegion = CanvasTools[1].AutoRoiData;  //模板区域

            // nameof(LoadTemplate) yields "LoadTemplate", the Code of the BOOL input. The flag is
            // honoured only in edit mode, so normal runs keep the registered template.
            if (editMode && InputProperties[nameof(LoadTemplate)].Value.ParseBool())
            {
                TemplateID = -1;
            }

            if (TemplateID < 0)
            {
                // A failed load returns its message at once and leaves TemplateID negative, so the
                // next run tries again.
                var a = LoadTemplate();
                if (!a.Success)
                {
                    return a;
                }
            }

            var angleRange = 180f; //旋转角度范围
            var minTheta = InputProperties["MinMatchRation"].Value.ParseFloat();        //最小百分比
            var targetObj = -1; //最大匹配对象个数

            // Only the rounded second rectangle limits the search. The template is identified by
            // TemplateID alone.
            var result = EVSArithmCaller.EVSArithm.Instance.matchGray8(
                TemplateID,
                Image,
                angleRange,
                minTheta,
                targetObj,
                Rectangle.Round(templateRegion.Rectangle));

            // A null result is reported with the matcher's last error text, and no outputs are
            // written.
            if (result == null)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = EVSArithmCaller.EVSArithm.LastError
                };
            }

            OutputProperties["Reliability"].Value = result.Reliability; //置信度
            // The offsets are measured from the image centre, computed with integer division.
            // Example: width 640 and OffX 12 gives 320 + 12 = 332; width 641 also gives 320 + 12.
            OutputProperties["Center_X"].Value = Image.Width / 2 + result.OffX;     //中心位置X
            OutputProperties["Center_Y"].Value = Image.Height / 2 + result.OffY;    //中心位置Y
            OutputProperties["Angle"].Value = result.Angle;                         //角度

            if (result.Reliability > 0)
            {
                var rp = new EVSCore.Shape.RenderPoint
                {
                    Location = new PointF(OutputProperties["Center_X"].Value.ParseFloat(), OutputProperties["Center_Y"].Value.ParseFloat()),
                    Radius = 5
                };
                _outputRoiDatas.Add(rp);

                // "0" matches bold.ToString() used when LoadTemplate registered the template.
                var charactors = EVSArithmCallerUtility.PositionCorrectMatchGetCharactors("0", TemplateID);
                foreach (var point in charactors)
                {
                    // Points are shifted so they are relative to the centre of the first
                    // rectangle. Example: a 100x60 rectangle and point (70, 30) gives (20, 0).
                    float pointX = point.X - candidateRegion.Width / 2f;
                    float pointY = point.Y - candidateRegion.Height / 2f;
                    // The vector is rotated by the found angle and then placed at the drawn
                    // centre. With centre (332, 235) and no rotation, (20, 0) is drawn at (352,
                    // 235).
                    Geometry.VectorUtility.RotateVector(ref pointX, ref pointY, result.Angle);
                    var outputRect = new EVSCore.Shape.RenderPoint
                    {
                        Location = new PointF(pointX + rp.CenterX, pointY + rp.CenterY),
                        Radius = 3
                    };
                    _outputRoiDatas.Add(outputRect);
                }
            }

            // Success means the matcher ran, even when reliability is zero; callers judge the
            // result from the outputs.
            return new OperationResult
            {
                Success = true,
                Code = "0",
                Message = "SUCCESS"
            };
        }

        public override object Clone()
        {
            // A template not registered yet (after a restart) is registered here, once, so that the
            // clones detection makes for each part share it.
            if (TemplateID < 0)
            {
                // The result is ignored. If loading fails, the clone inherits -1 and tries to load
                // again on its own first run.
                LoadTemplate();
            }
            var obj = (AllAngleTemplateMatchSimple)base.Clone();
            obj.TemplateID = TemplateID;
            return obj;
        }

        public OperationResult LoadTemplate()
        {
            // Without a reference image there is nothing to cut a template from, and TemplateID
            // stays unchanged.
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

            // The rectangle's centre, size and angle define the rotated area getSub cuts out.
            // Values are truncated to int.
            var data = CanvasTools[0].RoiData; //候选框数据

            Bitmap matchSubImage = null;
            EVSArithmCaller.EVSArithm.Instance.getSub(
                DetectionReferenceImage.BitmapImage,
                (int)data.CenterX,
                (int)data.CenterY,
                (int)data.Width,
                (int)data.Height,
                data.Angle,
                ref matchSubImage);

            if (matchSubImage != null)
            {
                // The region is expressed in the sub-image's own coordinates, centred on it,
                // because preprocessing runs on the cut-out rather than on the full reference
                // image.
                var region = new DetectionRegion
                {
                    Region = new EVSCore.GraspRoi.SetRectRoi
                    {
                        Location = new PointF(data.Width / 2f, data.Height / 2f), //以自己的中心点为基准点
                        Width = data.Width,
                        Height = data.Height,
                        Angle = data.Angle,
                    }
                };
                var ret = Preprocessors.Run(matchSubImage, DetectionReferenceImage.BitmapImage, region);
                if (!ret.Success)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "模板区域预处理出错"
                    };
                }

                var bitmap = ret.Data;

                int bold = 0;
                int boundaryConsistency = InputProperties["BoundaryConsistency"].Value.ParseInt();

                // The current TemplateID is passed in, and the returned ID replaces it. From then
                // on, DoRun and Clone use that ID.
                TemplateID = bitmap.PositionCorrectMatchLoadTemplate(boundaryConsistency, bold.ToString(), TemplateID);

                // Preprocessing may return the same bitmap it was given. It is disposed here only
                // when it is a separate object, so the same bitmap is never disposed twice.
                if (ret.Data != matchSubImage)
                {
                    ret.Data.Dispose();
                }
                matchSubImage.Dispose();

                return new OperationResult
                {
                    Success = true,
                };
            }
            else
            {
                // The native call left no sub-image, so TemplateID is not touched.
                return new OperationResult
                {
                    Success = false,
                    Message = "获取模板图像出错"
                };
            }
        }
    }
}
