/*
 * Serves the comment plugin from one page that branches on the Act query value: a counter written
 * as a document.write statement, a support/oppose vote that returns the new total, a comment
 * submission that answers with short E codes, and by default the comment list rendered from a
 * template and optionally cached. Every request first reads all settings from the plugin's XML
 * file and stops if the plugin is off. Session entries carry state between requests: last vote and
 * post times per comment or article, the verification code, and the admin name used to accept a
 * user ID.
 */
using System;
using System.Web;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Helper;
using vallaTro.Command;
using vallaTro.Web.UI;

namespace vallaTro.Web.plugs.comment
{
    public partial class index : vallaTro.Web.UI.BasePage
    {
        #region 变量定义
        //配置文件路径
        String vXmlPath = "/plugs/comment/setting.xml";    
        //配置文件参数
        private string vState,vTemplatepath,vTimeinterval,vContentlength,vContentclearhtml,vAuditDisplay,vSecuritycode
            ,vCountDisplay,vCountMode;
        //SQL语句
        private string tmpSQL = "";    //临时变量
        #endregion

        #region 初始化
        /// <summary>
        /// Shared by the vote and submit branches. The vote branch replaces it with the row it
        /// reads back, and the submit branch fills it and adds it.
        /// </summary>
        Model_vallaTro_Plugs_Comment model = new Model_vallaTro_Plugs_Comment();
        BLL_vallaTro_Plugs_Comment bll = new BLL_vallaTro_Plugs_Comment();

        Model_vallaTro_Content Model_vallaTro_Content = new Model_vallaTro_Content();
        BLL_vallaTro_Content BLL_vallaTro_Content = new BLL_vallaTro_Content();
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Each of the nine settings reopens the XML file and reads the value attribute of the
            // key with that name under plugs/config. Timeinterval, contentlength and auditdisplay
            // go through int.Parse later, so a non-numeric value there throws when that branch
            // runs.
            vState = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value").Value.Trim();
            vTemplatepath = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"templatepath\"]", "value").Value.Trim();
            vTimeinterval = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"timeinterval\"]", "value").Value.Trim();
            vContentlength = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentlength\"]", "value").Value.Trim();
            vContentclearhtml = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentclearhtml\"]", "value").Value.Trim();
            vAuditDisplay = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"auditdisplay\"]", "value").Value.Trim();
            vSecuritycode = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"securitycode\"]", "value").Value.Trim();
            vCountDisplay = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"countdisplay\"]", "value").Value.Trim();
            vCountMode = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"countmode\"]", "value").Value.Trim();

            // Only the exact value "0" disables the plugin, and Response.End stops the request
            // before any branch runs.
            if (vState == "0")
            {
                Response.Write("<H3>评论功能尚未开启!</H3>");
                Response.End();
            }

            string vAct = "";
            // The switch matches Act case-sensitively, and a missing or unknown value falls
            // through to the list branch.
            vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";
            switch (vAct)
            {
                case "commentcount":         //评论计数
                    #region 输出信息
                    int vMkInfoCount = 0;

                    // When countdisplay is not "1", the branch writes 0 without querying.
                    if (vCountDisplay == "1")
                    {
                        String vMode;
                        vMode = !string.IsNullOrEmpty(Request.Form["Mode"]) ? Request.Form["Mode"] : "";

                        int Cid = 0, Sid = 0, Tid = 0;
                        // Any id that the IsNumber check rejects becomes 0.
                        Cid = Command_Validate.IsNumber(Request.Form["Cid"]) ? int.Parse(Request.Form["Cid"]) : 0;
                        Sid = Command_Validate.IsNumber(Request.Form["Sid"]) ? int.Parse(Request.Form["Sid"]) : 0;
                        Tid = Command_Validate.IsNumber(Request.Form["Tid"]) ? int.Parse(Request.Form["Tid"]) : 0;
                        tmpSQL = "Select Count([ID]) From [vallaTro_Plugs_Comment] Where 1 = 1";
                        // Mode c, s or t filters by that id, and any other mode counts every
                        // comment.
                        switch (vMode)
                        {
                            case "c":
                                tmpSQL += " And [Cid] = " + Cid;
                                break;
                            case "s":
                                tmpSQL += " And [Sid] = " + Sid;
                                break;
                            case "t":
                                tmpSQL += " And [Tid] = " + Tid;
                                break;
                        }
                        // Unless countmode is "1", only rows with CommentID 0 are counted: in mode
                        // t, with 5 rows on Tid 7 of which two have CommentID 3, the result is 3.
                        if (vCountMode != "1")
                        {
                            tmpSQL += " And [CommentID] = 0";
                        }
                        vMkInfoCount = new _BLL_vallaTro_DBExecute().GetSingle(tmpSQL);
                    }
                    // The output is a JavaScript statement such as document.write(3).
                    Response.Write("document.write(" + vMkInfoCount + ")");
                    #endregion
                    break;
                case "commentdigg":          //评论点赞系统
                    #region
                    int vType;
                    // Request[...] looks in the query string, form, cookies and server variables
                    // in turn.
                    if (Command_Validate.IsNumber(Request["sDiggMode"]))
                    {
                        vType = int.Parse(Request["sDiggMode"]);
                    }
                    else
                    {
                        vType = -1;
                    }
                    int vID;
                    if (Command_Validate.IsNumber(Request["sDiggCommentid"]))
                    {
                        vID = int.Parse(Request["sDiggCommentid"]);
                    }
                    else
                    {
                        vID = -1;
                    }

                    // A missing or non-numeric mode or comment id ends the request with an empty
                    // body.
                    if (vType < 0 || vID < 0)
                    {
                        Response.End();
                    }

                    #region 时间间隔
                    // Throttles votes per comment id per session. With timeinterval 30, a vote
                    // stored at 10:00:00 blocks another at 10:00:20 (20 seconds is at most 30)
                    // with E000, and a value of 0 or less turns the throttle off.
                    if (int.Parse(vTimeinterval) > 0)
                    {
                        String DiggTimeLast;
                        DiggTimeLast = Command_Session.Get("Comment_DiggTime_Last_" + vID);
                        if (Command_Validate.IsDateTime(DiggTimeLast))
                        {
                            DateTime FromTime = DateTime.Parse(DiggTimeLast);
                            DateTime ToTime = DateTime.Now;
                            TimeSpan TimeSpan = new TimeSpan(ToTime.Ticks - FromTime.Ticks);
                            if (TimeSpan.TotalSeconds <= (int.Parse(vTimeinterval)))
                            {
                                this.Response.Write("E000");
                                this.Response.End();
                            }
                        }
                    }
                    #endregion
                    // Mode 1 raises CommentSupport, and any other non-negative mode raises
                    // CommentOppose.
                    String vCustomTo = vType == 1 ? "CommentSupport" : "CommentOppose";
                    _BLL_vallaTro_DBExecute DBExecute = new _BLL_vallaTro_DBExecute();
                    // The column is one of the two fixed names above, and the id is the integer
                    // parsed earlier.
                    DBExecute.ExecuteSql("Update [vallaTro_Plugs_Comment] Set [" + vCustomTo + "] = [" + vCustomTo + "] + 1 Where [ID] = " + vID);
                    #region 输出信息
                    int vDiggCount = 0;
                    // Reading the row after the update makes the returned count include this vote.
                    // An unknown id leaves the count at 0.
                    model = bll.GetModel(vID);
                    if (model != null)
                    {
                        vDiggCount = vType == 1 ? model.CommentSupport.Value : model.CommentOppose.Value;
                    }

                    // The time is stored only after a vote goes through, so a blocked attempt does
                    // not restart the wait.
                    Command_Session.Add("Comment_DiggTime_Last_" + vID, DateTime.Now.ToString());
                    Response.Write(vDiggCount);
                    #endregion
                    #endregion
                    break;
                case "commentsubmit":        //评论递交追加系统
                    #region 非外部递交
                    // When Command_Function.Fun_CheckPost returns true, the submission ends with a
                    // notice instead of being stored.
                    if (Command_Function.Fun_CheckPost())
                    {
                        Response.Write("<H3>请勿外部提交!</H3>");
                        Response.End();
                    }
                    #endregion
                    #region 变量定义
                    Int32 vUserId;
                    Int32 vCid;
                    Int32 vSid;
                    Int32 vTid;
                    Int32 vCommentId;
                    string vCommentNickname;
                    string vCommentContents;
                    string vCommentIp;
                    DateTime vCommentTime;
                    Int32 vCommentSupport;
                    Int32 vCommentOppose;
                    Int32 vCommentdisplay;
                    Int32 vOrderNum;
                    string vpostComSecuritycode;

                    vUserId = Command_Validate.IsNumber(Request.Form["sUserID"]) ? int.Parse(Request.Form["sUserID"]) : 0;
                    //评论者编号须为当前登录用户, 否则记为游客
                    Model_vallaTro_User vLoginUser = new BLL_vallaTro_User().GetModel(Command_Session.Get("vallaTro_AdminName") ?? "");
                    // The session key is the one login.aspx fills, so only a signed-in admin's own
                    // ID survives this check.
                    if (vLoginUser == null || vLoginUser.ID != vUserId)
                    {
                        vUserId = 0;
                    }
                    vCid = Command_Validate.IsNumber(Request.Form["sCid"]) ? int.Parse(Request.Form["sCid"]) : 0;
                    vSid = Command_Validate.IsNumber(Request.Form["sSid"]) ? int.Parse(Request.Form["sSid"]) : 0;
                    vTid = Command_Validate.IsNumber(Request.Form["sTid"]) ? int.Parse(Request.Form["sTid"]) : 0;
                    vCommentId = Command_Validate.IsNumber(Request.Form["sCommentID"]) ? int.Parse(Request.Form["sCommentID"]) : 0;
                    vCommentNickname = Request.Form["sCommentNickname"];
                    vCommentContents = Request.Form["sCommentContents"];
                    vCommentIp = Command_Function.GetUserIp();
                    vCommentTime = DateTime.Now;
                    vCommentSupport = 0;
                    vCommentOppose = 0;
                    // An auditdisplay of 1 stores the comment with Display 0, and any other number
                    // stores 1.
                    vCommentdisplay = int.Parse(vAuditDisplay) == 1 ? 0 : 1;
                    vOrderNum = 0;
                    vpostComSecuritycode = Request.Form["sCommentSecuritycode"];

                    //清除不规则且不安全的字符
                    vCommentNickname = Command_StringPlus.Left(Command_Validate.SqlTextClear(Command_StringPlus.LostHTML(vCommentNickname)), 20);
                    // Content and the code go through the same LostHTML and SqlTextClear steps as
                    // the nickname. They are cut to 1000 and 8 characters, and the nickname to 20.
                    vCommentContents = Command_StringPlus.Left(Command_Validate.SqlTextClear(Command_StringPlus.LostHTML(vCommentContents)), 1000);
                    vpostComSecuritycode = Command_StringPlus.Left(Command_Validate.SqlTextClear(Command_StringPlus.LostHTML(vpostComSecuritycode)), 8);

                    if (vContentclearhtml == "1")
                    {
                        //清除html代码
                        vCommentContents = Command_StringPlus.LostHTML(vCommentContents);
                    }

                    // Removing braces means stored text cannot form {if:...} or {page} tags when
                    // the list page's later parser passes run over inserted rows. Quotes and
                    // percent signs are removed as well.
                    vCommentContents = vCommentContents.Replace("{", "")
                        .Replace("}", "")
                        .Replace("'", "")
                        .Replace("\"", "")
                        .Replace("%", "");
                    // The configured contentlength applies after the 1000-character cut, so the
                    // smaller limit wins: with contentlength 300, at most 300 characters are kept.
                    vCommentContents = Command_StringPlus.Left(vCommentContents, int.Parse(vContentlength));


                    // The code is lower-cased before the exact comparison below, so it matches
                    // only a session code stored in lower case.
                    vpostComSecuritycode = Command_Validate.SqlTextClear(vpostComSecuritycode).ToLower();

                    #endregion
                    #region 时间间隔
                    // Works like the vote throttle but is keyed by article Tid, so all comments
                    // with Tid 0 share one key.
                    if (int.Parse(vTimeinterval) > 0)
                    {
                        String PostTimeLast;
                        PostTimeLast = Command_Session.Get("Comment_PostTime_Last_" + vTid);
                        if (Command_Validate.IsDateTime(PostTimeLast))
                        {
                            DateTime FromTime = DateTime.Parse(PostTimeLast);
                            DateTime ToTime = DateTime.Now;
                            TimeSpan TimeSpan = new TimeSpan(ToTime.Ticks - FromTime.Ticks);
                            if (TimeSpan.TotalSeconds <= (int.Parse(vTimeinterval)))
                            {
                                this.Response.Write("E000");
                                this.Response.End();
                            }
                        }
                    }
                    #endregion
                    #region 评论分析
                    // This is checked after all stripping, so content made only of HTML or removed
                    // characters also yields E001.
                    if (string.IsNullOrEmpty(vCommentContents))
                    {
                        this.Response.Write("E001");
                        this.Response.End();
                    }
                    // When securitycode is "1", an empty code answers E002 and a wrong one answers
                    // E003.
                    if (vSecuritycode == "1")
                    {
                        if (string.IsNullOrEmpty(vpostComSecuritycode))
                        {
                            this.Response.Write("E002");
                            this.Response.End();
                        }
                        if (vpostComSecuritycode != Command_Session.Get("verificationcode"))
                        {
                            this.Response.Write("E003");
                            this.Response.End();
                        }
                        // A matched code is removed from session, so it serves one submission,
                        // while after a mismatch it stays.
                        Command_Session.Del("verificationcode");
                    }
                    #region 评论文章判断
                    // A Tid of 0 skips the article checks. Otherwise E004 means there is no such
                    // content, and E005 means comments are switched off on it.
                    if (vTid > 0)
                    {
                        Model_vallaTro_Content = BLL_vallaTro_Content.GetModel(vTid);
                        if (Model_vallaTro_Content == null)
                        {
                            this.Response.Write("E004");
                            this.Response.End();
                        }
                        if (Model_vallaTro_Content.IsComment == 0)
                        {
                            this.Response.Write("E005");
                            this.Response.End();
                        }
                    }
                    #endregion
                    #region 储存信息
                    model.UserID = vUserId;
                    model.Cid = vCid;
                    model.Sid = vSid;
                    model.Tid = vTid;
                    model.CommentID = vCommentId;
                    model.CommentNickname = vCommentNickname;
                    model.CommentContents = vCommentContents;
                    model.CommentIP = vCommentIp;
                    model.CommentTime = vCommentTime;
                    model.CommentSupport = vCommentSupport;
                    model.CommentOppose = vCommentOppose;
                    model.Display = vCommentdisplay;
                    model.OrderNum = vOrderNum;
                    bll.Add(model);
                    #endregion
                    // The post time is stored only after the comment is added, so a rejected post
                    // does not start the wait.
                    Command_Session.Add("Comment_PostTime_Last_" + vTid, DateTime.Now.ToString());
                    // E101 tells the client that the comment was stored hidden (Display 0), and
                    // E100 that it was stored visible.
                    if (vAuditDisplay == "1")
                    {
                        this.Response.Write("E101");
                    }
                    else
                    {
                        this.Response.Write("E100");
                    }
                    #endregion
                    break;
                default:            //评论信息包
                    #region
                    String vPage = Request.QueryString["page"];
                    Int32 vPagehtml = 1;
                    // The page defaults to 1 unless a numeric page value is given, and cid, sid
                    // and tid below default to 0 the same way.
                    if (vPage != string.Empty && vPage != null && Command_Validate.IsNumber(vPage))
                    {
                        vPagehtml = System.Convert.ToInt32(vPage);
                    }

                    String vCidQuery = Request.QueryString["cid"];
                    Int32 vCidhtml = 0;
                    if (vCidQuery != string.Empty && vCidQuery != null && Command_Validate.IsNumber(vCidQuery))
                    {
                        vCidhtml = System.Convert.ToInt32(vCidQuery);
                    }
                    String vSidQuery = Request.QueryString["sid"];
                    Int32 vSidhtml = 0;
                    if (vSidQuery != string.Empty && vSidQuery != null && Command_Validate.IsNumber(vSidQuery))
                    {
                        vSidhtml = System.Convert.ToInt32(vSidQuery);
                    }
                    String vTidQuery = Request.QueryString["tid"];
                    Int32 vTidhtml = 0;
                    if (vTidQuery != string.Empty && vTidQuery != null && Command_Validate.IsNumber(vTidQuery))
                    {
                        vTidhtml = System.Convert.ToInt32(vTidQuery);
                    }

                    string tmpstr = "";
                    // With WebPageCache off, the list is rendered on every request.
                    if (!Command_Configuration.GetConfigBool("WebPageCache"))
                    {
                        tmpstr = Fun_GetCommentContent(vCidhtml, vSidhtml, vTidhtml, vPagehtml);
                    }
                    else
                    {
                        int TimeSpec = Command_Configuration.GetConfigInt("CacheTime");
                        // The key uses the raw query strings, not the parsed ids, so "tid=05" and
                        // "tid=5" are cached separately. Its CacheKey prefix lets
                        // WebUI_Function.Fun_CacheDel clear it.
                        string tmpCacheKey = Command_Configuration.GetConfigString("CacheKey") + "_CommentCache_" + vCidQuery + "_" + vSidQuery + "_" + vTidQuery + "_" + vPagehtml;
                        Object Indexhtml = Command_DataCache.GetCache(tmpCacheKey);
                        if (Indexhtml == null)
                        {
                            tmpstr = Fun_GetCommentContent(vCidhtml, vSidhtml, vTidhtml, vPagehtml);
                            // The entry is stored with an absolute time CacheTime seconds ahead
                            // and a zero TimeSpan.
                            Command_DataCache.SetCache(tmpCacheKey, tmpstr, DateTime.Now.AddSeconds(TimeSpec), TimeSpan.Zero);
                        }
                        else
                        {
                            tmpstr = Indexhtml.ToString();
                        }
                    }
                    // Rewriting runs after the cache step, so cached HTML keeps the plain links
                    // and a change to UrlRewriter applies without clearing the cache.
                    tmpstr = WebUI_Function.Fun_UrlRewriter(tmpstr);
                    this.Response.Write(tmpstr);
                    #endregion
                    break;
            }
        }

        #region 生成列表信息
        /// <summary>
        /// Builds the list page. The template path comes from settings, and vPage is set before
        /// lists are parsed. Site and field tags are replaced first, then custom tags, lists, the
        /// pager and if blocks in that order.
        /// </summary>
        private string Fun_GetCommentContent(int byCid, int bySid, int byTid, int byPage)
        {
            string html;
            string tPath = vTemplatepath;
            WebUI_Template template = new WebUI_Template();
            template.Load_Template(tPath);
            template.vPage = byPage;

            template.vContent = Regex.Replace(template.vContent, Regex.Escape("{sys:title}"), siteConfig.WebName, RegexOptions.IgnoreCase);
            template.vContent = Regex.Replace(template.vContent, Regex.Escape("{sys:seotitle}"), seoConfig.SeoTitle, RegexOptions.IgnoreCase);
            template.vContent = Regex.Replace(template.vContent, Regex.Escape("{sys:keywords}"), seoConfig.IndexKeywords, RegexOptions.IgnoreCase);
            template.vContent = Regex.Replace(template.vContent, Regex.Escape("{sys:description}"), seoConfig.IndexDescription, RegexOptions.IgnoreCase);
            // The breadcrumb is fixed HTML that links to the site root.
            template.vContent = Regex.Replace(template.vContent, Regex.Escape("{sys:sitepath}"), "<a href=\"/\">首页</a>&nbsp;>&nbsp;评论", RegexOptions.IgnoreCase);

            // Field tags are replaced before Parser_List, so a list attribute such as where="Tid =
            // {field:tid}" already reads "Tid = 7" when the query runs.
            template.vContent = Regex.Replace(template.vContent, Regex.Escape("{field:cid}"), byCid.ToString(), RegexOptions.IgnoreCase);
            template.vContent = Regex.Replace(template.vContent, Regex.Escape("{field:sid}"), bySid.ToString(), RegexOptions.IgnoreCase);
            template.vContent = Regex.Replace(template.vContent, Regex.Escape("{field:tid}"), byTid.ToString(), RegexOptions.IgnoreCase);

            // Parser_Page must follow Parser_List, which sets the page count it reads. Parser_IF
            // runs last so that conditions compare values already substituted, e.g.
            // {if:{field:tid}==0} has become {if:7==0}.
            template.Parser_MyTag();
            //列表标签
            template.Parser_List();
            //分页标签
            template.Parser_Page();
            //解析IF
            template.Parser_IF();
            html = template.vContent;
            return html;
        }
        #endregion
    }
}
