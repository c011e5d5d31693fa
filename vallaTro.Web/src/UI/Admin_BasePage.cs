/*
 * Base for admin pages. It exposes the admin name and power list that login.aspx stored in
 * session, a return URL, and a check that pages call before privileged work.
 */
using System;
using vallaTro.Command;

namespace vallaTro.Web.UI
{
    /// <summary>
    /// 后台页面基类 登录与权限检查
    /// </summary>
    public class Admin_BasePage : BasePage
    {
        /// <summary>
        /// 当前登录管理员用户名(未登录为null)
        /// </summary>
        public string SysLoginUserName
        {
            // Null until login.aspx has stored a name under this key.
            get { return Command_Session.Get("vallaTro_AdminName"); }
        }

        /// <summary>
        /// 操作后返回的页面: 来源页, 浏览器未发送来源时为本页列表
        /// </summary>
        public string ReJumpUrl
        {
            // UrlReferrer is null when the browser sends no Referer header. Request.Path, used
            // instead, drops the query string.
            get { return Request.UrlReferrer != null ? Request.UrlReferrer.AbsoluteUri : Request.Path; }
        }

        /// <summary>
        /// 检查权限 未登录转到登录页 无权限则拒绝
        /// </summary>
        public void CheckUserPower(string byPowerCode)
        {
            // Response.Redirect already ends the request. The explicit End also keeps the power
            // check from running for an anonymous visitor.
            if (SysLoginUserName == null)
            {
                Response.Redirect("/admin/login.aspx?reurl=" + Server.UrlEncode(Request.RawUrl));
                Response.End();
            }
            // Both sides are wrapped in commas so that codes match whole: powers "1,12" become
            // ",1,12,", which contains ",12," but not ",2,".
            if (("," + Command_Session.Get("vallaTro_AdminPower") + ",").IndexOf("," + byPowerCode + ",") < 0)
            {
                Response.Write("<h3>您没有此项操作的权限!</h3>");
                Response.End();
            }
        }
    }
}
