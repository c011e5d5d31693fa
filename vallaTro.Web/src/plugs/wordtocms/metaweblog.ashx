<%@ WebHandler Language="C#" Class="vallaTro.Web.plugs.wordtocms.MetaWebLog" %>
