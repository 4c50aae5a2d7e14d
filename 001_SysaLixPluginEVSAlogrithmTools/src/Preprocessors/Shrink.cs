/*
 * Shrink is a preprocessor that reads four direction switches and a repeat count from its input
 * properties. It packs the switches into one bit mask and hands the image, mask and count to the
 * native erodeBorder routine. GetInputProperties exposes the property definitions that Run later
 * reads by Code, so each Code there must match the key used in Run. Run reports every outcome
 * through an OperationResult whose Data is the same Bitmap it received.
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
    [PreprocessorAttribute(
        code: "Shrink", name: "收缩",
        description: "使白色像素收缩，排除白色像素的干扰",
        sequence: 999,
        visible: true)]
    [JsonSerializeFlag("b485844a-1c17-4437-b2f7-18f56cccd0fd")]
    public class Shrink : AbstractPreprocessor
    {
        /// <summary>
        /// Static and shared: every Shrink instance returns this same array, so changing an element
        /// changes it for all of them.
        /// </summary>
        private static readonly InputProperty[] InputList = new[] {
            new InputProperty
            {
                Code = "DirectionTop",
                Name = "上方向收缩",
                Description = "选择要使其收缩的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true
            },
            new InputProperty
            {
                Code = "DirectionBottom",
                Name = "下方向收缩",
                Description = "选择要使其收缩的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true
            },
            new InputProperty
            {
                Code = "DirectionLeft",
                Name = "左方向收缩",
                Description = "选择要使其收缩的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true
            },
            new InputProperty
            {
                Code = "DirectionRight",
                Name = "右方向收缩",
                Description = "选择要使其收缩的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true
            },
            new InputProperty
            {
                Code = "Count",
                Name = "次数",
                Description = "变更施以预处理的次数",
                ValueType = PropertyValueType.Int_32,
                DefaultValue = 1,
                MinValue = 1,
                MaxValue = 99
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

                // Each enabled direction adds a distinct power of two (top 1, bottom 2, left 4,
                // right 8), so the sum equals OR-ing the bits. Top and left give 5, all four give
                // 15, and none gives 0, which is passed on unchecked.
                var topFlag = InputProperties["DirectionTop"].Value.ParseBool() ? 1 : 0;
                var bottomFlag = InputProperties["DirectionBottom"].Value.ParseBool() ? 2 : 0;
                var leftFlag = InputProperties["DirectionLeft"].Value.ParseBool() ? 4 : 0;
                var rightFlag = InputProperties["DirectionRight"].Value.ParseBool() ? 8 : 0;

                var directionFlag = topFlag + bottomFlag + leftFlag + rightFlag;

                // The 1 to 99 range is declared on the property definition; Run passes the parsed
                // value on without checking it.
                var count = InputProperties["Count"].Value.ParseInt();
                var success = PictureProcessCaller.PictureProcessArithm.erodeBorder(image, directionFlag, count);

                // LastError is read straight after the call, so the message belongs to this
                // erodeBorder call; success carries an empty message.
                return new OperationResult<Bitmap>
                {
                    Success = success,
                    Message = success ? "" : PictureProcessCaller.PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Any exception, from reading a property or from the native call, ends here as a
                // failed result without Data, so Run does not throw.
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }
    }
}
