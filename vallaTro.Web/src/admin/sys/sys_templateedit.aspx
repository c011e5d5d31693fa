<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="sys_templateedit.aspx.cs" Inherits="vallaTro.Web.admin.sys.sys_templateedit" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>模板编辑</title><script src="/admin/js/admin.js"></script></head>
<body>
<form id="form_sys_templateedit" runat="server">
<div id="navInfoID" runat="server"></div>
<p>当前路径：<asp:Literal ID="txtNowUrl" runat="server" Mode="Encode" /> <asp:HyperLink ID="idMkDir" runat="server" Text="新建文件夹" /> <asp:HyperLink ID="idMkFile" runat="server" Text="新建文件" /></p>
<div id="mainID" runat="server">
<table border="1">
<tr><th>类型</th><th>名称</th><th>创建时间</th><th>修改时间</th><th>大小</th><th>操作</th></tr>
<asp:Repeater ID="Repeater" runat="server"><ItemTemplate>
<tr><td><%# HttpUtility.HtmlEncode((string)Eval("EditType")) %></td><td><%# HttpUtility.HtmlEncode((string)Eval("EditName")) %></td><td><%# Eval("EditCreateTime") %></td><td><%# Eval("EditModifyTime") %></td><td><%# Eval("EditFileSize") %></td><td><%# Eval("ManageUrl") %></td></tr>
</ItemTemplate></asp:Repeater>
<tr id="iNoInfo" runat="server"><td colspan="6">该文件夹为空</td></tr>
</table>
</div>
<div id="guideID" runat="server">
<p><asp:TextBox ID="txtContents" runat="server" TextMode="MultiLine" Rows="30" Columns="120" /></p>
<p><asp:Button ID="Button_Submit" runat="server" Text="保存" OnClick="Button_Submit_Click" /></p>
</div>
</form>
</body>
</html>
