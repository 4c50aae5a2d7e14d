/*
 * Reads an area range and a white-or-black choice and passes them with the bitmap to
 * PictureProcessArithm.filterArea. The outcome is returned as an OperationResult holding the same
 * bitmap. Unlike the other preprocessors alongside it, this class derives from
 * ReferenceBasedPreprocessor, while Run keeps the same null check, parameter reading and exception
 * handling as they do.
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
    [PreprocessorAttribute("FilterArea", "去除区域", "在二值图上去除指定面积区间的区域", 999, true)]
    [JsonSerializeFlag("e52f329a-b24d-4b6b-b767-9b378262e3c3")]
    public class FilterArea : ReferenceBasedPreprocessor
    {
        /// <summary>
        /// Property Codes double as the lookup keys in Run. The array is static and returned by
        /// GetInputProperties without copying.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]{
            new InputProperty(){
                // MinSize starts at 1 and MaxSize at 2, and both are capped at int.MaxValue. Run
                // does not compare the two before the call, so the order of the pair is whatever
                // the stored values give.
                Code = "MinSize",
                Name = "最小面积", //显示名称
                Description = "在最小面积和最大面积之间的指定颜色区域会被去除，其他区域会被保留",
                ValueType = PropertyValueType.Int,
                DefaultValue = 1,
                MinValue = 1,
                MaxValue = int.MaxValue,
            },
            new InputProperty(){
                Code = "MaxSize",
                Name = "最大面积", //显示名称
                Description = "在最小面积和最大面积之间的指定颜色区域会被去除，其他区域会被保留",
                ValueType = PropertyValueType.Int,
                DefaultValue = 100,
                MinValue = 2,
                MaxValue = int.MaxValue,
            },
            new InputProperty(){
                Code = "WhiteArea",
                Name = "针对白色区域", //显示名称
                Description = "去除白色区域还是黑色区域",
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
                int minSize = InputProperties["MinSize"].Value.ParseInt();
                int maxSize = InputProperties["MaxSize"].Value.ParseInt();
                // True selects white regions and false black ones; the default is true.
                bool filterWhite = InputProperties["WhiteArea"].Value.ParseBool();

                // Both sizes go through as parsed ints, which are 1 and 100 with the defaults.
                bool isSuccess = PictureProcessArithm.filterArea(image, minSize, maxSize, filterWhite);
                // Data is the incoming bitmap object. Message holds LastError only when filterArea
                // returns false.
                return new OperationResult<Bitmap>()
                {
                    Success = isSuccess,
                    Message = isSuccess ? "" : PictureProcessArithm.LastError,
                    Data = image,
                };
            }
            catch (System.Exception ex)
            {
                // Any exception becomes a failed result with no Data.
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = ex.Message,
                };
            }
        }
    }
}
