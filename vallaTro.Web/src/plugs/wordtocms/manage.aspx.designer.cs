namespace vallaTro.Web.plugs.wordtocms
{
    public partial class manage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_wordtocms_manage;
        protected global::System.Web.UI.WebControls.DropDownList txtState;
        protected global::System.Web.UI.WebControls.DropDownList txtContentDisplay;
        protected global::System.Web.UI.WebControls.DropDownList txtContentIndexpic;
        protected global::System.Web.UI.WebControls.Button Button_Submit;
    }
}
