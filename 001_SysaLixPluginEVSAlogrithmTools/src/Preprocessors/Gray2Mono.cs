/*
 * Chooses between two paths based on the ThresholdType property. Auto runs
 * PictureProcessArithm.AutoThreshold on the bitmap given. Manual clones the bitmap and runs
 * PictureProcessArithm.Gray2Mono on the clone with the start, end and inverse settings. The enum
 * declared in this class supplies the integers stored by the ThresholdType property, so the two
 * must stay in step. The result carries whichever bitmap was processed, plus the call's status or
 * LastError.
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
    [PreprocessorAttribute("Gray2Mono", "二值化", "像素灰度值在阈值之间的为白色，阈值之外的为黑色", 999, true)]
    [JsonSerializeFlag("9fd7b337-4e65-457c-b18e-ba79b1f767db")]
    public class Gray2Mono : AbstractPreprocessor
    {
        /// <summary>
        /// Static array shared by every instance; its Code strings are the keys Run reads.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // Enum items store (int)ThresholdType, so Auto is 0 and Manual is 1, and the
                // default is Auto.
                Code = "ThresholdType",
                Name = "阈值取值方式", //显示名称
                Description = "阈值取值方式",
                ValueType = PropertyValueType.Enum,
                EnumItems = new EnumItem[]
                {
                    new EnumItem
                    {
                        Name = "自动计算",
                        Value =(int)ThresholdType.Auto,
                    },
                    new EnumItem
                    {
                        Name = "人为设定",
                        Value =(int)ThresholdType.Manual,
                    },
                },
                DefaultValue = (int)ThresholdType.Auto,
            },
            new InputProperty(){
                Code = "StartThreshold",
                Name = "起始阈值", //显示名称
                Description = "像素灰度值大于等于起始阈值的为白色",
                ValueType = PropertyValueType.Int,
                DefaultValue = 100,
                MinValue = 0,
                MaxValue = 255,

            },
            new InputProperty(){
                Code = "EndThreshold",
                Name = "结束阈值", //显示名称
                Description = "像素灰度值小于等于结束阈值的为白色",
                ValueType = PropertyValueType.Int,
                DefaultValue = 255,
                MinValue = 0,
                MaxValue = 255,
            },
            new InputProperty(){
                Code = "Inverse",
                Name = "黑白反转", //显示名称
                Description = "这个值如果为true，则像素灰度值在阈值中间的为黑色，阈值之外的为白色",
                ValueType = PropertyValueType.Bool,
                DefaultValue = false,

            },

        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 阈值取值方式
        /// </summary>
        protected enum ThresholdType
        {
            /// <summary>
            /// 自动计算
            /// </summary>
            Auto = 0,
            /// <summary>
            /// 人为设定
            /// </summary>
            Manual = 1,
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
                bool autoCalculate = InputProperties["ThresholdType"].Value.ParseInt() == (int)ThresholdType.Auto;
                // Start and end each range from 0 to 255, with defaults of 100 and 255. Run does
                // not check start against end before passing them.
                int start = InputProperties["StartThreshold"].Value.ParseInt();
                int end = InputProperties["EndThreshold"].Value.ParseInt();
                bool inverse = InputProperties["Inverse"].Value.ParseBool();

                // Holds the bitmap that ends up as Data: the input itself in Auto mode, or a clone
                // in Manual mode.
                Bitmap resultImage = null;
                bool isSuccess = true;

                // autoCalculate compares the parsed value with 0, so any stored value other than 0
                // takes the Manual branch.
                if (autoCalculate)
                {
                    // The Auto path passes only the bitmap, and the start, end and inverse values
                    // play no part.
                    isSuccess = PictureProcessArithm.AutoThreshold(image);
                    resultImage = image;
                }
                else
                {
                    // The Manual path works on a clone, so Gray2Mono receives a separate Bitmap
                    // and not the input object. Data then holds the clone rather than the
                    // original.
                    resultImage = (Bitmap)image.Clone();
                    isSuccess = PictureProcessArithm.Gray2Mono(resultImage, start, end, inverse);
                }
                // Message is LastError only when the chosen call fails.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = resultImage,
                };
            }
            catch (System.Exception ex)
            {
                // Any exception, including one from Clone, becomes a failed result with no Data.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
