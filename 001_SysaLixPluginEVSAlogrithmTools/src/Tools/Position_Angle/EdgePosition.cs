/*
 * Reports one edge found inside a rotated rectangle ROI, both in ROI (sub-image) coordinates and
 * in whole-image coordinates. DoRun crops the ROI into a sub-image with getSub and runs the native
 * X/Y edge detector on it. It takes only the first returned point, stores it as the ROI position,
 * and then maps it back into the image. To map it, it offsets the point from the sub-image centre,
 * rotates it by the ROI angle and adds the ROI centre. The cropped bitmap is disposed in a finally
 * block, so it is released on every return path.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using static SysaLix.EVSCore.AlgorithmTools.AbstractAlgorithmCanvasTool;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    [JsonSerializeFlag("679ae235-ee9f-469d-9af3-e4c51eac33d4")]
    [AlgorithmTool("PositionAngle", "EdgePosition", "边缘的位置", "检测范围内的边缘（X或者Y方向），并输出位置。该设定适用于检测对象物的边缘坐标", 999, true)]
    public class EdgePosition : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and shared by all instances.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static EdgePosition()
        {
            // A single group of properties is flattened into the final array. Extra groups could
            // be added as further inner arrays.
            InputList = new[]
            {
                new[]
                {
                    new InputProperty {
                        // The values 1, -1 and 0 go unchanged to the detector as the scan type.
                        Code = "ScanType",
                        Name= "检测方式",
                        Description="检测方式",
                        ValueType=PropertyValueType.Enum,
                        EnumItems=new EnumItem[]
                        {
                            new EnumItem { Name="暗到明",Value=1 },
                            new EnumItem { Name="明到暗",Value=-1 },
                            new EnumItem { Name="不区别",Value=0 }
                        },
                        DefaultValue=0
                    },
                    new InputProperty
                    {
                        Code = "ScanDirection",
                        Name = "检测方向",
                        Description = "检测方向",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new EnumItem[]
                        {
                            new EnumItem { Name = "从上到下", Value = 1 },
                            new EnumItem { Name = "从下到上", Value = 0 },
                            new EnumItem { Name = "从左到右", Value = 3 },
                            new EnumItem { Name = "从右到左", Value = 2 }
                        },
                        DefaultValue = 0
                    },
                    new InputProperty
                    {
                        Code = "Contrast",
                        Name = "浓淡差",
                        ValueType = PropertyValueType.Int,
                        Description = "边缘处的像素与周围的最小浓淡差",
                        DefaultValue = 30,
                        MinValue = 1,
                        MaxValue = 255
                    },
                    new InputProperty
                    {
                        Code = "DenoiseWidth",
                        Name = "去噪宽度",
                        ValueType = PropertyValueType.Int,
                        Description = "去噪宽度",
                        DefaultValue = 5,
                        MinValue = 1,
                        MaxValue = 999
                    }
                }
            }.SelectMany(array => array).ToArray();

            // The ROI outputs are in sub-image pixels. The image outputs are the same point after
            // it is rotated and shifted back into the full image.
            OutputList = new[] {
                new OutputProperty {
                    Code = "Image_Position_X",
                    Name = "边缘位置中心在图像中的坐标X",
                    Description = "边缘位置中心在图像中的坐标X",
                    ValueType = PropertyValueType.Decimal,
                    IsJudgeCondition=true
                },
                new OutputProperty {
                    Code = "Image_Position_Y",
                    Name = "边缘位置中心在图像中的坐标Y",
                    Description = "边缘位置中心在图像中的坐标Y",
                    ValueType = PropertyValueType.Decimal,
                    IsJudgeCondition=true
                },
                new OutputProperty {
                    Code = "ROI_Position_X",
                    Name = "边缘位置中心在ROI中的坐标X",
                    Description = "边缘位置中心在ROI中的坐标X",
                    ValueType = PropertyValueType.Decimal,
                    IsJudgeCondition=true
                },
                new OutputProperty {
                    Code = "ROI_Position_Y",
                    Name = "边缘位置中心在ROI中的坐标Y",
                    Description = "边缘位置中心在ROI中的坐标Y",
                    ValueType = PropertyValueType.Decimal,
                    IsJudgeCondition=true
                }                
            };
        }

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// There is no initial value here, so the list must be assigned with at least one entry
        /// before DoRun, which reads index 0.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get ; set ; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The ROI's centre, size and angle define both the crop and the mapping back to the
            // image.
            IRoiData roiData = CanvasTools[0].AutoRoiData;

            int scanType = InputProperties["ScanType"].Value.ParseInt();
            int scanDirection = InputProperties["ScanDirection"].Value.ParseInt();
            int constrast = InputProperties["Contrast"].Value.ParseInt();
            int denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt();
            PointF[] edgePoint = new PointF[] { };
            // Starts as null so that the finally block can dispose it even when getSub fails
            // before assigning it.
            Bitmap sub = null;
            try
            {
                // The centre and size are truncated to int before cropping.
                if (!EVSArithm.Instance.getSub(Image, (int)roiData.CenterX, (int)roiData.CenterY, (int)roiData.Width, (int)roiData.Height, roiData.Angle, ref sub))
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "子图获取失败"
                    };
                }

                // The detector fills edgePoint through ref; on a false return its last error text
                // becomes the message.
                if (!EVSArithm.Instance.detectEdgePositionXY(sub, System.Drawing.Rectangle.Empty, scanType, scanDirection, constrast, denoiseWidth, ref edgePoint))
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = EVSArithm.LastError
                    };
                }

                // The detector can succeed and still return no points, so that case is reported as
                // its own failure.
                if (edgePoint == null || edgePoint.Length == 0)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "未检测到边缘"
                    };
                }

                // Only the first detected edge is reported, even when the detector returns
                // several.
                OutputProperties["ROI_Position_X"].Value = edgePoint[0].X;
                OutputProperties["ROI_Position_Y"].Value = edgePoint[0].Y;


                PointF[] temp = new PointF[edgePoint.Length];
                // The loop body runs only for index 0, so only the first edge point is mapped into
                // the image.
                for (int i = 0; i < 1; i++)
                {

                    // Centring uses integer halves of the sub-image size. For a 100x60 sub-image
                    // and an edge at (70,30), this gives (20,0). With angle 0 and an ROI centre of
                    // (200,150), the image point becomes (220,150).
                    float x1 = edgePoint[i].X - sub.Width / 2;
                    float y1 = edgePoint[i].Y - sub.Height / 2;

                    // The offset is rotated by the ROI angle through VectorUtility, so the point
                    // follows the ROI's rotation before it is shifted to the ROI centre.
                    VectorUtility.RotateVector(ref x1, ref y1, roiData.Angle);

                    var renderPoint = new RenderPoint
                    {
                        Location = new PointF(x1 + roiData.CenterX, y1 + roiData.CenterY),
                        Radius = 3
                    };
                    // The mapped point is drawn with radius 3 as the tool's render output.
                    this._outputRoiDatas.Add(renderPoint);
                    // The image position is the rendered point, turned with the ROI.
                    OutputProperties["Image_Position_X"].Value = renderPoint.CenterX;
                    OutputProperties["Image_Position_Y"].Value = renderPoint.CenterY;

                    temp[i] = new PointF(renderPoint.CenterX,renderPoint.CenterY);
                }

                return new OperationResult { Success = true };
            }
            finally
            {
                // Runs after every return in the try block, including the early failures.
                sub?.Dispose();
            }
        }
    }
}
