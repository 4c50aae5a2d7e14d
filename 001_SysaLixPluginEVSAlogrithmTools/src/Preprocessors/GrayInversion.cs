/*
 * Inverts the gray levels of the image using the native PictureProcessArithm routine and returns
 * the outcome as an OperationResult. The attribute text says each gray value becomes 255 minus its
 * current value, so 0 becomes 255 and 200 becomes 55.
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
    [Preprocessor("GrayInversion", "灰度反相",  "灰度值等于255减去当前值", 999, true)]
    [JsonSerializeFlag("f7629526-f6e9-4f87-afde-5e68c4c6c3dd")]
    public class GrayInversion : AbstractPreprocessor
    {
        /// <summary>
        /// The inversion takes no parameters, so the property list is empty and Run reads nothing
        /// from InputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{};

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

                bool result = PictureProcessArithm.inverseGray(image);
                return new OperationResult<Bitmap> { Success = result, Message = result ? "" : PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }
    }
}
