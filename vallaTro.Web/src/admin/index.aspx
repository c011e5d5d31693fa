<%@ Page Language="C#" Inherits="vallaTro.Web.UI.Admin_BasePage" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (SysLoginUserName == null)
        {
            Response.Redirect("/admin/login.aspx?reurl=/admin/index.aspx");
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>管理首页</title></head>
<body>
<h3>管理首页 - <%= HttpUtility.HtmlEncode(SysLoginUserName) %></h3>
<ul>
<li><a href="/admin/extend/extend_dict.aspx">数据字典</a></li>
<li><a href="/admin/sys/sys_templateedit.aspx">模板管理</a></li>
<li><a href="/admin/weixin/weixin_dial.aspx">微信拨号菜单</a></li>
<li><a href="/admin/weixin/weixin_menu.aspx">微信自定义菜单</a></li>
<li><a href="/admin/weixin/weixin_pushmsg.aspx">微信消息推送</a></li>
<li><a href="/admin/weixin/weixin_user.aspx">微信关注用户</a></li>
<li><a href="/admin/weixin/weixin_settings.aspx">微信参数设置</a></li>
<li><a href="/plugs/comment/manage.aspx">评论插件设置</a></li>
<li><a href="/plugs/digg/manage.aspx">投票插件设置</a></li>
<li><a href="/plugs/digg/digg_manage.aspx">投票记录</a></li>
<li><a href="/plugs/webcollect/manage.aspx">采集插件设置</a></li>
<li><a href="/plugs/wordtocms/manage.aspx">Word发布插件设置</a></li>
</ul>
</body>
</html>
