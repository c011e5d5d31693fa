/*
 * Admin login page. It derives from BasePage, so it does not itself require a login. It signs an
 * admin in either by user name and password or once by a code built from a stored security code,
 * then stores the name and power list in session for Admin_BasePage and redirects.
 */
using System;
using System.Web.UI.WebControls;
using vallaTro.BLL;
using vallaTro.Command;
using vallaTro.Model;
using vallaTro.Web.UI;

namespace vallaTro.Web.admin
{
    public partial class login : BasePage
    {
        protected TextBox txtUserName;
        protected TextBox txtUserPass;
        protected Button Button_Login;
        private BLL_vallaTro_User bll = new BLL_vallaTro_User();

        protected void Page_Load(object sender, EventArgs e)
        {
            #region iFairy快速登录(一次有效)
            if (Request.QueryString["act"] == "fastlogin")
            {
                Model_vallaTro_User model = bll.GetModel(Request.QueryString["username"] ?? "");
                // The expected code is md5 of the site CacheKey, the client IP and the user's
                // SecurityCode joined together. A user with an empty SecurityCode, or with a
                // UserType other than 1, always fails.
                if (model == null || model.UserType != 1 || string.IsNullOrEmpty(model.SecurityCode)
                    || Command_MD5.md5(siteConfig.CacheKey + Command_Function.GetUserIp() + model.SecurityCode) != Request.QueryString["code"])
                {
                    MessageBox.Show(this, "快速登录校验失败!");
                    return;
                }
                // Clearing and saving the code before the login makes it single-use, since an
                // empty SecurityCode is rejected above.
                model.SecurityCode = "";
                bll.Update(model);
                Fun_Login(model);
            }
            #endregion
        }

        protected void Button_Login_Click(object sender, EventArgs e)
        {
            Model_vallaTro_User model = bll.GetModel(txtUserName.Text.Trim());
            // The user name is trimmed, but the password is hashed exactly as typed.
            if (model == null || model.UserType != 1 || model.UserPass != Command_MD5.md5(txtUserPass.Text))
            {
                MessageBox.Show(this, "用户名或密码错误!");
                return;
            }
            Fun_Login(model);
        }

        private void Fun_Login(Model_vallaTro_User model)
        {
            Command_Session.Add("vallaTro_AdminName", model.UserName);
            Command_Session.Add("vallaTro_AdminPower", model.UserPower);
            string vReUrl = Request.QueryString["reurl"] ?? "";
            // A reurl is followed only when it starts with "/"; anything else, or no reurl, goes
            // to the admin index.
            Response.Redirect(vReUrl.StartsWith("/") ? vReUrl : "/admin/index.aspx");
        }
    }
}
