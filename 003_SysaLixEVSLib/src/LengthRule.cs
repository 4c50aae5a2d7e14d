/*
 * Checks a value's length against inclusive bounds. Only objects whose runtime type is exactly
 * string are measured, and any other type passes. Both bounds default to the full int range, so a
 * rule with no bounds set accepts every string.
 */
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSLib
{
    /// <summary>
    /// 长度规则
    /// </summary>
    [JsonSerializeFlag("2468bdda-e9bd-429b-b54a-e1fb66886c3e")]
    public class LengthRule : IRule
    {
        /// <summary>
        /// 最小长度
        /// </summary>
        public int MinLength { get; set; } = int.MinValue;

        /// <summary>
        /// 最大长度
        /// </summary>
        public int MaxLength { get; set; } = int.MaxValue;

        public bool Validate(object obj)
        {
            if(obj.GetType() == typeof(string))
            {
                var len = ((string)obj).Length;
                // Both ends are inclusive. With MinLength 2 and MaxLength 4, "ab" and "abcd" pass
                // and "abcde" fails.
                return len >= MinLength && len <= MaxLength;
            }
            return true;
        }
    }
}
