/*
 * Shifts and stretches image brightness through PictureProcessArithm.adjustContrast. InputList
 * declares an integer Offset and a float Span; Run reads both and calls the native routine with
 * the image. On success it returns the same Bitmap as Data. If the native call returns false, Run
 * returns at once with LastError and no Data.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.PluginCore.Json;
using PictureProcessCaller;
using System;
using System.Drawing;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{

    /// <summary>
    /// 调整图像整体的明度
    /// </summary>
    [JsonSerializeFlagAttribute("f997c1dd-f5b9-4beb-ab6b-5943ef64db77")]
    [Preprocessor("ContrastConversion", "对比度转换", "调整图像整体的明度")]
    public class ContrastConversion : AbstractPreprocessor
    {
        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList =
        {
            new InputProperty
            {
                // Offset runs from -255 to 255 with default 0; per its description, higher values
                // brighten and lower values darken.
                Code = "Offset",
                Name = "偏移",
                Description = "数值上升时，图像明亮、下降时则变暗，取值范围[-255~255]",
                ValueType = PropertyValueType.Int,
                DefaultValue = 0,
                MinValue = -255,
                MaxValue = 255
            },
            new InputProperty
            {
                Code = "Span",
                Name = "跨度",
                Description = "数值上升时，对比度增强、下降时对比度减弱，取值范围[0.1~10]",
                ValueType = PropertyValueType.Float,
                DefaultValue = 1,
                MinValue = 0.1,
                MaxValue = 10
            },
        };

        /// <summary>
        /// 获取输入属性定义
        /// </summary>
        /// <returns>输入属性定义</returns>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 执行前处理
        /// </summary>
        /// <param name="image">输入图像</param>
        /// <param name="detectionRegion">検出領域</param>
        /// <returns>运行结果</returns>
        public override OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null)
        {
            try
            {
                if (image == null)
                    return new OperationResult<Bitmap>() { Success = false, Message = "缺少图像" };

                int offset = (InputProperties["Offset"].Value as object).ParseInt();
                // Mind the argument order in the call below: span comes before offset, the reverse
                // of the order the properties are declared in.
                float span = (InputProperties["Span"].Value as object).ParseFloat();

                // Failure returns early without Data, so callers get no image back when the native
                // call returns false.
                if (!PictureProcessArithm.adjustContrast(image, span, offset))
                    return new OperationResult<Bitmap>() { Success = false, Message = PictureProcessArithm.LastError };

                // Success is fixed at true here because the false case has already returned.
                return new OperationResult<Bitmap>()
                {
                    Success = true,
                    Message = "",
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or from the native call come back as a failed result
                // with the exception text.
                return new OperationResult<Bitmap>() { Success = false, Message = ex.Message };
            }
        }
    }
}
