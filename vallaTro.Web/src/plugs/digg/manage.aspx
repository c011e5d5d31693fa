<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manage.aspx.cs" Inherits="vallaTro.Web.plugs.digg.manage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>投票插件设置</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_comment_digg" runat="server">
<p>插件状态：<asp:DropDownList ID="txtState" runat="server"><asp:ListItem Value="1">开启</asp:ListItem><asp:ListItem Value="0">关闭</asp:ListItem></asp:DropDownList></p>
<p>投票最大分值：<asp:TextBox ID="txtDiggMaxPoint" runat="server" /></p>
<p>时间间隔(秒)：<asp:TextBox ID="txtTimeinterval" runat="server" /></p>
<p>用户识别方式：<asp:DropDownList ID="txtUserDisModel" runat="server"><asp:ListItem Value="0">IP</asp:ListItem><asp:ListItem Value="1">IP+COOKIE</asp:ListItem><asp:ListItem Value="2">IP+COOKIE+SESSION</asp:ListItem></asp:DropDownList></p>
<p>COOKIE标识：<asp:TextBox ID="txtCookieKey" runat="server" /></p>
<p><asp:Button ID="Button_Submit" runat="server" Text="保存设置" OnClick="Button_Submit_Click" /></p>
</form>
</body>
</html>
