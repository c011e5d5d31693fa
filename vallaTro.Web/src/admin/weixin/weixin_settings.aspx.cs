/*
 * Admin page that shows and saves the single WeChat configuration record. The record holds the
 * debug switch, the timeout and storage numbers, the automatic reply texts, the cover-picture
 * switch, the preview user name, and the AppID, secret, token and EncodingAESKey. Page_Load fills
 * the form from GetModel_WeiXinConfig on the first request only, so a postback keeps the edited
 * values. The save handler then validates them, writes every field back and clears the cache when
 * the update succeeds.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using vallaTro.BLL;
using vallaTro.Model;
using vallaTro.Command;
using vallaTro.Web.UI;

namespace vallaTro.Web.admin.weixin
{
    public partial class weixin_settings : Admin_BasePage
    {
        private BLL_vallaTro_WeiXin_Config bll = new BLL_vallaTro_WeiXin_Config();
        /// <summary>
        /// On a postback this is a new, empty instance, because loading happens only on the first
        /// request. The save handler sets every field it writes.
        /// </summary>
        private Model_vallaTro_WeiXin_Config model = new Model_vallaTro_WeiXin_Config();

        private string vNavInfo = "当前位置：";

        private string vAct = "";

        #region "Page_Load"
        protected void Page_Load(object sender, EventArgs e)
        {
            // 页面权限
            this.CheckUserPower("f5");
            // Every Act value lands in the single default branch.
            vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";

            mainID.Visible = false;
            switch (vAct)
            {

                default:
                    navInfoID.InnerText = vNavInfo + "基础设置";
                    mainID.Visible = true;
                    if (!IsPostBack)
                    {
                        model = bll.GetModel_WeiXinConfig();
                        // Booleans are shown as lowercase "true" or "false", so the dropdown items
                        // must carry those values. bool.Parse reads them back on save.
                        txtWeiXinDebug.SelectedValue = model.WeiXinDebug.ToString().ToLower();
                        txtWeiXinExpireMinutes.Text = model.WeiXinExpireMinutes.ToString();
                        txtWeiXinRecordCount.Text = model.WeiXinRecordCount.ToString();
                        txtUserMainInfo.Text = model.UserMainInfo;
                        txtUsersEvent.Text = model.UsersEvent;
                        txtUsersCancelEvent.Text = model.UsersCancelEvent;
                        txtUsersQCodeFocusOn.Text = model.UsersQCodeFocusOn;
                        txtUsersQCodeFocusOff.Text = model.UsersQCodeFocusOff;
                        txtUsersTextBack.Text = model.UsersTextBack;
                        txtWeiXinCoverPic.SelectedValue = model.WeiXinCoverPic.ToString().ToLower();
                        txtWeiXinPreviewUserName.Text = model.WeiXinPreviewUserName;
                        
                        txtWeiXinAppID.Text = model.WeiXinAppID;
                        txtWeiXinAppSecret.Text = model.WeiXinAppSecret;
                        txtWeiXinToken.Text = model.WeiXinToken;
                        txtWeiXinEncodingAESKey.Text = model.WeiXinEncodingAESKey;
                    }
                    break;
            }

        }
        #endregion

        #region "基础设置"
        protected void Submit_WeiXin_Setting_Click(object sender, EventArgs e)
        {
            string txtWeiXinDebug = this.txtWeiXinDebug.SelectedValue;
            string txtWeiXinExpireMinutes = this.txtWeiXinExpireMinutes.Text.Trim();
            string txtWeiXinRecordCount = this.txtWeiXinRecordCount.Text.Trim();
            string UserMainInfo = this.txtUserMainInfo.Text.Trim();
            string UsersEvent = this.txtUsersEvent.Text.Trim();
            string UsersCancelEvent = this.txtUsersCancelEvent.Text.Trim();
            string UsersQCodeFocusOn = this.txtUsersQCodeFocusOn.Text.Trim();
            string UsersQCodeFocusOff = this.txtUsersQCodeFocusOff.Text.Trim();
            string UsersTextBack = this.txtUsersTextBack.Text.Trim();
            string txtWeiXinCoverPic = this.txtWeiXinCoverPic.SelectedValue;
            string txtWeiXinPreviewUserName = this.txtWeiXinPreviewUserName.Text.Trim();
            
            string txtWeiXinAppID = this.txtWeiXinAppID.Text.Trim();
            string txtWeiXinAppSecret = this.txtWeiXinAppSecret.Text.Trim();
            string txtWeiXinToken = this.txtWeiXinToken.Text.Trim();
            string txtWeiXinEncodingAESKey = this.txtWeiXinEncodingAESKey.Text.Trim();

            // Only the two numbers and the six reply texts are checked. The two dropdowns, the
            // preview user and the four account fields are saved as entered, even when empty.
            if (!Command_Validate.IsNumber(txtWeiXinExpireMinutes))
            {
                MessageBox.Show(this, "信息交互超时只能为数字!");
                return;
            }
            if (!Command_Validate.IsNumber(txtWeiXinRecordCount))
            {
                MessageBox.Show(this, "用户信息存储量只能为数字!");
                return;
            }
            if (UserMainInfo.Length == 0)
            {
                MessageBox.Show(this, "请输入用户主反馈信息!");
                return;
            }
            if (UsersEvent.Length == 0)
            {
                MessageBox.Show(this, "请输入用户关注事件消息!");
                return;
            }
            if (UsersCancelEvent.Length == 0)
            {
                MessageBox.Show(this, "请输入取消关注事件消息!");
                return;
            }
            if (UsersQCodeFocusOn.Length == 0)
            {
                MessageBox.Show(this, "请输入扫描二维码(已关注)!");
                return;
            }
            if (UsersQCodeFocusOff.Length == 0)
            {
                MessageBox.Show(this, "请输入扫描二维码(未关注)!");
                return;
            }
            if (UsersTextBack.Length == 0)
            {
                MessageBox.Show(this, "请输入接收文字消息后返回消息!");
                return;
            }

            

            // The numeric strings have already passed Command_Validate.IsNumber. bool.Parse
            // accepts true or false in any letter case.
            model.WeiXinDebug = bool.Parse(txtWeiXinDebug);
            model.WeiXinExpireMinutes = int.Parse(txtWeiXinExpireMinutes);
            model.WeiXinRecordCount = int.Parse(txtWeiXinRecordCount);
            model.UserMainInfo = UserMainInfo;
            model.UsersEvent = UsersEvent;
            model.UsersCancelEvent = UsersCancelEvent;
            model.UsersQCodeFocusOn = UsersQCodeFocusOn;
            model.UsersQCodeFocusOff = UsersQCodeFocusOff;
            model.UsersTextBack = UsersTextBack;
            model.WeiXinCoverPic = bool.Parse(txtWeiXinCoverPic);
            model.WeiXinPreviewUserName = txtWeiXinPreviewUserName;

            model.WeiXinAppID = txtWeiXinAppID;
            model.WeiXinAppSecret = txtWeiXinAppSecret;
            model.WeiXinToken = txtWeiXinToken;
            model.WeiXinEncodingAESKey = txtWeiXinEncodingAESKey;

            // The cache is cleared only after a successful update; on failure the message is shown
            // and the cache is left as it is.
            if (bll.Update_WeiXinConfig(model))
            {
                // 删除原有缓存
                WebUI_Function.Fun_CacheDel();

                MessageBox.Show(this, "微信平台设置保存成功!");
            }
            else
            {
                MessageBox.Show(this, "微信平台设置保存失败!");
            }
        }
        #endregion

    }
}
