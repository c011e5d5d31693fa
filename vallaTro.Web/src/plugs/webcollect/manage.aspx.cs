/*
 * Lets an admin view and change two settings of the web-collect plugin, "state" and
 * "saveremoteimg", which are stored as attributes in an XML file. On the first GET, Page_Load
 * remembers where the admin came from and loads both values into the dropdowns.
 * Button_Submit_Click writes the selected values back to the same XPath keys and returns the admin
 * to that remembered page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using vallaTro.Command;
using vallaTro.Helper;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Web.UI;

namespace vallaTro.Web.plugs.webcollect
{
    public class manage : Admin_BasePage
    {
        protected HtmlForm form_webcollect_manage;
        protected DropDownList txtState;
        protected DropDownList txtSaveRemoteImg;
        protected Button Button_Submit;

        /// <summary>
        /// Site-relative path; it is resolved with Server.MapPath on every read and write, so both
        /// handlers use the same physical file.
        /// </summary>
        private string vXmlPath = "/plugs/webcollect/setting.xml";
        private string vState;
        private string vSaveRemoteImg;
        protected void Page_Load(object sender, EventArgs e)
        {
			// The permission check runs on every request, including postbacks, before any setting
			// is read or written.
			CheckUserPower("c");
            if (!IsPostBack)
            {
                // The return address is kept in ViewState so that it survives the postback. With
                // no referrer, the page's own URL is used, so submitting simply reloads the page.
                if (Request.UrlReferrer != null)
                {
                    ViewState["reJumpUrl"] = Request.UrlReferrer.AbsoluteUri;
                }
                else
                {
                    ViewState["reJumpUrl"] = Request.Url.AbsoluteUri;
                }
                // Both values are trimmed before they are selected, so stray whitespace in the XML
                // attribute does not stop a match with a dropdown item's value.
                vState = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value").Value.Trim();
                vSaveRemoteImg = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"saveremoteimg\"]", "value").Value.Trim();
                txtState.SelectedValue = vState;
                txtSaveRemoteImg.SelectedValue = vSaveRemoteImg;
            }
        }
        protected void Button_Submit_Click(object sender, EventArgs e)
        {
            vState = txtState.SelectedValue;
            vSaveRemoteImg = txtSaveRemoteImg.SelectedValue;
            // Writes the selected value back; the helper's name says it creates the attribute if
            // it is missing.
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value", vState);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"saveremoteimg\"]", "value", vSaveRemoteImg);
            Response.Redirect(ViewState["reJumpUrl"].ToString());
        }
    }
}
