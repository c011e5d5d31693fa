/*
 * Screens every incoming request before any page runs, in a fixed order of three gates: a daily
 * time window, an IP blocklist, and a scan of cookies, referrer and request data. The site
 * configuration is loaded once per request and drives all three gates. The first gate to fail
 * redirects to /error.aspx with an act code (3, 2 or 1), which that page turns into a message. The
 * other application and session handlers are empty.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Command;
using vallaTro.Web.UI;

namespace vallaTro.Web
{
	public partial class Global : System.Web.HttpApplication
	{
        protected void Application_Start(object sender, EventArgs e)
        {

        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            // Requests for the error page itself pass unchecked, so the redirects below cannot
            // loop back onto themselves.
            if (Request.FilePath.EndsWith("/error.aspx", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // A new BLL_Config is created and asked for the configuration on every request, so
            // each request sees the settings that GetModel_SysConfig returns at that time.
            Model_Config config = new BLL_Config().GetModel_SysConfig();

            #region 重要参数定时开关
            if (config.TimingSwitchEnabled == true)
            {
                bool isOk = true;
                
                // Range 2 exempts any path containing "/admin/", in any letter case, from the
                // schedule. Any other range applies it to every path.
                if (config.TimingSwitchRange == 2)
                {
                    if (Request.Url.AbsolutePath.IndexOf("/admin/", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        isOk = false;
                    }
                }
                
                if (isOk == true)
                {
                    long daNow = DateTime.Now.Ticks;
                    // Start and end are joined to today's date with ":00" appended, so they are
                    // read as hour:minute. With start "08:00" and end "22:00", a request at 07:59
                    // or 22:00 redirects. One at exactly 08:00:00 also redirects because the test
                    // uses <=. If end is earlier than start, every time of day falls outside the
                    // window.
                    long tiBegin = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd") + " " + config.TimingSwitchStart + ":00").Ticks;
                    long tiTerminus = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd") + " " + config.TimingSwitchEnd + ":00").Ticks;
                    if (daNow <= tiBegin || daNow >= tiTerminus)
                    {
                        Response.Redirect("/error.aspx?act=3");
                        Response.End();
                    }
                }
            }
            #endregion

            #region IP黑白名单
            bool ipOk = false;
            // An IPLockType of 0 turns the blocklist off. Here range 2 limits the check to
            // "/admin/" paths in any letter case, the opposite of the schedule range above.
            if (config.IPLockType != 0)
            {
                if (config.IPLockRange == 2)
                {
                    if (Request.Url.AbsolutePath.IndexOf("/admin/", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        ipOk = true;
                    }
                }
                else
                {
                    ipOk = true;
                }
            }
            // The IP check only runs when the range logic above turned it on. A true result from
            // IPBlock_Check sends the visitor to the act=2 message.
            if (ipOk == true && WebUI_Function.IPBlock_Check(config, Command_Function.GetUserIp()))
            {
                Response.Redirect("/error.aspx?act=2");
                Response.End();
            }
            #endregion

            //**********
            //防SQL与XSS攻击开始
            //**********
            if (bool.Parse(config.StopSQL))
            {
                // The ';' on both sides makes a path match only a whole whitelist entry. For
                // example, ";/a.aspx;" is found neither in ";/a.aspx2;" nor in ";/b/a.aspx;".
                string paths = ";" + Request.Url.AbsolutePath + ";";
                // IndexOf(string) here is case-sensitive, so a whitelist entry must match the
                // path's letter case exactly.
                if ((";" + config.StopSQLWhiteUrl + ";").IndexOf(paths) < 0)
                {
                    // The four scans run in order: cookies, referrer, then POST or GET data.
                    // Redirect ends the response, so the first scan that returns true decides the
                    // outcome.
                    if (Request.Cookies != null)
                    {
                        if (Command_Security.CookieData() == true)
                        {
                            Response.Redirect("/error.aspx?act=1");
                            Response.End();
                        }
                    }
                    if (Request.UrlReferrer != null)
                    {
                        if (Command_Security.referer() == true)
                        {
                            Response.Redirect("/error.aspx?act=1");
                            Response.End();
                        }
                    }
                    if (Request.RequestType.ToUpper() == "POST")
                    {
                        if (Command_Security.PostData() == true)
                        {
                            Response.Redirect("/error.aspx?act=1");
                            Response.End();
                        }
                    }
                    // Only POST and GET are matched after upper-casing, so other verbs such as
                    // HEAD get the cookie and referrer scans but no data scan.
                    if (Request.RequestType.ToUpper() == "GET")
                    {
                        if (Command_Security.GetData() == true)
                        {
                            Response.Redirect("/error.aspx?act=1");
                            Response.End();
                        }
                    }
                }
            }
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
	}
}
