using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SysaLix.EVSCore.Common
{
    /// <summary>
    /// Reads a loosely typed value (a property value as set by the code or the editor, or as read
    /// back from JSON: int, long, float, double, decimal, bool, enum, string, JValue) as the type
    /// needed, in the invariant culture; a value that can't be read gives the default.
    /// </summary>
    public static class SystemExtension
    {
        public static int ParseInt(this object value, int defaultValue = 0)
        {
            if (value is int intValue) return intValue;
            if (!TryToDouble(value, out double number)) return defaultValue;
            number = Math.Round(number, MidpointRounding.AwayFromZero);
            return number >= int.MinValue && number <= int.MaxValue ? (int)number : defaultValue;
        }

        public static long ParseLong(this object value, long defaultValue = 0)
        {
            value = Unwrap(value);
            if (value is long longValue) return longValue;
            if (value is string text && long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue)) return longValue;
            if (!TryToDouble(value, out double number)) return defaultValue;
            number = Math.Round(number, MidpointRounding.AwayFromZero);
            return number >= long.MinValue && number <= long.MaxValue ? (long)number : defaultValue;
        }

        public static float ParseFloat(this object value, float defaultValue = 0f)
        {
            return TryToDouble(value, out double number) ? (float)number : defaultValue;
        }

        public static double ParseDouble(this object value, double defaultValue = 0d)
        {
            return TryToDouble(value, out double number) ? number : defaultValue;
        }

        /// <summary>true/false in any case, or a number: not 0 is true ("1" is true).</summary>
        public static bool ParseBool(this object value, bool defaultValue = false)
        {
            value = Unwrap(value);
            if (value is bool boolValue) return boolValue;
            return TryToDouble(value, out double number) ? number != 0 : defaultValue;
        }

        /// <summary>The items' texts joined by the separator.</summary>
        public static string Join<T>(this IEnumerable<T> source, char separator)
        {
            return string.Join(separator.ToString(), source);
        }

        public static Rectangle Round(this RectangleF rectangle)
        {
            return Rectangle.Round(rectangle);
        }

        /// <summary>
        /// A number, bool (1/0), enum or text (a number in the invariant culture, or true/false) as a
        /// double; false for null and anything else.
        /// </summary>
        internal static bool TryToDouble(object value, out double result)
        {
            result = 0;
            value = Unwrap(value);
            switch (value)
            {
                case null:
                    return false;
                case bool boolValue:
                    result = boolValue ? 1 : 0;
                    return true;
                case string text:
                    text = text.Trim();
                    if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result)) return true;
                    if (bool.TryParse(text, out bool parsed))
                    {
                        result = parsed ? 1 : 0;
                        return true;
                    }
                    return false;
                case Enum enumValue:
                    result = Convert.ToInt64(enumValue, CultureInfo.InvariantCulture);
                    return true;
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Hue in degrees (0..360), saturation and value as fractions (0..1).</summary>
        public static (float Hue, float Saturation, float Value) ToHSV(this Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B)), min = Math.Min(color.R, Math.Min(color.G, color.B));
            return (color.GetHue(), max == 0 ? 0 : (max - min) / (float)max, max / 255f);
        }

        /// <summary>The item at index, false when the index is outside the list.</summary>
        public static bool TryGetValue<T>(this IList<T> list, int index, out T value)
        {
            bool found = list != null && index >= 0 && index < list.Count;
            value = found ? list[index] : default(T);
            return found;
        }

        private static object Unwrap(object value)
        {
            return value is JValue jValue ? jValue.Value : value;
        }
    }
}
