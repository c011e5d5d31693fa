namespace vallaTro.Web.plugs.comment
{
    public partial class manage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_comment_manage;
        protected global::System.Web.UI.WebControls.DropDownList txtState;
        protected global::System.Web.UI.WebControls.TextBox txtTemplatepath;
        protected global::System.Web.UI.WebControls.TextBox txtTimeinterval;
        protected global::System.Web.UI.WebControls.TextBox txtContentlength;
        protected global::System.Web.UI.WebControls.DropDownList txtContentclearhtml;
        protected global::System.Web.UI.WebControls.DropDownList txtSecuritycode;
        protected global::System.Web.UI.WebControls.DropDownList txtAuditDisplay;
        protected global::System.Web.UI.WebControls.DropDownList txtCountDisplay;
        protected global::System.Web.UI.WebControls.DropDownList txtCountMode;
        protected global::System.Web.UI.WebControls.TextBox txtCodeC;
        protected global::System.Web.UI.WebControls.TextBox txtCodeS;
        protected global::System.Web.UI.WebControls.TextBox txtCode;
        protected global::System.Web.UI.WebControls.Button Button_Submit;
    }
}
