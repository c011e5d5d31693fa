/*
 * Admin page that shows and edits the vote settings kept in the XML file read by index.aspx. On
 * the first load it fills the form from the file and remembers where to return. On submit it
 * checks the numeric fields and the cookie key, writes all five values back, and redirects to the
 * remembered address. Any failed check shows a message and writes nothing, so a save is
 * all-or-nothing as far as validation goes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using vallaTro.Web.UI;
using vallaTro.Command;
using vallaTro.Helper;
namespace vallaTro.Web.plugs.digg
{
    public class manage : vallaTro.Web.UI.Admin_BasePage
    {
        private string vState;
        private string vDiggMaxPoint;
        private string vTimeinterval;
        private string vUserDisModel;
        private string vCookieKey;
        /// <summary>
        /// Same file and XPath keys as the vote page; both pages must agree on them.
        /// </summary>
        private string vXmlPath = "/plugs/digg/setting.xml";
        protected HtmlForm form_comment_digg;
        protected DropDownList txtState;
        protected TextBox txtDiggMaxPoint;
        protected TextBox txtTimeinterval;
        protected DropDownList txtUserDisModel;
        protected TextBox txtCookieKey;
        protected Button Button_Submit;
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUserPower("c");//检查用户是否登陆并具有对相应频道的操作权限
            if (!IsPostBack)
            {
                // Remembers the page that linked here for the redirect after saving, or this page
                // itself when no referrer is sent.
                if (Request.UrlReferrer != null)
                {
                    ViewState["reJumpUrl"] = Request.UrlReferrer.AbsoluteUri;
                }
                else
                {
                    ViewState["reJumpUrl"] = Request.Url.AbsoluteUri;
                }
                
                // Loaded only on the first GET; on postback the controls keep the user's edits
                // through view state.
                vState = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value").Value.Trim();
                vDiggMaxPoint = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"diggmaxpoint\"]", "value").Value.Trim();
                vTimeinterval = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"timeinterval\"]", "value").Value.Trim();
                vUserDisModel = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"userdismodel\"]", "value").Value.Trim();
                vCookieKey = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"cookiekey\"]", "value").Value.Trim();
                txtState.SelectedValue = vState;
                txtDiggMaxPoint.Text = vDiggMaxPoint;
                txtTimeinterval.Text = vTimeinterval;
                txtUserDisModel.SelectedValue = vUserDisModel;
                txtCookieKey.Text = vCookieKey;
            }
        }
        protected void Button_Submit_Click(object sender, EventArgs e)
        {
            // State and user mode come from drop-down lists, so only the text fields are checked
            // below.
            vState = txtState.SelectedValue;
            vDiggMaxPoint = txtDiggMaxPoint.Text.Trim();
            vTimeinterval = txtTimeinterval.Text.Trim();
            vUserDisModel = txtUserDisModel.SelectedValue;
            vCookieKey = txtCookieKey.Text.Trim();
            if (!Command_Validate.IsNumber(vDiggMaxPoint))
            {
                MessageBox.Show(this, "投票最大分值只能为数字!");
                return;
            }
            if (!Command_Validate.IsNumber(vTimeinterval))
            {
                MessageBox.Show(this, "时间间隔只能为数字!");
                return;
            }
            // The cookie key must be non-empty because it prefixes the throttle keys built by the
            // vote page.
            if (vCookieKey == "")
            {
                MessageBox.Show(this, "请输入COOKIE标识!");
                return;
            }
            // Each key is created if absent, so a file missing one of them is repaired on save.
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value", vState);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"diggmaxpoint\"]", "value", vDiggMaxPoint);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"timeinterval\"]", "value", vTimeinterval);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"userdismodel\"]", "value", vUserDisModel);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"cookiekey\"]", "value", vCookieKey);


            // Reached only when every check passed and all values were written.
            Response.Redirect(ViewState["reJumpUrl"].ToString());
        }
        

    }
}
