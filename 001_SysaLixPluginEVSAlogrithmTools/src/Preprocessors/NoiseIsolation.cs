/*
 * Removes small dark or bright blobs by running two gray-value passes on the bitmap in place, one
 * after the other. Direction, RemoveType and Count are read from InputProperties. RemoveType picks
 * the order of the passes: 0 runs the MaxValue pass and then the MinValue pass, and any other
 * value runs them the other way round. Direction 2 uses MaxValueGray/MinValueGray, which take no
 * orientation. Any other Direction uses the Ext variants with a horizontal flag. The result
 * succeeds only if both passes return true.
 */
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using System;
using System.Drawing;
using PictureProcessCaller;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [JsonSerializeFlag("8fdcff66-d56c-49a5-90c1-b033d7e50ce8")]
    [Preprocessor("NoiseIsolation", "干扰控制", "去除明亮像素的块状物，或暗像素的块状物", 999, true)]
    public class NoiseIsolation : AbstractPreprocessor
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

                // The value is compared against the enum values declared in InputList: 0
                // horizontal, 1 vertical, 2 both.
                int direction = InputProperties["Direction"].Value.ParseInt(0);
                // True only for 0. Direction 1, or any other value except 2, reaches the Ext calls
                // with horizontal set to false.
                bool horizontal = direction == 0;
                // Only RemoveType 0 (black) counts as dark removal; 1 or any other value takes the
                // bright-removal order.
                bool removeDark = InputProperties["RemoveType"].Value.ParseInt(0) == 0;
                // The same count goes to both passes. The declared range is 1 to 99, but Run does
                // not check it.
                int count = InputProperties["Count"].Value.ParseInt(0);
                // Every branch assigns OK before it is read.
                bool OK = true;
                if (removeDark)
                {
                    if (direction == 2)
                    {
                        // Dark removal with Direction 2 runs the MaxValue pass first and the
                        // MinValue pass second.
                        OK = PictureProcessArithm.MaxValueGray(image, count);
                        // The &= keeps a failure from the first pass, but the second pass still
                        // runs. LastError is read only after both calls.
                        OK &= PictureProcessArithm.MinValueGray(image, count);
                    }
                    else
                    {
                        // Same Max-then-Min order, restricted to one axis by the horizontal flag.
                        OK = PictureProcessArithm.MaxValueGrayExt(image, count, horizontal);
                        OK &= PictureProcessArithm.MinValueGrayExt(image, count, horizontal);
                    }
                }
                else if (direction == 2)
                {
                    // Bright removal reverses the order, running Min first and Max second.
                    OK = PictureProcessArithm.MinValueGray(image, count);
                    OK &= PictureProcessArithm.MaxValueGray(image, count);
                }
                else
                {
                    // One-axis bright removal, also Min first.
                    OK = PictureProcessArithm.MinValueGrayExt(image, count, horizontal);
                    OK &= PictureProcessArithm.MaxValueGrayExt(image, count, horizontal);
                }

                return new OperationResult<Bitmap>
                {
                    Success = OK,
                    Message = OK ? "" : PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// These codes must match the keys Run reads from InputProperties.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[] {
            new InputProperty
            {
                // DefaultValue 2 makes both directions the default, so a new instance takes the
                // non-Ext path.
                Code = "Direction",
                Name = "方向",
                Description = "水平方向处理还是垂直方向处理，或者同时处理",
                ValueType = PropertyValueType.Enum,
                EnumItems = new SysaLix.EVSCore.Common.Property.EnumItem[]
                {
                    new SysaLix.EVSCore.Common.Property.EnumItem{Name="水平方向",Value=0},
                    new SysaLix.EVSCore.Common.Property.EnumItem{Name="垂直方向",Value=1},
                    new SysaLix.EVSCore.Common.Property.EnumItem{Name="水平和垂直方向",Value=2},
                },
                DefaultValue = 2
            },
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
