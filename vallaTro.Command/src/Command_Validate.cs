/*
 * Checks whether text is all digits or a parsable date, and strips SQL punctuation and keywords
 * from text.
 */
using System;
using System.Text.RegularExpressions;

namespace vallaTro.Command
{
    /// <summary>
    /// 数据验证
    /// </summary>
    public static class Command_Validate
    {
        #region 是否数字
        public static bool IsNumber(string byValue)
        {
            // Accepts only ASCII 0-9 with no sign or decimal point, at any length. "-1" fails,
            // while a 30-digit string passes even though it is too large for int.
            return !string.IsNullOrEmpty(byValue) && Regex.IsMatch(byValue, "^[0-9]+$");
        }
        #endregion

        #region 是否日期
        public static bool IsDateTime(string byValue)
        {
            DateTime vTime;
            return DateTime.TryParse(byValue, out vTime);
        }
        #endregion

        #region 清除SQL危险字符
        /// <summary>
        /// 去掉会破坏或注入SQL的字符与关键字
        /// </summary>
        public static string SqlTextClear(string byValue)
        {
            if (byValue == null)
            {
                return "";
            }
            // Punctuation goes first, then whole keywords. "x'; drop t" loses ' and ; to give "x
            // drop t", and then drop is removed to give "x  t".
            string vValue = Regex.Replace(byValue, @"'|;|--|/\*|\*/|\\", "");
            // \b needs word edges, so a keyword inside a longer word, such as "updated" or
            // "adrop", is left alone.
            return Regex.Replace(vValue, @"\b(select|insert|update|delete|drop|truncate|alter|create|exec|execute|union|declare|xp_\w*|sp_\w*)\b", "", RegexOptions.IgnoreCase);
        }
        #endregion
    }
}
