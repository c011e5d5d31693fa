/*
 * Shared helpers for site and admin pages: an IP allow/deny check, rewriting of special-page
 * links, tree-list indentation, page-cache clearing, the current host URL, extension normalising
 * and folder creation. They keep no state, and the rewrite and cache helpers read configuration on
 * every call.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using vallaTro.BLL;
using vallaTro.Command;
using vallaTro.Model;

namespace vallaTro.Web.UI
{
    /// <summary>
    /// 前后台公用函数
    /// </summary>
    public class WebUI_Function
    {
        #region IP黑白名单检查
        /// <summary>
        /// 返回true为拒绝访问 类型1:名单内拒绝 类型2:名单外拒绝 名单每行一个IP
        /// </summary>
        public static bool IPBlock_Check(Model_Config config, string ip)
        {
            bool vListed = Array.Exists((config.IPLockList ?? "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), s => s.Trim() == ip);
            switch (config.IPLockType)
            {
                case 1:
                    return vListed;
                case 2:
                    return !vListed;
                default:
                    // Any type other than 1 or 2 lets every address through.
                    return false;
            }
        }
        #endregion

        #region 伪静态
        /// <summary>
        /// UrlRewriter为1时 special.aspx?id=N&page=P 改为 special_N_P.html
        /// </summary>
        public static string Fun_UrlRewriter(string byHtml)
        {
            // Configuration is reloaded on each call, and only the exact string "1" turns
            // rewriting on.
            if (new BLL_Config().GetModel_SysConfig().UrlRewriter != "1")
            {
                return byHtml;
            }
            // Matches both a raw & and an encoded &amp;, so "special.aspx?id=5&amp;page=2" becomes
            // "special_5_2.html". Any other parameter order is left as it is.
            return Regex.Replace(byHtml, @"special\.aspx\?id=(\d+)&(?:amp;)?page=(\d+)", "special_$1_$2.html", RegexOptions.IgnoreCase);
        }
        #endregion

        #region 常用函数
        /// <summary>
        /// 树形列表缩进
        /// </summary>
        public static string SpaceLength(int byLength)
        {
            string vSpace = "";
            for (int i = 0; i < byLength; i++)
            {
                // Adds four non-breaking spaces per level, so 2 gives eight and 0 or less gives an
                // empty string.
                vSpace += "\u00A0\u00A0\u00A0\u00A0";
            }
            return vSpace;
        }

        /// <summary>
        /// 清除站点页面缓存
        /// </summary>
        public static void Fun_CacheDel()
        {
            string vKey = Command_Configuration.GetConfigString("CacheKey");
            foreach (DictionaryEntry vItem in HttpRuntime.Cache)
            {
                // Removes only keys that start with the configured CacheKey, which includes the
                // comment page's cached lists.
                if (vItem.Key.ToString().StartsWith(vKey))
                {
                    HttpRuntime.Cache.Remove(vItem.Key.ToString());
                }
            }
        }

        /// <summary>
        /// 当前站点地址 http://host[:port]
        /// </summary>
        public static string Fun_GetHttpUrl()
        {
            Uri vUrl = HttpContext.Current.Request.Url;
            // The scheme is always http, and the port is added only when it is not the default, as
            // in host:8080.
            return "http://" + vUrl.Host + (vUrl.IsDefaultPort ? "" : ":" + vUrl.Port);
        }

        /// <summary>
        /// 文件扩展名(不含点 小写)
        /// </summary>
        public static string GetFileExt(string byName)
        {
            // "Photo.JPG" gives "jpg", and a name without an extension gives an empty string.
            return Path.GetExtension(byName).TrimStart('.').ToLower();
        }

        public static void CreateFolder(string byPath)
        {
            if (!Directory.Exists(byPath))
            {
                Directory.CreateDirectory(byPath);
            }
        }
        #endregion
    }
}
