<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="digg_manage.aspx.cs" Inherits="vallaTro.Web.plugs.digg.digg_manage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>投票管理</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_digg_manage" runat="server">
<div id="navInfoID" runat="server"></div>
<div id="mainID" runat="server">
<p><asp:DropDownList ID="sKeyType" runat="server"><asp:ListItem Value="Tid">文章编号</asp:ListItem><asp:ListItem Value="DiggIP">投票IP</asp:ListItem><asp:ListItem Value="ID">编号</asp:ListItem></asp:DropDownList>
<asp:TextBox ID="sKey" runat="server" /> <asp:Button ID="Button_Search" runat="server" Text="搜索" OnClick="Button_Search_Click" />
导出：<asp:DropDownList ID="exportSID" runat="server"><asp:ListItem Value="0">请选择专题</asp:ListItem></asp:DropDownList> <asp:Button ID="Button_Export" runat="server" Text="导出投票排名" OnClick="Button_Export_Click" /></p>
<table border="1">
<tr><th>编号</th><th>文章编号</th><th>投票IP</th><th>分值</th><th>时间</th><th>操作</th></tr>
<asp:Repeater ID="Repeater" runat="server"><ItemTemplate>
<tr><td><%# Eval("ID") %></td><td><%# Eval("Tid") %></td><td><%# Eval("DiggIP") %></td><td><%# Eval("DiggPoint") %></td><td><%# Eval("DiggTime") %></td>
<td><a href="javascript:if(confirm('您确定要删除吗?')){goJump('?act=delete&id=<%# Eval("ID") %>');}">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
<tr id="iNoInfo" runat="server"><td colspan="6">暂无记录</td></tr>
</table>
<div id="pagelist" runat="server"></div>
</div>
</form>
</body>
</html>
