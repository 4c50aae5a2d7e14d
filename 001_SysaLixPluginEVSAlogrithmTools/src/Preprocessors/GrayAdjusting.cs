/*
 * Reads one signed brightness offset and passes it with the bitmap to
 * PictureProcessArithm.AdjustGray. It returns the same bitmap along with the call's status, or
 * LastError on failure.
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
    [PreprocessorAttribute("GrayAdjusting", "灰度调整", "图像上的每个像素增加调整的灰度值", 999, true)]
    [JsonSerializeFlag("ae6327b0-1720-4d40-9024-4c4084276f11")]
    public class GrayAdjusting : AbstractPreprocessor
    {
        /// <summary>
        /// Static and shared across instances, and returned uncopied by GetInputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // Ranges from -255 to 255, so negative offsets are accepted; the default is 128.
                // Run passes the parsed int unchanged.
                Code = "AddBrightness",
                Name = "调整的灰度值", //显示名称
                Description = "调整的灰度值",
                ValueType = PropertyValueType.Int,
                DefaultValue = 128,
                MinValue = -255,
                MaxValue = 255,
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
                int addBrightness = InputProperties["AddBrightness"].Value.ParseInt();
                bool isSuccess = PictureProcessArithm.AdjustGray(image, addBrightness);
                // Data is the bitmap passed in, whatever AdjustGray returned.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Exceptions, including parsing failures, are turned into a failed result without
                // Data.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
