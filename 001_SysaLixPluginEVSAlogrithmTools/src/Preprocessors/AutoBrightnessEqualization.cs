/*
 * Wraps a native brightness-equalization routine as a pipeline preprocessor. InputList declares
 * three integer settings, and GetInputProperties hands that shared static array to the framework.
 * Run reads the current values back from InputProperties by their Code strings and passes them,
 * with the image, to PictureProcessArithm.smartBrightnessCorrect. It returns the input Bitmap
 * itself as Data. Failure is reported either from the native call's boolean, with its LastError
 * text, or from any caught exception.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.PluginCore.Json;
using System;
using System.Drawing;
using PictureProcessCaller;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    /// <summary>
    /// 对明暗渐变的区域进行明暗度自动均衡
    /// </summary>
    [JsonSerializeFlagAttribute("f9bd903d-8e82-499a-93a2-c96a583fb87f")]
    [Preprocessor("AutoBrightnessEqualization", "自动亮度均衡化", "对明暗渐变的区域进行明暗度自动均衡")]
    public class AutoBrightnessEqualization : AbstractPreprocessor
    {
        /// <summary>
        /// 输入属性列表
        /// </summary>
        private static readonly InputProperty[] InputList =
        {
            new InputProperty
            {
                // FillType values go to the native call unchanged: -1 selects the minimum, 0 the
                // average and 1 the maximum gray of the connected region.
                Code = "FillType",
                Name = "灰度填充类型",
                Description = "用连通区域的哪种灰度填充整个区域",
                ValueType = PropertyValueType.Enum,
                EnumItems = new EnumItem[]
                {
                    new EnumItem(){Name = "最小值",Value = -1},
                    new EnumItem(){Name = "平均值",Value = 0},
                    new EnumItem(){Name = "最大值",Value = 1}
                },
                DefaultValue = 0
            },
            new InputProperty()
            {
                Code = "Tolerance",
                Name = "明暗度渐变容差",
                Description = "明暗度渐变容差，灰度值在容差范围内的都会被设置为相同的灰度",
                ValueType = PropertyValueType.Int,
                DefaultValue = 10,
                MinValue = 0,
                MaxValue = 255
            },
            new InputProperty()
            {
                Code = "Accleration",
                Name = "加速",
                Description = "范围[0-5]，值越大，速度越快，精度越差",
                ValueType = PropertyValueType.Int,
                DefaultValue = 1,
                MinValue = 0,
                MaxValue = 5
            }
        };

        /// <summary>
        /// 获取输入属性定义
        /// </summary>
        /// <returns>输入属性定义</returns>
        public override InputProperty[] GetInputProperties()
        {
            // The same static array is returned to every instance, so changing an element here
            // changes it for all of them.
            return InputList;
        }

        /// <summary>
        /// 执行前处理
        /// </summary>
        /// <param name="image">输入图像</param>
        /// <param name="detectionRegion">検出領域</param>
        /// <returns>运行结果</returns>
        public override OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null)
        {
            try
            {
                // A null image gives a failed result before any property is read or the native
                // routine is called.
                if (image == null)
                    return new OperationResult<Bitmap>() { Success = false, Message = "缺少图像" };

                // These keys must equal the Code strings in InputList character for character,
                // including "Accleration".
                int fillType = (InputProperties["FillType"].Value as object).ParseInt();
                int tolerance = (InputProperties["Tolerance"].Value as object).ParseInt();
                int accleration = (InputProperties["Accleration"].Value as object).ParseInt();
                bool result = PictureProcessArithm.smartBrightnessCorrect(image, fillType, tolerance, accleration);
                // Data is set even when result is false, so the caller gets the same Bitmap back
                // on failure; Message is empty only on success.
                return new OperationResult<Bitmap>()
                {
                    Success = result,
                    Message = result ? "" : PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap>() { Success = false, Message = ex.Message };
            }
        }
    }
}
