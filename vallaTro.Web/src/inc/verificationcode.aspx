<%@ Page Language="C#" AutoEventWireup="true" EnableSessionState="True" Inherits="vallaTro.Web.inc.verificationcode" %>
