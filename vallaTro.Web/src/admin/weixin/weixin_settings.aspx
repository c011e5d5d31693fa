<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="weixin_settings.aspx.cs" Inherits="vallaTro.Web.admin.weixin.weixin_settings" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>微信基础设置</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_weixin_settings" runat="server">
<div id="navInfoID" runat="server"></div>
<div id="mainID" runat="server">
<p>调试模式：<asp:DropDownList ID="txtWeiXinDebug" runat="server"><asp:ListItem Value="true">开启</asp:ListItem><asp:ListItem Value="false">关闭</asp:ListItem></asp:DropDownList></p>
<p>信息交互超时(分钟)：<asp:TextBox ID="txtWeiXinExpireMinutes" runat="server" /></p>
<p>用户信息存储量：<asp:TextBox ID="txtWeiXinRecordCount" runat="server" /></p>
<p>用户主反馈信息：<asp:TextBox ID="txtUserMainInfo" runat="server" TextMode="MultiLine" /></p>
<p>用户关注事件消息：<asp:TextBox ID="txtUsersEvent" runat="server" TextMode="MultiLine" /></p>
<p>取消关注事件消息：<asp:TextBox ID="txtUsersCancelEvent" runat="server" TextMode="MultiLine" /></p>
<p>扫描二维码(已关注)：<asp:TextBox ID="txtUsersQCodeFocusOn" runat="server" TextMode="MultiLine" /></p>
<p>扫描二维码(未关注)：<asp:TextBox ID="txtUsersQCodeFocusOff" runat="server" TextMode="MultiLine" /></p>
<p>接收文字消息后返回消息：<asp:TextBox ID="txtUsersTextBack" runat="server" TextMode="MultiLine" /></p>
<p>图文封面显示：<asp:DropDownList ID="txtWeiXinCoverPic" runat="server"><asp:ListItem Value="true">显示</asp:ListItem><asp:ListItem Value="false">不显示</asp:ListItem></asp:DropDownList></p>
<p>预览用户微信号：<asp:TextBox ID="txtWeiXinPreviewUserName" runat="server" /></p>
<p>AppID：<asp:TextBox ID="txtWeiXinAppID" runat="server" /></p>
<p>AppSecret：<asp:TextBox ID="txtWeiXinAppSecret" runat="server" /></p>
<p>Token：<asp:TextBox ID="txtWeiXinToken" runat="server" /></p>
<p>EncodingAESKey：<asp:TextBox ID="txtWeiXinEncodingAESKey" runat="server" /></p>
<p><asp:Button ID="Submit_WeiXin_Setting" runat="server" Text="保存设置" OnClick="Submit_WeiXin_Setting_Click" /></p>
</div>
</form>
</body>
</html>
