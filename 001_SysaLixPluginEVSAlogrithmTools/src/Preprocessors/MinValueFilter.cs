/*
 * Applies the native MinValueGrayExt minimum-value filter to an image a chosen number of times
 * along the horizontal or vertical axis. Run converts the Direction setting into a bool, reads
 * Count, and passes both with the Bitmap. The same Bitmap comes back as Data with the native
 * success flag. Failure text is taken from PictureProcessArithm.LastError, and exceptions are
 * caught into a failed result.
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
    [Preprocessor("MinValueFilter", "最小值滤波", "最小值滤波", 999, true)]
    [JsonSerializeFlag("674d87d5-dfa7-46c1-a9cf-be4885b8a8b2")]
    public class MinValueFilter : AbstractPreprocessor
    {
        /// <summary>
        /// Static, shared by all instances, and handed out directly by GetInputProperties. Run
        /// reads each entry by its Code, so the strings here and in Run must match.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
                                                           {
                                                               new InputProperty
                                                               {
                                                                   // There are two choices only, horizontal as 0 and
                                                                   // vertical as 1, with horizontal as the default.
                                                                   Code = "Direction",
                                                                   Name = "方向",
                                                                   Description = "水平方向处理还是垂直方向处理，或者同时处理",
                                                                   ValueType = PropertyValueType.Enum,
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

                // True only for 0; vertical (1) and any other stored value give false, so
                // horizontal is the case singled out.
                bool direction = InputProperties["Direction"].Value.ParseInt(0) == 0;
                // According to its description, Count is the number of times the filter is
                // applied; it ranges from 1 to 99 and defaults to 1.
                int count = InputProperties["Count"].Value.ParseInt(0);

                // Count is passed before the direction flag, which is the reverse of the
                // declaration order above.
                bool result = PictureProcessArithm.MinValueGrayExt(image, count, direction);
                return new OperationResult<Bitmap> { Success = result, Message = result ? "" : PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                // Exceptions thrown while reading the settings or during the native call end here
                // as a failed result with no Data.
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }
    }
}
