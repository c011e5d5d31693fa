/*
 * Builds configuration models by reading single values from the XML file config/sys.config under
 * the application's physical root. Both getters resolve the same path on every call and read each
 * setting through Fun_Node. Fun_Node looks a node up by XPath and returns its trimmed text, or an
 * empty string when the node is absent. Nothing is cached, so every call rereads the file. The two
 * getters fill disjoint fields of Model_Config and leave the other group at its defaults.
 */
using System.IO;
using System.Web.Hosting;
using vallaTro.Helper;
using vallaTro.Model;

namespace vallaTro.BLL
{
    public class BLL_Config
    {
        public BLL_Config() { }

        #region 获取模型
        public Model_Config GetModel_SysConfig()
        {
            string vFile = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "config/sys.config");
            Model_Config model = new Model_Config();
            // bool.Parse throws on the empty string that Fun_Node returns for a missing node, so
            // TimingSwitchEnabled must exist and read true or false, in any letter case.
            model.TimingSwitchEnabled = bool.Parse(Fun_Node(vFile, "//sys_config//TimingSwitchEnabled"));
            // int.Parse also throws for a missing or non-numeric node, and the same holds for
            // IPLockType and IPLockRange below.
            model.TimingSwitchRange = int.Parse(Fun_Node(vFile, "//sys_config//TimingSwitchRange"));
            model.TimingSwitchStart = Fun_Node(vFile, "//sys_config//TimingSwitchStart");
            model.TimingSwitchEnd = Fun_Node(vFile, "//sys_config//TimingSwitchEnd");
            model.TimingSwitchMessage = Fun_Node(vFile, "//sys_config//TimingSwitchMessage");
            model.IPLockType = int.Parse(Fun_Node(vFile, "//sys_config//IPLockType"));
            model.IPLockRange = int.Parse(Fun_Node(vFile, "//sys_config//IPLockRange"));
            model.IPLockList = Fun_Node(vFile, "//sys_config//IPLockList");
            model.StopSQL = Fun_Node(vFile, "//sys_config//StopSQL");
            model.StopSQLWhiteUrl = Fun_Node(vFile, "//sys_config//StopSQLWhiteUrl");
            model.CacheKey = Fun_Node(vFile, "//sys_config//CacheKey");
            model.WebName = Fun_Node(vFile, "//sys_config//WebName");
            model.PageListNum = Fun_Node(vFile, "//sys_config//PageListNum");
            model.UpFileType = Fun_Node(vFile, "//sys_config//UpFileType");
            model.UpFileMaxSize = Fun_Node(vFile, "//sys_config//UpFileMaxSize");
            model.SvcApiOpen = Fun_Node(vFile, "//sys_config//SvcApiOpen");
            model.SvcApiKey = Fun_Node(vFile, "//sys_config//SvcApiKey");
            model.UrlRewriter = Fun_Node(vFile, "//sys_config//UrlRewriter");
            return model;
        }

        public Model_Config GetModel_SeoConfig()
        {
            string vFile = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "config/sys.config");
            Model_Config model = new Model_Config();
            model.SeoTitle = Fun_Node(vFile, "//seo_config//SeoTitle");
            model.IndexKeywords = Fun_Node(vFile, "//seo_config//IndexKeywords");
            model.IndexDescription = Fun_Node(vFile, "//seo_config//IndexDescription");
            model.AutoDescription = Fun_Node(vFile, "//seo_config//AutoDescription");
            return model;
        }

        private string Fun_Node(string vFile, string vXpath)
        {
            System.Xml.XmlNode vNode = XMLHelper.GetXmlNodeByXpath(vFile, vXpath);
            // A missing node gives an empty string rather than null, so the string fields are
            // never null, and whitespace around the text in the file is dropped.
            return vNode == null ? "" : vNode.InnerText.Trim();
        }
        #endregion
    }
}
