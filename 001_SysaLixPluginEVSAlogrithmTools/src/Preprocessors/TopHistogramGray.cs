/*
 * TopHistogramGray is a preprocessor with one float property, WhiteCut, which it passes with the
 * image to the native TopHistogramGray routine. Its attribute describes the effect as making a
 * given share of the brightest gray pixels 255. The result carries the received Bitmap as Data, or
 * the native LastError message on failure.
 */
using System;
using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [JsonSerializeFlag("013cfcdc-31c7-44cb-ad73-7b5489b5bed0")]
    [PreprocessorAttribute(
        code: "TopHistogramGray", name: "直方图置顶",
        description: "通过直方图置顶保证灰度图中指定比例的最亮像素值为255",
        sequence: 999,
        visible: true)]
    public class TopHistogramGray : AbstractPreprocessor
    {
        /// <summary>
        /// WhiteCut is declared between 0 and 1 with a default of 0.5; Run forwards the parsed
        /// float without checking that range.
        /// </summary>
        private static readonly InputProperty[] InputList = new[] {
            new InputProperty
            {
                Code = "WhiteCut",
                Name = "明区切割比例",
                Description = "明区切割比例",
                ValueType = PropertyValueType.Float,
                DefaultValue = 0.5f,
                MinValue = 0,
                MaxValue = 1
            }
        };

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
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "缺少图像"
                    };
                }
                // Parsed on every call and passed straight through; with the default, the routine
                // receives 0.5.
                var success = PictureProcessCaller.PictureProcessArithm.TopHistogramGray(image, InputProperties["WhiteCut"].Value.ParseFloat());
                return new OperationResult<Bitmap>
                {
                    Success = success,
                    Message = success ? "" : PictureProcessCaller.PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result with its message and no Data.
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }
    }
}
