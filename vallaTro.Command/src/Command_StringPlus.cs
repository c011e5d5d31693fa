/*
 * String helpers that strip tags, cut text to a length and build random codes. The text methods
 * return an empty string, never null, for null input.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace vallaTro.Command
{
    /// <summary>
    /// 字符串处理
    /// </summary>
    public static class Command_StringPlus
    {
        /// <summary>
        /// One Random is shared by all calls. RandomCode locks it because System.Random is not
        /// thread-safe. Sharing it also keeps codes made in quick succession from repeating the
        /// same seed.
        /// </summary>
        private static readonly Random vRandom = new Random();

        #region 去除HTML标记
        public static string LostHTML(string byValue)
        {
            // Removes everything from a < to the next >, so "<b>hi</b>" becomes "hi". A lone <
            // with no closing > is kept.
            return byValue == null ? "" : Regex.Replace(byValue, "<[^>]*>", "");
        }
        #endregion

        #region 截取左右
        public static string Left(string byValue, int byLength)
        {
            if (byValue == null || byLength <= 0)
            {
                return "";
            }
            // A length at or past the string's length returns the whole string, so Left("abc", 5)
            // is "abc".
            return byValue.Length <= byLength ? byValue : byValue.Substring(0, byLength);
        }

        public static string Right(string byValue, int byLength)
        {
            if (byValue == null || byLength <= 0)
            {
                return "";
            }
            return byValue.Length <= byLength ? byValue : byValue.Substring(byValue.Length - byLength);
        }

        /// <summary>
        /// 按字节截取 中文等双字节字符算2
        /// </summary>
        public static string LeftCN(string byValue, int byLength)
        {
            if (byValue == null)
            {
                return "";
            }
            StringBuilder vResult = new StringBuilder();
            int vCount = 0;
            foreach (char c in byValue)
            {
                // Any char above 127 counts as 2. LeftCN("ab中文", 4) counts a=1, b=2, 中=4, then
                // 文=6, which is over 4, so the result is "ab中". A surrogate pair counts as two
                // chars, 4 in total.
                vCount += c > 127 ? 2 : 1;
                if (vCount > byLength)
                {
                    break;
                }
                vResult.Append(c);
            }
            return vResult.ToString();
        }
        #endregion

        #region 随机码
        /// <summary>
        /// all:字母与数字 verificationcode:去掉易混淆的0/O/1/l/I 默认小写
        /// </summary>
        public static string RandomCode(string byType, int byLength, bool byMixedCase = false)
        {
            string vChars = byType == "verificationcode" ? "23456789abcdefghijkmnopqrstuvwxyz" : "0123456789abcdefghijklmnopqrstuvwxyz";
            if (byMixedCase)
            {
                vChars += byType == "verificationcode" ? "ABCDEFGHJKLMNPQRSTUVWXYZ" : "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }
            StringBuilder vResult = new StringBuilder();
            lock (vRandom)
            {
                // A byLength of zero or less gives an empty string.
                for (int i = 0; i < byLength; i++)
                {
                    vResult.Append(vChars[vRandom.Next(vChars.Length)]);
                }
            }
            return vResult.ToString();
        }
        #endregion
    }
}
