/*
 * Groups shared enumerations inside one class: image processing mode, state and source, plus
 * position correction methods with display text.
 */
using System.ComponentModel;

namespace SysaLix.EVSLib.Common
{
  public class SystemEnums
  {
    public static object ColorPickUpProcessTypeStateEnum { get; internal set; }

    public enum ImageProcessContainerModeEnum
    {
      取图模式,
      普通运行模式,
      All运行模式,
      生产模式,
    }

    public enum ImageProcessStateEnum
    {
      未处理图像,
      预处理图像,
      已处理图像,
      /// <summary>
      /// These aliases share numeric values: BaseImageOnly and Ng equal 0, Executed equals 2, so
      /// they cannot be told apart after conversion.
      /// </summary>
      BaseImageOnly = 未处理图像,
      Ng = 未处理图像,
      Executed = 已处理图像
    }

    /// <summary>
    /// 图像来源枚举
    /// </summary>
    public enum ImageSourceEnum
    {
      当前图像,
      基准图像,
    }

    public enum PositionCorrectArithmType
    {
      [Description("轮廓和内容")]
      AT_SHAPE_CONTENT = 0,
      [Description("轮廓")]
      AT_SHAPE,
      [Description("边界配准")]
      AT_BOUNDARY
    }
  }
}
