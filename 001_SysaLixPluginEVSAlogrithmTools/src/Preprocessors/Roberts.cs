/*
 * Runs PictureProcessArithm.findBorderGray with mode 2 on the caller's bitmap in place and returns
 * that bitmap in an OperationResult. A false return from the routine gives a failed result with
 * LastError as the message. Any exception gives a failed result with the exception message. No
 * settings are declared.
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
    [JsonSerializeFlag("b532c7d2-885a-43ea-a893-093d6a43dbbb")]
    [Preprocessor("Roberts", "Roberts", "对XY方向的浓淡变化抽取要比Prewitt弱，但倾斜方向的浓淡变化抽取较为出色", 999, true)]
    public class Roberts : AbstractPreprocessor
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

                // Mode 2 distinguishes this from NeighborOperator (0) and Prewitt (3), which call
                // the same routine.
                int mode = 2;
   
                bool OK = PictureProcessArithm.findBorderGray(image,mode);

                // The input bitmap is returned as Data whether or not the routine succeeded.
                return new OperationResult<Bitmap> { Success = OK, 
                    Message = OK? "":PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// Empty list, so there is nothing to configure.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] {        

        };       

    }

}
