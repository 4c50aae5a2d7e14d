/*
 * Removes dark or bright noise by running expandBorder and erodeBorder on the bitmap in place.
 * Both calls use the same direction mask and the same count. The mask is built from four bool
 * settings, one bit per side. RemoveType 0 expands first and then erodes; any other value erodes
 * first and then expands. In both branches OK is assigned from each call in turn, so Success and
 * the message come from the second call. Exceptions become a failed result carrying their message.
 */
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Preprocessor;
using System;
using System.Drawing;
using PictureProcessCaller;
using SysaLix.EVSCore.Common.Property;


namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [JsonSerializeFlag("ccaacff2-0fef-4e92-aa2a-a8af91188755")]
    [Preprocessor("RemoveDarkOrBrightNoise", "黑/白像素干扰排除", "以相同次数，按收缩、膨胀的顺序处理，并排除黑/白像素干扰", 999, true)]
    public class RemoveDarkOrBrightNoise : AbstractPreprocessor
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
                // Any value other than 0 falls to the else branch, not just 1.
                if (0 == InputProperties["RemoveType"].Value.ParseInt(0)) //黑白
                {
                    bool b = InputProperties["DirectionTop"].Value.ParseBool(false);
                    // Each side gets its own bit: top 1, bottom 2, left 4, right 8.
                    int top = (b == true ? 0x01 : 0);

                    b = InputProperties["DirectionBottom"].Value.ParseBool(false);
                    int bottom = (b == true ? 0x02 : 0);

                    b = InputProperties["DirectionLeft"].Value.ParseBool(false);
                    int left = (b == true ? 0x04 : 0);

                    b = InputProperties["DirectionRight"].Value.ParseBool(false);
                    int right = (b == true ? 0x08 : 0);

                    // Because the bits do not overlap, adding them equals OR-ing them. For
                    // example, top and left give 1 + 4 = 5, and all four sides give 15. If no side
                    // is selected, 0 is passed through unchanged.
                    int direction = top + bottom + left + right;
                    // One count drives both calls, so the two steps always run the same number of
                    // times. The declared range is 1 to 99, not checked here.
                    int idleCount = InputProperties["Count"].Value.ParseInt(0);
                    bool OK = true;
                    // In this branch expansion runs before erosion.
                    OK = PictureProcessArithm.expandBorder(image,direction,idleCount);
                    // This assignment replaces the result of expandBorder, so the returned status
                    // reflects erodeBorder.
                    OK = PictureProcessArithm.erodeBorder(image,direction,idleCount);
                    return new OperationResult<Bitmap> { Success = OK,
                        Message = OK ? "" : PictureProcessArithm.LastError, Data = image};
                }
                else //白黑
                {

                    // The mask is built exactly as in the first branch.
                    bool b = InputProperties["DirectionTop"].Value.ParseBool(false);
                    int top = (b == true ? 0x01 : 0);

                    b = InputProperties["DirectionBottom"].Value.ParseBool(false);
                    int bottom = (b == true ? 0x02 : 0);

                    b = InputProperties["DirectionLeft"].Value.ParseBool(false);
                    int left = (b == true ? 0x04 : 0);

                    b = InputProperties["DirectionRight"].Value.ParseBool(false);
                    int right = (b == true ? 0x08 : 0);

                    int direction = top + bottom + left + right;
                    int idleCount = InputProperties["Count"].Value.ParseInt(0);
                    bool OK = true;
                    // In this branch the order is reversed: erosion first, then expansion.
                    OK = PictureProcessArithm.erodeBorder(image,direction,idleCount);
                    // The result of erodeBorder is replaced here, so the returned status reflects
                    // expandBorder.
                    OK = PictureProcessArithm.expandBorder(image,direction,idleCount);
                    return new OperationResult<Bitmap>
                    {
                        Success = OK,
                        Message = OK ? "" : PictureProcessArithm.LastError,
                        Data = image
                    };
                }
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }



        /// <summary>
        /// Every direction defaults to true, so a new instance passes mask 15 with a count of 1.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] { 
         new InputProperty
            {
                Code = "RemoveType",
                Name = "排除类型",
                Description = "排除黑像素还是白像素",
                ValueType = PropertyValueType.Enum,
                EnumItems = new SysaLix.EVSCore.Common.Property.EnumItem[]
                {
                    new SysaLix.EVSCore.Common.Property.EnumItem{Name="黑色",Value=0},
                    new SysaLix.EVSCore.Common.Property.EnumItem{Name="白色",Value=1},
                },
                DefaultValue = 0
            },
            new InputProperty
            {
                Code = "DirectionTop",
                Name = "上方向",
                Description = "选择要使其收缩膨胀的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty
            {
                Code = "DirectionBottom",
                Name = "下方向",
                Description = "选择要使其收缩膨胀的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty
            {
                Code = "DirectionLeft",
                Name = "左方向",
                Description = "选择要使其收缩膨胀的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty
            {
                Code = "DirectionRight",
                Name = "右方向",
                Description = "选择要使其收缩膨胀的方向",
                ValueType = PropertyValueType.Bool,
                DefaultValue = true,
            },
            new InputProperty
            {
                Code = "Count",
                Name = "次数",
                Description = "变更施以预处理的次数",
                ValueType = PropertyValueType.Int,
                DefaultValue = 1,
                MinValue = 1,
                MaxValue = 99,
            }
        };
    }
}
