/*
 * Builds the admin pager text: a record and page summary plus first, previous, next and last links
 * that keep the current query string and change only its page parameter.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;

namespace vallaTro.Web.UI
{
    /// <summary>
    /// 后台列表分页
    /// </summary>
    public class WebUI_PageList
    {
        public static string GetPagingInfo_Manage(int pageCount, int recordCount, int page, int pageSize)
        {
            // Every existing page= parameter is removed, so "?type=2&page=3" leaves "type=2" and
            // the links become path?type=2&page=N.
            string vQuery = Regex.Replace(HttpContext.Current.Request.Url.Query, @"[?&]page=[^&]*", "", RegexOptions.IgnoreCase).TrimStart('?', '&');
            string vUrl = HttpContext.Current.Request.Path + "?" + (vQuery.Length > 0 ? vQuery + "&" : "") + "page=";
            string vHtml = "共 " + recordCount + " 条记录 每页 " + pageSize + " 条 第 " + page + "/" + pageCount + " 页 ";
            // On the first page the first and previous entries are plain text, and on the last
            // page the next and last entries are.
            vHtml += page > 1 ? "<a href=\"" + vUrl + "1\">首页</a> <a href=\"" + vUrl + (page - 1) + "\">上一页</a> " : "首页 上一页 ";
            vHtml += page < pageCount ? "<a href=\"" + vUrl + (page + 1) + "\">下一页</a> <a href=\"" + vUrl + pageCount + "\">尾页</a>" : "下一页 尾页";
            return vHtml;
        }
    }
}
