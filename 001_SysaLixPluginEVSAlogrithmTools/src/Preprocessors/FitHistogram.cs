/*
 * Reads two cut fractions, one for the dark end and one for the bright end, and passes them as
 * floats with the bitmap to PictureProcessArithm.fitHistogram. It returns the same bitmap together
 * with the call's status, or LastError on failure. As in the other preprocessors here, a null
 * image is rejected before any property is read.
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
    [PreprocessorAttribute("FitHistogram", "直方图拉伸", "对灰度图进行直方图拉伸", 999, true)]
    [JsonSerializeFlag("a9389c91-75b7-4c75-94cd-0d2db83da670")]
    public class FitHistogram : AbstractPreprocessor
    {
        /// <summary>
        /// Static and shared by every instance. The Codes BlackCut and WhiteCut are the exact keys
        /// Run parses.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // A DecimalFraction bounded from 0 to 1, with a default of 0.1f for each end. Run
                // parses it with ParseFloat before the call.
                Code = "BlackCut",
                Name = "暗区切割比例", 
                Description = "暗区切割比例",
                ValueType = PropertyValueType.DecimalFraction,
                DefaultValue = 0.1f,
                MinValue = 0,
                MaxValue = 1,
            },
            new InputProperty(){
                Code = "WhiteCut",
                Name = "明区切割比例", 
                Description = "明区切割比例",
                ValueType = PropertyValueType.DecimalFraction,
                DefaultValue = 0.1f,
                MinValue = 0,
                MaxValue = 1,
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
                float black = InputProperties["BlackCut"].Value.ParseFloat();
                // The two fractions are read and passed independently, and Run does not check what
                // their sum comes to.
                float white = InputProperties["WhiteCut"].Value.ParseFloat();

                bool isSuccess = PictureProcessArithm.fitHistogram(image, black, white);
                // Data is the bitmap that came in, whatever the call returned.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Exceptions are turned into a failed result without Data.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
