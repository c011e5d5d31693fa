<%@ Page Language="C#" AutoEventWireup="true" Inherits="vallaTro.Web.api.weixin.index" %>
