/*
 * Converts a color image to gray by calling PictureProcessArithm.DIB2Gray. It takes no settings,
 * so InputList is an empty array. Run returns whatever Bitmap DIB2Gray produces rather than the
 * input, and success means that Bitmap is not null.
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
    /// 彩色图像转灰度图像
    /// </summary>
    [JsonSerializeFlagAttribute("f597c1dd-f5b9-4beb-ab6b-5943ef64db77")]
    [Preprocessor("Color2Gray", "彩色图像转灰度图像", "彩色图像转灰度图像")]
    public class Color2Gray : AbstractPreprocessor
    {
        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[0];

        /// <summary>
        /// 获取输入属性定义
        /// </summary>
        /// <returns>输入属性定义</returns>
        public override InputProperty[] GetInputProperties()
        {
            // Returns an empty array, so this preprocessor shows and reads no settings.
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

                var destImg = PictureProcessArithm.DIB2Gray(image);

                // Message is LastError when that is not null and otherwise the fixed text, whether
                // or not the conversion succeeded; only Success tells the outcome.
                return new OperationResult<Bitmap>()
                {
                    Success = destImg != null,
                    Message = PictureProcessArithm.LastError ?? "彩色图像转灰度图像失败，可能输入图像不是彩色图像",
                    Data = destImg
                };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap>() { Success = false, Message = ex.Message };
            }
        }
    }
}
