/*
 * Runs the native MaxMinGray filter on a grayscale image. According to the attribute text, it
 * takes the difference between the maximum and minimum gray values in a neighbourhood to show
 * where brightness changes most sharply. Run reads Radius and Accleration by their Code strings
 * and passes them with the Bitmap. It returns that same Bitmap as Data with the native success
 * flag. Failure text comes from PictureProcessArithm.LastError, and exceptions become failed
 * results.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using PictureProcessCaller;
using System;
using System.Drawing;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [JsonSerializeFlag("400dab91-bdfe-4561-b161-8de90ad968a9")]
    [Preprocessor("MaxMinGrayFiltering", "最大最小灰度滤波", "对灰度图片进行最大最小差值滤波，以侦测图像中明暗变化最剧烈的区域", 999, true)]
    public class MaxMinGrayFiltering : AbstractPreprocessor
    {
        /// <summary>
        /// Radius is limited to 1 to 99 and Accleration to 0 to 5, both defaulting to 1. According
        /// to its description, a higher Accleration runs faster with less precision. The Codes,
        /// including the spelling Accleration, are the keys Run reads, so they must match exactly.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
                                                           {
                                                               new InputProperty
                                                               {
                                                                   Code = "Radius",
                                                                   Name = "半径",
                                                                   Description = "像素在多大范围内进行滤波",
                                                                   ValueType = PropertyValueType.Decimal,
                                                                   DefaultValue = 1,
                                                                   MinValue = 1,
                                                                   MaxValue = 99
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "Accleration",
                                                                   Name = "加速",
                                                                   Description = "范围[0-5]，值越大，速度越快，精度越差",
                                                                   ValueType = PropertyValueType.Decimal,
                                                                   DefaultValue = 1,
                                                                   MinValue = 0,
                                                                   MaxValue = 5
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
                    return new OperationResult<Bitmap> { Success = false, Message = "缺少图像" };
                }

                // Both values are read as int and handed on with no further checks, so the native
                // routine receives whatever values are stored in InputProperties.
                int radius = InputProperties["Radius"].Value.ParseInt(0);
                int accleration = InputProperties["Accleration"].Value.ParseInt(0);

                // Only a flag comes back; the output is the Bitmap itself, returned as Data.
                bool result = PictureProcessArithm.MaxMinGray(image, radius, accleration);
                return new OperationResult<Bitmap> { Success = result, Message = result ? "" : PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }
    }
}
