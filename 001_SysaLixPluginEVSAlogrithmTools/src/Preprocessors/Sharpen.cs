/*
 * Reads the Intensity setting as a float and passes it to PictureProcessArithm.strengthBorder,
 * which changes the bitmap in place. The bitmap is returned in an OperationResult, with LastError
 * as the message when the call returns false. Exceptions become a failed result carrying their
 * message.
 */
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using Newtonsoft.Json;
using System;
using System.Diagnostics.Contracts;
using System.Drawing;
using PictureProcessCaller;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [JsonSerializeFlag("cd1a87ba-13c5-46b2-8375-e34db433fa9a")]
    [Preprocessor("Sharpen", "强调边缘", "抽取浓淡变化的边界", 999, true)]
    public class Sharpen : AbstractPreprocessor
    {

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

                // Intensity is declared from 0.1 to 1 with default 0.3. Per its description,
                // larger values make edges stand out more. Run does not check the range.
                float ratio = InputProperties["Intensity"].Value.ParseFloat(0f);
   
                bool OK = PictureProcessArithm.strengthBorder(image,ratio);

                // The input bitmap is returned as Data even on failure.
                return new OperationResult<Bitmap> { Success = OK, 
                    Message = OK? "":PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }


   


        /// <summary>
        /// Intensity is the only setting; its code must match the key Run reads.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] {
            new InputProperty
            {
                Code = "Intensity",
                Name = "强度",
                Description = "设定强调程度。数值越大，边界越明显，取值范围[0.1~1]",
                ValueType = PropertyValueType.Float,
                DefaultValue = 0.3,
                MinValue = 0.1,
                MaxValue = 1,
            },
     
        };
    }

}
