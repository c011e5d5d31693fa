namespace vallaTro.Web
{
    public partial class error
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_error;

        protected global::System.Web.UI.WebControls.Literal txtTipInfo;

        protected global::System.Web.UI.WebControls.Literal txtCopyright;
    }
}
