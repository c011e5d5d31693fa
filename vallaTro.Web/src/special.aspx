<%@ Page Language="C#" AutoEventWireup="true" Inherits="vallaTro.Web.special" %>
