/*
 * Base for site pages. Each page instance loads the system and SEO configuration when it is
 * constructed.
 */
using System;
using vallaTro.BLL;
using vallaTro.Model;

namespace vallaTro.Web.UI
{
    /// <summary>
    /// 前台页面基类 读取站点与SEO配置
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// Field initializers run before Page_Load, so both configs are ready in every handler.
        /// </summary>
        public Model_Config siteConfig = new BLL_Config().GetModel_SysConfig();
        public Model_Config seoConfig = new BLL_Config().GetModel_SeoConfig();
    }
}
