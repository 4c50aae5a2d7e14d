/*
 * Reads one neighborhood size and runs PictureProcessArithm.FastBlur on the given bitmap. Success
 * or LastError is reported in an OperationResult that carries the same bitmap.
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
    //平均化
    [JsonSerializeFlag("10277ef7-c2a3-4fea-92bb-f63203b0eae4")]
    [PreprocessorAttribute("FastBlur", "平均化（快速模糊）", "平均浓淡度，排除干扰", 999, true)]
    public class FastBlur : AbstractPreprocessor
    {
        /// <summary>
        /// Static list shared by all instances and returned as is by GetInputProperties; its Code
        /// "Size" is the key Run reads.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // Allowed from 1 to 99 with a default of 3. Run does no further range or parity
                // check before passing the parsed integer on.
                Code = "Size",
                Name = "大小", //显示名称
                Description = "对某个像素周边的N个像素进行计算",
                ValueType = PropertyValueType.Int,
                DefaultValue = 3,
                MinValue = 1,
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
                int size = InputProperties["Size"].Value.ParseInt();
                // The call returns a bool, and Data is set to the input bitmap whether that bool
                // is true or false.
                bool isSuccess = PictureProcessArithm.FastBlur(image, size);
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Any exception, including one from parsing, yields a failed result with Data left
                // unset.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
