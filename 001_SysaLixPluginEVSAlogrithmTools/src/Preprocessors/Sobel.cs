/*
 * Sobel is a preprocessor with no input properties that passes the image to the native
 * findBorderGray routine with a fixed method value. It wraps the outcome in an OperationResult
 * whose Data is the received Bitmap.
 */
using System;
using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [PreprocessorAttribute(
        code: "Sobel", name: "Sobel",
        description: "强调比prewitt对比度更低的浓淡变化进行抽取",
        sequence: 999,
        visible: true)]
    [JsonSerializeFlag("062794c2-d21f-4623-a7cf-56329c24f363")]
    public class Sobel : AbstractPreprocessor
    {
        /// <summary>
        /// Empty but not null, so callers can enumerate it without a null check.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] {};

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
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "缺少图像"
                    };
                }

                // Fixed at 1, and no property lets a user change it, so every Sobel run makes the
                // same call.
                const int method = 1;

                var success = PictureProcessCaller.PictureProcessArithm.findBorderGray(image, method);
                return new OperationResult<Bitmap>
                {
                    Success = success,
                    Message = success ? "" : PictureProcessCaller.PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Exceptions become a failed result carrying their message, so callers check
                // Success rather than catching.
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }
    }
}
