<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="weixin_pushmsg.aspx.cs" Inherits="vallaTro.Web.admin.weixin.weixin_pushmsg" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>微信群发信息</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_weixin_pushmsg" runat="server">
<div id="navInfoID" runat="server"></div>
<div id="mainID" runat="server">
<p><asp:DropDownList ID="sKeyType" runat="server"><asp:ListItem Value="">检索类型</asp:ListItem><asp:ListItem Value="ID">编号</asp:ListItem><asp:ListItem Value="PushMsgIDList">文章编号</asp:ListItem><asp:ListItem Value="PushMsgUser">发送人</asp:ListItem></asp:DropDownList>
<asp:TextBox ID="sKey" runat="server" /> <asp:Button ID="Button_Search" runat="server" Text="搜索" OnClick="Button_Search_Click" /></p>
<table>
<tr><th>编号</th><th>文章数</th><th>状态</th><th>发送人</th><th>发送时间</th><th>操作</th></tr>
<asp:Repeater ID="Repeater" runat="server"><ItemTemplate>
<tr><td><%# Eval("ID") %></td><td><%# Eval("PushMsgIDList_Show") %></td><td><%# Eval("PushMsgState_Show") %></td><td><%# Eval("PushMsgUser") %></td><td><%# Eval("PushMsgTime") %></td><td><%# Eval("Button_Show") %></td></tr>
</ItemTemplate></asp:Repeater>
<tr id="iNoInfo" runat="server"><td colspan="6">暂无任何数据</td></tr>
</table>
<div id="pagelist" runat="server"></div>
</div>
<div id="guideID" runat="server">
<p>文章数：<asp:TextBox ID="txtPushMsgIDListNum" runat="server" ReadOnly="true" /></p>
<table>
<tr><th>文章编号</th><th>所属栏目</th><th>文章标题</th><th>修改时间</th><th>操作</th></tr>
<asp:Repeater ID="RepeaterPushMsgList" runat="server"><ItemTemplate>
<tr><td><%# Eval("文章编号") %></td><td><%# Eval("所属栏目") %></td><td><%# Eval("文章标题") %></td><td><%# Eval("修改时间") %></td><td><%# Eval("操作按钮") %></td></tr>
</ItemTemplate></asp:Repeater>
</table>
<p>文章编号列表：<asp:TextBox ID="txtPushMsgIDList" runat="server" /></p>
<p>发送状态：<asp:TextBox ID="txtPushMsgState_Show" runat="server" ReadOnly="true" /><asp:TextBox ID="txtPushMsgState" runat="server" ReadOnly="true" /></p>
<p>发送人：<asp:TextBox ID="txtPushMsgUser" runat="server" ReadOnly="true" /></p>
<p>发送时间：<asp:TextBox ID="txtPushMsgTime" runat="server" ReadOnly="true" /></p>
<p>素材编号：<asp:TextBox ID="txtPushMediaID" runat="server" ReadOnly="true" /></p>
<p>消息编号：<asp:TextBox ID="txtPushMsgID" runat="server" ReadOnly="true" /></p>
<p><asp:Button ID="Button_Submit" runat="server" Text="保存" /> <a href="?">返回</a></p>
</div>
</form>
</body>
</html>
