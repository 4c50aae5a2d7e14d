/*
 * Filters connected regions of a binary image by area using the native keepArea routine. Which
 * regions are kept or dropped depends on the MinSize and MaxSize bounds and on whether white or
 * black regions are targeted. Run reads the three settings by their Code strings and hands them,
 * with the Bitmap, to the native call. It returns the same Bitmap as Data together with the native
 * success flag. Failure text comes from PictureProcessArithm.LastError, and exceptions are caught
 * and reported rather than thrown.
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
    [Preprocessor("KeepArea", "保留区域", "在二值图上保留指定面积区间的区域", 999, true)]
    [JsonSerializeFlag("06e33f36-c712-4d70-91cc-7d3e6b066fe3")]
    public class KeepArea : ReferenceBasedPreprocessor
    {
        /// <summary>
        /// Static and shared by all instances. Run looks up each value by the Code given here, so
        /// the Codes and the lookups must match.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
                                                           {
                                                               new InputProperty
                                                               {
                                                                   // MinSize defaults to 10000 (minimum 1) and MaxSize
                                                                   // to 1000000 (minimum 2). Run does not compare the
                                                                   // two, so whatever pair is entered goes to the
                                                                   // native call unchanged.
                                                                   Code = "MinSize",
                                                                   Name = "最小面积",
                                                                   Description = "在最小面积和最大面积之间的指定颜色区域会被去除，其他区域会被保留",
                                                                   ValueType = PropertyValueType.Decimal,
                                                                   DefaultValue = 10000,
                                                                   MinValue = 1,
                                                                   MaxValue = int.MaxValue
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "MaxSize",
                                                                   Name = "最大面积",
                                                                   Description = "在最小面积和最大面积之间的指定颜色区域会被去除，其他区域会被保留",
                                                                   ValueType = PropertyValueType.Decimal,
                                                                   DefaultValue = 1000000,
                                                                   MinValue = 2,
                                                                   MaxValue = int.MaxValue
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "WhiteArea",
                                                                   Name = "针对白色区域",
                                                                   Description = "去除白色区域还是黑色区域",
                                                                   ValueType = PropertyValueType.Bool,
                                                                   DefaultValue = true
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

                // Both bounds are read as int, so the Decimal-typed properties reach the native
                // routine as whole numbers.
                int minSize = InputProperties["MinSize"].Value.ParseInt();
                int maxSize = InputProperties["MaxSize"].Value.ParseInt();
                // According to the property description, true targets white regions and false
                // targets black ones; the default is true.
                bool whiteArea = InputProperties["WhiteArea"].Value.ParseBool();

                // The native call works on the Bitmap passed in. That same object is returned as
                // Data whether or not the call succeeded.
                bool result = PictureProcessArithm.keepArea(image, minSize, maxSize, whiteArea);
                return new OperationResult<Bitmap> { Success = result, Message = result ? "" : PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }
    }
}
