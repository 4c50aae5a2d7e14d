/*
 * Shifts gray levels in the corner regions of an image by four per-corner offsets, which the
 * native adjustBrightnessLinear routine applies as a linear adjustment according to the attribute
 * text. Run reads the four offsets by their Code strings, passes them with the Bitmap, and on
 * success returns that same Bitmap as Data. If the native call returns false, Run exits early with
 * only the LastError message, so a failed result here carries no image. Exceptions are also caught
 * and turned into a failed result.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using PictureProcessCaller;
using System;
using System.Drawing;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [JsonSerializeFlag("27aeece7-26d0-418c-8fac-f9c85ba9453e")]
    [Preprocessor("LinearlyAdjustBrightness", "角区域明暗度调整", "线性调整图片角区域的明暗度", 999, true)]
    public class LinearlyAdjustBrightness : AbstractPreprocessor
    {
        /// <summary>
        /// One entry per corner, all with the range -255 to 255 and a default of 0. According to
        /// the descriptions, positive values brighten and negative values darken. The array is
        /// static and returned directly by GetInputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
                                                            {
                                                                new InputProperty
                                                                {
                                                                    // These Code strings are the exact keys Run uses to
                                                                    // fetch the offsets. Renaming one here without
                                                                    // changing Run leaves Run reading a key that is no
                                                                    // longer declared.
                                                                    Code = "GrayOffsetLeftTop",
                                                                    Name = "左上角",
                                                                    Description = "数值上升时，图像明亮、下降时则变暗，取值范围[-255~255]",
                                                                    ValueType = PropertyValueType.Decimal,
                                                                    DefaultValue = 0,
                                                                    MinValue = -255,
                                                                    MaxValue = 255
                                                                },
                                                                new InputProperty
                                                                {
                                                                    Code = "GrayOffsetRightTop",
                                                                    Name = "右上角",
                                                                    Description = "数值上升时，图像明亮、下降时则变暗，取值范围[-255~255]",
                                                                    ValueType = PropertyValueType.Decimal,
                                                                    DefaultValue = 0,
                                                                    MinValue = -255,
                                                                    MaxValue = 255
                                                                },
                                                                new InputProperty
                                                                {
                                                                    Code = "GrayOffsetLeftBottom",
                                                                    Name = "左下角",
                                                                    Description = "数值上升时，图像明亮、下降时则变暗，取值范围[-255~255]",
                                                                    ValueType = PropertyValueType.Decimal,
                                                                    DefaultValue = 0,
                                                                    MinValue = -255,
                                                                    MaxValue = 255
                                                                },
                                                                new InputProperty
                                                                {
                                                                    Code = "GrayOffsetRightBottom",
                                                                    Name = "右下角",
                                                                    Description = "数值上升时，图像明亮、下降时则变暗，取值范围[-255~255]",
                                                                    ValueType = PropertyValueType.Decimal,
                                                                    DefaultValue = 0,
                                                                    MinValue = -255,
                                                                    MaxValue = 255
                                                                }
                                                            };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null)
        {
            try
            {
                if (image == null)
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "缺少图像" };
                }

                // Offsets are read as int in the order left-top, right-top, left-bottom,
                // right-bottom, which is also the native call's argument order. Swapping two of
                // these lines would move an adjustment to a different corner.
                int offsetLeftTop = InputProperties["GrayOffsetLeftTop"].Value.ParseInt(0);
                int offsetRightTop = InputProperties["GrayOffsetRightTop"].Value.ParseInt(0);
                int offsetLeftBottom = InputProperties["GrayOffsetLeftBottom"].Value.ParseInt(0);
                int offsetRightBottom = InputProperties["GrayOffsetRightBottom"].Value.ParseInt(0);

                // The call is made even when all four offsets are 0, the defaults. For example,
                // 50, 0, 0, 0 asks for a brighter left-top corner while the other three corners
                // get an offset of 0.
                if (!PictureProcessArithm.adjustBrightnessLinear(image, offsetLeftTop, offsetRightTop, offsetLeftBottom, offsetRightBottom))
                {
                    // Data is left unset on this path, so the caller receives no image when the
                    // native adjustment reports failure.
                    return new OperationResult<Bitmap> { Success = false, Message = PictureProcessArithm.LastError };
                }

                // The returned Data is the same Bitmap object that came in.
                return new OperationResult<Bitmap> { Success = true, Message = "", Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }
    }
}
