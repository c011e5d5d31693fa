/*
 * Scans parts of the current request with one compiled, case-insensitive pattern and reports
 * whether any value matches: cookies, referrer, form and query string. Each public method checks
 * one source and stops at the first match. Fun_Check treats null or empty text as no match. Cookie
 * and referrer values are URL-decoded before matching, while ASP.NET already decodes form and
 * query values.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;

namespace vallaTro.Command
{
    /// <summary>
    /// 防SQL注入与XSS攻击检查 返回true为含有危险内容
    /// </summary>
    public static class Command_Security
    {
        /// <summary>
        /// Matches script or iframe tags, javascript: URLs, a quote followed by or/and and a
        /// comparison, and a quote followed by -- or ;. It also matches SQL shapes such as union
        /// select, insert into, drop table, exec of xp_ or sp_ names, and a semicolon before a
        /// statement keyword. For example, "' or 1=1" matches, but "select" on its own does not.
        /// </summary>
        private static readonly Regex vPattern = new Regex(
            @"<\s*(script|iframe)\b|javascript\s*:|'\s*(or|and)\s+\S+?\s*(=|<|>|\blike\b)|'\s*(--|;)" +
            @"|\bunion\s+(all\s+)?select\b|\bselect\s+(\*|top\s+\d|count\s*\(|@@)|\binsert\s+into\b|\bdelete\s+from\b" +
            @"|\bupdate\s+\[?\w+\]?\s+set\b|\b(drop|truncate|alter)\s+table\b|\bdrop\s+database\b|\bexec(ute)?\s*\(|\bexec(ute)?\s+(master|xp_|sp_)" +
            @"|\bdeclare\s+@|;\s*(select|insert|update|delete|drop|exec|execute|declare|truncate|alter|create|shutdown)\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static HttpRequest vRequest
        {
            get { return HttpContext.Current.Request; }
        }

        #region 检查
        private static bool Fun_Check(string byValue)
        {
            return !string.IsNullOrEmpty(byValue) && vPattern.IsMatch(byValue);
        }

        private static bool Fun_CheckCollection(NameValueCollection byValues)
        {
            // The indexer joins repeated keys with commas, so each field name is checked once
            // against all of its values.
            foreach (string vKey in byValues.AllKeys)
            {
                if (Fun_Check(byValues[vKey]))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Cookie
        public static bool CookieData()
        {
            for (int i = 0; i < vRequest.Cookies.Count; i++)
            {
                // A cookie with a null value is read as empty text and never counts as a match.
                if (Fun_Check(HttpUtility.UrlDecode(vRequest.Cookies[i].Value ?? "")))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 来源
        public static bool referer()
        {
            return vRequest.UrlReferrer != null && Fun_Check(HttpUtility.UrlDecode(vRequest.UrlReferrer.OriginalString));
        }
        #endregion

        #region Post数据
        public static bool PostData()
        {
            return Fun_CheckCollection(vRequest.Form);
        }
        #endregion

        #region Get数据
        public static bool GetData()
        {
            return Fun_CheckCollection(vRequest.QueryString);
        }
        #endregion
    }
}
