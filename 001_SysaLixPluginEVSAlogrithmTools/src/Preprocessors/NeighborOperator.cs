/*
 * Runs PictureProcessArithm.findBorderGray with mode 0 on the caller's bitmap, changing it in
 * place, and returns that same bitmap in an OperationResult. A false return from the routine
 * becomes a failed result whose message is PictureProcessArithm.LastError. Any exception becomes a
 * failed result carrying the exception message. The preprocessor declares no settings.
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
    [JsonSerializeFlag("e4a580de-3372-490a-ad3f-fcbe931f91bc")]
    [Preprocessor("NeighborOperator", "简易算子", "对右方和下方的像素进行采样比较", 999, true)]
    public class NeighborOperator : AbstractPreprocessor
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

                // Mode 0 is fixed here; Prewitt passes 3 and Roberts passes 2 to the same routine,
                // so the mode value alone tells these three preprocessors apart.
                int mode = 0;
                bool OK = PictureProcessArithm.findBorderGray(image,mode);
                // Data is the input bitmap itself, returned whether or not the routine succeeded.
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
        /// Empty list, so GetInputProperties offers no settings and Run reads none.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] {       

        };       

    }

}
