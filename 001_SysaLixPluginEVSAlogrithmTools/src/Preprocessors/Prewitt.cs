/*
 * Runs PictureProcessArithm.findBorderGray with mode 3 on the caller's bitmap in place and returns
 * that bitmap in an OperationResult. A false return from the routine gives a failed result with
 * LastError as the message. An exception gives a failed result with the exception message.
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
    [JsonSerializeFlag("a8892038-db94-4fb9-8f32-5d0abf803038")]
    [Preprocessor("Prewitt", "Prewitt", "对XY方向分别抽取浓淡变化，合成两个方向的结果的边缘抽取处理", 999, true)]
    public class Prewitt : AbstractPreprocessor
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


                // Mode 3 is what tells this class apart from NeighborOperator (0) and Roberts (2),
                // which call the same routine.
                int mode = 3;
   
                bool OK = PictureProcessArithm.findBorderGray(image,mode);

                // The input bitmap is returned as Data even when the routine fails.
                return new OperationResult<Bitmap> { Success = OK, 
                    Message = OK? "":PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }


        /// <summary>
        /// No settings are declared.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] {        

        };       

    }

}
