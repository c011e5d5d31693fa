<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="weixin_user.aspx.cs" Inherits="vallaTro.Web.admin.weixin.weixin_user" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>微信关注用户</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_sys_user" runat="server">
<div id="navInfoID" runat="server"></div>
<div id="mainID" runat="server">
<p><asp:DropDownList ID="sKeyType" runat="server"><asp:ListItem Value="">检索类型</asp:ListItem><asp:ListItem Value="ID">编号</asp:ListItem><asp:ListItem Value="NickName">昵称</asp:ListItem><asp:ListItem Value="Openid">OpenID</asp:ListItem><asp:ListItem Value="City">城市</asp:ListItem></asp:DropDownList>
<asp:TextBox ID="sKey" runat="server" /> <asp:Button ID="Button_Search" runat="server" Text="搜索" OnClick="Button_Search_Click" /></p>
<table>
<tr><th>编号</th><th>昵称</th><th>绑定用户</th><th>性别</th><th>地区</th><th>关注</th><th>关注时间</th><th>操作</th></tr>
<asp:Repeater ID="Repeater" runat="server"><ItemTemplate>
<tr><td><%# Eval("ID") %></td><td><%# HttpUtility.HtmlEncode(Eval("NickName")) %></td><td><%# HttpUtility.HtmlEncode(Eval("UserName")) %></td><td><%# Eval("SexShow") %></td><td><%# HttpUtility.HtmlEncode(Eval("AreaShow")) %></td><td><%# Eval("SubscribeShow") %></td><td><%# Eval("Subscribe_Time") %></td>
<td><a href="?act=guide&id=<%# Eval("ID") %>">查阅</a>&nbsp;&nbsp;<a href="javascript:if(confirm('您确定要解除该用户的绑定吗?')){goJump('?act=deletebinding&id=<%# Eval("ID") %>');}">解除绑定</a></td></tr>
</ItemTemplate></asp:Repeater>
<tr id="iNoInfo" runat="server"><td colspan="8">暂无任何数据</td></tr>
</table>
<div id="pagelist" runat="server"></div>
</div>
<div id="guideID" runat="server">
<table>
<tr><td>绑定用户</td><td><asp:Literal ID="txtUserGuidShow" runat="server" /> (<asp:Literal ID="txtUserGuid" runat="server" />)</td></tr>
<tr><td>关注</td><td><asp:Literal ID="txtSubscribe" runat="server" /></td></tr>
<tr><td>OpenID</td><td><asp:Literal ID="txtOpenid" runat="server" Mode="Encode" /></td></tr>
<tr><td>UnionID</td><td><asp:Literal ID="txtUnionID" runat="server" Mode="Encode" /></td></tr>
<tr><td>分组</td><td><asp:Literal ID="txtGroupID" runat="server" /></td></tr>
<tr><td>昵称</td><td><asp:Literal ID="txtNickName" runat="server" Mode="Encode" /></td></tr>
<tr><td>性别</td><td><asp:Literal ID="txtSex" runat="server" /></td></tr>
<tr><td>国家</td><td><asp:Literal ID="txtCountry" runat="server" Mode="Encode" /></td></tr>
<tr><td>省份</td><td><asp:Literal ID="txtProvince" runat="server" Mode="Encode" /></td></tr>
<tr><td>城市</td><td><asp:Literal ID="txtCity" runat="server" Mode="Encode" /></td></tr>
<tr><td>语言</td><td><asp:Literal ID="txtLanguage" runat="server" Mode="Encode" /></td></tr>
<tr><td>头像</td><td><asp:Literal ID="txtHeadImgUrl" runat="server" Mode="Encode" /></td></tr>
<tr><td>关注时间</td><td><asp:Literal ID="txtSubscribe_Time" runat="server" /></td></tr>
<tr><td>备注</td><td><asp:Literal ID="txtRemark" runat="server" Mode="Encode" /></td></tr>
</table>
<p><a href="?">返回</a></p>
</div>
</form>
</body>
</html>
