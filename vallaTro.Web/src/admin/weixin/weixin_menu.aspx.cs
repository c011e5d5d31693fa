/*
 * Manages a tree of WeChat menu items stored in the vallaTro_WeiXin_Menu table and publishes it to
 * WeChat through Senparc's CommonApi. Page_Load reads the Act, ID and ParentID query values and
 * dispatches to one of several actions: render the tree as HTML rows, show the add/edit form,
 * delete a subtree, or upload or remove the live WeChat menu. Every add, edit or delete rewrites
 * the derived columns (Cid, ChildID, ChildIDs, and on edit DeepPath) for the whole table. Later
 * deletes and uploads read ChildIDs and ChildID, so they rely on those columns being rebuilt after
 * each change. The v* fields carry validated form values from Fun_GetValue to the submit handlers
 * within one request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using vallaTro.Command;
using vallaTro.BLL;
using vallaTro.Model;
using vallaTro.Web.UI;
using System.Data;
using Senparc.Weixin.MP.CommonAPIs;
using Senparc.Weixin.MP.Entities.Menu;

namespace vallaTro.Web.admin.weixin
{
    public partial class weixin_menu : Admin_BasePage
    {
        #region 页面加载
        /// <summary>
        /// Supplies weixinConfig.WeiXinAppID, the key under which Senparc's AccessTokenContainer
        /// looks up the token for both WeChat API calls.
        /// </summary>
        private vallaTro.Web.api.weixin.WeiXin_Function wf = new api.weixin.WeiXin_Function();

        private BLL_vallaTro_WeiXin_Menu bll = new BLL_vallaTro_WeiXin_Menu();
        /// <summary>
        /// Shared scratch instance: Fun_SetValue and Fun_Delete replace it with the loaded row, and
        /// the add handler fills the fresh one created here.
        /// </summary>
        private Model_vallaTro_WeiXin_Menu model = new Model_vallaTro_WeiXin_Menu();

        /// <summary>
        /// Parent chosen from an "Add" link in the list; when ParentID is missing or not a number
        /// it is 0, meaning top level.
        /// </summary>
        private int vParentID;
        /// <summary>
        /// Stays 0 when no ID is given, which selects add mode; BindDropdownList also uses it to
        /// leave the edited node out of the parent choices.
        /// </summary>
        private int vID;
        private int vFatherID;
        private string vChildID;
        private int vDeepPath;
        private string vName;
        private string vMenuType;
        private string vMenuKey;
        private string vMenuUrl;
        private string vMenuContents;
        private int vDisplay;
        private int vOrderNum;
        private string vNavInfo = "当前位置：";
        private string vAct = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUserPower("f4");
            // ASP.NET matches query-string keys case-insensitively, so the lowercase act and id in
            // the generated links reach these reads, but the Act value itself is compared
            // case-sensitively in the switch below.
            this.vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";

            if (Request.QueryString["ID"] != null && Request.QueryString["ID"].Trim() != "")
            {
                // A non-numeric ID ends the response here; an empty or absent ID leaves vID at 0.
                if (!int.TryParse(Request.QueryString["ID"], out this.vID))
                {
                    Response.Write("ID Error");
                    Response.End();
                }
            }
            if (!int.TryParse(Request.QueryString["ParentID"], out this.vParentID))
            {
                vParentID = 0;
            }
            mainID.Visible = false;
            guideID.Visible = false;
            switch (this.vAct)
            {
                case "guide":
                    guideID.Visible = true;
                    if (this.vID == 0)
                    {
                        navInfoID.InnerText = this.vNavInfo + "菜单添加";
                        // The click handler is attached on every request, postbacks included,
                        // because Page_Load runs before postback events fire; wiring it only on
                        // the first GET would make the submit do nothing.
                        this.Button_Submit.Click += new EventHandler(this.Button_Submit_Click_Add);
                    }
                    else
                    {
                        navInfoID.InnerText = this.vNavInfo + "菜单修改";
                        this.Button_Submit.Click += new EventHandler(this.Button_Submit_Click_Edit);
                    }
                    // Stored values are loaded only on the first GET, so values the user posted
                    // back are not overwritten before the click handler reads them.
                    if (!IsPostBack)
                    {
                        Fun_SetValue(this.vID);
                    }
                    break;
                case "delete":
                    // Runs on a plain GET from the list's confirm link, with vID taken from the
                    // query string.
                    Fun_Delete(this.vID);
                    break;
                case "sendmenu":
                    Fun_SendMenu();
                    break;
                case "delmenu":
                    Fun_DelMenu();
                    break;
                default:
                    navInfoID.InnerText = this.vNavInfo + "菜单管理";
                    mainID.Visible = true;
                    BindDateList();
                    break;
            }
        }
        #endregion

        #region 列表返回
        /// <summary>
        /// Emits each top-level row (FatherID 0) in OrderNum then ID order and follows it straight
        /// away with its whole subtree. The result is a depth-first listing, and an empty table
        /// yields a single placeholder row instead.
        /// </summary>
        protected string BindDateList()
        {
            string vList = "";
            DataTable dt = bll.GetList(0, "", "OrderNum Asc,ID Asc").Tables[0];
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["FatherID"].ToString().Trim() == "0")
                    {
                        vList = vList + "<tr class=\"classp\">";
                        vList = vList + "<td>";
                        vList = vList + dr["ID"].ToString();
                        vList = vList + "</td>";
                        vList = vList + "<td>";
                        vList = vList + dr["MenuType"].ToString();
                        vList = vList + "</td>";
                        vList = vList + "<td class=\"tdleft\">";
                        vList = vList + "<span class=\"classico2\"></span>" + dr["Name"];
                        vList = vList + "</td>";
                        vList = vList + "<td>";
                        vList = vList + ((dr["Display"].ToString() == "0") ? "不显示" : "显示");
                        vList = vList + "</td>";
                        vList = vList + "<td>";
                        vList = vList + dr["OrderNum"].ToString();
                        vList = vList + "</td>";
                        vList = vList + "<td>";
                        // "Add" passes this row's ID as parentid, so the form preselects it as the
                        // parent of the new item.
                        vList = vList + "<a href=\"?act=guide&parentid=" + dr["ID"].ToString() + "\">添加</a>&nbsp;&nbsp;";
                        vList = vList + "<a href=\"?act=guide&id=" + dr["ID"].ToString() + "\">编辑</a>&nbsp;&nbsp;";
                        vList = vList + "<a href=\"javascript:if(confirm('您确定要删除这条记录吗?')){goJump('?act=delete&id=" + dr["ID"].ToString() + "');}\">删除</a>";
                        vList = vList + "</td>";
                        vList = vList + "</tr>";

                        // Children are found by matching FatherID against the parent's CID; add
                        // and edit set Cid equal to ID for every row, so this is effectively the
                        // row's ID.
                        vList = vList + BindChildDateList(dt, dr["CID"].ToString(), 1);
                    }
                }
            }
            else
            {
                vList = "<tr>";
                vList = vList + "<td colspan=\"15\">";
                vList = vList + "暂无任何数据";
                vList = vList + "</td>";
                vList = vList + "</tr>";
            }

            return vList;
        }
        /// <summary>
        /// Recursive helper: length is the nesting level used for indentation (1 for direct
        /// children of a top item, plus one per level). Recursion stops when no row has FatherID
        /// equal to id.
        /// </summary>
        private string BindChildDateList(DataTable dt, string id, int length)
        {
            string vList = "";

            // DataTable.Select filters the rows already loaded, so building the tree runs no
            // further database queries.
            DataRow[] drr = dt.Select("FatherID=" + id + "", "OrderNum Asc,ID Asc");
            for (int i = 0; i < drr.Length; i++)
            {
                vList = vList + "<tr>";
                vList = vList + "<td>";
                vList = vList + drr[i]["ID"].ToString();
                vList = vList + "</td>";
                vList = vList + "<td>";
                vList = vList + drr[i]["MenuType"].ToString();
                vList = vList + "</td>";
                vList = vList + "<td class=\"tdleft\">";
                vList = vList + vallaTro.Web.UI.WebUI_Function.SpaceLength(length) + "<span style=\"color:#CCC\">|&#8211;</span>&nbsp;" + drr[i]["Name"];
                vList = vList + "</td>";
                vList = vList + "<td>";
                vList = vList + ((drr[i]["Display"].ToString() == "0") ? "不显示" : "显示");
                vList = vList + "</td>";
                vList = vList + "<td>";
                vList = vList + drr[i]["OrderNum"].ToString();
                vList = vList + "</td>";
                vList = vList + "<td>";
                vList = vList + "<a href=\"?act=guide&parentid=" + drr[i]["ID"].ToString() + "\">添加</a>&nbsp;&nbsp;";
                vList = vList + "<a href=\"?act=guide&id=" + drr[i]["ID"].ToString() + "\">编辑</a>&nbsp;&nbsp;";
                vList = vList + "<a href=\"javascript:if(confirm('您确定要删除这条记录吗?')){goJump('?act=delete&id=" + drr[i]["ID"].ToString() + "');}\">删除</a>";
                vList = vList + "</td>";
                vList = vList + "</tr>";

                vList = vList + BindChildDateList(dt, drr[i]["CID"].ToString(), length + 1);
            }

            return vList;
        }
        #endregion

        #region 基本信息
        private void Fun_SetValue(int byID)
        {
            // The dropdown is filled first because setting txtFatherID.Text below selects the list
            // item whose value matches.
            BindDropdownList();
            if (byID == 0)
            {
                this.txtFatherID.Text = vParentID.ToString();
                this.txtChildID.Value = "0";
                this.txtDeepPath.Value = "0";
                this.txtName.Text = "";
                this.txtMenuType.SelectedValue = "view";
                // A new item gets a random 32-character hex key (a GUID with its dashes removed),
                // used as the click key if the type is changed to "click".
                this.txtMenuKey.Text = Guid.NewGuid().ToString().Replace("-", "");
                this.txtMenuUrl.Text = "";
                this.txtMenuContents.Text = "";
                this.txtDisplay.Checked = true;
                this.txtOrderNum.Text = "0";
            }
            else
            {
                model = bll.GetModel(byID);
                // An unknown ID writes "ID Error" and ends the response before any control is
                // filled.
                if (model == null)
                {
                    Response.Write("ID Error");
                    Response.End();
                }
                this.txtFatherID.Text = model.FatherID.ToString();
                this.txtChildID.Value = model.ChildID;
                this.txtDeepPath.Value = model.DeepPath.ToString();
                this.txtName.Text = model.Name;
                this.txtMenuType.SelectedValue = model.MenuType;
                this.txtMenuKey.Text = model.MenuKey;
                this.txtMenuUrl.Text = model.MenuUrl;
                this.txtMenuContents.Text = model.MenuContents;
                this.txtDisplay.Checked = (model.Display == 1) ? true : false;
                this.txtOrderNum.Text = model.OrderNum.ToString();
            }
        }
        /// <summary>
        /// Validates the form and copies it into the v* fields. It returns false after showing a
        /// message, and the callers then skip saving.
        /// </summary>
        private bool Fun_GetValue()
        {
            if (!Command.Command_Validate.IsNumber(txtOrderNum.Text.Trim()))
            {
                // When Command_Validate.IsNumber rejects the text, the order number is reset to 0
                // so the int.Parse further down has a number to parse.
                txtOrderNum.Text = "0";
            }
            if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请输入菜单标题!");
                return false;
            }
            // A URL is required only for "view" items; a "click" item's MenuKey is not checked
            // here.
            if (this.txtMenuType.SelectedValue == "view" && this.txtMenuUrl.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请输入网页链接!");
                return false;
            }

            // The selected dropdown value: "0" for top level, otherwise the parent's CID.
            this.vFatherID = int.Parse(txtFatherID.Text.Trim());
            this.vChildID = txtChildID.Value.Trim();
            // This posted depth is overwritten in both submit handlers, which recompute it from
            // the parent.
            this.vDeepPath = int.Parse(txtDeepPath.Value.Trim());
            this.vName = txtName.Text.Trim();
            this.vMenuType = this.txtMenuType.SelectedValue;
            this.vMenuKey = txtMenuKey.Text.Trim();
            this.vMenuUrl = txtMenuUrl.Text.Trim();
            this.vMenuContents = txtMenuContents.Text.Trim();
            this.vOrderNum = int.Parse(txtOrderNum.Text.Trim());
            this.vDisplay = (txtDisplay.Checked == true) ? 1 : 0;
            return true;
        }
        /// <summary>
        /// Rebuilds ChildID (direct children) and ChildIDs (the row itself plus descendants) for
        /// every row, using MaxDeep, the largest DeepPath. Example with equal OrderNum: row 1 at
        /// depth 0 with children 2 and 3 at depth 1 gives MaxDeep 1. Row 1 takes the MaxDeep-1
        /// branch, so ChildID is "2,3" and ChildIDs is "1,2,3". Rows 2 and 3 take the first branch,
        /// so ChildID is "" and ChildIDs is "2" and "3".
        /// </summary>
        private void Fun_ReloadChildID()
        {
            string vChildID;
            string vChildIDs;

            int MaxDeep = new _BLL_vallaTro_DBExecute().GetSingle("Select Top 1 [DeepPath] From [vallaTro_WeiXin_Menu] Order By [DeepPath] Desc");

            DataTable dt = bll.GetList("").Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (Convert.ToInt32(dt.Rows[i]["DeepPath"].ToString()) == MaxDeep)
                {
                    vChildID = "";
                    vChildIDs = dt.Rows[i]["ID"].ToString();
                }
                else
                {
                    vChildIDs = Fun_GetChildID(Convert.ToInt32(dt.Rows[i]["ID"].ToString()), 0);
                    // One level above the deepest, children can have no children of their own, so
                    // the direct-child list already holds all descendants.
                    if ((MaxDeep - 1) == Convert.ToInt32(dt.Rows[i]["DeepPath"].ToString()))
                    {
                        vChildID = vChildIDs;
                        if (vChildIDs.Length == 0)
                        {
                            vChildIDs = dt.Rows[i]["ID"].ToString();
                        }
                        else
                        {
                            vChildIDs = dt.Rows[i]["ID"].ToString() + "," + vChildIDs;
                        }
                    }
                    else
                    {
                        vChildID = vChildIDs;
                        if (vChildIDs.Length == 0)
                        {
                            vChildIDs = dt.Rows[i]["ID"].ToString();
                        }
                        else
                        {
                            // Deeper rows need the full recursive descendant list, so
                            // Fun_GetChildID is called again with byDeep 1 rather than reusing the
                            // direct list.
                            vChildIDs = dt.Rows[i]["ID"].ToString() + "," + Fun_GetChildID(Convert.ToInt32(dt.Rows[i]["ID"].ToString()), 1);
                        }
                    }
                }

                // One UPDATE per row, built by concatenating the computed lists and the integer ID
                // into the SQL text.
                new _BLL_vallaTro_DBExecute().ExecuteSql("Update [vallaTro_WeiXin_Menu] Set [ChildID]='" + vChildID + "',[ChildIDs]='" + vChildIDs + "' Where [ID] = " + Convert.ToInt32(dt.Rows[i]["ID"].ToString()) + "");
            }
        }
        /// <summary>
        /// With byDeep 0 this returns only direct children; otherwise it returns all descendants in
        /// preorder, ordered by OrderNum Desc then ID. Example: node 1 with children 2 (which has
        /// child 4) and 3. The loop builds ",2,4,3,", the trailing comma is dropped, then the
        /// leading one, giving "2,4,3". A node with no children returns "".
        /// </summary>
        private string Fun_GetChildID(int byID, int byDeep)
        {
            string vChildID = "";

            DataTable dt = bll.GetList(0, "[FatherID]=" + byID + "", " [OrderNum] Desc,ID Asc").Tables[0];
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
            // Collapses the double comma produced when a recursive call returns an empty string;
            // the next two lines remove a single trailing and then a single leading comma.
            vChildID = vChildID.Replace(",,", ",");
            vChildID = (Command.Command_StringPlus.Right(vChildID, 1) == ",") ? Command.Command_StringPlus.Left(vChildID, vChildID.Length - 1) : vChildID;
            vChildID = (Command.Command_StringPlus.Left(vChildID, 1) == ",") ? Command.Command_StringPlus.Right(vChildID, vChildID.Length - 1) : vChildID;
            return vChildID;
        }
        protected void Button_Submit_Click_Add(object sender, EventArgs e)
        {
            if (Fun_GetValue())
            {
                // Depth is the parent's depth plus one, or 0 at top level, so the posted hidden
                // value is never used as is.
                if (this.vFatherID > 0)
                {
                    this.vDeepPath = bll.GetDeepPath(this.vFatherID) + 1;
                }
                else
                {
                    this.vDeepPath = 0;
                }
                model.FatherID = vFatherID;
                model.ChildID = "";
                model.ChildIDs = "";
                model.DeepPath = vDeepPath;
                model.Name = vName;
                model.OrderNum = vOrderNum;
                model.MenuType = vMenuType;
                model.MenuKey = vMenuKey;
                model.MenuUrl = vMenuUrl;
                model.MenuContents = vMenuContents;
                model.Display = vDisplay;

                bll.Add(model);

                // Sets Cid equal to ID on every row, giving the new row the Cid that the list and
                // dropdown use to find children.
                new _BLL_vallaTro_DBExecute().ExecuteSql("Update [vallaTro_WeiXin_Menu] Set [Cid]=[ID]");
                Fun_ReloadChildID();

                // Redirecting to the bare path drops the query string, which returns to the list
                // view and keeps a refresh from posting the form again.
                Response.Redirect(Request.Path);
            }
        }
        protected void Button_Submit_Click_Edit(object sender, EventArgs e)
        {
            if (Fun_GetValue())
            {
                if (this.vFatherID > 0)
                {
                    this.vDeepPath = bll.GetDeepPath(this.vFatherID) + 1;
                }
                else
                {
                    this.vDeepPath = 0;
                }
                DataTable dt = bll.GetList("[ID] = " + vID + "").Tables[0];
                // ChildIDs holds the node's own ID first, so it is longer than "ID," only when
                // descendants exist. Example: vID 1 with ChildIDs "1,2,3" gives 5 - 2 = 3 > 0.
                // Moving that node from depth 1 to depth 0 gives vDeepLength 1, and every listed
                // row then has its DeepPath reduced by 1.
                if (dt.Rows[0]["ChildIDs"].ToString().Length - (vID + ",").Length > 0)
                {
                    if (Command.Command_StringPlus.Right(dt.Rows[0]["ChildIDs"].ToString(), dt.Rows[0]["ChildIDs"].ToString().Length - (vID + ",").Length).Length > 0)
                    {
                        int vDeepLength = Convert.ToInt32(dt.Rows[0]["DeepPath"]) - this.vDeepPath;
                        // Uses the ChildIDs stored before this edit, so the whole old subtree
                        // shifts by the same amount; the edited row is included but its depth is
                        // then set directly by bll.Update.
                        new _BLL_vallaTro_DBExecute().ExecuteSql("Update [vallaTro_WeiXin_Menu] Set [DeepPath] = [DeepPath] - " + vDeepLength + " Where [ID] In (" + dt.Rows[0]["ChildIDs"].ToString() + ")");
                    }
                }

                model.ID = vID;
                model.FatherID = vFatherID;
                // Cleared here and recomputed by Fun_ReloadChildID after the Cid sync.
                model.ChildID = "";
                model.ChildIDs = "";
                model.DeepPath = vDeepPath;
                model.Name = vName;
                model.OrderNum = vOrderNum;
                model.MenuType = vMenuType;
                model.MenuKey = vMenuKey;
                model.MenuUrl = vMenuUrl;
                model.MenuContents = vMenuContents;
                model.Display = vDisplay;

                bll.Update(model);

                new _BLL_vallaTro_DBExecute().ExecuteSql("Update [vallaTro_WeiXin_Menu] Set [Cid]=[ID]");
                Fun_ReloadChildID();

                Response.Redirect(Request.Path);
            }
        }
        protected void Fun_Delete(int byID)
        {
            model = bll.GetModel(byID);
            if (model == null)
            {
                MessageBox.ShowAndRedirect(this, "你所需要删除的记录 [" + byID + "] 不存在!", Request.Path);
                return;
            }
            // ChildIDs lists the row itself plus every descendant as of the last rebuild, so the
            // whole subtree goes in one call; the remaining rows are then rebuilt.
            bll.DeleteList(model.ChildIDs);
            Fun_ReloadChildID();
            Response.Redirect(ReJumpUrl);
        }
        #endregion

        #region 下拉菜单
        /// <summary>
        /// Fills the parent choices, with "设为顶级" (value 0) inserted first. The node being edited is
        /// skipped and its branch is never descended into, so neither it nor its descendants can be
        /// chosen as its own parent.
        /// </summary>
        protected void BindDropdownList()
        {
            DataTable dt = bll.GetList(0, "", "OrderNum Desc,ID Asc").Tables[0];
            this.txtFatherID.Items.Insert(0, new ListItem("设为顶级", "0"));
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Only top-level rows start a branch here; deeper rows are added by
                    // bindChildItem under their parent.
                    if (dr["FatherID"].ToString().Trim() == "0" && this.vID != Convert.ToInt32(dr["CID"]))
                    {
                        this.txtFatherID.Items.Add(new ListItem(dr["Name"].ToString(), dr["CID"].ToString()));
                        bindChildItem(txtFatherID, dt, dr["CID"].ToString(), 1);
                    }
                }
            }
        }
        /// <summary>
        /// Adds indented entries for the children of id, recursing per level. Siblings are ordered
        /// by OrderNum descending, the reverse of the list view.
        /// </summary>
        private void bindChildItem(DropDownList d, DataTable dt, string id, int length)
        {
            DataRow[] drr = dt.Select("FatherID=" + id + "", "OrderNum Desc,ID Asc");
            for (int i = 0; i < drr.Length; i++)
            {
                if (this.vID != Convert.ToInt32(drr[i]["CID"]))
                {
                    this.txtFatherID.Items.Add(new ListItem(vallaTro.Web.UI.WebUI_Function.SpaceLength(length) + "├ " + drr[i]["Name"].ToString(), drr[i]["CID"].ToString()));
                    bindChildItem(d, dt, drr[i]["CID"].ToString(), length + 1);
                }
            }
        }
        #endregion

        #region 微信菜单
        /// <summary>
        /// Builds a ButtonGroup from displayed depth-0 rows. A row with an empty ChildID becomes a
        /// single "view" or "click" button; any other type produces no button. A row with children
        /// becomes a SubButton filled with its displayed depth-1 children.
        /// </summary>
        protected void Fun_SendMenu()
        {
            string accessToken = Senparc.Weixin.MP.Containers.AccessTokenContainer.GetAccessToken(wf.weixinConfig.WeiXinAppID, false);

            ButtonGroup g = new ButtonGroup();
            DataTable dt = bll.GetList(3, "[Display] = 1 And [DeepPath] = 0", "OrderNum Asc,ID Asc").Tables[0];
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int ID = int.Parse(dt.Rows[i]["ID"].ToString());
                    // Leaf or group is decided by ChildID from the last rebuild, which counts
                    // hidden children too; a group whose children all have Display 0 is still
                    // sent, with an empty sub_button list.
                    string ChildID = dt.Rows[i]["ChildID"].ToString();
                    string MenuType = dt.Rows[i]["MenuType"].ToString();
                    string Name = dt.Rows[i]["Name"].ToString();
                    string MenuKey = dt.Rows[i]["MenuKey"].ToString();
                    string MenuUrl = dt.Rows[i]["MenuUrl"].ToString();

                    if (ChildID.Length == 0)
                    {
                        if (MenuType == "view")
                        {
                            g.button.Add(new SingleViewButton() { type = "view", name = Name, url = MenuUrl });
                        }
                        else if (MenuType == "click")
                        {
                            g.button.Add(new SingleClickButton() { type = "click", name = Name, key = MenuKey });
                        }
                    }
                    else
                    {
                        SubButton m = new SubButton() { name = Name };
                        // Sub-items are selected by FatherID equal to the parent's ID, not its
                        // CID, and are ordered by OrderNum descending.
                        DataTable dt1 = bll.GetList(5, "[Display] = 1 And [DeepPath] = 1 And [FatherID] = " + ID + "", "OrderNum Desc,ID Asc").Tables[0];
                        if (dt1.Rows.Count > 0)
                        {
                            for (int i1 = 0; i1 < dt1.Rows.Count; i1++)
                            {
                                string MenuType1 = dt1.Rows[i1]["MenuType"].ToString();
                                string Name1 = dt1.Rows[i1]["Name"].ToString();
                                string MenuKey1 = dt1.Rows[i1]["MenuKey"].ToString();
                                string MenuUrl1 = dt1.Rows[i1]["MenuUrl"].ToString();
                                if (MenuType1 == "view")
                                {
                                    m.sub_button.Add(new SingleViewButton() { type = "view", name = Name1, url = MenuUrl1 });
                                }
                                else if (MenuType1 == "click")
                                {
                                    m.sub_button.Add(new SingleClickButton() { type = "click", name = Name1, key = MenuKey1 });
                                }
                            }
                        }
                        g.button.Add(m);
                    }

                }
            }
            try
            {
                // 10000 is passed as the timeout argument. Success is judged only by errmsg being
                // "ok"; any other message, or an exception's message, is shown before redirecting
                // to "?", which returns to the list view.
                var result = CommonApi.CreateMenu(accessToken, g, 10000);
                if (result.errmsg == "ok")
                {
                    MessageBox.ShowAndRedirect(this, "当前微信菜单信息已经上传至微信服务器！\\n请进入微信进行测试！", "?");
                }
                else
                {
                    MessageBox.ShowAndRedirect(this, "将当前微信菜单信息上传至微信服务器时发生错误！\\n错误详情：" + result.errmsg + "", "?");
                }
            }
            catch (Exception e)
            {
                MessageBox.ShowAndRedirect(this, e.Message, "?");
            }
        }
        protected void Fun_DelMenu()
        {
            // Unlike Fun_SendMenu, there is no try/catch here, so an exception from the token
            // lookup or DeleteMenu is not turned into a message box.
            var result = CommonApi.DeleteMenu(Senparc.Weixin.MP.Containers.AccessTokenContainer.GetAccessToken(wf.weixinConfig.WeiXinAppID, false));
            if (result.errmsg == "ok")
            {
                MessageBox.ShowAndRedirect(this, "取消微信菜单成功！\\n请进入微信进行测试！", "?");
            }
            else
            {
                MessageBox.ShowAndRedirect(this, "取消微信菜单时发生错误！\\n错误详情：" + result.errmsg + "", "?");
            }
        }
        #endregion
    }
}
