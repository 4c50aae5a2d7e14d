/*
 * Builds an initials string: printable ASCII passes through unchanged, and each other character is
 * turned into one capital letter by GetFirstLetter. GetFirstLetter encodes the character with
 * Encoding.Default, combines the first two bytes into one number and compares it against ascending
 * thresholds. A null input to GetFirstLetters throws, and an empty one returns an empty string.
 */
using System;
using System.Text;

namespace SysaLix.EasyVisionSystem.AppCode
{
    /// <summary>
    /// 汉字拼音工具
    /// </summary>
    public static class PinYinHelper
    {
        /// <summary>
        /// 获取字符串中每个字符的首字母
        /// </summary>
        public static string GetFirstLetters(string str)
        {
            var wordBuild = new StringBuilder();
            foreach (var item in str)
            {
                // Characters from '"' (34) to '~' (126) are copied as is; '!' and the space fall
                // through to GetFirstLetter.
                if (item > '!' && item <= '~')
                {
                    //找到字母
                    wordBuild.Append(item.ToString());
                    continue;
                }
                wordBuild.Append(GetFirstLetter(item.ToString()));
            }
            return wordBuild.ToString();
        }

        /// <summary>
        /// 获取汉字第一个拼音
        /// </summary>
        public static string GetFirstLetter(string c)
        {
            try
            {
                // If the encoding yields a single byte, reading ary[1] throws and the catch
                // returns "?".
                var ary = Encoding.Default.GetBytes(c);
                var ascCode = ary[0] * 256 + ary[1];
                // Values below the first threshold yield "*".
                if (ascCode < 45217) return "*";
                // Bytes 180 and 0 give 180*256 + 0 = 46080, which passes the A and B checks and is
                // below 46318, so the result is "C"; no branch returns I, U or V.
                if (ascCode < 45253)
                    return "A";
                else if (ascCode < 45761)
                    return "B";
                else if (ascCode < 46318)
                    return "C";
                else if (ascCode < 46826)
                    return "D";
                else if (ascCode < 47010)
                    return "E";
                else if (ascCode < 47297)
                    return "F";
                else if (ascCode < 47614)
                    return "G";
                else if (ascCode < 48119)
                    return "H";
                else if (ascCode < 49062)
                    return "J";
                else if (ascCode < 49324)
                    return "K";
                else if (ascCode < 49896)
                    return "L";
                else if (ascCode < 50371)
                    return "M";
                else if (ascCode < 50614)
                    return "N";
                else if (ascCode < 50622)
                    return "O";
                else if (ascCode < 50906)
                    return "P";
                else if (ascCode < 51387)
                    return "Q";
                else if (ascCode < 51446)
                    return "R";
                else if (ascCode < 52218)
                    return "S";
                else if (ascCode < 52698)
                    return "T";
                else if (ascCode < 52980)
                    return "W";
                else if (ascCode < 53689)
                    return "X";
                else if (ascCode < 54481)
                    return "Y";
                else if (ascCode < 55290)
                    return "Z";
                // Codes of 55290 or more match no branch, so the input string is returned
                // unchanged.
                return c;
            }
            catch (Exception)
            {
                return "?";
            }
        }
    }
}
