namespace vallaTro.Web.admin.weixin
{
    public partial class weixin_user
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_sys_user;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navInfoID;
        protected global::System.Web.UI.WebControls.DropDownList sKeyType;
        protected global::System.Web.UI.WebControls.TextBox sKey;
        protected global::System.Web.UI.WebControls.Button Button_Search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainID;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow iNoInfo;
        protected global::System.Web.UI.WebControls.Repeater Repeater;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pagelist;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl guideID;
        protected global::System.Web.UI.WebControls.Literal txtUserGuid;
        protected global::System.Web.UI.WebControls.Literal txtUserGuidShow;
        protected global::System.Web.UI.WebControls.Literal txtSubscribe;
        protected global::System.Web.UI.WebControls.Literal txtOpenid;
        protected global::System.Web.UI.WebControls.Literal txtUnionID;
        protected global::System.Web.UI.WebControls.Literal txtGroupID;
        protected global::System.Web.UI.WebControls.Literal txtNickName;
        protected global::System.Web.UI.WebControls.Literal txtSex;
        protected global::System.Web.UI.WebControls.Literal txtCity;
        protected global::System.Web.UI.WebControls.Literal txtCountry;
        protected global::System.Web.UI.WebControls.Literal txtProvince;
        protected global::System.Web.UI.WebControls.Literal txtLanguage;
        protected global::System.Web.UI.WebControls.Literal txtHeadImgUrl;
        protected global::System.Web.UI.WebControls.Literal txtSubscribe_Time;
        protected global::System.Web.UI.WebControls.Literal txtRemark;
    }
}
