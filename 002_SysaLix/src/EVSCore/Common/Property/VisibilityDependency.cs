namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// A condition on another input property (by Code) under which an input property is shown.
    /// </summary>
    public class VisibilityDependency
    {
        public VisibilityDependency()
        {
        }

        public VisibilityDependency(string code, object value)
        {
            Code = code;
            Value = value;
        }

        /// <summary>The Code of the input property this one depends on.</summary>
        public string Code { get; set; }

        public object Value { get; set; }

        public VisibilityType Type { get; set; } = VisibilityType.BeEqual;

        /// <summary>
        /// Whether the given value of the property named by Code meets the condition. Numbers and
        /// bools compare by value whatever their type (6, 6L, 6.0 and "6" are equal; true and "True" too).
        /// </summary>
        public bool IsMetBy(object value)
        {
            if (Value == null || value == null)
            {
                return Value == null && value == null;
            }
            if (SystemExtension.TryToDouble(Value, out double expected) && SystemExtension.TryToDouble(value, out double actual))
            {
                return expected == actual;
            }
            return string.Equals(Value.ToString(), value.ToString(), System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
