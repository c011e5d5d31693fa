namespace vallaTro.Web.admin.weixin
{
    public partial class weixin_pushmsg
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form_weixin_pushmsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl navInfoID;
        protected global::System.Web.UI.WebControls.DropDownList sKeyType;
        protected global::System.Web.UI.WebControls.TextBox sKey;
        protected global::System.Web.UI.WebControls.Button Button_Search;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainID;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow iNoInfo;
        protected global::System.Web.UI.WebControls.Repeater Repeater;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pagelist;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl guideID;
        protected global::System.Web.UI.WebControls.TextBox txtPushMsgIDListNum;
        protected global::System.Web.UI.WebControls.Repeater RepeaterPushMsgList;
        protected global::System.Web.UI.WebControls.TextBox txtPushMsgIDList;
        protected global::System.Web.UI.WebControls.TextBox txtPushMsgState_Show;
        protected global::System.Web.UI.WebControls.TextBox txtPushMsgState;
        protected global::System.Web.UI.WebControls.TextBox txtPushMsgUser;
        protected global::System.Web.UI.WebControls.TextBox txtPushMsgTime;
        protected global::System.Web.UI.WebControls.TextBox txtPushMediaID;
        protected global::System.Web.UI.WebControls.TextBox txtPushMsgID;
        protected global::System.Web.UI.WebControls.Button Button_Submit;
    }
}
