<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="extend_dict.aspx.cs" Inherits="vallaTro.Web.admin.extend.extend_dict" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>数据字典</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_extend_dict" runat="server">
<div id="navInfoID" runat="server"></div>
<div id="mainID" runat="server">
<p><a href="?act=guide">添加字典</a>
<asp:DropDownList ID="sKeyType" runat="server"><asp:ListItem Value="DictName">字典名称</asp:ListItem><asp:ListItem Value="ID">编号</asp:ListItem></asp:DropDownList>
<asp:TextBox ID="sKey" runat="server" /> <asp:Button ID="Button_Search" runat="server" Text="搜索" OnClick="Button_Search_Click" /></p>
<table border="1">
<tr><th>编号</th><th>字典类型</th><th>字典名称</th><th>显示</th><th>排序</th><th>操作</th></tr>
<asp:Repeater ID="Repeater" runat="server"><ItemTemplate>
<tr><td><%# Eval("ID") %></td><td><%# Eval("DictType") %></td><td><%# Eval("DictName") %></td><td><%# Fun_DisplayInfo(Eval("Display")) %></td><td><%# Eval("OrderNum") %></td>
<td><a href="?act=guide&id=<%# Eval("ID") %>">修改</a> <a href="javascript:if(confirm('您确定要删除吗?')){goJump('?act=delete&id=<%# Eval("ID") %>');}">删除</a></td></tr>
</ItemTemplate></asp:Repeater>
<tr id="iNoInfo" runat="server"><td colspan="6">暂无记录</td></tr>
</table>
<div id="pagelist" runat="server"></div>
</div>
<div id="guideID" runat="server">
<p>字典类型：<asp:RadioButtonList ID="txtDictType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1" Selected="True">来源</asp:ListItem><asp:ListItem Value="2">作者</asp:ListItem></asp:RadioButtonList></p>
<p>字典名称：<asp:TextBox ID="txtDictName" runat="server" /></p>
<p>是否显示：<asp:CheckBox ID="txtDisplay" runat="server" /></p>
<p>排序权重：<asp:TextBox ID="txtOrderNum" runat="server" /></p>
<p><asp:Button ID="Button_Submit" runat="server" Text="保存" /></p>
</div>
</form>
</body>
</html>
