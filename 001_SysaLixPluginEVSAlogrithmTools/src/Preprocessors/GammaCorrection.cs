/*
 * Reads one gamma value and applies PictureProcessArithm.Gamma to the bitmap. The call's bool and,
 * on failure, LastError are reported in a result that carries the same bitmap.
 */
using SysaLix.EVSCore.Preprocessor;
using System.Drawing;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.AlgorithmTools;
using System.Collections.Generic;
using SysaLix.EVSCore.Common.Property;

using SysaLix.PluginCore.Json;



using PictureProcessCaller;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [PreprocessorAttribute("GammaCorrection", "Gamma纠正", "对8位灰度图进行Gamma纠正，Gamma为1没有效果，小于1图像变亮，大于1图像变暗", 999, true)]
    [JsonSerializeFlag("9dabc486-dc1b-44d2-9cca-69091a262063")]
    public class GammaCorrection : AbstractPreprocessor
    {
        /// <summary>
        /// Single static definition shared by all instances and handed out directly by
        /// GetInputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // Ranges from 0 to 10 with a default of 1.0f. Run passes the parsed float straight
                // through, including 0 at the lower bound.
                Code = "Gamma",
                Name = "Gamma参数", 
                Description = "Gamma参数",
                ValueType = PropertyValueType.DecimalFraction,
                DefaultValue = 1.0f,
                MinValue = 0,
                MaxValue = 10,
            },
        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }
        public override OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null)
        {
            try
            {
                #region 入参校验
                if (image == null)
                {
                    return new OperationResult<Bitmap>(){
                        Success = false,
                        Message = "缺少图像",
                    };
                }
                #endregion


                //处理逻辑
                float gamma = InputProperties["Gamma"].Value.ParseFloat();
                bool isSuccess = PictureProcessArithm.Gamma(image, gamma);
                // Data always refers to the incoming bitmap. Message is empty on success.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Any exception, including one raised while parsing Gamma, becomes a failed result
                // with no Data.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
