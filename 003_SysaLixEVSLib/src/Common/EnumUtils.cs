/*
 * Maps enum members to display text and back, using each member's DescriptionAttribute when it has
 * one and its name otherwise.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace SysaLix.EVSLib.Common
{
        public static class EnumUtils
        {
            /// <summary>   获取枚举中字符串值</summary>
            ///
            /// <param name="value">    获取枚举中字符串值.</param>
            ///
            /// <returns>   枚举中字符串值.</returns>
            public static String StringValueOf(Enum value)
            {
                // Reads attributes from the field named by value.ToString(), so value has to name
                // one declared member.
                DescriptionAttribute[] fi =
                    (DescriptionAttribute[])value.GetType().GetField(value.ToString())
                        .GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (fi.Length > 0)
                {
                    return fi[0].Description;
                }
                else
                {
                    return value.ToString();
                }
            }

            /// <summary>   获取枚举中字符串的枚举类型.</summary>
            ///
            /// <param name="value">    获取枚举中字符串的枚举类型.</param>
            /// <param name="enumType"> Type of the enum.</param>
            ///
            /// <returns>   枚举中字符串的枚举类型对象</returns>
            public static Object EnumValueOf(string value, Type enumType)
            {
                // Searches members in GetNames order and returns the first one whose StringValueOf
                // text equals value exactly, case-sensitive. A member with a Description matches
                // only that text: Red with [Description("红")] matches "红" but not "Red".
                string[] names = Enum.GetNames(enumType);

                foreach (string name in names)
                {
                    if (StringValueOf((Enum)Enum.Parse(enumType, name)).Equals(value))
                    {
                        return Enum.Parse(enumType, name);
                    }
                }

                throw new ArgumentException("The string is not a description or value of the specified enum.");
            }
        }
   
}
