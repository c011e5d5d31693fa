namespace vallaTro.Web.admin.weixin
{
    public partial class weixin_menu
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_weixin_menu;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navInfoID;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainID;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl guideID;

        protected global::System.Web.UI.WebControls.DropDownList txtFatherID;

        protected global::System.Web.UI.WebControls.HiddenField txtChildID;

        protected global::System.Web.UI.WebControls.HiddenField txtDeepPath;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.DropDownList txtMenuType;

        protected global::System.Web.UI.WebControls.TextBox txtMenuKey;

        protected global::System.Web.UI.WebControls.TextBox txtMenuUrl;

        protected global::System.Web.UI.WebControls.TextBox txtMenuContents;

        protected global::System.Web.UI.WebControls.CheckBox txtDisplay;

        protected global::System.Web.UI.WebControls.TextBox txtOrderNum;

        protected global::System.Web.UI.WebControls.Button Button_Submit;
    }
}
