/*
 * Turns four direction switches into a single bit mask and reads a repeat count, then passes both
 * with the bitmap to PictureProcessArithm.expandBorder. The static property list fixes the keys
 * Run reads. The null-image check runs before any property is parsed. The result returns the input
 * bitmap with the call's success flag, or LastError on failure.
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
    [JsonSerializeFlag("cb3750f1-a911-4926-ba89-a7caef5e002e")]
    [PreprocessorAttribute("Expand", "膨胀", "使白色像素膨胀，排除白色像素的干扰", 999, true)]
    public class Expand : AbstractPreprocessor
    {
        /// <summary>
        /// Shared static array whose Code strings must match the keys Run looks up.
        /// GetInputProperties returns this same instance, so every Expand object sees the same
        /// definitions.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // All four direction switches default to true, which gives a mask of 15 in Run.
                Code = "DirectionTop",
                Name = "上方向膨胀", //显示名称
                Description = "选择要使其膨胀的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty(){
                Code = "DirectionBottom",
                Name = "下方向膨胀", //显示名称
                Description = "选择要使其膨胀的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty(){
                Code = "DirectionLeft",
                Name = "左方向膨胀", //显示名称
                Description = "选择要使其膨胀的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty(){
                Code = "DirectionRight",
                Name = "右方向膨胀", //显示名称
                Description = "选择要使其膨胀的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty(){
                Code = "Count",
                Name = "次数", //显示名称
                Description = "变更施以预处理的次数",
                ValueType = PropertyValueType.Int,
                DefaultValue = 1,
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
                bool dt = InputProperties["DirectionTop"].Value.ParseBool() ? true : false;
                // Each enabled direction contributes its own bit: top 1, bottom 2, left 4, right
                // 8.
                int db = InputProperties["DirectionBottom"].Value.ParseBool() ? 2 : 0;
                int dl = InputProperties["DirectionLeft"].Value.ParseBool() ? 4 : 0;
                int dr = InputProperties["DirectionRight"].Value.ParseBool() ? 8 : 0;
                // Summing distinct bits gives the same value as OR-ing them. For example, top and
                // left only gives 1 + 4 = 5. With every switch off the mask is 0, and it is still
                // passed on.
                int nDirection = (dt ? 1 : 0) + db + dl + dr;

                // The property definition limits this to 1 through 99, with a default of 1, and
                // the value goes to expandBorder as is.
                int count = InputProperties["Count"].Value.ParseInt();

                bool isSuccess = PictureProcessArithm.expandBorder(image,nDirection,count);
                // Data is the very bitmap received, not a copy made here. Message carries
                // LastError only when the call returns false.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Exceptions become a failed result without Data instead of propagating.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
