/*
 * Counts the edges found inside a rotated rectangular region and marks each one on the image.
 * DoRun cuts the region out as an upright sub-image with getSub and runs detectEdgePositionXY on
 * it, using the scan type, direction, contrast and denoise width. The number of edge points goes
 * to "Count". Each point is then mapped back to image coordinates: it is shifted to the sub-image
 * center, rotated by the region angle and offset by the region center. The sub-image is disposed
 * in a finally block on every return path.
 */
using System.Collections.Generic;
using System.Drawing;

using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;

using EVSArithmCaller;
using SysaLix.PluginCore.Json;
using SysaLix.Geometry;
using RoiExtentions = SysaLix.EVSCore.Common.RoiExtentions;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Count
{
    [JsonSerializeFlag("652c28bc-291d-4955-bfaa-f7f8ca56d50e")]
    [AlgorithmToolAttribute("Count", "CountByEdge", "边缘", "在检测范围内检测出复数边缘，并输出边缘数", 999, true)]
    public class CountByEdge : AbstractAlgorithmCanvasTool
    {
        #region Input And Output

        private static readonly InputProperty[] InputList =
        {
            new InputProperty()
            {
                // The enum values 1, -1 and 0 are passed unchanged to detectEdgePositionXY as the
                // scan type.
                Code = "ScanType",
                Name = "检测方式",
                Description = "检测方式",
                ValueType = PropertyValueType.Enum,
                EnumItems = new EnumItem[]
                {
                    new EnumItem() { Name = "暗到明", Value = 1 },
                    new EnumItem() { Name = "明到暗", Value = -1 },
                    new EnumItem() { Name = "不区别", Value = 0 },
                },
                DefaultValue = 0
            },
            new InputProperty()
            {
                Code = "ScanDirection",
                Name = "检测方向",
                Description = "检测方向",
                ValueType = PropertyValueType.Enum,
                EnumItems = new EnumItem[]
                {
                    new EnumItem() { Name = "从上到下", Value = 1 },
                    new EnumItem() { Name = "从下到上", Value = 0 },
                    new EnumItem() { Name = "从左到右", Value = 3 },
                    new EnumItem() { Name = "从右到左", Value = 2 },
                },
                DefaultValue = 0
            },
            new InputProperty()
            {
                Code = "Contrast",
                Name = "浓淡差",
                ValueType = PropertyValueType.Number,
                Description = "边缘处的像素与周围背景的浓淡差",
                DefaultValue = 30,
                MinValue = 1,
                MaxValue = 255
            },
            new InputProperty()
            {
                Code = "DenoiseWidth",
                Name = "去噪宽度",
                ValueType = PropertyValueType.Number,
                Description = "去噪宽度",
                DefaultValue = 5,
                MinValue = 1,
                MaxValue = 999
            },
        };

        public override InputProperty[] GetInputProperties() => InputList;


        private static readonly OutputProperty[] OutputList =
        {
            new OutputProperty()
                { Code = "Count", Name = "个数", Description = "检测出的对象个数", ValueType = PropertyValueType.Number },
        };

        public override OutputProperty[] GetOutputProperties() => OutputList;

        #endregion

        /// <summary>
        /// This property has no initializer, and DoRun indexes [0], so the list must already hold
        /// at least one entry before a run.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            // The first canvas tool is used whether or not it is marked active.
            IRoiData targetRoiData = CanvasTools[0].AutoRoiData;
            var scanType = SystemExtension.ParseInt(InputProperties["ScanType"].Value, 0);
            var scanDirection = SystemExtension.ParseInt(InputProperties["ScanDirection"].Value, 0);
            var contrast = SystemExtension.ParseInt(InputProperties["Contrast"].Value, 0);
            var denoiseWidth = SystemExtension.ParseInt(InputProperties["DenoiseWidth"].Value, 0);
            PointF[] points = new PointF[0];
            Bitmap subImg = null;
            try
            {
                // The casts truncate the center and size. For example, a center X of 100.7 becomes
                // 100. The angle is passed unchanged.
                if (!EVSArithm.Instance.getSub(Image, (int)targetRoiData.CenterX, (int)targetRoiData.CenterY,
                    (int)targetRoiData.Width, (int)targetRoiData.Height, targetRoiData.Angle, ref subImg))
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "子图获取失败" };
                }
                if (!EVSArithm.Instance.detectEdgePositionXY(subImg, Rectangle.Empty, scanType, scanDirection, contrast, denoiseWidth,
                                                             ref points))
                {
                    return new OperationResult { Success = false, Message = EVSArithm.LastError };
                }
                // The count is written before the points are converted. It covers every detected
                // point and is not filtered.
                OutputProperties["Count"].Value = points.Length;
                for (int i = 0; i < points.Length; i++)
                {
                    // Coordinates are made relative to the sub-image center. Width/2 is integer
                    // division: in a 101×40 sub-image, the point (60, 10) becomes (10, -10).
                    double x = points[i].X - subImg.Width / 2;
                    double y = points[i].Y - subImg.Height / 2;
                    // The rotation uses the same angle that getSub received. Adding the region
                    // center then gives full-image coordinates.
                    VectorUtility.RotateVector(ref x, ref y, targetRoiData.Angle);
                    var roiPoint = new RenderPoint()
                    {
                        Location = new PointF((float)(x + targetRoiData.CenterX),
                                              (float)(y + targetRoiData.CenterY)),
                        Radius = 3
                    };
                    _outputRoiDatas.Add(roiPoint);
                }
                return new OperationResult() { Success = true };
            }
            finally
            {
                // Runs on every path, including the two early failure returns.
                subImg?.Dispose();
            }
        }
    }
}
