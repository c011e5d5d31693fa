<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="weixin_dial.aspx.cs" Inherits="vallaTro.Web.admin.weixin.weixin_dial" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>微信拨号盘</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_weixin_dial" runat="server">
<div id="navInfoID" runat="server"></div>
<div id="mainID" runat="server">
<p><a href="?act=guide">添加拨号盘</a></p>
<table>
<tr><th>编号</th><th>拨号键</th><th>提示名称</th><th>状态</th><th>操作</th></tr>
<%= BindDateList() %>
</table>
</div>
<div id="guideID" runat="server">
<asp:HiddenField ID="txtChildID" runat="server" /><asp:HiddenField ID="txtDeepPath" runat="server" />
<p>所属上级：<asp:DropDownList ID="txtFatherID" runat="server" /></p>
<p>拨号键：<asp:TextBox ID="txtOrderNum" runat="server" /></p>
<p>提示名称：<asp:TextBox ID="txtName" runat="server" /></p>
<p>回复内容：<asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" /></p>
<p><asp:CheckBox ID="txtDisplay" runat="server" Text="显示" /></p>
<p><asp:Button ID="Button_Submit" runat="server" Text="保存" /> <a href="?">返回</a></p>
</div>
</form>
</body>
</html>
