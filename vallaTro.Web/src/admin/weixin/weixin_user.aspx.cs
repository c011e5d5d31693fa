/*
 * Lists WeChat follower records for administrators with keyword search and paging, shows one
 * record in detail, and removes a record's binding. Page_Load reads Page, ID and the search pair
 * from the query string and builds the vSQL filter. It then dispatches on Act: guide fills the
 * detail literals through Fun_SetValue, deletebinding calls Fun_DeleteBinding, and anything else
 * renders PageListInfo. Button_Search_Click only redirects with the search as query values, so
 * every search and page change arrives as a fresh GET handled by Page_Load.
 */
using System;
using System.Data;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Command;
using vallaTro.Web.UI;
using Senparc.Weixin.MP;

namespace vallaTro.Web.admin.weixin
{
    public partial class weixin_user : Admin_BasePage
    {
        BLL_vallaTro_WeiXin_User bll = new BLL_vallaTro_WeiXin_User();
        Model_vallaTro_WeiXin_User model = new Model_vallaTro_WeiXin_User();

        BLL_vallaTro_User BLL_vallaTro_User = new BLL_vallaTro_User();
        /// <summary>
        /// Reassigned for each row in PageListInfo and in Fun_SetValue to turn a UserGuid into a
        /// user name.
        /// </summary>
        Model_vallaTro_User Model_vallaTro_User = new Model_vallaTro_User();

        string vNavInfo = "当前位置：";
        string vAct = "";
        int vPage = 1;
        /// <summary>
        /// Filter text handed to the BLL count and page queries; an empty value means no filter.
        /// </summary>
        string vSQL = "";
        string vKeyType = "";
        string vKey = "";

        private int vID = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUserPower("f2");
            vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";
            // A missing or blank Page keeps the default 1; a non-numeric one, which TryParse turns
            // into 0, is reset to 1.
            if (Request.QueryString["Page"] != null && Request.QueryString["Page"].Trim() != "" && (!int.TryParse(Request.QueryString["Page"], out vPage)))
            {
                vPage = 1;
            }
            vKeyType = Request.QueryString["sKeyType"] != null ? Request.QueryString["sKeyType"] : "";
            vKey = Request.QueryString["sKey"] != null ? Request.QueryString["sKey"] : "";
            vKey = vKey.Replace("'", "");
            // A blank ID leaves vID at 0, which the guide branch rejects; a non-numeric one ends
            // the request.
            if (Request.QueryString["ID"] != null && Request.QueryString["ID"].Trim() != "" && (!int.TryParse(Request.QueryString["ID"], out vID)))
            {
                Response.Write("ID Error");
                Response.End();
            }
            // The search column must look like an identifier; otherwise the keyword is dropped and
            // no filter is applied.
            if (vKey.Length > 0 && !System.Text.RegularExpressions.Regex.IsMatch(vKeyType, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                vKey = "";
            }
            if (vKey.Length > 0)
            {
                // ID needs a numeric keyword and becomes an equality, e.g. "ID = 42"; any other
                // column becomes a substring match, e.g. "City Like '%abc%'".
                if (vKeyType == "ID")
                {
                    if (Command_Validate.IsNumber(vKey))
                    {
                        vSQL += vKeyType + " = " + vKey;
                    }
                    else
                    {
                        // Clearing the keyword also blanks the search box shown on the list.
                        vKey = "";
                    }
                }
                else
                {
                    vSQL += vKeyType + " Like '%" + vKey + "%'";
                }
            }
            mainID.Visible = false;
            guideID.Visible = false;
            switch (vAct)
            {
                case "guide":
                    #region guide
                    guideID.Visible = true;
                    navInfoID.InnerText = vNavInfo + "关注用户查阅";
                    if (!IsPostBack)
                    {
                        if (Request.UrlReferrer != null)
                        {
                            ViewState["reJumpUrl"] = Request.UrlReferrer.AbsoluteUri;
                        }
                        // The detail literals are filled only on the first load.
                        Fun_SetValue(vID);
                    }
                    #endregion
                    break;
                case "deletebinding":
                    #region deletebinding
                    Fun_DeleteBinding(vID);
                    #endregion
                    break;
                default:
                    navInfoID.InnerText = vNavInfo + "关注用户";
                    mainID.Visible = true;
                    if (!IsPostBack)
                    {
                        sKeyType.SelectedValue = vKeyType;
                        sKey.Text = vKey;
                    }
                    PageListInfo();
                    break;
            }
        }

        //分页列表
        protected void PageListInfo()
        {
            // Rows are fetched by position range: with PageListNum 20 and page 3, the bounds
            // passed are 40 and 60.
            int vPageSize = int.Parse(siteConfig.PageListNum);

            int vCount = bll.GetRecordCount(vSQL);
            DataTable vTableInfo = bll.GetListByPage(vSQL, "ID Desc", (vPage - 1) * vPageSize, vPage * vPageSize).Tables[0];
            vTableInfo.Columns.Add("UserName", typeof(string));
            vTableInfo.Columns.Add("SexShow", typeof(string));
            vTableInfo.Columns.Add("AreaShow", typeof(string));
            vTableInfo.Columns.Add("SubscribeShow", typeof(string));
            // Each row triggers one user lookup by UserGuid, and a missing user shows as "-".
            for (int i = 0; i < vTableInfo.Rows.Count; i++)
            {
                string vUserName = "-";
                Model_vallaTro_User = BLL_vallaTro_User.GetModel((Guid)vTableInfo.Rows[i]["UserGuid"]);
                if (Model_vallaTro_User != null)
                {
                    vUserName = Model_vallaTro_User.UserName;
                }
                vTableInfo.Rows[i]["UserName"] = vUserName;
                vTableInfo.Rows[i]["SexShow"] = BLL_vallaTro_User.GetUserSex(int.Parse(vTableInfo.Rows[i]["Sex"].ToString()));
                vTableInfo.Rows[i]["AreaShow"] = vTableInfo.Rows[i]["Country"] + " / " + vTableInfo.Rows[i]["Province"] + " / " + vTableInfo.Rows[i]["City"];
                // A Subscribe value of 1 shows as followed, and any other value as not followed.
                vTableInfo.Rows[i]["SubscribeShow"] = int.Parse(vTableInfo.Rows[i]["Subscribe"].ToString()) == 1 ? "已关注" : "未关注";
            }
            //绑定数据
            Repeater.DataSource = vTableInfo;
            Repeater.DataBind();

            string infoPage = "";
            // The page count rounds up, e.g. 45 records at 20 per page gives 3 pages; with no
            // records the pager stays empty and iNoInfo is shown.
            if (vCount > 0)
            {
                //生成分页
                infoPage = WebUI_PageList.GetPagingInfo_Manage((int)(Math.Ceiling((double)vCount / vPageSize)), vCount, vPage, vPageSize);
            }
            pagelist.InnerHtml = infoPage;
            iNoInfo.Visible = vCount == 0 ? true : false;
        }

        protected void Button_Search_Click(object sender, System.EventArgs e)
        {
            // Only the keyword is URL-encoded, and Page is omitted, so a new search starts again
            // at page 1.
            Response.Redirect(Request.Path + "?skeytype=" + sKeyType.SelectedValue + "&skey=" + Server.UrlEncode(sKey.Text));
        }

        /// <summary>
        /// 用户类型
        /// </summary>
        /// <param name="byUserType">用户类型</param>
        protected string Fun_UserType(object byUserType)
        {
            // "0" maps to 普通用户 and every other value to 管理员; the argument must not be null because
            // ToString is called on it.
            string vUserType = byUserType.ToString();
            return vUserType == "0" ? "普通用户" : "管理员";
        }

        #region 关注关系处理
        private void Fun_SetValue(int byID)
        {
            // A zero ID, whether missing or parsed, and an unknown record both end the request
            // with "ID Error", so model is never used while null.
            if (byID == 0)
            {
                Response.Write("ID Error");
                Response.End();
            }
            model = bll.GetModel(byID);
            if (model == null)
            {
                Response.Write("ID Error");
                Response.End();
            }

            //赋值
            this.txtUserGuid.Text = model.UserGuid.ToString();
            string vUserName = "-";
            Model_vallaTro_User = BLL_vallaTro_User.GetModel(model.UserGuid);
            if (Model_vallaTro_User != null)
            {
                vUserName = Model_vallaTro_User.UserName;
            }
            this.txtUserGuidShow.Text = vUserName;

            this.txtSubscribe.Text = model.Subscribe.ToString();
            this.txtOpenid.Text = model.Openid;
            this.txtNickName.Text = model.NickName;
            this.txtSex.Text = BLL_vallaTro_User.GetUserSex((int)model.Sex);
            this.txtCity.Text = model.City;
            this.txtCountry.Text = model.Country;
            this.txtProvince.Text = model.Province;
            this.txtLanguage.Text = model.Language;
            this.txtHeadImgUrl.Text = model.HeadImgUrl;
            this.txtSubscribe_Time.Text = model.Subscribe_Time.ToString();
            this.txtUnionID.Text = model.UnionID;
            this.txtRemark.Text = model.Remark;
            this.txtGroupID.Text = model.GroupID.ToString();
        }

        protected void Fun_DeleteBinding(int byID)
        {
            // Redirects only when at least one row was affected; otherwise the page renders with
            // both panels hidden.
            if (bll.DeleteBinding(byID) > 0)
            {
                Response.Redirect(ReJumpUrl);
            }
        }
        #endregion
    }
}
