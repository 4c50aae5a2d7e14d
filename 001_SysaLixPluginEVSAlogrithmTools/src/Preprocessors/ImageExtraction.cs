/*
 * Removes background from an image by having the native findDetail routine compare the input with
 * an image it builds from that input, as the attribute text describes. Run reads back the four
 * settings declared in InputList by their Code strings. It turns them into the width, direction
 * flags, detection-type flags and padding flag that the native call takes. The same Bitmap passed
 * in is returned as Data. Failures are not thrown: they come back as an unsuccessful result
 * carrying either the native LastError text or an exception message.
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
    [Preprocessor("ImageExtraction", "图像抽取", "通过对用输入图像和输入图像制作的内部处理图像进行差分计算，排除背景信息", 999, true)]
    [JsonSerializeFlag("258f5d6e-8af2-4d5b-a4a8-6727d8df3a1b")]
    public class ImageExtraction : AbstractPreprocessor
    {
        /// <summary>
        /// Shared by every instance and returned as is from GetInputProperties. Run uses each
        /// entry's Code as the key to read its value, so a Code renamed here must be renamed in Run
        /// too.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
                                                           {
                                                               new InputProperty
                                                               {
                                                                   // Both enum settings here are bit masks. For
                                                                   // Direction, bit 1 selects X and bit 2 selects Y, so
                                                                   // 3 (XY) sets both. DetectionType follows the same
                                                                   // scheme.
                                                                   Code = "Direction",
                                                                   Name = "检测方向",
                                                                   ValueType = PropertyValueType.EnumTpye,
                                                                   Description = "检测方向",
                                                                   EnumItems = new []
                                                                               {
                                                                                   new EnumItem {Name = "X", Value = 1},
                                                                                   new EnumItem {Name = "Y", Value = 2},
                                                                                   new EnumItem {Name = "XY", Value = 3}
                                                                               },
                                                                   DefaultValue = 3
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "DetectionType",
                                                                   Name = "检测类型",
                                                                   Description = "检测类型",
                                                                   ValueType = PropertyValueType.EnumTpye,
                                                                   EnumItems = new []
                                                                               {
                                                                                   new EnumItem {Name = "明处细节", Value = 1},
                                                                                   new EnumItem {Name = "暗处类型", Value = 2},
                                                                                   new EnumItem {Name = "明暗细节", Value = 3}
                                                                               },
                                                                   DefaultValue = 3
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "MaxDetailWidth",
                                                                   Name = "最大瑕疵宽度",
                                                                   Description = "最大瑕疵宽度",
                                                                   ValueType = PropertyValueType.Decimal,
                                                                   DefaultValue = 100,
                                                                   MinValue = 1,
                                                                   MaxValue = int.MaxValue
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "PaddingOnBoard",
                                                                   Name = "边界值填充滑动窗口",
                                                                   Description = "如果此值为true，则滑动窗口遇到边界会变小。否则滑动窗口不变，不够的部分用边界处的值补充",
                                                                   ValueType = PropertyValueType.Bool,
                                                                   DefaultValue = false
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

                // Bit tests on the Direction value: 1 gives X only, 2 gives Y only, and 3 gives
                // both because 3 & 1 == 1 and 3 & 2 == 2. A value with neither bit set, such as 0,
                // leaves both flags false.
                bool xDetection = (InputProperties["Direction"].Value.ParseInt(0) & 1) == 1;
                bool yDetection = (InputProperties["Direction"].Value.ParseInt(0) & 2) == 2;

                // Passed straight through to the native call. Its declared range is 1 to
                // int.MaxValue with a default of 100, and it is read as an int even though the
                // property type is Decimal.
                int maxDetailWidth = InputProperties["MaxDetailWidth"].Value.ParseInt(0);
                // According to the property description, true lets the sliding window shrink at
                // image borders. False keeps the window's size and fills the missing part with
                // border values.
                bool paddingOnBoard = InputProperties["PaddingOnBoard"].Value.ParseBool();

                // Same bit scheme as Direction: 1 looks for light details, 2 for dark details, and
                // 3 for both.
                bool lightDetection = (InputProperties["DetectionType"].Value.ParseInt(0) & 1) == 1;
                bool darkDetection = (InputProperties["DetectionType"].Value.ParseInt(0) & 2) == 2;

                // The native call receives the Bitmap and returns only a success flag. When it
                // returns false, the reason is taken from the static
                // PictureProcessArithm.LastError immediately afterward.
                bool result = PictureProcessArithm.findDetail(image, maxDetailWidth, xDetection, yDetection, paddingOnBoard, lightDetection, darkDetection);
                return new OperationResult<Bitmap> { Success = result, Message = result ? "" : PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the native wrapper, becomes a failed
                // result with the exception message and no Data.
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }
    }
}
