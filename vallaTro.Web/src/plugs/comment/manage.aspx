<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manage.aspx.cs" Inherits="vallaTro.Web.plugs.comment.manage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>评论插件设置</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_comment_manage" runat="server">
<p>插件状态：<asp:DropDownList ID="txtState" runat="server"><asp:ListItem Value="1">开启</asp:ListItem><asp:ListItem Value="0">关闭</asp:ListItem></asp:DropDownList></p>
<p>列表模板路径：<asp:TextBox ID="txtTemplatepath" runat="server" /></p>
<p>时间间隔(秒)：<asp:TextBox ID="txtTimeinterval" runat="server" /></p>
<p>评论内容长度：<asp:TextBox ID="txtContentlength" runat="server" /></p>
<p>过滤HTML：<asp:DropDownList ID="txtContentclearhtml" runat="server"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:DropDownList></p>
<p>审核后显示：<asp:DropDownList ID="txtAuditDisplay" runat="server"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:DropDownList></p>
<p>验证码：<asp:DropDownList ID="txtSecuritycode" runat="server"><asp:ListItem Value="1">开启</asp:ListItem><asp:ListItem Value="0">关闭</asp:ListItem></asp:DropDownList></p>
<p>显示评论数：<asp:DropDownList ID="txtCountDisplay" runat="server"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:DropDownList></p>
<p>统计方式：<asp:DropDownList ID="txtCountMode" runat="server"><asp:ListItem Value="0">仅评论</asp:ListItem><asp:ListItem Value="1">含回复</asp:ListItem></asp:DropDownList></p>
<p>栏目评论地址：<asp:TextBox ID="txtCodeC" runat="server" ReadOnly="true" Columns="80" Text="/plugs/comment/index.aspx?cid={field:ID}" /></p>
<p>专题评论地址：<asp:TextBox ID="txtCodeS" runat="server" ReadOnly="true" Columns="80" Text="/plugs/comment/index.aspx?sid={field:ID}" /></p>
<p>文章评论地址：<asp:TextBox ID="txtCode" runat="server" ReadOnly="true" Columns="80" Text="/plugs/comment/index.aspx?tid={field:ID}" /></p>
<p><asp:Button ID="Button_Submit" runat="server" Text="保存设置" OnClick="Button_Submit_Click" /></p>
</form>
</body>
</html>
