namespace vallaTro.Web.admin.sys
{
    public partial class sys_templateedit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_sys_templateedit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navInfoID;
        protected global::System.Web.UI.WebControls.HyperLink idMkDir;
        protected global::System.Web.UI.WebControls.HyperLink idMkFile;
        protected global::System.Web.UI.WebControls.Literal txtNowUrl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainID;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow iNoInfo;
        protected global::System.Web.UI.WebControls.Repeater Repeater;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl guideID;
        protected global::System.Web.UI.WebControls.TextBox txtContents;
        protected global::System.Web.UI.WebControls.Button Button_Submit;
    }
}
