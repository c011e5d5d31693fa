<%@ Application Codebehind="Global.asax.cs" Inherits="vallaTro.Web.Global" Language="C#" %>
