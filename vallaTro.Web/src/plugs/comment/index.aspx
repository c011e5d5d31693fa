<%@ Page Language="C#" AutoEventWireup="true" Inherits="vallaTro.Web.plugs.comment.index" %>
