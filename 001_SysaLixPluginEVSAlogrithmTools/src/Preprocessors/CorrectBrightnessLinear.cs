/*
 * Reads a threshold and a dark-or-light choice from this preprocessor's input properties and
 * passes them with the bitmap to PictureProcessArithm.correctBrightnessLinear. The outcome is
 * wrapped in an OperationResult. Run needs a non-null bitmap, and GetInputProperties exposes the
 * static list whose Code values are the keys Run later looks up.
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
    [JsonSerializeFlag("730d07b6-3077-4975-b0a6-f3a71077df96")]
    [PreprocessorAttribute("CorrectBrightnessLinear", "线性亮度均衡", "减少同亮度区域的亮度差异", 999, true)]
    public class CorrectBrightnessLinear : AbstractPreprocessor
    {
        /// <summary>
        /// Static and readonly, so one array serves every instance, and GetInputProperties hands
        /// out this same object rather than a copy. Renaming a Code here breaks the matching lookup
        /// in Run.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // Bounded from 1 to 255 with a default of 60, and Run passes the parsed integer on
                // unchanged.
                Code = "Threshold",
                Name = "阈值",
                Description = "对大于或小于此值的像素进行亮度调整",
                ValueType = PropertyValueType.Int,
                DefaultValue = 60,
                MinValue = 1,
                MaxValue = 255,
            },
             new InputProperty(){
                Code = "ProcessDark",
                Name = "调整暗区",
                Description = "true，对小于阈值的像素进行亮度调整；false，对大于阈值的像素进行亮度调整",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,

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

                int nTh = InputProperties["Threshold"].Value.ParseInt();
                bool processDark = InputProperties["ProcessDark"].Value.ParseBool();
                // The native call takes a flag for the light side, so the user's dark choice is
                // inverted. With the default ProcessDark = true, false is passed.
                bool processLight = !processDark;
                bool isSuccess = PictureProcessArithm.correctBrightnessLinear(image,nTh ,processLight);
                // Data is the same Bitmap that came in, not a copy made here. LastError is read
                // only when the call reports failure; otherwise Message is empty.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Any exception from parsing or processing becomes a failed result with no Data,
                // so it never reaches the caller as a throw.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
