/*
 * Reads a blur intensity and calls PictureProcessArithm.GaussianBlur with that value plus a
 * boolean derived from it. The outcome is reported in an OperationResult holding the same bitmap.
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
    [PreprocessorAttribute("GaussianBlur", "高斯模糊", "使图像模糊", 999, true)]
    [JsonSerializeFlag("35787456-ed59-4abf-be6f-4d0f79f4d429")]
    public class GaussianBlur : AbstractPreprocessor
    {
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // A DecimalFraction from 0 to 99 with a default of 1, which Run parses as a float.
                Code = "Intensity",
                Name = "强度", //显示名称
                Description = "设定模糊程度。数值越大，模糊程度越强",
                ValueType = PropertyValueType.DecimalFraction,
                DefaultValue = 1,
                MinValue = 0,
                MaxValue = 99,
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
                float intensity = InputProperties["Intensity"].Value.ParseFloat();
                // The third argument is true once intensity reaches 2.0. So 1.5 sends false, 2.0
                // and above send true, and the default of 1 sends false.
                bool isSuccess = PictureProcessArithm.GaussianBlur(image, intensity, (intensity >= 2.0f));
                // Data is the incoming bitmap. LastError is consulted only on failure.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Exceptions are reported as a failed result with no Data.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
