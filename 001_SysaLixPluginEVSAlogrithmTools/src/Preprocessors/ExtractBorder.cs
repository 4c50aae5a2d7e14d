/*
 * Maps a single direction choice onto two flags and calls PictureProcessArithm.extractBorder on
 * the bitmap for the X axis, the Y axis, or both. The enum item values work as bit positions, so
 * Run decodes them with masks rather than comparing against each item. The result carries the same
 * bitmap and the call's status or LastError.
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
    [JsonSerializeFlag("597f760b-3d29-4ced-8f87-460bc2db93dc")]
    [PreprocessorAttribute("ExtractBorder", "抽取边缘", "抽取水平/垂直方向浓淡变化的边界", 999, true)]
    public class ExtractBorder : AbstractPreprocessor
    {
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // Item values 1, 2 and 3 act as bits: 1 is X, 2 is Y, and 3 is both together. The
                // default is also 3, written as 1+2.
                Code = "Direction",
                Name = "方向", //显示名称
                Description = "选择抽取边缘的方向",
                ValueType = PropertyValueType.Enum,
                EnumItems = new EnumItem[]
                {
                    new EnumItem
                    {
                        Name="X方向",
                        Value=1,
                    },
                    new EnumItem
                    {
                        Name="Y方向",
                        Value=2,
                    },
                    new EnumItem
                    {
                        Name="XY方向",
                        Value=3,
                    },

                },
                DefaultValue = 1+2,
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
                int nDirection = InputProperties["Direction"].Value.ParseInt();
                // Bit tests decode the stored value. 3 sets extractX and extractY both true, and 2
                // sets only extractY. A value with neither bit, such as 0, sends false for both.
                bool extractX = ((nDirection & 1) == 1);
                bool extractY = ((nDirection & 2) == 2);


                bool isSuccess = PictureProcessArithm.extractBorder(image, extractX, extractY);
                // The returned Data is the same bitmap object that came in. On failure, Message
                // takes LastError.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Exceptions are caught and reported as a failed result with no Data.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
