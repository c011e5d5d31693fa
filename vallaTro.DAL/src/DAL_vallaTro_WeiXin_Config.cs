/*
 * Reads and writes the WeiXin settings kept as child elements of the WeiXinConfig node in
 * ~/config/weixin.config. GetModel_WeiXin_Config looks up each element by XPath, trims its text,
 * and parses the two flags and two counts. Update_WeiXin_Config writes each model property back,
 * wrapped in a CDATA section, through XMLHelper. The file path comes from HttpContext.Current, so
 * both methods need an active web request. No state is kept between calls.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using vallaTro.IDAL;
using vallaTro.Model;
using vallaTro.Helper;


namespace vallaTro.DAL
{
    /// <summary>
    /// Maps the WeiXinConfig section of ~/config/weixin.config to and from
    /// Model_vallaTro_WeiXin_Config. Element names must match between the read and write methods.
    /// </summary>
    public class DAL_vallaTro_WeiXin_Config
    {
        /// <summary>
        /// The class has no fields, so every instance behaves the same.
        /// </summary>
        public DAL_vallaTro_WeiXin_Config()
        {
        }

        #region 获取模型
        /// <summary>
        /// 获取模型 获取模型_vallaTro_WeiXin_Config
        /// </summary>
        public Model_vallaTro_WeiXin_Config GetModel_WeiXin_Config()
        {
            // Resolved from the site root on every call; outside a request HttpContext.Current is
            // null and this line throws.
            string strWXconfig = HttpContext.Current.Server.MapPath("~/config/weixin.config");
            Model_vallaTro_WeiXin_Config model = new Model_vallaTro_WeiXin_Config();
            // bool.Parse accepts only True or False, in any letter case, once Trim has removed
            // surrounding whitespace; other text throws FormatException. The result of the lookup
            // is dereferenced directly, so if no node is found and null comes back, reading stops
            // with an exception.
            model.WeiXinDebug = bool.Parse(XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinDebug").InnerText.Trim());
            // Int32.Parse needs a whole number such as 30; text like 30.5, or a value outside the
            // Int32 range, throws.
            model.WeiXinExpireMinutes = Int32.Parse(XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinExpireMinutes").InnerText.Trim());
            model.WeiXinRecordCount = Int32.Parse(XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinRecordCount").InnerText.Trim());
            // Text settings are stored exactly as read, minus any leading or trailing whitespace
            // removed by Trim.
            model.UserMainInfo = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//UserMainInfo").InnerText.Trim();
            model.UsersEvent = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//UsersEvent").InnerText.Trim();
            model.UsersCancelEvent = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//UsersCancelEvent").InnerText.Trim();
            model.UsersQCodeFocusOn = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//UsersQCodeFocusOn").InnerText.Trim();
            model.UsersQCodeFocusOff = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//UsersQCodeFocusOff").InnerText.Trim();
            model.UsersTextBack = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//UsersTextBack").InnerText.Trim();

            model.WeiXinCoverPic = bool.Parse(XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinCoverPic").InnerText.Trim());
            model.WeiXinPreviewUserName = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinPreviewUserName").InnerText.Trim();

            //以下正式调用微信公众平台接口(微信公众账号与开发者连接信息)
            model.WeiXinAppID = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinAppID").InnerText.Trim();
            model.WeiXinAppSecret = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinAppSecret").InnerText.Trim();
            model.WeiXinToken = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinToken").InnerText.Trim();
            model.WeiXinEncodingAESKey = XMLHelper.GetXmlNodeByXpath(strWXconfig, "//WeiXinConfig//WeiXinEncodingAESKey").InnerText.Trim();
            // An exception on any line above propagates out, so callers never receive a partly
            // filled model.
            return model;
        }
        #endregion


        public bool Update_WeiXin_Config(Model_vallaTro_WeiXin_Config model)
        {
            // Uses the same path as the reader, so a written value is what the next
            // GetModel_WeiXin_Config call sees.
            string strWXconfig = HttpContext.Current.Server.MapPath("~/config/weixin.config");
            // bool.ToString gives True or False, which bool.Parse reads back, so a true flag
            // becomes <![CDATA[True]]> and returns as true.
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinDebug", "<![CDATA[" + model.WeiXinDebug.ToString() + "]]>");
            // The int is concatenated via its ToString, so 30 is written as <![CDATA[30]]> and
            // parses back to 30 after Trim.
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinExpireMinutes", "<![CDATA[" + model.WeiXinExpireMinutes + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinRecordCount", "<![CDATA[" + model.WeiXinRecordCount + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "UserMainInfo", "<![CDATA[" + model.UserMainInfo + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "UsersEvent", "<![CDATA[" + model.UsersEvent + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "UsersCancelEvent", "<![CDATA[" + model.UsersCancelEvent + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "UsersQCodeFocusOn", "<![CDATA[" + model.UsersQCodeFocusOn + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "UsersQCodeFocusOff", "<![CDATA[" + model.UsersQCodeFocusOff + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "UsersTextBack", "<![CDATA[" + model.UsersTextBack + "]]>");

            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinCoverPic", "<![CDATA[" + model.WeiXinCoverPic.ToString() + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinPreviewUserName", "<![CDATA[" + model.WeiXinPreviewUserName + "]]>");

            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinAppID", "<![CDATA[" + model.WeiXinAppID + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinAppSecret", "<![CDATA[" + model.WeiXinAppSecret + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinToken", "<![CDATA[" + model.WeiXinToken + "]]>");
            XMLHelper.CreateOrUpdateXmlNodeByXPath(strWXconfig, "//WeiXinConfig", "WeiXinEncodingAESKey", "<![CDATA[" + model.WeiXinEncodingAESKey + "]]>");
            // The result is true on every path that reaches this line.
            return true;
        }
    }
}
