/*
 * Renders a special page chosen by ID and page number from that special's template. The template
 * is filled with site and SEO settings and the special's own fields. Page_Load validates the
 * query, then either builds the HTML through Fun_GetSpecialContent or takes it from a whole-page
 * cache keyed by ID and page. The result goes through the URL rewriter before it is written.
 * Fun_GetSpecialContent can end the response early for a missing, closed or externally linked
 * special. Otherwise it fills the template in a fixed order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using vallaTro.Command;
using vallaTro.Web.UI;
using vallaTro.Model;
using vallaTro.BLL;

namespace vallaTro.Web
{
    public partial class special : vallaTro.Web.UI.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string ID_get = Request.QueryString["ID"];
            // Response.End stops the request on a bad ID, so the conversion below only sees a
            // value that passed these checks. The comma test rejects a comma anywhere after the
            // first character.
            if (ID_get == null || ID_get.IndexOf(",", 0) > 0 || !Command_Validate.IsNumber(ID_get))
            {
                Response.Write("<H3>栏目ID错误!</H3>");
                Response.End();
            }
            int ID = Convert.ToInt32(ID_get);

            string Page_get = Request.QueryString["page"];
            int Page = 1;
            // A missing, empty or non-numeric page value leaves the page at 1.
            if (Page_get != String.Empty && Page_get != null && Command_Validate.IsNumber(Page_get))
            {
                Page = Convert.ToInt32(Page_get);
            }
            string PageData = "";
            //读取配置参数是否启用整页缓存
            if (!Command_Configuration.GetConfigBool("WebPageCache"))
            {
                PageData = Fun_GetSpecialContent(ID, Page);
            }
            else
            {
                int CacheTime = Command_Configuration.GetConfigInt("CacheTime");
                // Each ID and page pair gets its own entry. For example, CacheKey "site", ID 5 and
                // page 2 give "site_SpecialCache_5_2".
                string CacheKey = Command_Configuration.GetConfigString("CacheKey") + "_SpecialCache_" + ID + "_" + Page;
                //检查缓存 
                object PageCache = Command_DataCache.GetCache(CacheKey);
                //判断是否为空(不为空则显示缓存 为空则读取数据更新缓存) 
                if (PageCache == null)
                {
                    PageData = Fun_GetSpecialContent(ID, Page);
                    // The entry expires CacheTime seconds after it is stored, with no sliding
                    // renewal. It holds the HTML before URL rewriting, so the rewrite below runs
                    // on every request, cached or not.
                    Command_DataCache.SetCache(CacheKey, PageData, DateTime.Now.AddSeconds(CacheTime), TimeSpan.Zero);
                }
                else
                {
                    PageData = PageCache.ToString();
                }
            }
            PageData = WebUI_Function.Fun_UrlRewriter(PageData);
            Response.Write(PageData);
        }

        private string Fun_GetSpecialContent(int byID, int byPage)
        {
            vallaTro.BLL.BLL_vallaTro_Special bll_special = new vallaTro.BLL.BLL_vallaTro_Special();
            vallaTro.Model.Model_vallaTro_Special model_special = new vallaTro.Model.Model_vallaTro_Special();
            //**********
            //读取专题
            model_special = bll_special.GetModel(byID);
            // An unknown ID ends the response with a message instead of rendering.
            if (model_special == null)
            {
                Response.Write("<H3>不存在该栏目!</H3>");
                Response.End();
            }
            // A Display value of 0 marks the special as closed, and the response ends here.
            if (model_special.Display == 0)
            {
                Response.Write("<H3>该栏目已被关闭!</H3>");
                Response.End();
            }
            // A non-empty SpecialUrl replaces the page with a permanent redirect. Clear drops
            // anything already buffered so only the redirect headers go out.
            if (model_special.SpecialUrl != null && model_special.SpecialUrl != string.Empty)
            {
                Response.Clear();
                Response.Status = "301 Moved Permanently";
                Response.AddHeader("Location", model_special.SpecialUrl);
                Response.End();
            }
            //模板赋值
            string path = model_special.SpecialTemplate;
            //专用字段
            DataRow dr = bll_special.GetList("[ID] = " + byID).Tables[0].Rows[0];
            // The template's content (vContent) is rewritten step by step below. vPage and vCID
            // carry the page and special ID into the later parser passes.
            vallaTro.Web.UI.WebUI_Template Template = new vallaTro.Web.UI.WebUI_Template();
            //加载模板内容
            Template.Load_Template(path);
            Template.vPage = byPage;        //页码
            Template.vCID = byID;           //专题ID

            //解析模板标签
            //**********
            //系统模板标签替换
            //**********
            Template.vContent = System.Text.RegularExpressions.Regex.Replace(Template.vContent, System.Text.RegularExpressions.Regex.Escape("{sys:title}"), siteConfig.WebName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);            
            // Each tag is escaped into a literal pattern and replaced case-insensitively, so
            // "{SYS:SeoTitle}" matches as well as "{sys:seotitle}".
            Template.vContent = System.Text.RegularExpressions.Regex.Replace(Template.vContent, System.Text.RegularExpressions.Regex.Escape("{sys:seotitle}"), seoConfig.SeoTitle, System.Text.RegularExpressions.RegexOptions.IgnoreCase);            
            Template.vContent = System.Text.RegularExpressions.Regex.Replace(Template.vContent, System.Text.RegularExpressions.Regex.Escape("{sys:keywords}"), seoConfig.IndexKeywords, System.Text.RegularExpressions.RegexOptions.IgnoreCase);            
            Template.vContent = System.Text.RegularExpressions.Regex.Replace(Template.vContent, System.Text.RegularExpressions.Regex.Escape("{sys:description}"), seoConfig.IndexDescription, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The breadcrumb text uses the special's SpecialName from the data row, not the model.
            Template.vContent = System.Text.RegularExpressions.Regex.Replace(Template.vContent, System.Text.RegularExpressions.Regex.Escape("{sys:sitepath}"), "<a href=\"/\">首页</a> > 专题 > " + dr["SpecialName"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            //**********
            //系统模板循环替换
            //**********
            //栏目字段 自定义字段
            Template.vContent = System.Text.RegularExpressions.Regex.Replace(Template.vContent, System.Text.RegularExpressions.Regex.Escape("{field:specialtitle}"), dr["SpecialTitle"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // These fixed field tags are replaced before the generic {field:...} pass, which then
            // only meets the tags still left in the content.
            Template.vContent = System.Text.RegularExpressions.Regex.Replace(Template.vContent, System.Text.RegularExpressions.Regex.Escape("{field:specialkeyword}"), dr["SpecialKeyword"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            Template.vContent = System.Text.RegularExpressions.Regex.Replace(Template.vContent, System.Text.RegularExpressions.Regex.Escape("{field:specialdescription}"), dr["SpecialDescription"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            //专题自定义字段
            Template.vContent = Template.Parser_Tags(0, @"\{field:(.+?)\}", Template.vContent, dr);
            //**********
            //解析自定义标签
            //**********
            //先解析标签
            Template.Parser_MyTag();
            //再解析循环列表
            Template.Parser_List();
            //再解析分页
            Template.Parser_Page();
            //最后解析IF标签
            Template.Parser_IF();
            //返回内容
            return Template.vContent;
        }
    }
}
