/*
 * Shows the message picked by the act query value: 1, 2 and 3 match the request gates' redirects,
 * and a missing or non-numeric act becomes 0, which shows the client's IP.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using vallaTro.Command;
namespace vallaTro.Web
{
    public partial class error : vallaTro.Web.UI.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            txtCopyright.Text = "Copyright © 2011-2017 <a href=\"http://cms.example/\" target=\"_blank\">vallaTro</a> All rights reserved.";
            int vAct = 0;
            // TryParse already yields 0 on failure; the explicit reset makes the default case
            // certain.
            if (!int.TryParse(Request.QueryString["act"], out vAct))
            {
                vAct = 0;
            }
            switch (vAct)
            {
                case 1:
                    txtTipInfo.Text = "您提交的信息含有非法代码！";
                    break;
                case 2:
                    txtTipInfo.Text = "您的IP在不允许访问的范围内！";
                    break;
                case 3:
                    // The time-window message comes from configuration, not a fixed text.
                    txtTipInfo.Text = siteConfig.TimingSwitchMessage;
                    break;
                default:
                    txtTipInfo.Text = "客户端IP：" + Command_Function.GetUserIp();
                    break;
            }
        }
    }
}
