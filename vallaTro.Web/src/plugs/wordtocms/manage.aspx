<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manage.aspx.cs" Inherits="vallaTro.Web.plugs.wordtocms.manage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Word发布插件设置</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_wordtocms_manage" runat="server">
<p>插件状态：<asp:DropDownList ID="txtState" runat="server"><asp:ListItem Value="1">开启</asp:ListItem><asp:ListItem Value="0">关闭</asp:ListItem></asp:DropDownList></p>
<p>文章显示：<asp:DropDownList ID="txtContentDisplay" runat="server"><asp:ListItem Value="0">不显示</asp:ListItem><asp:ListItem Value="1">显示</asp:ListItem><asp:ListItem Value="2">按发布状态</asp:ListItem></asp:DropDownList></p>
<p>首图作为缩略图：<asp:DropDownList ID="txtContentIndexpic" runat="server"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:DropDownList></p>
<p><asp:Button ID="Button_Submit" runat="server" Text="保存设置" OnClick="Button_Submit_Click" /></p>
</form>
</body>
</html>
