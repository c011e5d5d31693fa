namespace vallaTro.Web.plugs.digg
{
    public partial class digg_manage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_digg_manage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navInfoID;
        protected global::System.Web.UI.WebControls.DropDownList sKeyType;
        protected global::System.Web.UI.WebControls.TextBox sKey;
        protected global::System.Web.UI.WebControls.Button Button_Search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainID;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow iNoInfo;
        protected global::System.Web.UI.WebControls.Repeater Repeater;
        protected global::System.Web.UI.WebControls.DropDownList exportSID;
        protected global::System.Web.UI.WebControls.Button Button_Export;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pagelist;
    }
}
