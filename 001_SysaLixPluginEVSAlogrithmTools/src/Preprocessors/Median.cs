/*
 * Applies median filtering to an image, choosing among three native routines by the Direction
 * setting. Values 1 to 3 go to filterDetail, with X and Y flags taken from the value's bits.
 * Values 4 and 5 go to MiddleValueXYOr, with a flag for keeping light or dark areas. Value 6 goes
 * to EVSArithm.Instance.MiddleValueAngle with a user-supplied angle. In every case the same Bitmap
 * is returned as Data with the routine's success flag, failure text is read from
 * PictureProcessArithm.LastError, and exceptions become a failed result.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using PictureProcessCaller;
using System;
using System.Drawing;
using EVSArithmCaller;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [Preprocessor("Median", "中值滤波", "在保持轮廓的前提下排除干扰", 999, true)]
    [JsonSerializeFlag("565c576c-a4fe-4e49-a35d-f6ca541a06d3")]
    public class Median : AbstractPreprocessor
    {
        /// <summary>
        /// Static and shared by all instances, and Run reads each value by these Code strings.
        /// Angle is declared visible only when Direction is 6, which matches the only branch that
        /// uses it.
        /// </summary>
        private static readonly InputProperty[] InputList = new InputProperty[]
                                                           {
                                                               new InputProperty
                                                               {
                                                                   // Direction values 1 to 3 act as bit masks (X, Y,
                                                                   // both). Values 4 to 6 are plain selectors, and the
                                                                   // branches that handle them do not use the bit
                                                                   // flags.
                                                                   Code = "Direction",
                                                                   Name = "方向",
                                                                   Description = "选择要使用中值滤波的方向",
                                                                   ValueType = PropertyValueType.EnumTpye,
                                                                   EnumItems = new []
                                                                               {
                                                                                   new EnumItem {Name = "X方向", Value = 1},
                                                                                   new EnumItem {Name = "Y方向", Value = 2},
                                                                                   new EnumItem {Name = "X和Y方向", Value = 3},
                                                                                   new EnumItem {Name = "X或Y方向，保留明区", Value = 4},
                                                                                   new EnumItem {Name = "X或Y方向，保留暗区", Value = 5},
                                                                                   new EnumItem {Name = "自定义角度", Value = 6},
                                                                               },
                                                                   DefaultValue = 3
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "Size",
                                                                   Name = "大小",
                                                                   Description = "设定预处理的大小。设定值越大效果越强",
                                                                   ValueType = PropertyValueType.Decimal,
                                                                   DefaultValue = 3,
                                                                   MinValue = 1,
                                                                   MaxValue = 99
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "PaddingOnBoard",
                                                                   Name = "边界值填充滑动窗口",
                                                                   Description = "如果此值为true，则滑动窗口遇到边界会变小。否则滑动窗口不变，不够的部分用边界处的值补充",
                                                                   ValueType = PropertyValueType.Bool,
                                                                   DefaultValue = false
                                                               },
                                                               new InputProperty
                                                               {
                                                                   Code = "Angle",
                                                                   Name = "角度（自定义角度时才生效）",
                                                                   Description = "设定在哪个方向进行滤波",
                                                                   ValueType = PropertyValueType.Double,
                                                                   DefaultValue = 0,
                                                                   MinValue = -90,
                                                                   MaxValue = 90,
                                                                   VisibilityDependencies = new []
                                                                                            {
                                                                                                new VisibilityDependency {Code = "Direction", Value = 6}   
                                                                                            }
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

                // The raw value picks the branch below; the two bit tests only matter when it is 3
                // or less.
                int direction = InputProperties["Direction"].Value.ParseInt(0);
                // For 3, 3 & 1 == 1 and 3 & 2 == 2, so both axes are filtered; 1 gives X only and
                // 2 gives Y only.
                bool xDetection = (InputProperties["Direction"].Value.ParseInt(0) & 1) == 1;

                bool yDetection = (InputProperties["Direction"].Value.ParseInt(0) & 2) == 2;

                // Size ranges from 1 to 99 with a default of 3; according to its description, a
                // larger value gives a stronger effect.
                int size = InputProperties["Size"].Value.ParseInt(0);
                bool paddingOnBoard = InputProperties["PaddingOnBoard"].Value.ParseBool();
                // Angle defaults to 0 when InputProperties has no Angle entry, so a configuration
                // without it still runs. It is read for every direction but used only by the
                // custom-angle branch.
                float angle = 0;
                if (InputProperties.ContainsKey("Angle"))
                {
                    angle = InputProperties["Angle"].Value.ParseFloat();
                }
                bool result = true;
                // Any value of 3 or less takes this branch, including 0 and negative values. A
                // value of 0 makes both axis flags false.
                if (direction <= 3)
                {
                    result = PictureProcessArithm.filterDetail(image, size, xDetection, yDetection, paddingOnBoard);
                }
                else if (direction !=6)
                {
                    // Reached for 4 and 5, and for any other value above 3 except 6. Only 4 sets
                    // the keep-light flag, so 5 and every other such value keep dark areas.
                    result = PictureProcessArithm.MiddleValueXYOr(image, direction == 4, size);

                }
                else
                {
                    // The angle is negated before the call, so an entered 30 reaches the routine
                    // as -30. The last argument is always false.
                    result = EVSArithm.Instance.MiddleValueAngle(image, -angle, size, false);
                }

                // One result object covers all three branches; on failure its message is read from
                // PictureProcessArithm.LastError.
                return new OperationResult<Bitmap> { Success = result, Message = result ? "" : PictureProcessArithm.LastError, Data = image };
            }
            catch (Exception ex)
            {
                return new OperationResult<Bitmap> { Success = false, Message = ex.Message };
            }
        }
    }
}
