namespace vallaTro.Web.admin.extend
{
    public partial class extend_dict
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_extend_dict;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navInfoID;
        protected global::System.Web.UI.WebControls.DropDownList sKeyType;
        protected global::System.Web.UI.WebControls.TextBox sKey;
        protected global::System.Web.UI.WebControls.Button Button_Search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainID;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow iNoInfo;
        protected global::System.Web.UI.WebControls.Repeater Repeater;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pagelist;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl guideID;
        protected global::System.Web.UI.WebControls.RadioButtonList txtDictType;
        protected global::System.Web.UI.WebControls.TextBox txtDictName;
        protected global::System.Web.UI.WebControls.CheckBox txtDisplay;
        protected global::System.Web.UI.WebControls.TextBox txtOrderNum;
        protected global::System.Web.UI.WebControls.Button Button_Submit;
    }
}
