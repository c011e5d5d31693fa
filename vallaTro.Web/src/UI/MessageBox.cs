/*
 * Shows a browser alert, optionally followed by navigation, by registering a startup script on the
 * page.
 */
using System;
using System.Web.UI;

namespace vallaTro.Web.UI
{
    /// <summary>
    /// 页面提示框
    /// </summary>
    public class MessageBox
    {
        public static void Show(Page page, string msg)
        {
            // Single quotes get a backslash so the text stays one JavaScript string. Because the
            // script is keyed by page type plus "message", only the first message registered on a
            // page is emitted.
            page.ClientScript.RegisterStartupScript(page.GetType(), "message", "<script type=\"text/javascript\">alert('" + msg.Replace("'", "\\'") + "');</script>");
        }

        public static void ShowAndRedirect(Page page, string msg, string url)
        {
            page.ClientScript.RegisterStartupScript(page.GetType(), "message", "<script type=\"text/javascript\">alert('" + msg.Replace("'", "\\'") + "');window.location.href='" + url.Replace("'", "\\'") + "';</script>");
        }
    }
}
