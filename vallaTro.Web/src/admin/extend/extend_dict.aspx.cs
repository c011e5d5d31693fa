/*
 * Serves an admin page that lists, searches, adds, edits and deletes data dictionary entries,
 * switching mode on the "Act" query value. Page_Load reads the query string into page fields,
 * builds a WHERE fragment in vSQL from the search key, then either shows the guide form (add when
 * ID is 0, edit otherwise), deletes, or shows the paged list. Fun_SetValue fills the form on first
 * load. On postback, the submit handler wired in Page_Load calls Fun_GetValue to validate and copy
 * the form into the v* fields, then checks for duplicates before writing through bll.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Command;
using vallaTro.Web.UI;

namespace vallaTro.Web.admin.extend
{
    public partial class extend_dict : Admin_BasePage
    {
        private BLL_vallaTro_Dict bll = new BLL_vallaTro_Dict();
        /// <summary>
        /// Add posts into this fresh instance, while Fun_SetValue replaces it with the loaded
        /// record in edit mode.
        /// </summary>
        private Model_vallaTro_Dict model = new Model_vallaTro_Dict();
        #region 常用参数
        private string vNavInfo = "当前位置：";
        private string vAct = "";
        private int vPage = 1;
        private string vSQL = "";
        private string vKeyType = "";//关键字类型
        private string vKey = "";//关键字
        #endregion
        #region 本页特有参数
        private int vID;
        private int vDictType;
        private string vDictName;
        private int vDisplay;
        private int vOrderNum;
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUserPower("c2");

            #region 获得公用参数
            vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";
            if (Request.QueryString["Page"] != null && Request.QueryString["Page"].Trim() != "")
            {
                // TryParse leaves vPage at 0 on failure, so it is reset to 1 to keep the paging
                // offsets non-negative.
                if (!Int32.TryParse(Request.QueryString["Page"], out vPage))
                {
                    vPage = 1;
                }
            }
            vKeyType = Request.QueryString["sKeyType"] != null ? Request.QueryString["sKeyType"] : "";
            vKey = Request.QueryString["sKey"] != null ? Request.QueryString["sKey"] : "";
            vKey = vKey.Replace("'", "");
            #endregion
            #region 本页特有参数
            if (Request.QueryString["ID"] != null && Request.QueryString["ID"].Trim() != "")
            {
                // A non-numeric ID ends the response; an absent or blank ID leaves vID at 0, which
                // means add mode.
                if (!Int32.TryParse(Request.QueryString["ID"], out vID))
                {
                    Response.Write("ID Error");
                    Response.End();
                }
            }
            #endregion
            #region 获得查询参数
            // The key type becomes a column name in vSQL, so anything that is not
            // identifier-shaped drops the whole filter.
            if (!Regex.IsMatch(vKeyType, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                vKey = "";
            }
            if (vKey.Length > 0)
            {
                // ID searches are numeric comparisons; a non-numeric key is cleared, so no filter
                // is applied and the search box redisplays empty.
                if (vKeyType == "ID")
                {
                    if (Command_Validate.IsNumber(vKey))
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
                    // Any other column uses a substring match; for example, key type DictName and
                    // key "ab" give "DictName Like '%ab%'".
                    vSQL = vSQL + vKeyType + " Like '%" + vKey + "%'";
                }
            }
            #endregion
            #region 操作区域
            mainID.Visible = false;
            guideID.Visible = false;
            switch (vAct)
            {
                case "guide":
                    guideID.Visible = true;
                    if (vID == 0)
                    {
                        navInfoID.InnerText = vNavInfo + "数据字典添加";
                        // Click handlers are attached on every load because postback events fire
                        // after Page_Load, and vID picks which handler runs.
                        Button_Submit.Click += new EventHandler(Button_Submit_Click_Add);
                    }
                    else
                    {
                        navInfoID.InnerText = vNavInfo + "数据字典修改";
                        Button_Submit.Click += new EventHandler(Button_Submit_Click_Edit);
                    }
                    if (!IsPostBack)
                    {
                        // The return address is stored only on the first GET, because on postback
                        // the referrer would be this page itself.
                        if (Request.UrlReferrer != null)
                        {
                            ViewState["reJumpUrl"] = Request.UrlReferrer.AbsoluteUri;
                        }
                        else
                        {
                            ViewState["reJumpUrl"] = Request.Url.AbsoluteUri;
                        }
                        Fun_SetValue(vID);
                    }
                    return;
                // Delete hides both panels and returns, so if bll.Delete reports false the page
                // renders with nothing visible.
                case "delete":
                    Fun_Delete(vID);
                    return;
            }
            navInfoID.InnerText = vNavInfo + "数据字典";
            mainID.Visible = true;
            #endregion
            #region 默认显示页操作
            if (!IsPostBack)
            {
                sKeyType.SelectedValue = vKeyType;
                sKey.Text = vKey;
            }
            PageListInfo();
            #endregion
        }
        #region 页面控件相关函数
        protected void PageListInfo()
        {
            // With 20 per page, page 3 passes 40 and 60 to GetListByPage, and 45 records give
            // Math.Ceiling(45/20.0) = 3 pages.
            int vPageListNum = int.Parse(siteConfig.PageListNum);//每页显示的记录数
            int varCount = bll.GetRecordCount(vSQL);
            Repeater.DataSource = bll.GetListByPage(vSQL, "ID Desc", (vPage - 1) * vPageListNum, vPage * vPageListNum);
            Repeater.DataBind();
            string vPageList = "";
            if (varCount > 0)
            {
                vPageList = vallaTro.Web.UI.WebUI_PageList.GetPagingInfo_Manage((int)Math.Ceiling((double)(varCount) / vPageListNum), varCount, vPage, vPageListNum);
            }
            pagelist.InnerHtml = vPageList;
            // The empty-result row is shown only when the filtered count is zero, and the pager
            // markup is built only when it is not.
            iNoInfo.Visible = varCount == 0;
        }
        /// <summary>
        /// Redirects with the filter in the query string so a GET request rebuilds vSQL; the
        /// lowercase keys still match because ASP.NET query string lookup ignores case.
        /// </summary>
        protected void Button_Search_Click(object sender, EventArgs e)
        {
            //客户端的跳转方法
            Response.Redirect(Request.Path + "?skeytype=" + sKeyType.SelectedValue + "&skey=" + Server.UrlEncode(sKey.Text));
        }
        /// <summary>
        /// 显示数据
        /// </summary>
        /// <param name="byID">记录ID</param>
        private void Fun_SetValue(int byID)
        {
            // Add mode resets the form to defaults: empty name, displayed, and order 0.
            if (byID == 0)
            {
                txtDictName.Text = "";
                txtDisplay.Checked = true;
                txtOrderNum.Text = "0";
            }
            else
            {
                // In edit mode the name cannot be changed, and a missing record ends the response
                // before the null model is read.
                txtDictName.ReadOnly = true;
                model = bll.GetModel(byID);
                if (model == null)
                {
                    Response.Write("ID Error");
                    Response.End();
                }
                txtDictType.SelectedValue = model.DictType.ToString();
                txtDictName.Text = model.DictName;
                txtDisplay.Checked = (model.Display == 1 ? true : false);
                txtOrderNum.Text = model.OrderNum.ToString();
            }
        }

        /// <summary>
        /// 获取页面数据
        /// </summary>
        private bool Fun_GetValue()
        {
            // A RadioButtonList's Text is its selected value, so this is empty when no dictionary
            // type is chosen.
            if (txtDictType.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请选择相应的字典类型!");
                return false;
            }
            if (txtDictName.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请输入字典名称!");
                return false;
            }
            if (!Command_Validate.IsNumber(txtOrderNum.Text.Trim()))
            {
                MessageBox.Show(this, "排序权重只能输入数字!");
                return false;
            }
            vDictType = int.Parse(txtDictType.SelectedValue);
            vDictName = txtDictName.Text.Trim();
            vDisplay = txtDisplay.Checked ? 1 : 0;
            vOrderNum = int.Parse(txtOrderNum.Text.Trim());
            return true;
        }

        protected void Button_Submit_Click_Add(object sender, EventArgs e)
        {
            if (Fun_GetValue())
            {
                // A name must be unique within its dictionary type; single quotes are doubled
                // before the name is placed in the filter string.
                if (bll.GetRecordCount("DictType = " + vDictType + " And DictName = '" + vDictName.Replace("'", "''") + "'") > 0)
                {
                    MessageBox.Show(this, "字典类型[" + txtDictType.Text + "]中的字典名称 [" + vDictName + "] 已经存在!");
                    return;
                }

                model.DictType = vDictType;
                model.DictName = vDictName;
                model.Display = vDisplay;
                model.OrderNum = vOrderNum;
                bll.Add(model);
                // Redirecting to Request.Path drops the query string and lands on the list view.
                Response.Redirect(Request.Path);
            }
        }

        protected void Button_Submit_Click_Edit(object sender, EventArgs e)
        {
            if (Fun_GetValue())
            {
                // Confirms the record still exists; if not, the message is shown and the user is
                // sent back to the page they came from.
                if (bll.GetRecordCount("ID = " + vID) == 0)
                {
                    MessageBox.ShowAndRedirect(this, "你所需要更新的记录 [" + vID + "] 不存在!", ViewState["reJumpUrl"].ToString());
                    return;
                }
                // Excluding the record's own ID lets an entry be saved under its current name
                // while still blocking a clash with another entry.
                if (bll.GetRecordCount("ID <> " + vID + " And DictType = " + vDictType + " And DictName = '" + vDictName.Replace("'", "''") + "'") > 0)
                {
                    MessageBox.Show(this, "字典类型[" + txtDictType.Text + "]中的字典名称 [" + vDictName + "] 已经存在!");
                    return;
                }
                model.ID = vID;
                model.DictType = vDictType;
                model.DictName = vDictName;
                model.Display = vDisplay;
                model.OrderNum = vOrderNum;
                bll.Update(model);
                Response.Redirect(ViewState["reJumpUrl"].ToString());
            }
        }
        protected void Fun_Delete(int byID)
        {
            if (bll.Delete(byID))
            {
                Response.Redirect(ReJumpUrl);
            }
        }

        /// <summary>
        /// Returns the red "not shown" label only for the value "0"; every other value reads as
        /// shown.
        /// </summary>
        protected string Fun_DisplayInfo(object byDisplay)
        {
            if (byDisplay.ToString() == "0")
            {
                return "<font color=\"#ff0000\">不显示</font>";
            }
            else
            {
                return "显示";
            }
        }
        #endregion

    }
}
