/*
 * Admin page for WeChat group news messages, where each record holds a comma-separated list of
 * article IDs that becomes one multi-article news message. The Act query value picks one mode per
 * request: a searchable, paged list; the guide form, which shows or edits a record; delete; upload
 * the articles as WeChat material; send a preview to one configured user; or send to all
 * followers. Upload must run before preview or send, because those two read the PushMediaID that
 * the upload saves, and the list only offers their links once that ID is set. Push results are
 * written back to the row as state, user, time and message ID.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.IO;
using vallaTro.Web.api.weixin;
using vallaTro.BLL;
using vallaTro.Model;
using vallaTro.Command;
using vallaTro.Web.UI;

using Senparc.Weixin;
using Senparc.Weixin.MP;
using Senparc.Weixin.MP.Containers;
using Senparc.Weixin.MP.AdvancedAPIs;
using Senparc.Weixin.MP.AdvancedAPIs.Media;
using Senparc.Weixin.MP.AdvancedAPIs.GroupMessage;

////
//// 发布微信图文消息
////
namespace vallaTro.Web.admin.weixin
{
    public partial class weixin_pushmsg : Admin_BasePage
    {
        #region "Page_Load"
        /// <summary>
        /// Supplies weixinConfig, which gives the AppID for every access token, the preview user
        /// name and the cover-picture switch.
        /// </summary>
        private WeiXin_Function wf = new WeiXin_Function();

        private BLL_vallaTro_WeiXin_PushMsg bll = new BLL_vallaTro_WeiXin_PushMsg();
        /// <summary>
        /// Shared by the form, delete and WeChat actions, and each of them reloads it by ID first.
        /// On a postback it is a fresh instance, and the edit handler sets every field before
        /// saving.
        /// </summary>
        private Model_vallaTro_WeiXin_PushMsg model = new Model_vallaTro_WeiXin_PushMsg();

        private BLL_vallaTro_Content bll_vallatro_content = new BLL_vallaTro_Content();
        private Model_vallaTro_Content model_vallatro_content = new Model_vallaTro_Content();

        private string vNavInfo = "当前位置：";

        private string vAct = "";

        // 分页
        private int vPage = 1;
        /// <summary>
        /// Search condition without the WHERE keyword, built in Page_Load. Empty means no filter
        /// for both the count query and the page query.
        /// </summary>
        private string vSQL = "";

        // 关联
        private string vKeyType = "";
        private string vKey = "";

        // 更新所需
        private int vID;

        // 属性
        private string vPushMsgIDList;
        /// <summary>
        /// These fields and vPushMsgIDList are filled by Fun_GetValue and then copied into the
        /// model by the edit handler.
        /// </summary>
        private int vPushMsgState;
        private string vPushMsgUser;
        private DateTime vPushMsgTime;
        private string vPushMediaID;
        private string vPushMsgID;

        protected void Page_Load(object sender, EventArgs e)
        {
            // 页面权限
            this.CheckUserPower("f1");
            // A missing Act falls to the default branch, which is the list view.
            vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";

            // 分页
            if (Request.QueryString["Page"] != null && Request.QueryString["Page"].Trim() != "")
            {
                // A Page value that is not an integer falls back to the first page instead of
                // failing.
                if (!int.TryParse(Request.QueryString["Page"], out vPage))
                {
                    vPage = 1;
                }
            }

            // 搜索
            vKeyType = Request.QueryString["sKeyType"] != null ? Request.QueryString["sKeyType"] : "";
            vKey = Request.QueryString["sKey"] != null ? Request.QueryString["sKey"] : "";
            // The key goes into the condition inside quotes, so single quotes are removed from it.
            // A column name that is not a plain identifier, such as one containing a space, clears
            // the key, so no condition is built.
            vKey = vKey.Replace("'", "");
            if (!Regex.IsMatch(vKeyType, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                vKey = "";
            }

            // 信息
            if (Request.QueryString["ID"] != null && Request.QueryString["ID"].Trim() != "")
            {
                // An ID that is present but not an integer stops the request. A missing ID leaves
                // vID at 0, which the guide mode treats as adding.
                if (!int.TryParse(Request.QueryString["ID"], out vID))
                {
                    Response.Write("ID Error");
                    Response.End();
                    return;
                }
            }

            // 执行条件
            if (vKey.Length > 0)
            {
                // An ID search becomes an equality test only when the key is numeric; otherwise
                // the key is dropped. Any other column gets a substring match, so sKeyType=Title
                // with sKey=news gives Title Like '%news%'.
                if (vKeyType == "ID")
                {
                    if (vallaTro.Command.Command_Validate.IsNumber(vKey))
                    {
                        vSQL = vSQL + vKeyType + " = " + vKey;
                    }
                    else
                    {
                        vKey = "";
                    }
                }
                else
                {
                    vSQL = vSQL + vKeyType + " Like '%" + vKey + "%'";
                }
            }

            // Both panels start hidden, and the chosen mode shows only its own.
            mainID.Visible = false;
            guideID.Visible = false;

            switch (vAct)
            {
                case "guide":
                    guideID.Visible = true;
                    if(vID == 0)
                    {
                        navInfoID.InnerText = vNavInfo + "群发信息添加";
                    }
                    else
                    {
                        navInfoID.InnerText = vNavInfo + "群发信息修改";
                        // Attached on every request, postbacks included, because button click
                        // events are raised after Page_Load. With vID 0 no handler is attached
                        // here.
                        Button_Submit.Click += new EventHandler(Button_Submit_Click_Edit);
                    }
                    if (!IsPostBack)
                    {
                        if (Request.UrlReferrer != null)
                        {
                            // Stored only on the first request, so the return address survives
                            // postbacks. The edit handler redirects there after saving.
                            this.ViewState["reJumpUrl"] = Request.UrlReferrer.AbsoluteUri;
                        }
                        else
                        {
                            this.ViewState["reJumpUrl"] = Request.Url.AbsoluteUri;
                        }
                        Fun_SetValue(vID);
                    }
                    break;
                // The four action modes run straight from a GET link in the list and show no
                // panel.
                case "delete":
                    Fun_Delete(vID);
                    break;
                case "pushmediaup":
                    WX_PushMediaUP(vID);
                    break;
                case "pushpreview":
                    WX_PushPreview(vID);
                    break;
                case "pushnews":
                    WX_PushNews(vID);
                    break;
                default:
                    navInfoID.InnerText = vNavInfo + "群发信息";
                    mainID.Visible = true;
                    if (!IsPostBack)
                    {
                        sKeyType.SelectedValue = vKeyType;
                        sKey.Text = vKey;
                    }
                    // Runs on postbacks too, so the grid always follows the current query string.
                    PageListInfo();
                    break;
            }

        }
        #endregion

        #region "信息管理"
        /// <summary>
        /// Loads one page of matching records, newest ID first, adds three display columns and
        /// binds them together with the pager. The bounds passed are (vPage-1)*N and vPage*N, so at
        /// 20 per page, page 3 passes 40 and 60.
        /// </summary>
        protected void PageListInfo()
        {
            // 每页显示数
            int PageListNum = int.Parse(siteConfig.PageListNum);

            // 总数
            int totalNum = bll.GetRecordCount(vSQL);

            // 获取数据
            DataTable dt = bll.GetListByPage(vSQL, "ID Desc", (vPage - 1) * PageListNum, vPage * PageListNum).Tables[0];
            dt.Columns.Add("PushMsgIDList_Show", Type.GetType("System.String"));
            dt.Columns.Add("PushMsgState_Show", Type.GetType("System.String"));
            dt.Columns.Add("Button_Show", Type.GetType("System.String"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // 显示文章个数
                string PushMsgIDList_Count = dt.Rows[i]["PushMsgIDList"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length.ToString();
                // Counts only non-empty entries, so "12,15,,20" shows 3.
                dt.Rows[i]["PushMsgIDList_Show"] = PushMsgIDList_Count;

                // 群发消息状态
                int PushMsgState = int.Parse(dt.Rows[i]["PushMsgState"].ToString());
                dt.Rows[i]["PushMsgState_Show"] = Fun_GetPushMsgState(PushMsgState);

                // 右侧按钮操作
                string Button_Show = "<a href=\"?act=guide&id=" + dt.Rows[i]["ID"] + "\">编辑</a>";
                // Without a media ID only the upload link is offered. Once the row has one, the
                // preview and group send links take its place, and the preview prompt names the
                // configured preview user.
                if (dt.Rows[i]["PushMediaID"].ToString() == "")
                {
                    Button_Show = Button_Show + "&nbsp;&nbsp;<a href=\"javascript: if (confirm('您确定要上传相应的图文信息素材吗?')) { goJump('?act=pushmediaup&id=" + dt.Rows[i]["ID"] + "'); }\">上传素材</a>";
                } else {
                    Button_Show = Button_Show + "&nbsp;&nbsp;<a href=\"javascript: if (confirm('您确定要向指定的用户[" + wf.weixinConfig.WeiXinPreviewUserName + "]推送该消息的预览吗?')) { goJump('?act=pushpreview&id=" + dt.Rows[i]["ID"] + "'); }\">微信预览</a>";
                    Button_Show = Button_Show + "&nbsp;&nbsp;<a href=\"javascript: if (confirm('您确定要群发该消息吗?')) { goJump('?act=pushnews&id=" + dt.Rows[i]["ID"] + "'); }\">群发消息</a>";
                }
                Button_Show = Button_Show + "&nbsp;&nbsp;<a href=\"javascript: if (confirm('您确定要删除该消息吗?\\n这将删除微信中的素材及相关信息!')) { goJump('?act=delete&id=" + dt.Rows[i]["ID"] + "'); }\">删除</a>";

                dt.Rows[i]["Button_Show"] = Button_Show;
            }
            Repeater.DataSource = dt;
            Repeater.DataBind();

            // 分页
            string strPageList = "";
            if (totalNum > 0)
            {
                // The page count rounds up, so 45 records at 20 per page give 3 pages.
                strPageList = WebUI_PageList.GetPagingInfo_Manage((int)Math.Ceiling((double)totalNum / PageListNum), totalNum, vPage, PageListNum);
            }
            pagelist.InnerHtml = strPageList;

            // 没有信息时的提示
            iNoInfo.Visible = totalNum == 0;

        }
        protected void Button_Search_Click(object sender, EventArgs e)
        {
            // Redirects with the search in the query string so Page_Load rebuilds the filter on a
            // GET. Only the key is URL-encoded. The lowercase key names still match Page_Load,
            // because query string lookup ignores case.
            Response.Redirect(Request.Path + "?skeytype=" + sKeyType.SelectedValue + "&skey=" + Server.UrlEncode(sKey.Text));
        }
        #endregion

        #region "指定修改"
        /// <summary>
        /// Fills the form and the article grid for an existing record. ID 0 leaves the form empty.
        /// </summary>
        private void Fun_SetValue(int byID)
        {
            if (byID != 0)
            {
                model = bll.GetModel(byID);
                if (model == null)
                {
                    // Response.End stops the request here, so the reads below never see a null
                    // model.
                    Response.Write("ID Error");
                    Response.End();
                }
                txtPushMsgIDListNum.Text = model.PushMsgIDList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length.ToString();
                // The raw list and the other values are kept in form fields so that Fun_GetValue
                // can read them back on postback.
                txtPushMsgIDList.Text = model.PushMsgIDList;
                txtPushMsgState_Show.Text = Fun_GetPushMsgState(model.PushMsgState.Value);
                txtPushMsgState.Text = model.PushMsgState.ToString();
                txtPushMsgUser.Text = model.PushMsgUser;
                txtPushMsgTime.Text = model.PushMsgTime.ToString();
                txtPushMediaID.Text = model.PushMediaID;
                txtPushMsgID.Text = model.PushMsgID;

                // 多图文信息
                DataTable dt = new DataTable();
                dt.Columns.Add("文章编号");
                dt.Columns.Add("所属栏目");
                dt.Columns.Add("文章标题");
                dt.Columns.Add("修改时间");
                dt.Columns.Add("操作按钮");

                // Each entry must parse as an integer, or int.Parse throws. An ID whose article no
                // longer exists still gets a placeholder row, so the grid keeps one row per entry.
                string[] PushMsgIDList = model.PushMsgIDList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < PushMsgIDList.Length; i++)
                {
                    model_vallatro_content = bll_vallatro_content.GetModel(int.Parse(PushMsgIDList[i]));
                    if (model_vallatro_content == null)
                    {
                        dt.Rows.Add(PushMsgIDList[i], "-", "文章已经不存在！", "-", "-");
                    }
                    else
                    {
                        string ActButton = "<a href=\"/content.aspx?id=" + model_vallatro_content.ID + "\" target=\"_blank\">查阅</a>";
                        ActButton = ActButton + "&nbsp;&nbsp;<a href=\"javascript:if(confirm('您确定要删除这条文章吗?')){js_WeiXinConDel(" + model_vallatro_content.ID + ");}\">删除</a>";
                        dt.Rows.Add(model_vallatro_content.ID, Fun_ChannleInfo(model_vallatro_content.Cid), model_vallatro_content.Title, model_vallatro_content.Modifytime, ActButton);
                    }
                }
                RepeaterPushMsgList.DataSource = dt;
                RepeaterPushMsgList.DataBind();

                // Once material has been uploaded the save button is hidden, so a record with a
                // media ID cannot be saved from this form.
                if (model.PushMediaID != "")
                {
                    Button_Submit.Visible = false;
                }
            }
        }

        /// <summary>
        /// Copies the trimmed form fields into the v-fields and never returns false. int.Parse and
        /// DateTime.Parse throw on an empty or malformed state or time.
        /// </summary>
        private bool Fun_GetValue()
        {
            vPushMsgIDList = txtPushMsgIDList.Text.Trim();
            vPushMsgState = int.Parse(txtPushMsgState.Text.Trim());
            vPushMsgUser = txtPushMsgUser.Text.Trim();
            vPushMsgTime = DateTime.Parse(txtPushMsgTime.Text.Trim());
            vPushMediaID = txtPushMediaID.Text.Trim();
            vPushMsgID = txtPushMsgID.Text.Trim();
            return true;
        }

        // 修改数据
        protected void Button_Submit_Click_Edit(object sender, EventArgs e)
        {
            // Confirms the row still exists before updating. It then writes back every field and
            // returns to the saved referrer address.
            if (Fun_GetValue())
            {
                // 查看指定编号的信息是否存在
                if (bll.GetRecordCount("ID = " + vID) == 0)
                {
                    MessageBox.ShowAndRedirect(this, "你所需要更新的记录 [" + vID + "] 不存在!", this.ViewState["reJumpUrl"].ToString());
                }
                else
                {
                    // The ID comes from the query string, not from the form.
                    model.ID = vID;
                    model.PushMsgIDList = vPushMsgIDList;
                    model.PushMsgState = vPushMsgState;
                    model.PushMsgUser = vPushMsgUser;
                    model.PushMsgTime = vPushMsgTime;
                    model.PushMediaID = vPushMediaID;
                    model.PushMsgID = vPushMsgID;
                    bll.Update(model);
                    Response.Redirect(this.ViewState["reJumpUrl"].ToString());
                }
            }
        }
        #endregion

        #region "删除指定"
        /// <summary>
        /// Removes the permanent WeChat material named by PushMediaID first and ignores any error
        /// from that call. It then deletes the row, and redirects only when the row delete reports
        /// success.
        /// </summary>
        protected void Fun_Delete(int byID)
        {
            model = bll.GetModel(byID);

            //获取access_token
            string AccessToken = Senparc.Weixin.MP.Containers.AccessTokenContainer.GetAccessToken(wf.weixinConfig.WeiXinAppID, false);
            try
            {
                // 删除素材
                MediaApi.DeleteForeverMedia(AccessToken, model.PushMediaID, 10000);
            }
            catch
            {
                // 不判断结果
            }

            // 执行数据库删除
            if (bll.Delete(byID))
            {
                Response.Redirect(ReJumpUrl);
            }
        }
        #endregion

        #region "微信素材管理"
        /// <summary>
        /// Accepts 1 to 8 articles, builds the news items, uploads them as temporary news and
        /// stores the returned media_id on the row. Any exception's message is shown instead.
        /// </summary>
        private void WX_PushMediaUP(int byID)
        {
            model = bll.GetModel(byID);
            string[] PushMsgIDList = model.PushMsgIDList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (PushMsgIDList.Length == 0)
            {
                MessageBox.ShowAndRedirect(this, "尚未添加任何新闻信息！\\n请修改后再次上传素材！", "?");
            }
            if (PushMsgIDList.Length > 8)
            {
                MessageBox.ShowAndRedirect(this, "新闻数量不能大于8条！\\n请修改后再次上传素材！", "?");
            }

            try
            {
                // 获取access_token
                string AccessToken = Senparc.Weixin.MP.Containers.AccessTokenContainer.GetAccessToken(wf.weixinConfig.WeiXinAppID, false);

                // 获取Model
                var NewsModelList = WX_GetNewsModel(model.PushMsgIDList);
                // 上传新闻消息素材
                var msgResult = MediaApi.UploadTemporaryNews(AccessToken, 300000, NewsModelList.ToArray());

                // 保存Media信息到数据库
                string MediaID = msgResult.media_id;
                _BLL_vallaTro_DBExecute exdb = new _BLL_vallaTro_DBExecute();
                // The media ID is quote-escaped before it goes into the update. Once stored, it is
                // what makes the list show the preview and send links.
                exdb.ExecuteSql("Update vallaTro_WeiXin_PushMsg Set PushMediaID='" + Fun_SqlText(MediaID) + "' Where ID=" + byID);

                MessageBox.ShowAndRedirect(this, "图文信息素材上传成功！", "?");
            }
            catch (Exception ex)
            {
                MessageBox.ShowAndRedirect(this, ex.Message, "?");
            }
        }
        /// <summary>
        /// Sends the uploaded news to the single configured preview user. Success is judged only by
        /// the exact errmsg text, and any other text is shown as a failure.
        /// </summary>
        private void WX_PushPreview(int byID)
        {
            model = bll.GetModel(byID);

            //获取access_token
            string AccessToken = Senparc.Weixin.MP.Containers.AccessTokenContainer.GetAccessToken(wf.weixinConfig.WeiXinAppID, false);
            try
            {
                // 向指定用户推送预览消息
                SendResult sendResult = GroupMessageApi.SendGroupMessagePreview(AccessToken, GroupMessageType.mpnews, model.PushMediaID, "", wf.weixinConfig.WeiXinPreviewUserName, 10000);
                if (sendResult.errmsg == "preview success")
                {
                    MessageBox.ShowAndRedirect(this, "消息预览推送成功！\\n请进入微信查阅！", "?");
                }
                else
                {
                    MessageBox.ShowAndRedirect(this, "消息预览推送失败！\\n错误详情：" + sendResult.errmsg, "?");
                }
            }
            catch (Exception ex)
            {
                MessageBox.ShowAndRedirect(this, ex.Message, "?");
            }
        }
        /// <summary>
        /// Sends the uploaded news with an empty group ID and the flag set to true. On the expected
        /// errmsg the row gets state 1 and the returned msg_id; otherwise it gets state -1 and an
        /// empty msg ID. Both paths record the logged-in user and the current time.
        /// </summary>
        private void WX_PushNews(int byID)
        {
            model = bll.GetModel(byID);

            //获取access_token
            string AccessToken = Senparc.Weixin.MP.Containers.AccessTokenContainer.GetAccessToken(wf.weixinConfig.WeiXinAppID, false);
            try
            {
                // 群发消息
                SendResult sendResult = GroupMessageApi.SendGroupMessageByGroupId(AccessToken, "", model.PushMediaID, GroupMessageType.mpnews, true, 300000);
                if (sendResult.errmsg == "send job submission success")
                {
                    // 确定发送成功
                    string PushMsgID = sendResult.msg_id;
                    _BLL_vallaTro_DBExecute exdb = new _BLL_vallaTro_DBExecute();
                    // DateTime.Now goes into the SQL text in the server's current culture format.
                    exdb.ExecuteSql("Update vallaTro_WeiXin_PushMsg Set PushMsgState=1,PushMsgUser='" + Fun_SqlText(SysLoginUserName) + "',PushMsgTime='" + DateTime.Now + "', PushMsgID='" + Fun_SqlText(PushMsgID) + "' Where ID=" + byID);

                    MessageBox.ShowAndRedirect(this, "群发消息推送成功！\\n请进入微信查阅！", "?");
                }
                else
                {
                    _BLL_vallaTro_DBExecute exdb = new _BLL_vallaTro_DBExecute();
                    exdb.ExecuteSql("Update vallaTro_WeiXin_PushMsg Set PushMsgState=-1,PushMsgUser='" + Fun_SqlText(SysLoginUserName) + "',PushMsgTime='" + DateTime.Now + "', PushMsgID='' Where ID=" + byID);

                    MessageBox.ShowAndRedirect(this, "群发消息推送失败！\\n错误详情：" + sendResult.errmsg, "?");
                }
            }
            catch (Exception ex)
            {
                MessageBox.ShowAndRedirect(this, ex.Message, "?");
            }
        }
        /// <summary>
        /// Builds one news item per existing article by uploading a cover image as temporary media
        /// and re-pointing local body images to uploaded URLs. Missing articles are skipped, so the
        /// result can be shorter than the ID list, or even empty. Body changes are made only to the
        /// in-memory content model.
        /// </summary>
        private List<NewsModel> WX_GetNewsModel(string byPushMsgIDList)
        {
            //获取access_token
            string AccessToken = Senparc.Weixin.MP.Containers.AccessTokenContainer.GetAccessToken(wf.weixinConfig.WeiXinAppID, false);

            List<NewsModel> NewsModelList = new List<NewsModel>();
            var PushMsgIDList = byPushMsgIDList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < PushMsgIDList.Length; i++)
            {
                model_vallatro_content = bll_vallatro_content.GetModel(int.Parse(PushMsgIDList[i]));
                if (model_vallatro_content != null)
                {
                    // 处理上传图片
                    string MediaImg = "";
                    // When the cover file exists, a 900x500 thumbnail is written under
                    // /upload/temp, named from the current time down to the millisecond. Otherwise
                    // a fixed default thumbnail is uploaded.
                    var FilePath = Server.MapPath(model_vallatro_content.Indexpic);
                    if (File.Exists(FilePath))
                    {
                        // 完整的路径
                        var AllPath = Server.MapPath("/upload/temp/");
                        MediaImg = Server.MapPath("/upload/temp/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(FilePath));
                        // 如果没有路径自动创建
                        if (!System.IO.Directory.Exists(AllPath))
                        {
                            // Created on first use so the thumbnail write has a target folder.
                            System.IO.Directory.CreateDirectory(AllPath);
                        }

                        vallaTro.Helper.Helper_Thumbnails.CreationThumbnail(FilePath, MediaImg, 900, 500, "1", 100);
                    }
                    else
                    {
                        MediaImg = Server.MapPath("/api/weixin/resource/wx_thumb.jpg");
                    }
                    // This upload is outside the inner try, so a failure here aborts the whole
                    // build and reaches the caller's catch.
                    var msgResult = MediaApi.UploadTemporaryMedia(AccessToken, UploadMediaFileType.image, MediaImg, 300000);

                    // Allowed body image extensions, wrapped in commas so that ",.png," matches
                    // while ".gif" does not. The extension is lowercased first, so .JPG passes.
                    string MediaFileType = ",.jpg,.png,";
                    // 获取内容内的图片
                    Regex regIMGFromContent = new Regex("<img\\b[^<>]*?\\bsrc[\\s\\t\\r\\n]*=[\\s\\t\\r\\n]*[\"']?[\\s\\t\\r\\n]*(?<imgUrl>[^\\s\\t\\r\\n\"'<>]*)[^<>]*?/?[\\s\\t\\r\\n]*>", RegexOptions.IgnoreCase);
                    // The pattern captures each img tag's src value, quoted or not. For example,
                    // <img class="x" src="/upload/a.jpg" /> gives /upload/a.jpg.
                    foreach (Match match in regIMGFromContent.Matches(model_vallatro_content.Contents))
                    {
                        string imgPath = match.Groups["imgUrl"].Value;
                        // Only site-relative paths are uploaded; absolute http and https links are
                        // left as they are.
                        if (imgPath.IndexOf("http://") < 0 && imgPath.IndexOf("https://") < 0)
                        {
                            var ImgFilePath = Server.MapPath(imgPath);
                            string imgName = System.IO.Path.GetExtension(ImgFilePath).ToLower();
                            if (File.Exists(ImgFilePath) && MediaFileType.IndexOf("," + imgName + ",") != -1)
                            {
                                try
                                {
                                    // Each local image is uploaded on its own. On success every
                                    // occurrence of its path text in the body is replaced with the
                                    // returned URL; a failed upload leaves the path unchanged.
                                    var msgResultImg = MediaApi.UploadImg(AccessToken, ImgFilePath, 300000);
                                    if (msgResultImg.errcode == ReturnCode.请求成功)
                                    {
                                        // 正文中的图片替换为腾讯连接
                                        model_vallatro_content.Contents = model_vallatro_content.Contents.Replace(imgPath, msgResultImg.url);
                                    }
                                }
                                catch
                                {
                                    // 不判断上传图片素材结果
                                }
                            }
                        }
                    }


                    // An article whose cover upload returned no media_id is left out, because the
                    // item's thumb_media_id comes from that upload.
                    if (!string.IsNullOrEmpty(msgResult.media_id))
                    {
                        var NewsItem = new NewsModel
                        {
                            author = model_vallatro_content.Author, // "作者",
                            content = model_vallatro_content.Contents,  //"正文",
                            content_source_url = "", //"原文链接",
                            digest = Command_StringPlus.LeftCN(model_vallatro_content.Description, 160), //"摘要",
                            show_cover_pic = wf.weixinConfig.WeiXinCoverPic ? "1" : "0", //图文显示封面图片
                            thumb_media_id = msgResult.media_id, //"图文封面图片素材id",
                            title = model_vallatro_content.Title, // "标题"
                        };
                        NewsModelList.Add(NewsItem);
                    }
                }
            }
            return NewsModelList;
        }
        #endregion

        #region "公共"
        /// <summary>
        /// Returns the channel name for a Cid, or an empty string when no channel matches. The
        /// integer conversion keeps the filter numeric, and a non-numeric value throws.
        /// </summary>
        protected string Fun_ChannleInfo(object byCID)
        {
            BLL_vallaTro_Channel bllclass = new BLL_vallaTro_Channel();
            DataTable objclass = new DataTable();
            byCID = Convert.ToInt32(byCID);
            objclass = bllclass.GetList("Cid=" + byCID).Tables[0];
            if (objclass != null && objclass.Rows.Count > 0)
            {
                return objclass.Rows[0]["Name"].ToString();
            }
            return "";
        }
        // 实现微信状态
        private string Fun_GetPushMsgState(int PushMsgState)
        {
            // Maps -1 to failed, 0 to not sent and 1 to sent; any other value shows "-".
            string res = "-";
            switch (PushMsgState)
            {
                case -1:
                    res = "发送失败";
                    break;
                case 0:
                    res = "尚未发送";
                    break;
                case 1:
                    res = "发送完成";
                    break;
            }
            return res;
        }
        // SQL 文本转义
        private string Fun_SqlText(object byText)
        {
            // Doubles single quotes so the text can sit inside a quoted SQL literal, for example
            // it's becomes it''s. A null input becomes an empty string.
            return Convert.ToString(byText).Replace("'", "''");
        }

        #endregion

    }
}
