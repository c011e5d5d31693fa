/*
 * Admin settings page for three plugin options stored as attributes in an XML file. On the first
 * GET, Page_Load records where to return to and fills three dropdowns from the file. On postback,
 * Button_Submit_Click writes the chosen values back to the same file and redirects to the recorded
 * address. The page keeps nothing between requests except that address, held in ViewState.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Web.UI;
using vallaTro.Helper;

namespace vallaTro.Web.plugs.wordtocms
{
    public partial class manage : Admin_BasePage
    {
        /// <summary>
        /// Site-relative path; every read and write passes it through Server.MapPath.
        /// </summary>
        private string vXmlPath = "/plugs/wordtocms/setting.xml";
        /// <summary>
        /// These hold values only within one request, so the submit handler takes its values from
        /// the dropdowns rather than from these fields.
        /// </summary>
        private string vState = "";
        private string vContentDisplay = "";
        private string vContentIndexpic = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUserPower("c");
            if (!IsPostBack)
            {
                // Stored in ViewState so the address survives the postback; without a referrer the
                // page returns to itself.
                if (Request.UrlReferrer != null)
                {
                    ViewState["reJumpUrl"] = Request.UrlReferrer.AbsoluteUri;
                }
                else
                {
                    ViewState["reJumpUrl"] = Request.Url.AbsoluteUri;
                }
                vState = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value").Value.Trim();
                vContentDisplay = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentdisplay\"]", "value").Value.Trim();
                vContentIndexpic = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentindexpic\"]", "value").Value.Trim();
                // Setting SelectedValue to a value that is not among the dropdown's items throws,
                // so the stored values must match the list entries.
                txtState.SelectedValue = vState;
                txtContentDisplay.SelectedValue = vContentDisplay;
                txtContentIndexpic.SelectedValue = vContentIndexpic;
            }
        }

        protected void Button_Submit_Click(object sender, EventArgs e)
        {
            vState = txtState.SelectedValue;
            vContentDisplay = txtContentDisplay.SelectedValue;
            vContentIndexpic = txtContentIndexpic.SelectedValue;
            // Three separate writes to the same file, one per key.
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value", vState);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentdisplay\"]", "value", vContentDisplay);
            XMLHelper.CreateOrUpdateXmlAttributeByXPath(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"contentindexpic\"]", "value", vContentIndexpic);
            // Uses the address saved on the first load.
            Response.Redirect(ViewState["reJumpUrl"].ToString());
        }
    }
}
