/*
 * Counters corner darkening by calling PictureProcessArithm.correctBrightness on the image with
 * the single DarkenRatio setting from InputList. Run returns the same Bitmap as Data. It reports
 * failure only when the image is null or an exception is thrown.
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
    /// 纠正暗角
    /// </summary>
    [JsonSerializeFlagAttribute("c8ded2d5-691c-4bbb-8bd6-6599a7b964f9")]
    [Preprocessor("CorrectBrightness", "暗角纠正", "纠正图片的暗角效应")]
    public class CorrectBrightness : AbstractPreprocessor
    {
        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList =
        {
            new InputProperty
            {
                // DarkenRatio spans [0, 1] with default 0.5; per its description, larger values
                // make the corner areas brighter.
                Code = "DarkenRatio",
                Name = "暗角系数",
                Description = "数值越大，图像角上区域越亮，取值范围[0~1]",
                ValueType = PropertyValueType.Float,
                DefaultValue = 0.5,
                MinValue = 0,
                MaxValue = 1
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

                float ratio = (InputProperties["DarkenRatio"].Value as object).ParseFloat();
                // Success below depends only on this call returning without an exception.
                PictureProcessArithm.correctBrightness(image, ratio);

                // No LastError is consulted here, so Message is always empty on this path.
                return new OperationResult<Bitmap>()
                {
                    Success = true,
                    Message = "",
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Exceptions from parsing the ratio or from the native call are caught here and
                // returned as a failed result.
                return new OperationResult<Bitmap>() { Success = false, Message = ex.Message };
            }
        }
    }
}
