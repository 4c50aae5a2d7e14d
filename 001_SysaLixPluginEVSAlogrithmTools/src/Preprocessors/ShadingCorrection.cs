/*
 * Reads the Size setting and passes it to PictureProcessArithm.ShadingCorrection, which changes
 * the bitmap in place. The bitmap is returned in an OperationResult, with LastError as the message
 * when the call returns false. Exceptions become a failed result carrying their message.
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
    [JsonSerializeFlag("27d956fc-eeb0-43c7-8927-f00d6d707ebd")]
    [Preprocessor("ShadingCorrection", "浓淡补正", "排除背景渐进的浓淡变化，只抽取粗细小于指定尺寸的目标，保留其与背景的浓淡差", 999, true)]
    public class ShadingCorrection : AbstractPreprocessor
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
                // Size is declared from 1 to 99 with default 3. Its description says it is the
                // largest target thickness in pixels. Run passes it on without checking the range.
                int work_level = InputProperties["Size"].Value.ParseInt(0);
                
   
                bool OK = PictureProcessArithm.ShadingCorrection(image, work_level);
                

                // Data is the input bitmap, returned whether or not the correction succeeded.
                return new OperationResult<Bitmap>
                {
                    Success = OK,
                    Message = OK ? "" : PictureProcessArithm.LastError, Data = image
                };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }


        /// <summary>
        /// Size is the only setting; its code must match the key read in Run.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] {

            new InputProperty
            {
                Code = "Size",
                Name = "大小",
                Description = "目标的最大粗细(像素)，取值范围[1~99]",
                ValueType = PropertyValueType.Int,
                DefaultValue = 3,
                MinValue = 1,
                MaxValue = 99,
            },
        };
    }

}
