/*
 * Applies a gamma adjustment to an 8-bit gray image through PictureProcessArithm.Bigamma. Run
 * reads the single Gamma setting declared in InputList as a float and hands it over with the
 * image. It returns the input Bitmap as Data, with success taken from the native call's result.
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
    /// 对8位灰度图进行Gamma纠正，Gamma为1没有效果，小于1图像变亮，大于1图像变暗
    /// </summary>
    [JsonSerializeFlagAttribute("caa539d1-3fe9-404b-ba8b-0ea82b1796ed")]
    [Preprocessor("BidirectionalGammaCorrection", "双向Gamma纠正", "对8位灰度图进行Gamma纠正，Gamma为1没有效果，小于1图像变亮，大于1图像变暗")]
    public class BidirectionalGammaCorrection : AbstractPreprocessor
    {
        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList =
        {
            new InputProperty
            {
                // The range is 0 to 10 with default 1; per the summary, 1 leaves the image as it
                // is, values below 1 brighten and values above 1 darken.
                Code = "Gamma",
                Name = "Gamma参数",
                Description = "Gamma参数",
                ValueType = PropertyValueType.Float,
                DefaultValue = 1f,
                MinValue = 0,
                MaxValue = 10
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

                // Gamma is parsed as a float here, matching its Float ValueType.
                float gamma = (InputProperties["Gamma"].Value as object).ParseFloat();

                bool result = PictureProcessArithm.Bigamma(image, gamma);

                // On a false result Message carries PictureProcessArithm.LastError; Data is the
                // input Bitmap either way.
                return new OperationResult<Bitmap>()
                {
                    Success = result,
                    Message = result ? "" : PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Any exception, from parsing or from the native call, becomes a failed result
                // carrying its message.
                return new OperationResult<Bitmap>() { Success = false, Message = ex.Message };
            }
        }
    }
}
