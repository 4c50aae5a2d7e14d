/*
 * Wraps PictureProcessArithm.BottomHistogramGray as a preprocessor that, per its summary, sets a
 * chosen fraction of the darkest gray pixels to 0. Run reads the BlackCut fraction from
 * InputProperties and passes it with the image to the native call. It returns the same Bitmap as
 * Data, with success and LastError taken from that call.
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
    /// 通过直方图置底保证灰度图中指定比例的最暗像素值为0
    /// </summary>
    [JsonSerializeFlagAttribute("a5b38cee-b7c2-48ad-af35-203074a6d4a6")]
    [Preprocessor("BottomHistogramGray", "直方图置底", "通过直方图置底保证灰度图中指定比例的最暗像素值为0")]
    public class BottomHistogramGray : AbstractPreprocessor
    {
        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList =
        {
            new InputProperty
            {
                // BlackCut is a fraction in [0, 1], not a percentage; the default 0.1 asks for the
                // darkest tenth of the pixels.
                Code = "BlackCut",
                Name = "暗区切割比例",
                Description = "暗区切割比例",
                ValueType = PropertyValueType.Float,
                DefaultValue = 0.1f,
                MinValue = 0,
                MaxValue = 1
            }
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

                float blackCut = (InputProperties["BlackCut"].Value as object).ParseFloat();

                // The value goes to the native routine as parsed; the 0 to 1 bound is stated only
                // in the property definition.
                bool result = PictureProcessArithm.BottomHistogramGray(image, blackCut);

                return new OperationResult<Bitmap>()
                {
                    Success = result,
                    Message = result ? "" : PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; they become a failed result with the exception
                // message.
                return new OperationResult<Bitmap>() { Success = false, Message = ex.Message };
            }
        }
    }
}
