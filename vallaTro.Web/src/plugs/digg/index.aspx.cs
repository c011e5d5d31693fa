/*
 * Handles vote requests for a content item and answers each with a short error code or the item's
 * new vote total. Settings are reread from an XML file on every load. A request with
 * Act=contentdigg goes through checks in a fixed order: input, maximum points, item exists, voting
 * allowed, then the repeat-vote interval. Each failed check writes a code and calls Response.End,
 * which stops the request so later steps never run. A vote that passes is stored as a record,
 * added to the item's DiggNumber, and timestamped in session and cookie so the next request can be
 * throttled.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Web.UI;
using vallaTro.Command;
using vallaTro.Helper;

namespace vallaTro.Web.plugs.digg
{
    public class index : vallaTro.Web.UI.BasePage
    {
        /// <summary>
        /// Vote record filled in and inserted once all checks pass.
        /// </summary>
        Model_vallaTro_Plugs_Digg model = new Model_vallaTro_Plugs_Digg();
        BLL_vallaTro_Plugs_Digg bll = new BLL_vallaTro_Plugs_Digg();
        /// <summary>
        /// Holds the target item; it is loaded once to check it and again after the update to read
        /// the new total.
        /// </summary>
        Model_vallaTro_Content Model_vallaTro_Content = new Model_vallaTro_Content();
        BLL_vallaTro_Content BLL_vallaTro_Content = new BLL_vallaTro_Content();

        private string tmpSQL;
        private string vState;
        private string vDiggMaxPoint;
        private string vTimeinterval;
        private string vUserDisModel;
        /// <summary>
        /// Prefix for the session and cookie key that records when this client last voted on a
        /// given item.
        /// </summary>
        private string vCookieKey;
        private string vXmlPath = "/plugs/digg/setting.xml";
        /// <summary>
        /// Settings are read anew on each request, so saves made in manage.aspx apply to the very
        /// next vote.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ///加载配置文件
            vState = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value").Value.Trim();
            vDiggMaxPoint = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"diggmaxpoint\"]", "value").Value.Trim();
            vTimeinterval = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"timeinterval\"]", "value").Value.Trim();
            vUserDisModel = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"userdismodel\"]", "value").Value.Trim();
            vCookieKey = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"cookiekey\"]", "value").Value.Trim();
            //判断工具是否开启
            if (vState=="0")
            {
                // When the state key is "0", every request, with or without Act, gets this message
                // and nothing else runs.
                Response.Write("<H3>投票功能尚未开启!</H3>");
                Response.End();
            }
            //提交处理
            string act = "";
            act = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";
            if (act == "contentdigg")
            {
                // A missing or non-numeric value becomes -1, which the next check rejects with an
                // empty response.
                int titleId = !Command_Validate.IsNumber(Request["sTitleId"]) ? -1 : Convert.ToInt32(Request["sTitleId"]);
                int diggpoint = !Command_Validate.IsNumber(Request["sDiggPoint"]) ? -1 : Convert.ToInt32(Request["sDiggPoint"]);
                // Zero points pass this check; only negative values end the request here.
                if (titleId < 0 || diggpoint < 0)
                {
                    Response.End();
                }
                //判定投票最大分值
                if (diggpoint > Convert.ToInt32(vDiggMaxPoint))
                {
                    Response.Write("E001");
                    Response.End();
                }
                //判定内容是否存在
                Model_vallaTro_Content = BLL_vallaTro_Content.GetModel(titleId);
                // Response.End here is what keeps the IsDigg check below from running on a null
                // model.
                if (Model_vallaTro_Content == null)
                {
                    Response.Write("E002");
                    Response.End();
                }
                //判定该内容是否允许投票
                if (Model_vallaTro_Content.IsDigg != 1)
                {
                    Response.Write("E003");
                    Response.End();
                }
                
                //同一用户间隔时间验证---------
                string Session_LastTime_Key = vCookieKey + "_LastTime_" + Command_Function.GetUserIp() + "_" + titleId;
                // An interval of 0 or less skips all repeat-vote checks.
                if (Convert.ToInt32(vTimeinterval) > 0)
                {
                    string session_LastTime = Command_Session.Get(Session_LastTime_Key);
                    string cookie_LastTime = Command_Cookie.GetCookie(Session_LastTime_Key);
                    //根据IP判断
                    if (Convert.ToInt32(vUserDisModel) >= 0)
                    {
                        // Counts stored votes from this IP whose DiggTime lies within the
                        // interval, in seconds, of now. It has no item filter, so an IP that voted
                        // on any item is blocked for that long.
                        if(new _BLL_vallaTro_DBExecute().GetSingle("Select Count([ID]) From [vallaTro_Plugs_Digg] Where [DiggIP] = '" + (Command_Function.GetUserIp() ?? "").Replace("'", "''") + "' And DateDiff(\"s\",[DiggTime],'" + DateTime.Now + "') < " + vTimeinterval) > 0)
                        {
                            Response.Write("E000");
                            Response.End();
                        }
                    }
                    //根据COOKIE判断
                    if (Convert.ToInt32(vUserDisModel) >= 1)
                    {
                        if (Command_Validate.IsDateTime(cookie_LastTime))
                        {
                            DateTime dtFrom = DateTime.Parse(cookie_LastTime);
                            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - dtFrom.Ticks);
                            // Example: interval 60 and a cookie time 40 seconds old gives 40 <=
                            // 60, so E000.
                            if (ts.TotalSeconds <= Convert.ToInt32(vTimeinterval))
                            {
                                Response.Write("E000");
                                Response.End();
                            }
                        }
                    }
                    //根据SESSION判断
                    if (Convert.ToInt32(vUserDisModel) >= 2)
                    {
                        
                        if (Command_Validate.IsDateTime(session_LastTime))
                        {
                            DateTime dtFrom = DateTime.Parse(session_LastTime);
                            TimeSpan ts= new TimeSpan(DateTime.Now.Ticks - dtFrom.Ticks);
                            if (ts.TotalSeconds <= Convert.ToInt32( vTimeinterval))
                            {
                                Response.Write("E000");
                                Response.End(); 
                            }
                        }
                    }
                }
                //写入投票数据
                model.Tid = titleId;
                model.DiggIP = Command_Function.GetUserIp();
                model.DiggPoint = diggpoint;
                model.DiggTime = DateTime.Now;
                model.CookieSessionKey = Session_LastTime_Key;
                // The inserted row is what the IP check above finds on later requests.
                bll.Add(model);
                //更新投票分数

                new _BLL_vallaTro_DBExecute().ExecuteSql("Update [vallaTro_Content] Set [DiggNumber] = [DiggNumber] + " + diggpoint + " Where [ID] = " + titleId);
                //获取投票数据
                int voteNumber=0;
                // Reloaded so the reply carries the total after this vote's points were added.
                Model_vallaTro_Content = BLL_vallaTro_Content.GetModel(titleId);
                if (Model_vallaTro_Content != null)
                {
                    voteNumber = Model_vallaTro_Content.DiggNumber.Value;
                }
                ///处理时间控制
                Command_Session.Add(Session_LastTime_Key, DateTime.Now.ToString());
                Command_Cookie.SaveCookie(Session_LastTime_Key, DateTime.Now.ToString(), 720);
                // On success the whole reply body is the total, so callers can tell it apart from
                // the E-codes.
                Response.Write(voteNumber);
            }
        }


    }
}
