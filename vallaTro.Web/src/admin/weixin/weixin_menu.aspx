<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="weixin_menu.aspx.cs" Inherits="vallaTro.Web.admin.weixin.weixin_menu" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>微信自定义菜单</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_weixin_menu" runat="server">
<div id="navInfoID" runat="server"></div>
<div id="mainID" runat="server">
<p><a href="?act=guide">添加菜单</a>&nbsp;&nbsp;<a href="javascript:if(confirm('您确定要上传微信菜单吗?')){goJump('?act=sendmenu');}">上传微信菜单</a>&nbsp;&nbsp;<a href="javascript:if(confirm('您确定要取消微信菜单吗?')){goJump('?act=delmenu');}">取消微信菜单</a></p>
<table>
<tr><th>编号</th><th>类型</th><th>菜单标题</th><th>状态</th><th>排序</th><th>操作</th></tr>
<%= BindDateList() %>
</table>
</div>
<div id="guideID" runat="server">
<asp:HiddenField ID="txtChildID" runat="server" /><asp:HiddenField ID="txtDeepPath" runat="server" />
<p>所属上级：<asp:DropDownList ID="txtFatherID" runat="server" /></p>
<p>菜单标题：<asp:TextBox ID="txtName" runat="server" /></p>
<p>菜单类型：<asp:DropDownList ID="txtMenuType" runat="server"><asp:ListItem Value="view">view 网页链接</asp:ListItem><asp:ListItem Value="click">click 点击事件</asp:ListItem></asp:DropDownList></p>
<p>菜单KEY：<asp:TextBox ID="txtMenuKey" runat="server" /></p>
<p>网页链接：<asp:TextBox ID="txtMenuUrl" runat="server" /></p>
<p>回复内容：<asp:TextBox ID="txtMenuContents" runat="server" TextMode="MultiLine" /></p>
<p>排序：<asp:TextBox ID="txtOrderNum" runat="server" /></p>
<p><asp:CheckBox ID="txtDisplay" runat="server" Text="显示" /></p>
<p><asp:Button ID="Button_Submit" runat="server" Text="保存" /> <a href="?">返回</a></p>
</div>
</form>
</body>
</html>
