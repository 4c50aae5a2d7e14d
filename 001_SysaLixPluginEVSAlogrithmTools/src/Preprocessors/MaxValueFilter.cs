/*
 * Applies the native MaxValueGrayExt maximum-value filter to an image a chosen number of times
 * along one axis. Run turns the Direction enum into a bool, reads Count, and passes both with the
 * Bitmap. The same Bitmap is returned as Data together with the native success flag. Failure text
 * comes from PictureProcessArithm.LastError, and exceptions are caught into a failed result.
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
    [Preprocessor("MaxValueFilter", "最大值滤波", "最大值滤波", 999, true)]
    [JsonSerializeFlag("e4c47f98-0a90-4a18-99bd-9d7d6a868969")]
    public class MaxValueFilter : AbstractPreprocessor
    {
        /// <summary>
        /// Static, shared by every instance, and returned directly by GetInputProperties. Direction
        /// offers only horizontal (0) and vertical (1), and Count runs from 1 to 99 with a default
        /// of 1.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
                                                           {
                                                               new InputProperty
                                                               {
                                                                   Code = "Direction",
                                                                   Name = "方向",
                                                                   Description = "水平方向处理还是垂直方向处理，或者同时处理",
                                                                   ValueType = PropertyValueType.EnumTpye,
                                                                   EnumItems = new []
                                                                               {
                                                                                   new EnumItem {Name = "水平方向", Value = 0},
                                                                                   new EnumItem {Name = "垂直方向", Value = 1},
                                                                               },
                                                                   DefaultValue = 0
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "Count",
                                                                   Name = "次数",
                                                                   Description = "变更施以预处理的次数",
                                                                   ValueType = PropertyValueType.Decimal,
                                                                   DefaultValue = 1,
                                                                   MinValue = 1,
                                                                   MaxValue = 99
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
                if (image == null)
                {
                    return new OperationResult<Bitmap> { Success = false, Message = "缺少图像" };
                }
                
                // Only the value 0 maps to true (horizontal). The value 1, and any other number,
                // maps to false, so adding a third enum item would also need a change here.
                bool direction = InputProperties["Direction"].Value.ParseInt(0) == 0;
                // According to its description, Count is how many times the preprocessing is
                // applied.
                int count = InputProperties["Count"].Value.ParseInt(0);

                // In the native call, count comes before the direction flag, which is the reverse
                // of the order in which the properties are declared.
                bool result = PictureProcessArithm.MaxValueGrayExt(image, count, direction);
                return new OperationResult<Bitmap> { Success = result, Message = result ? "" : PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }
    }
}
