<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="vallaTro.Web.admin.login" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>管理员登录</title></head>
<body>
<form id="form_login" runat="server">
<h3>管理员登录</h3>
<p>用户名：<asp:TextBox ID="txtUserName" runat="server" /></p>
<p>密　码：<asp:TextBox ID="txtUserPass" runat="server" TextMode="Password" /></p>
<p><asp:Button ID="Button_Login" runat="server" Text="登录" OnClick="Button_Login_Click" /></p>
</form>
</body>
</html>
