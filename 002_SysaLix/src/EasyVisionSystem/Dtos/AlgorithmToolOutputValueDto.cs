using SysaLix.EVSCore.Common.Property;

namespace SysaLix.EasyVisionSystem.Dtos
{
    /// <summary>
    /// 检测工具输出值Dto
    /// </summary>
    public class AlgorithmToolOutputValueDto
    {
        /// <summary>
        /// 输出值代码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 输出值名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 输出值
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// 输出值上限
        /// </summary>
        public object HighLimit { get; set; }
        /// <summary>
        /// 输出值下限
        /// </summary>
        public object LowerLimit { get; set; }

        /// <summary>
        /// 输出值补正值
        /// </summary>
        public object CompensationValue { get; set; }

        /// <summary>
        /// 值是否超限
        /// </summary>
        public bool IsNG { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public AlgorithmToolOutputValueDto() { }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="input">输出值容器</param>
        public AlgorithmToolOutputValueDto(OutputPropertyValue input)
        {
            Code = input.Property.Code;
            // The value type is added to the display name, e.g. "Width (Double)". Code should
            // match on Code, not Name.
            Name = input.Property.Name + $" ({input.Property.ValueType})";
            Value = input.Value;
            HighLimit = input.HighLimit;
            LowerLimit = input.LowerLimit;
            // IsNG is evaluated once here. The limits and compensation copied alongside it are not
            // checked again.
            IsNG = input.IsNg();
            CompensationValue = input.CompensationValue;
        }
    }
}
