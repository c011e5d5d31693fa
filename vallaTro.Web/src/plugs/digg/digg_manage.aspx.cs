/*
 * Lists vote (digg) records one page at a time, with an optional search, and can delete a record
 * or export vote rankings for one special to a spreadsheet. Page_Load reads the query string into
 * fields, builds a WHERE fragment in vSQL from the search type and key, and then either deletes
 * (Act=delete) or shows the list. PageListInfo uses vSQL and vPage for the count, the rows and the
 * pager. The search button redirects to a GET URL, so a search is carried in the query string and
 * paging keeps it.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Helper;
using vallaTro.Command;
using vallaTro.Web.UI;

namespace vallaTro.Web.plugs.digg
{
    public partial class digg_manage : vallaTro.Web.UI.Admin_BasePage
    {
        #region 初始化
        /// <summary>
        /// These are created with every page instance. model is replaced by Fun_Delete with the
        /// record that is being deleted.
        /// </summary>
        BLL_vallaTro_Plugs_Digg bll = new BLL_vallaTro_Plugs_Digg();
        Model_vallaTro_Plugs_Digg model = new Model_vallaTro_Plugs_Digg();
        BLL_vallaTro_Content bll_vallatro_content = new BLL_vallaTro_Content();
        BLL_vallaTro_Special bll_special = new BLL_vallaTro_Special();
        #endregion

        #region 变量定义
        String vNavInfo = "当前位置：";
        String vAct = "";
        int vID;
        /// <summary>
        /// Stays 1 when the Page parameter is missing or blank.
        /// </summary>
        int vPage = 1;
        string vSQL = "";
        string vKeyType = "";
        string vKey = "";
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUserPower("a4");

            vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";
            // TryParse runs only when Page has text. When it fails it sets vPage to 0, so the
            // value is reset: "?Page=abc" gives 1, and "?Page=3" gives 3.
            if (Request.QueryString["Page"] != null && Request.QueryString["Page"].Trim() != "" && (!int.TryParse(Request.QueryString["Page"], out vPage)))
            {
                vPage = 1;
            }

            vKeyType = Request.QueryString["sKeyType"] != null ? Request.QueryString["sKeyType"] : "";
            vKey = Request.QueryString["sKey"] != null ? Request.QueryString["sKey"] : "";
            // Single quotes are removed because vKey is joined into the SQL text as a quoted LIKE
            // pattern.
            vKey = vKey.Replace("'", "");
            // A missing ID leaves vID at 0. Text that does not parse as a number ends the response
            // at once.
            if (Request.QueryString["ID"] != null && Request.QueryString["ID"].Trim() != "" && (!int.TryParse(Request.QueryString["ID"], out vID)))
            {
                Response.Write("ID Error");
                Response.End();
            }

            // The search type is joined in as a column name, so it must look like an identifier;
            // otherwise no filter is added and the full list is shown.
            if (vKey.Length > 0 && Regex.IsMatch(vKeyType, @"^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                // ID is compared as a number. A key that is not a number is dropped, so the search
                // box shows empty and the list is not filtered.
                if (vKeyType == "ID")
                {
                    if (Command_Validate.IsNumber(vKey))
                    {
                        vSQL += vKeyType + " = " + vKey;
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

            // Hidden by default and shown only by the list branch, so a delete shows no list.
            mainID.Visible = false;
            switch (vAct)
            {
                case "delete":
                    Fun_Delete(vID);
                    break;
                default:
                    navInfoID.InnerText = vNavInfo + "投票管理";
                    mainID.Visible = true;
                    // Items.Add appends, and view state keeps the items, so binding again on
                    // postback would add duplicates.
                    if (!IsPostBack)
                    {
                        BindDropdownList_Special(exportSID);
                        sKeyType.SelectedValue = vKeyType;
                        sKey.Text = vKey;
                    }
                    // Runs on every list request, postbacks included, so the list is rebuilt each
                    // time.
                    PageListInfo();
                    break;
            }
        }

        #region 列表数据
        protected void PageListInfo()
        {
            // With 20 rows a page and vPage 3, rows 40 to 60 are requested. With 45 records,
            // Math.Ceiling(45/20.0) gives 3 pages for the pager.
            int tmpPageSize = int.Parse(siteConfig.PageListNum);
            int tmpRecordCount = bll.GetRecordCount(vSQL);
            Repeater.DataSource = bll.GetListByPage(vSQL, "ID Desc", (vPage - 1) * tmpPageSize, vPage * tmpPageSize);
            Repeater.DataBind();
            string pagecontent = "";
            if (tmpRecordCount > 0)
            {
                pagecontent = WebUI_PageList.GetPagingInfo_Manage(Convert.ToInt32(Math.Ceiling(tmpRecordCount * 1.0 / tmpPageSize)), tmpRecordCount, vPage, tmpPageSize);
            }
            pagelist.InnerHtml = pagecontent;
            // The no-records row is shown only when the filtered count is zero.
            iNoInfo.Visible = tmpRecordCount == 0 ? true : false;
        }
        #endregion

        #region 搜索,导出
        protected void Button_Search_Click(object sender, EventArgs e)
        {
            // Turns the postback into a GET, so the search sits in the URL that Page_Load reads;
            // query string keys are matched without regard to case.
            Response.Redirect(Request.Path + "?skeytype=" + sKeyType.SelectedValue + "&skey=" + Server.UrlEncode(sKey.Text));
        }
        protected void Button_Export_Click(object sender, EventArgs e)
        {
            String ExportSid = exportSID.SelectedValue;
            // Stops the export unless a special is chosen and its value is numeric, because that
            // value goes into the SQL.
            if (ExportSid == "0" || !Command_Validate.IsNumber(ExportSid))
            {
                MessageBox.Show(this, "请选择相应的专题!");
                return;
            }
            string vExportSQL = "[Display] = 1";
            if (ExportSid != "0")
            {
                vExportSQL += " And SID = " + ExportSid;
            }
            // Exports the ID, title and vote score of displayed content in that special, highest
            // score first. The column aliases become the spreadsheet headings, and the chosen
            // special's name goes into the title.
            XLSHelper.DataTableExportExcel(bll_vallatro_content.GetList(0,"[ID] AS 编号,[Title] AS 标题,[DiggNumber] AS 投票分值", vExportSQL, "[DiggNumber] Desc").Tables[0], "[" + exportSID.SelectedItem + "]投票排名信息");
        }
        #endregion

        #region 内容操作
        protected void Fun_Delete(int byID)
        {
            // The record is loaded first because its points and content ID are needed before it is
            // removed.
            model = bll.GetModel(byID);
            if (model == null)
            {
                MessageBox.ShowAndRedirect(this, "你所需要删除的记录 [" + byID + "] 不存在!", Request.Path);
                return;
            }
            _BLL_vallaTro_DBExecute DBExecute = new _BLL_vallaTro_DBExecute();
            // Takes this vote's points off the content item's running total. This has already run
            // when bll.Delete is called, even if the delete fails.
            DBExecute.ExecuteSql("Update [vallaTro_Content] Set [DiggNumber] = [DiggNumber] - " + model.DiggPoint + " Where [ID] = " + model.Tid);
            if (bll.Delete(byID))
            {
                // There is a redirect only when the delete succeeds; otherwise the request ends
                // with the list hidden.
                Response.Redirect(ReJumpUrl);
            }
        }
        #endregion

        #region 封装方法
        protected void BindDropdownList_Special(System.Web.UI.WebControls.DropDownList byDropDownList)
        {
            // Only specials with Display = 1 are added, highest OrderNum first; the name is the
            // item text and the ID is the value.
            System.Data.DataTable dt = bll_special.GetList(0, "[Display] = 1", "OrderNum Desc").Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                byDropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(dt.Rows[i]["SpecialName"].ToString(), dt.Rows[i]["ID"].ToString()));
            }
        }
        #endregion
    }
}
