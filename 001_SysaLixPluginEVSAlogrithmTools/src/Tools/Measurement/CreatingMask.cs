/*
 * Turns an 8-bit grayscale image into a mask, using the first active canvas ROI and the NG ROI
 * regions. DoRun rejects a missing image or one that is not 8-bit. It then passes Image and both
 * point sets to EVSArithm.createMask, and calls inverseGray when MaskROIArea is false, which swaps
 * which side of the ROI ends up masked. No new bitmap is created: the same Image object is
 * returned as Data, and no output properties are declared.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;
using PictureProcessCaller;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [AlgorithmToolAttribute("ImageProcessing", "CreatingMask", "生成遮罩", "根据屏蔽区域生成遮罩，0为遮罩区域，255为有效区域", 999, true)]
    [JsonSerializeFlag("7c013cd3-a2bf-48b9-b6d8-181602496b80")]
    public class CreatingMask : AbstractAlgorithmCanvasTool
    {
        #region props
        /// <summary>
        /// 属性集合
        /// </summary>
        private static readonly InputProperty[] InputList =
            new[]
            {
                new InputProperty[]
                {

                },
            }.SelectMany(array => array).Union(new[]
            {
                new InputProperty
                {
                    // DoRun reads this value. True keeps the createMask result as it is, and false
                    // passes the image through PictureProcessArithm.inverseGray afterwards.
                    Code = "MaskROIArea",
                    Name = "ROI内区域为遮罩区域",
                    Description = "此值为true，则把ROI内部区域设置为遮罩区域；此值为false，则把ROI外部区域设置为遮罩区域",
                    ValueType = PropertyValueType.Bool,
                    DefaultValue = true,
                }
            }).ToArray();



        public override bool SupportMaskRoi { get { return false; } }


        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {

        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        } 
        #endregion
        /// <summary>
        /// No default list is created here, so the list must be assigned before DoRun, which reads
        /// it directly.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            if (Image == null)
            {
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = "缺少图像"
                };
            }
            // This check runs before any ROI work, so an image that is not 8-bit fails with a
            // message instead of reaching createMask.
            if (!Image.Is8Bitmap())
            {
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = "图像必须为8位灰度图"
                };
            }

            // Only the first canvas tool with IsActived set supplies the mask ROI, and when none
            // is active, roi is null.
            var roi = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;

            var roiPoints = roi.GetRoiPoints(true);
            // The NG regions come from the whole CanvasTools list, not just from the active tool.
            var ngRoiPoints = CanvasTools.GetNgRoiPoints();

            EVSArithm.Instance.createMask( Image, roiPoints,  ngRoiPoints);
            // The false passed to ParseBool is its fallback argument, while the property's own
            // DefaultValue is true.
            if (!this.InputProperties["MaskROIArea"].Value.ParseBool(false))
            {
                PictureProcessArithm.inverseGray(this.Image);
            }

            // Data is the same Image object that createMask and inverseGray were called on.
            return new OperationResult<Bitmap>
            {
                Success = true,
                Message = "",
                Data = this.Image
            };
        }
    }
}
