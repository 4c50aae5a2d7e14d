/*
 * Reads three settings and calls PictureProcessArithm.findThreadObjects once, changing the bitmap
 * in place. The settings are Contrast, ThreadGap and Scale. The bitmap comes back in an
 * OperationResult, with LastError as the message when the routine returns false. Exceptions become
 * a failed result carrying their message.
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
    [JsonSerializeFlag("8561d3ec-5e5c-48e8-a383-e59c25ba2478")]
    [Preprocessor("ScratchDefectExtraction", "线状缺陷抽取", "去除背景的浓淡变化，只抽取线状缺陷", 999, true)]
    public class ScratchDefectExtraction : AbstractPreprocessor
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

                // Contrast is declared from 0 to 255 with default 20. Per its description, it is
                // the least gray difference between a target and its surroundings.
                int gray = InputProperties["Contrast"].Value.ParseInt(0);
                // ThreadGap is declared from 5 to 20 with default 5. Its description says larger
                // values run slower.
                int gap = InputProperties["ThreadGap"].Value.ParseInt(0);
                // Scale shrinks the image before processing, within 0.1 to 1, where 1 means no
                // shrinking, which is also the declared default.
                float Scale = InputProperties["Scale"].Value.ParseFloat(0f);
   
                // The three values are passed in the order gray, gap, scale. Run does no range
                // check, so the declared limits rely on whoever edits the settings.
                bool OK = PictureProcessArithm.findThreadObjects(image,gray,gap,Scale);

                return new OperationResult<Bitmap> { Success = OK, 
                    Message = OK? "":PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }


        /// <summary>
        /// These codes must match the keys Run reads.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
        {
            new InputProperty
            {
                Code = "Contrast",
                Name = "最小浓淡差",
                Description = "目标与周围的最小浓淡差",
                ValueType = PropertyValueType.Int,
                DefaultValue = 20,
                MinValue = 0,
                MaxValue = 255,
            },

            new InputProperty
            {
                Code = "ThreadGap",
                Name = "线状物缺口的最大宽度",
                Description = "线状物缺口的最大宽度，值越大，速度越慢，范围[5-20]",
                ValueType = PropertyValueType.Int,
                DefaultValue = 5,
                MinValue = 5,
                MaxValue = 20
            },
            new InputProperty
            {
                Code = "Scale",
                Name = "加速比例",
                Description = "对图像缩小后做处理，以加快速度，范围[0.1-1]",
                ValueType = PropertyValueType.Float,
                DefaultValue = 1,
                MinValue = 0.1,
                MaxValue = 1,
            }
        };
    }

}
