/*
 * Adjusts contrast only within a gray band through the four-argument
 * PictureProcessArithm.adjustContrast call. InputList declares start and end brightness as
 * integers and Span as a float. Run reads all three and passes span first, then start, then end.
 * On a false return it fails at once with LastError and no Data; otherwise it returns the input
 * Bitmap as Data.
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
    [JsonSerializeFlagAttribute("676389c2-e006-4a3c-94dd-332f3348ca7d")]
    [Preprocessor("ContrastConversionEx", "对比度转换Ex", "调整图像整体的明度")]
    public class ContrastConversionEx : AbstractPreprocessor
    {
        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList =
        {
            new InputProperty
            {
                // Start and end each lie in [0, 255] and, per their descriptions, bound the gray
                // range the adjustment acts on, with both ends included; the defaults 0 and 255
                // cover every gray level.
                Code = "StartBrightness",
                Name = "起始亮度",
                Description = "图像灰度值大于等于此值的会起作用，取值范围[0~255]",
                ValueType = PropertyValueType.Int,
                DefaultValue = 0,
                MinValue = 0,
                MaxValue = 255
            },
            new InputProperty
            {
                Code = "EndBrightness",
                Name = "结束亮度",
                Description = "图像灰度值小于等于此值的会起作用，取值范围[0~255]",
                ValueType = PropertyValueType.Int,
                DefaultValue = 255,
                MinValue = 0,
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
                // This check comes before the properties are read, so a missing image fails
                // without touching InputProperties.
                if (image == null)
                    return new OperationResult<Bitmap>() { Success = false, Message = "缺少图像" };

                // The three values go to the native call in the order span, start, end, which
                // differs from the declaration order above.
                float span = (InputProperties["Span"].Value as object).ParseFloat();
                int startBrightness = (InputProperties["StartBrightness"].Value as object).ParseInt();
                int endBrightness = (InputProperties["EndBrightness"].Value as object).ParseInt();

                // Returning early here keeps Data unset on failure, so the path below can always
                // report true.
                if (!PictureProcessArithm.adjustContrast(image, span, startBrightness, endBrightness))
                    return new OperationResult<Bitmap>() { Success = false, Message = PictureProcessArithm.LastError };

                return new OperationResult<Bitmap>()
                {
                    Success = true,
                    Message = "",
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Exceptions become a failed result rather than propagating to the caller.
                return new OperationResult<Bitmap>() { Success = false, Message = ex.Message };
            }
        }
    }
}
