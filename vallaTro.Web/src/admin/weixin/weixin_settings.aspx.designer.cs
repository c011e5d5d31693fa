namespace vallaTro.Web.admin.weixin
{
    public partial class weixin_settings
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_weixin_settings;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navInfoID;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainID;
        protected global::System.Web.UI.WebControls.DropDownList txtWeiXinDebug;
        protected global::System.Web.UI.WebControls.TextBox txtWeiXinExpireMinutes;
        protected global::System.Web.UI.WebControls.TextBox txtWeiXinRecordCount;
        protected global::System.Web.UI.WebControls.TextBox txtUserMainInfo;
        protected global::System.Web.UI.WebControls.TextBox txtUsersEvent;
        protected global::System.Web.UI.WebControls.TextBox txtUsersCancelEvent;
        protected global::System.Web.UI.WebControls.TextBox txtUsersQCodeFocusOn;
        protected global::System.Web.UI.WebControls.TextBox txtUsersQCodeFocusOff;
        protected global::System.Web.UI.WebControls.TextBox txtUsersTextBack;
        protected global::System.Web.UI.WebControls.TextBox txtWeiXinAppID;
        protected global::System.Web.UI.WebControls.TextBox txtWeiXinAppSecret;
        protected global::System.Web.UI.WebControls.TextBox txtWeiXinToken;
        protected global::System.Web.UI.WebControls.TextBox txtWeiXinEncodingAESKey;
        protected global::System.Web.UI.WebControls.DropDownList txtWeiXinCoverPic;
        protected global::System.Web.UI.WebControls.TextBox txtWeiXinPreviewUserName;
        protected global::System.Web.UI.WebControls.Button Submit_WeiXin_Setting;
    }
}
