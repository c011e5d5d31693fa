/*
 * Shows and saves the comment plugin's settings, which are kept as value attributes on named key
 * elements in an XML file under the site root. On the first GET, Page_Load reads each key into a
 * field and copies it into its control. Button_Submit_Click reads the controls back, checks the
 * template path and the two numeric fields, writes every key back, and then returns to the page
 * remembered in ViewState. The fields hold values only within one request, because each request
 * gets a new page instance.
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
using vallaTro.Helper;
using vallaTro.Command;
using vallaTro.Web.UI;

namespace vallaTro.Web.plugs.comment
{
    public partial class manage : vallaTro.Web.UI.Admin_BasePage
    {
        #region 变量定义
        //配置文件路径
        String vXmlPath = "/plugs/comment/setting.xml";
        //配置文件参数
        private string vState, vTemplatepath, vTimeinterval, vContentlength, vContentclearhtml, vAuditDisplay, vSecuritycode
            ,vCountDisplay,vCountMode;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs before anything else on every request, postbacks included, so the settings are
            // neither read nor saved until the user-power check has run.
            CheckUserPower("c");
            // Settings are loaded only on the first GET; on postback the controls keep the user's
            // edits through view state, and loading here again would overwrite them.
            if (!IsPostBack)
            {
                // Stores the page to return to after saving. It uses the referring page when there
                // is one, and otherwise this page's own URL, for example when the address was
                // typed in.
                if (Request.UrlReferrer != null)
                {
                    ViewState["reJumpUrl"] = Request.UrlReferrer.AbsoluteUri;
                }
                else
                {
                    ViewState["reJumpUrl"] = Request.Url.AbsoluteUri;
                }

                
                // Each key is found by the value of its name attribute, and the text of its value
                // attribute is trimmed.
                vState = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value").Value.Trim();
                vTemplatepath = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"templatepath\"]", "value").Value.Trim();
                vTimeinterval = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"timeinterval\"]", "value").Value.Trim();
                vContentlength = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentlength\"]", "value").Value.Trim();
                vContentclearhtml = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentclearhtml\"]", "value").Value.Trim();
                vAuditDisplay = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"auditdisplay\"]", "value").Value.Trim();
                vSecuritycode = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"securitycode\"]", "value").Value.Trim();
                vCountDisplay = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"countdisplay\"]", "value").Value.Trim();
                vCountMode = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"countmode\"]", "value").Value.Trim();

                // The stored values must match items in the drop-down lists, because a
                // DropDownList given a SelectedValue it does not contain raises an error.
                txtState.SelectedValue = vState;
                txtTemplatepath.Text = vTemplatepath;
                txtTimeinterval.Text = vTimeinterval;
                txtContentlength.Text = vContentlength;
                txtContentclearhtml.SelectedValue = vContentclearhtml;
                txtAuditDisplay.SelectedValue = vAuditDisplay;
                txtSecuritycode.SelectedValue = vSecuritycode;
                txtCountDisplay.SelectedValue = vCountDisplay;
                txtCountMode.SelectedValue = vCountMode;
            }
        }

        protected void Button_Submit_Click(object sender, EventArgs e)
        {
            // Values come from the controls, not the fields, because the fields set in Page_Load
            // are gone on a postback.
            vState = txtState.SelectedValue;
            vTemplatepath = txtTemplatepath.Text.Trim();
            vTimeinterval = txtTimeinterval.Text.Trim();
            vContentlength = txtContentlength.Text.Trim();
            vContentclearhtml = txtContentclearhtml.SelectedValue;
            vAuditDisplay = txtAuditDisplay.SelectedValue;
            vSecuritycode = txtSecuritycode.SelectedValue;
            vCountDisplay = txtCountDisplay.SelectedValue;
            vCountMode = txtCountMode.SelectedValue;

            // Checks run in order and stop at the first failure; nothing is written unless all of
            // them pass.
            if (vTemplatepath.Length == 0)
            {
                MessageBox.Show(this, "请输入列表模板路径!");
                return;
            }

            // For example, "30" passes; "3s" or an empty box stops the save when
            // Command_Validate.IsNumber rejects it.
            if (!Command_Validate.IsNumber(vTimeinterval))
            {
                MessageBox.Show(this, "时间间隔只能为数字!");
                return;
            }

            if (!Command_Validate.IsNumber(vContentlength))
            {
                MessageBox.Show(this, "评论内容长度只能为数字!");
                return;
            }

            // Each key is written by its own call, creating the attribute where needed, so the
            // nine settings are saved one after another.
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value", vState);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"templatepath\"]", "value", vTemplatepath);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"timeinterval\"]", "value", vTimeinterval);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentlength\"]", "value", vContentlength);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentclearhtml\"]", "value", vContentclearhtml);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"auditdisplay\"]", "value", vAuditDisplay);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"securitycode\"]", "value", vSecuritycode);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"countdisplay\"]", "value", vCountDisplay);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"countmode\"]", "value", vCountMode);

            // The URL was saved in ViewState on the first GET and survives the postback, so after
            // saving the user goes back to where they came from.
            Response.Redirect((ViewState["reJumpUrl"]).ToString());
        }
    }
}
