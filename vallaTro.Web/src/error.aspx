<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="error.aspx.cs" Inherits="vallaTro.Web.error" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>提示信息</title></head>
<body>
<form id="form_error" runat="server">
<div class="tip"><asp:Literal ID="txtTipInfo" runat="server" /></div>
<div class="copyright"><asp:Literal ID="txtCopyright" runat="server" /></div>
</form>
</body>
</html>
