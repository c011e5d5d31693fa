/*
 * Request helpers: the client's IP address, and a check on whether a submission came from this
 * site's own host.
 */
using System;
using System.Web;

namespace vallaTro.Command
{
    /// <summary>
    /// 常用请求函数
    /// </summary>
    public static class Command_Function
    {
        #region 获取客户端IP
        public static string GetUserIp()
        {
            HttpRequest vRequest = HttpContext.Current.Request;
            string vIp = vRequest.UserHostAddress;
            // Falls back to the REMOTE_ADDR server variable when UserHostAddress is null or empty.
            return string.IsNullOrEmpty(vIp) ? vRequest.ServerVariables["REMOTE_ADDR"] : vIp;
        }
        #endregion

        #region 检查外部提交
        /// <summary>
        /// 提交不是来自本站(无来源或来源主机不同)时返回true
        /// </summary>
        public static bool Fun_CheckPost()
        {
            HttpRequest vRequest = HttpContext.Current.Request;
            Uri vReferrer = vRequest.UrlReferrer;
            // Host names are compared ignoring case, so hosts that differ only in letter case
            // match. Uri.Host leaves out the port and scheme, so those are not compared.
            return vReferrer == null || !string.Equals(vReferrer.Host, vRequest.Url.Host, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
