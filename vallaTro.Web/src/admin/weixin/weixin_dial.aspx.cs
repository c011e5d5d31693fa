/*
 * Manages a tree of dial entries stored in vallaTro_WeiXin_Dial, where each row has a FatherID
 * parent, a DeepPath level and an OrderNum dial key. Page_Load reads the Act query value. "guide"
 * shows the add/edit form and wires the submit button to the add or edit handler, depending on
 * whether an ID was given. "delete" removes a record with its descendants, and any other value
 * renders the whole tree as nested table rows. After saving or deleting, the handlers rebuild the
 * ChildID and ChildIDs columns of every row through Fun_ReloadChildID, so those cached lists
 * follow FatherID. The handlers depend on vID and vParentID, set in Page_Load, and on the fields
 * Fun_GetValue fills from the form.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using vallaTro.Command;
using vallaTro.BLL;
using vallaTro.Model;
using vallaTro.Web.UI;

namespace vallaTro.Web.admin.weixin
{
    /// <summary>
    /// Inherits Admin_BasePage, which supplies the CheckUserPower and ReJumpUrl members used below.
    /// </summary>
    public class weixin_dial : Admin_BasePage
    {
        #region "Controls..."
        protected HtmlForm form_weixin_dial;
        protected HtmlGenericControl navInfoID;
        protected HtmlGenericControl mainID;
        protected HtmlGenericControl guideID;
        protected TextBox txtOrderNum;
        protected DropDownList txtFatherID;
        protected HiddenField txtChildID;
        protected HiddenField txtDeepPath;
        protected TextBox txtName;
        protected TextBox txtDescription;
        protected CheckBox txtDisplay;
        protected Button Button_Submit;
        #endregion

        #region "Defined..."
        private BLL_vallaTro_WeiXin_Dial bll = new BLL_vallaTro_WeiXin_Dial();
        private Model_vallaTro_WeiXin_Dial model = new Model_vallaTro_WeiXin_Dial();
        #endregion

        #region "Variable..."
        /// <summary>
        /// vID stays 0 when no ID is supplied, and 0 means add mode throughout the page; vParentID
        /// preselects the parent for a new entry.
        /// </summary>
        private int vParentID, vID, vFatherID, vDeepPath, vDisplay, vOrderNum;
        private string vChildID, vName, vDescription;
        /// <summary>
        /// Prefix for the navigation text; each mode appends its own title to it.
        /// </summary>
        private string vNavInfo = "当前位置：";
        private string vAct = "";
        #endregion

        #region "Event..."
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission check runs before any query value is read; what happens when it fails
            // is decided by the base page.
            CheckUserPower("f3");

            vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";
            // An absent or blank ID leaves vID at 0 (add mode), while a non-empty value that does
            // not parse ends the response. For example, "?ID=" adds a new entry, but "?ID=abc"
            // stops with "ID Error".
            if (Request.QueryString["ID"] != null && Request.QueryString["ID"].Trim() != "" && !Int32.TryParse(Request.QueryString["ID"], out vID))
            {
                Response.Write("ID Error");
                Response.End();
            }
            // A missing or non-numeric ParentID becomes 0, which the form treats as top level.
            if (!Int32.TryParse(Request.QueryString["ParentID"], out vParentID))
            {
                vParentID = 0;
            }

            // Both panels are hidden first so that each branch shows only its own.
            mainID.Visible = false;
            guideID.Visible = false;
            switch (vAct)
            {
                case "guide":
                    guideID.Visible = true;
                    if (vID == 0)
                    {
                        navInfoID.InnerText = vNavInfo + "拨号盘添加";
                        // The click handler is attached on every request, postbacks included,
                        // because ASP.NET raises the button event after Page_Load. If it were
                        // attached only on first load, submitting would do nothing.
                        Button_Submit.Click += new EventHandler(Button_Submit_Click_Add);
                    }
                    else
                    {
                        navInfoID.InnerText = vNavInfo + "拨号盘修改";
                        Button_Submit.Click += new EventHandler(Button_Submit_Click_Edit);
                    }
                    // The form is filled only on the first request, so values posted back by the
                    // user are not overwritten.
                    if (!IsPostBack)
                    {
                        Fun_SetValue(vID);
                    }
                    break;
                case "delete":
                    // Deletion runs straight from the GET link built into each list row, after a
                    // browser confirm.
                    Fun_Delete(vID);
                    break;
                default:
                    navInfoID.InnerText = vNavInfo + "拨号盘管理";
                    mainID.Visible = true;
                    // 数据绑定
                    BindDateList();
                    break;
            }
        }
        #endregion

        #region "bind list data..."
        /// <summary>
        /// 绑定拨号盘信息
        /// </summary>
        /// <returns></returns>
        protected string BindDateList()
        {
            string vData = "";
            // Rows come back sorted by OrderNum, then ID, so siblings appear in dial-key order.
            // The same in-memory table is reused by BindChildDateList, which avoids one query per
            // node.
            DataTable dt = bll.GetList(0, "", "OrderNum ASC,ID Asc").Tables[0];
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    // Only top-level rows start a branch. A row appears only if its FatherID chain
                    // reaches a top-level row.
                    if (r["FatherID"].ToString().Trim() == "0")
                    {
                        vData += "<tr class=\"classp\">";
                        vData += "<td>";
                        vData += r["ID"].ToString();
                        vData += "</td>";
                        vData += "<td>";
                        vData += r["OrderNum"].ToString();
                        vData += "</td>";
                        vData += "<td class=\"tdleft\">";
                        vData += "<span class=\"classico2\"></span>" + HttpUtility.HtmlEncode(r["Name"].ToString());
                        vData += "</td>";
                        vData += "<td>";
                        vData += r["Display"].ToString() == "0" ? "不显示" : "显示";
                        vData += "</td>";
                        vData += "<td>";
                        vData += "<a href=\"?act=guide&parentid=" + r["ID"].ToString() + "\">添加</a>&nbsp;&nbsp;";
                        vData += "<a href=\"?act=guide&id=" + r["ID"].ToString() + "\">编辑</a>&nbsp;&nbsp;";
                        vData += "<a href=\"javascript:if(confirm('您确定要删除这条记录吗?')){goJump('?act=delete&id=" + r["ID"].ToString() + "');}\">删除</a>";
                        vData += "</td>";
                        vData += "</tr>";
                        // Recursion follows CID. The save handlers keep CID equal to ID, so it
                        // matches the FatherID values of the children.
                        vData += BindChildDateList(dt, r["CID"].ToString(), 1);
                    }
                }
            }
            else
            {
                // A single row spanning 15 columns shows the empty-list message.
                vData = "<tr>";
                vData += "<td colspan=\"15\">";
                vData += "暂无任何数据";
                vData += "</td>";
                vData += "</tr>";
            }
            return vData;
        }

        /// <summary>
        /// Selects the direct children of id from the in-memory table and emits one row per child.
        /// It then recurses with length + 1, which deepens the indent made by SpaceLength. For
        /// example, a child of a top-level row gets SpaceLength(1) and its own child gets
        /// SpaceLength(2). Recursion stops at rows that have no children.
        /// </summary>
        private string BindChildDateList(DataTable dt, string id, int length)
        {
            string vData = "";
            DataRow[] dr = dt.Select("FatherID=" + id, "OrderNum ASC,ID ASC");
            for (int i = 0; i < dr.Length; i++)
            {
                vData += "<tr>";
                vData += "<td>";
                vData += dr[i]["ID"].ToString();
                vData += "</td>";
                vData += "<td>";
                vData += dr[i]["OrderNum"].ToString();
                vData += "</td>";
                vData += "<td class=\"tdleft\">";
                // Only the name is HTML-encoded; the indent and the dash marker are literal
                // markup.
                vData += WebUI_Function.SpaceLength(length) + "<span style=\"color:#CCC\">|&#8211;</span>&nbsp;" + HttpUtility.HtmlEncode(dr[i]["Name"].ToString());
                vData += "</td>";
                vData += "<td>";
                vData += dr[i]["Display"].ToString() == "0" ? "不显示" : "显示";
                vData += "</td>";
                vData += "<td>";
                vData += "<a href=\"?act=guide&parentid=" + dr[i]["ID"].ToString() + "\">添加</a>&nbsp;&nbsp;";
                vData += "<a href=\"?act=guide&id=" + dr[i]["ID"].ToString() + "\">编辑</a>&nbsp;&nbsp;";
                vData += "<a href=\"javascript:if(confirm('您确定要删除这条记录吗?')){goJump('?act=delete&id=" + dr[i]["ID"].ToString() + "');}\">删除</a>";
                vData += "</td>";
                vData += "</tr>";
                vData += BindChildDateList(dt, dr[i]["CID"].ToString(), (length + 1));
            }
            return vData;
        }
        #endregion

        #region "Common Function..."
        /// <summary>
        /// Set value...
        /// </summary>
        /// <param name="byID"></param>
        private void Fun_SetValue(Int32 byID)
        {
            // The dropdown is filled before its Text is set, because setting Text selects a
            // matching item.
            BindDropdownList();
            if (byID == 0)
            {
                // A new entry starts under the ParentID from the query, visible, with empty text
                // fields.
                txtFatherID.Text = vParentID.ToString();
                txtChildID.Value = "0";
                txtDeepPath.Value = "0";
                txtName.Text = "";
                txtDescription.Text = "";
                txtDisplay.Checked = true;
                txtOrderNum.Text = "";
            }
            else
            {
                model = bll.GetModel(byID);
                // A missing record ends the response instead of showing an empty form.
                if (model == null)
                {
                    Response.Write("ID Error");
                    Response.End();
                }
                txtFatherID.Text = model.FatherID.ToString();
                txtChildID.Value = model.ChildID;
                txtDeepPath.Value = model.DeepPath.ToString();
                txtName.Text = model.Name;
                txtDescription.Text = model.Description;
                txtDisplay.Checked = (model.Display == 1) ? true : false;
                txtOrderNum.Text = model.OrderNum.ToString();
            }
        }

        /// <summary>
        /// Get value...
        /// </summary>
        /// <returns></returns>
        private bool Fun_GetValue()
        {
            // The checks run in order: key required, key numeric according to
            // Command_Validate.IsNumber, key greater than 0, name required. The first failure
            // shows a message and returns false, leaving the v-fields unset, so the handlers must
            // not save in that case. For example, "0" fails at the third check if it passes
            // IsNumber.
            if (txtOrderNum.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请输入拨号键!");
                return false;
            }
            if (!Command_Validate.IsNumber(txtOrderNum.Text.Trim()))
            {
                MessageBox.Show(this, "拨号键只能输入整数!");
                return false;
            }
            if (Int32.Parse(txtOrderNum.Text.Trim()) <= 0)
            {
                MessageBox.Show(this, "拨号键不能小于等于0!");
                return false;
            }
            if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请输入提示名称!");
                return false;
            }
            // The parent comes from the dropdown value, which is a CID. The DeepPath read from the
            // hidden field is recomputed by both save handlers.
            vFatherID = Int32.Parse(txtFatherID.Text.Trim());
            vChildID = txtChildID.Value.Trim();
            vDeepPath = Int32.Parse(txtDeepPath.Value.Trim());
            vName = txtName.Text.Trim();
            vOrderNum = Int32.Parse(txtOrderNum.Text.Trim());
            // The description passes through Command_StringPlus.LostHTML before it is stored.
            vDescription = Command_StringPlus.LostHTML(txtDescription.Text.Trim());
            vDisplay = (txtDisplay.Checked) ? 1 : 0;
            return true;
        }

        /// <summary>
        /// 重新组装ChildID
        /// </summary>
        private void Fun_ReloadChildID()
        {
            // Rebuilds ChildID (direct children) and ChildIDs (own ID plus every descendant) for
            // every row. MaxDeepPath, the deepest level in the table, picks the case. Rows at that
            // level get an empty ChildID and just their own ID. Rows one level above get their
            // direct children, which are all their descendants. Rows higher up get the full
            // recursive list. For example, in a chain 1 → 2 → 3 with a maximum depth of 2, row 3
            // gets "" and "3", row 2 gets "3" and "2,3", and row 1 gets "2" and "1,2,3".
            _BLL_vallaTro_DBExecute bllDBExecute = new _BLL_vallaTro_DBExecute();
            Int32 MaxDeepPath = bllDBExecute.GetSingle("Select Top 1 [DeepPath] From [vallaTro_WeiXin_Dial] Order By [DeepPath] Desc");
            DataTable dt = bll.GetList("").Tables[0];
            string vValue, vChildID, vChildIDs;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (Convert.ToInt32(dt.Rows[i]["DeepPath"].ToString()) == MaxDeepPath)
                {
                    vValue = "";
                    vChildIDs = dt.Rows[i]["ID"].ToString();
                }
                else
                {
                    vChildID = Fun_GetChildID(Convert.ToInt32(dt.Rows[i]["ID"].ToString()), 0);
                    if ((MaxDeepPath - 1) == Convert.ToInt32(dt.Rows[i]["DeepPath"].ToString()))
                    {
                        vValue = vChildID;
                        // A leaf that is not at the deepest level has no children, so its ChildIDs
                        // is just its own ID.
                        if (vChildID.Length == 0)
                        {
                            vChildID = dt.Rows[i]["ID"].ToString();
                        }
                        else
                        {
                            vChildID = dt.Rows[i]["ID"].ToString() + "," + vChildID;
                        }
                        vChildIDs = vChildID;
                    }
                    else
                    {
                        vValue = vChildID;
                        if (vChildID.Length == 0)
                        {
                            vChildID = dt.Rows[i]["ID"].ToString();
                        }
                        else
                        {
                            vChildID = dt.Rows[i]["ID"].ToString() + "," + Fun_GetChildID(Convert.ToInt32(dt.Rows[i]["ID"].ToString()), 1);
                        }
                        vChildIDs = vChildID;
                    }
                }
                // Each row is written with its own UPDATE, so the cost grows with the row count
                // plus the recursive child queries.
                bllDBExecute.ExecuteSql("Update [vallaTro_WeiXin_Dial] Set [ChildID]='" + vValue + "',[ChildIDs]='" + vChildIDs + "' Where [ID] = " + Convert.ToInt32(dt.Rows[i]["ID"].ToString()));
            }
        }

        /// <summary>
        /// With byDeep 0 it returns the direct children of byID; with byDeep 1 it returns all
        /// descendants in preorder. Children are ordered by OrderNum descending. The result is
        /// comma-separated, and an empty string means no children.
        /// </summary>
        private string Fun_GetChildID(Int32 byID, Int32 byDeep)
        {
            string vChildID = "";
            DataTable dt = bll.GetList(0, "[FatherID]=" + byID, "[OrderNum] Desc,ID Asc").Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (byDeep == 0)
                {
                    vChildID = vChildID + "," + dt.Rows[i]["ID"].ToString();
                }
                else
                {
                    vChildID = vChildID + "," + dt.Rows[i]["ID"].ToString() + "," + Fun_GetChildID(Convert.ToInt32(dt.Rows[i]["ID"].ToString()), 1);
                }
            }
            // Recursion leaves stray commas, for example ",3," from a leaf child, so double commas
            // are collapsed and a single trailing or leading comma is trimmed. For example, for
            // node 1 with child 2 and grandchild 3, ",2,3" becomes "2,3".
            vChildID = vChildID.Replace(",,", ",");
            vChildID = (Command_StringPlus.Right(vChildID, 1) == ",") ? Command_StringPlus.Left(vChildID, vChildID.Length - 1) : vChildID;
            vChildID = (Command_StringPlus.Left(vChildID, 1) == ",") ? Command_StringPlus.Right(vChildID, vChildID.Length - 1) : vChildID;
            return vChildID;
        }
        #endregion

        #region "Save Button..."
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Button_Submit_Click_Add(object sender, EventArgs e)
        {
            if (Fun_GetValue())
            {
                // A top-level entry is at depth 0; otherwise the depth is the parent's depth plus
                // 1.
                if (vFatherID > 0)
                {
                    vDeepPath = bll.GetDeepPath(vFatherID) + 1;
                }
                else
                {
                    vDeepPath = 0;
                }
                // A dial key must be unique among entries with the same parent and depth.
                if (bll.GetRecordCount("[FatherID] = " + vFatherID + " And [DeepPath] = " + vDeepPath + " And OrderNum = " + vOrderNum + "") > 0)
                {
                    MessageBox.Show(this, "该层级下的拨号键 [" + vOrderNum + "] 已经存在!");
                    return;
                }

                model.FatherID = vFatherID;
                // The child lists are left blank here because Fun_ReloadChildID fills them after
                // the insert.
                model.ChildID = "";
                model.ChildIDs = "";
                model.DeepPath = vDeepPath;
                model.Name = vName;
                model.OrderNum = vOrderNum;
                model.Description = vDescription;
                model.Display = vDisplay;
                bll.Add(model);
                // 更新数据
                _BLL_vallaTro_DBExecute bllDBExecute = new _BLL_vallaTro_DBExecute();
                // CID is copied from ID for every row. The list and the dropdown recurse through
                // CID, so the new row could not be reached without this step.
                bllDBExecute.ExecuteSql("Update [vallaTro_WeiXin_Dial] Set [Cid]=[ID]");
                Fun_ReloadChildID();
                // Request.Path drops the query string, so the browser returns to list mode.
                Response.Redirect(Request.Path);
            }
        }
        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Button_Submit_Click_Edit(object sender, EventArgs e)
        {
            if (Fun_GetValue())
            {
                if (vFatherID > 0)
                {
                    vDeepPath = bll.GetDeepPath(vFatherID) + 1;
                }
                else
                {
                    vDeepPath = 0;
                }
                // The same uniqueness check as when adding, except that the record being edited is
                // excluded so that it can keep its own key.
                if (bll.GetRecordCount("[FatherID] = " + vFatherID + " And [DeepPath] = " + vDeepPath + " And OrderNum = " + vOrderNum + " And [ID] <> " + vID + "") > 0)
                {
                    MessageBox.Show(this, "该层级下的拨号键 [" + vOrderNum + "] 已经存在!");
                    return;
                }

                DataTable dt = bll.GetList("[ID] = " + vID + "").Tables[0];
                // The condition is true only if ChildIDs is longer than the record's own "ID,",
                // which means the record has descendants. For example, with ID 5, "5,8,9"
                // qualifies, but "5" does not.
                if (string.Concat(dt.Rows[0]["ChildIDs"]).Length - (vID.ToString() + ",").Length > 0 && Command_StringPlus.Right(string.Concat(dt.Rows[0]["ChildIDs"]), string.Concat(dt.Rows[0]["ChildIDs"]).Length - (vID.ToString() + ",").Length).Length > 0)
                {
                    // vDeepLength is the old depth minus the new one. Subtracting it from every ID
                    // in ChildIDs shifts the whole subtree. For example, moving a node from depth
                    // 2 to the top gives vDeepLength 2, so its child at depth 3 moves to depth 1.
                    Int32 vDeepLength = Convert.ToInt32(dt.Rows[0]["DeepPath"]) - vDeepPath;
                    _BLL_vallaTro_DBExecute bllDBExecute = new _BLL_vallaTro_DBExecute();
                    bllDBExecute.ExecuteSql("Update [vallaTro_WeiXin_Dial] Set [DeepPath] = [DeepPath] - " + vDeepLength + " Where [ID] In (" + dt.Rows[0]["ChildIDs"] + ")");
                }
                model.ID = vID;
                model.FatherID = vFatherID;
                model.ChildID = "";
                model.ChildIDs = "";
                model.DeepPath = vDeepPath;
                model.Name = vName;
                model.OrderNum = vOrderNum;
                model.Description = vDescription;
                model.Display = vDisplay;
                // The record's own row is written with the recomputed depth and its new parent;
                // its child lists stay blank until the rebuild below.
                bll.Update(model);
                // 更新数据
                // Keeps CID equal to ID for every row, matching what the tree and dropdown expect.
                new _BLL_vallaTro_DBExecute().ExecuteSql("Update [vallaTro_WeiXin_Dial] Set [Cid]=[ID]");
                // The rebuild runs after the update so that the child lists reflect the new
                // parent.
                Fun_ReloadChildID();
                Response.Redirect(Request.Path);
            }
        }
        #endregion

        #region "Delete Button..."
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="byID"></param>
        protected void Fun_Delete(Int32 byID)
        {
            // An unknown ID shows a message and redirects to the list without deleting anything.
            model = bll.GetModel(byID);
            if (model == null)
            {
                MessageBox.ShowAndRedirect(this, "你所需要删除的记录 [" + byID + "] 不存在!", Request.Path);
                return;
            }
            // ChildIDs holds the record's own ID and all its descendants, so the whole subtree is
            // passed for deletion. The lists of the remaining rows are then rebuilt.
            bll.DeleteList(model.ChildIDs);
            Fun_ReloadChildID();
            Response.Redirect(ReJumpUrl);
        }
        #endregion

        #region "DropdownList..."
        /// <summary>
        /// 绑定Dropdownlist
        /// </summary>
        protected void BindDropdownList()
        {
            // Options are ordered by OrderNum descending, unlike the list view.
            DataTable dt = bll.GetList(0, "", "OrderNum Desc,ID Asc").Tables[0];
            // The first option, with value 0, makes the entry top level.
            txtFatherID.Items.Insert(0, new ListItem("设为顶级", "0"));
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow r in dt.Rows)
                {
                    // The record being edited is skipped. Because recursion stops there too, its
                    // whole subtree is left out, so a record cannot be placed under itself or one
                    // of its descendants. In add mode vID is 0, which skips only a row whose CID
                    // is 0.
                    if (r["FatherID"].ToString().Trim() == "0" && vID != Convert.ToInt32(r["CID"]))
                    {
                        txtFatherID.Items.Add(new ListItem(r["Name"].ToString(), r["CID"].ToString()));
                        bindChildItem(txtFatherID, dt, r["CID"].ToString(), 1);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the children of id beneath their parent, indented by SpaceLength(length), then
        /// recurses one level deeper for each child kept.
        /// </summary>
        private void bindChildItem(DropDownList d, DataTable dt, string id, int length)
        {
            DataRow[] dr = dt.Select("FatherID=" + id, "OrderNum Desc,ID ASC");
            for (int i = 0; i < dr.Length; i++)
            {
                if (vID != Convert.ToInt32(dr[i]["CID"]))
                {
                    txtFatherID.Items.Add(new ListItem(WebUI_Function.SpaceLength(length) + "├ " + dr[i]["Name"].ToString(), dr[i]["CID"].ToString()));
                    bindChildItem(d, dt, dr[i]["CID"].ToString(), (length + 1));
                }
            }
        }
        #endregion

    }
}
