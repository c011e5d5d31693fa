/*
 * Wraps the site's stored WeChat settings and its dial-menu table for the message pages. The
 * constructor loads the configuration from the database once per instance, and every method reads
 * it afterwards. The dial rows form a tree linked by FatherID. Fun_GetMainInfo renders the top
 * level, Fun_GetChildInfo renders one branch, and Fun_GetDialNowID turns a typed number into the
 * next row ID. Fun_GetUserSubscribe asks the WeChat user API for subscription state, and
 * Fun_GetSearchInfo runs a keyword search over site content.
 */
using System;
using System.Data;
using Senparc.Weixin.MP.Containers;
using Senparc.Weixin.MP.Exceptions;
using vallaTro.Model;
using vallaTro.Command;
using vallaTro.BLL;

namespace vallaTro.Web.api.weixin
{
    /// <summary>
    /// 微信相关功能
    /// </summary>
    public class WeiXin_Function
    {
        /// <summary>
        /// Replaced by the database copy in the constructor. The index page reads its token, AES
        /// key, AppID, record count and debug flag from here.
        /// </summary>
        public Model_vallaTro_WeiXin_Config weixinConfig = new Model_vallaTro_WeiXin_Config();
        private Model_vallaTro_WeiXin_Dial Model_vallaTro_WeiXin_Dial = new Model_vallaTro_WeiXin_Dial();
        private BLL_vallaTro_WeiXin_Dial BLL_vallaTro_WeiXin_Dial = new BLL_vallaTro_WeiXin_Dial();

        /// <summary>
        /// 构造函数
        /// </summary>
        public WeiXin_Function()
        {
            weixinConfig = new BLL_vallaTro_WeiXin_Config().GetModel_WeiXinConfig();//获取微信配置
            // The token is only registered when both the AppID and the secret are non-empty.
            // Fun_GetUserSubscribe later asks the container for it by AppID alone.
            if (weixinConfig.WeiXinAppID != "" && weixinConfig.WeiXinAppSecret != "")
            {
                //预载入AccessToken，可有可无
                AccessTokenContainer.TryGetAccessToken(weixinConfig.WeiXinAppID, weixinConfig.WeiXinAppSecret, false);
            }
        }


        /// <summary>
        /// 获取用户的订阅状态
        /// </summary>
        /// <param name="byOpenID">OpenID</param>
        /// <returns>订阅状态</returns>
        public int Fun_GetUserSubscribe(string byOpenID)
        {
            // Defaults to 1, so a null user-info result is reported as subscribed.
            int sub = 1;
            var userInfo = Senparc.Weixin.MP.AdvancedAPIs.UserApi.Info(AccessTokenContainer.GetAccessToken(weixinConfig.WeiXinAppID, false), byOpenID);
            if (userInfo != null)
            {
                sub = userInfo.subscribe;
            }
            return sub;
        }




        /// <summary>
        /// 获取拨号的当前所需的ID
        /// </summary>
        /// <param name="byFatherID">父类ID</param>
        /// <param name="byOrderNum">排序ID</param>
        /// <returns>当前服务器下的ID</returns>
        public int Fun_GetDialNowID(int byFatherID, int byOrderNum)
        {
            DataTable Data_Dial;
            int resID = 0;
            string whereStr = "";
            // An order number of 0 means "go up": the row's own FatherID replaces byFatherID, and
            // that parent row is selected by ID. For example, if row 5 has FatherID 2 and the user
            // sends 0, the query becomes [ID] = 2.
            if (byOrderNum == 0)
            {
                byFatherID = new BLL._BLL_vallaTro_DBExecute().GetSingle("Select Max([FatherID]) From [vallaTro_WeiXin_Dial] Where [ID] = " + byFatherID);
                whereStr = "[ID] = " + byFatherID + " And [Display] = 1";
            }
            else
            {
                // Any other number picks the visible child with that OrderNum. For example, father
                // 5 and input 3 give [FatherID] = 5 And [OrderNum] = 3.
                whereStr = "[FatherID] = " + byFatherID + " And [OrderNum] = " + byOrderNum + "  And [Display] = 1";
            }
            Data_Dial = BLL_vallaTro_WeiXin_Dial.GetList(0, whereStr, "[OrderNum] Asc,[ID] Asc").Tables[0];// 没有发布时间
            // The last row in OrderNum, ID order wins. If no visible row matches, resID stays 0.
            for (int i = 0; i < Data_Dial.Rows.Count; i++)
            {
                resID = int.Parse(Data_Dial.Rows[i]["ID"].ToString());
            }
            return resID;
        }

        /// <summary>
        /// 获取主信息
        /// </summary>
        /// <returns>主信息</returns>
        public string Fun_GetMainInfo()
        {
            string resStr = weixinConfig.UserMainInfo;
            string dialStr = "";

            // DeepPath 0 selects the top level. Rows (1,"News") and (2,"Help") render as
            // "【1】News\r\n【2】Help" in place of the template placeholder.
            DataTable Data_Dial = BLL_vallaTro_WeiXin_Dial.GetList(0, "[DeepPath] = 0 And [Display] = 1", "[OrderNum] Asc,[ID] Asc").Tables[0];// 没有发布时间
            for (int i = 0; i < Data_Dial.Rows.Count; i++)
            {
                // The separator goes only between entries, so there is no leading or trailing line
                // break.
                if (dialStr.Length > 0)
                {
                    dialStr += "\r\n";
                }
                dialStr += "【" + Data_Dial.Rows[i]["OrderNum"] + "】" + Data_Dial.Rows[i]["Name"];
            }
            resStr = resStr.Replace("{weixin:拨号盘信息}", dialStr);
            return resStr;
        }
        /// <summary>
        /// 获取子类，或者数据
        /// </summary>
        /// <param name="byFatherID">父类ID</param>
        /// <returns>子类数据</returns>
        public string Fun_GetChildInfo(int byFatherID)
        {
            string resStr = weixinConfig.UserMainInfo;
            string dialStr = "";

            DataTable Data_Dial = BLL_vallaTro_WeiXin_Dial.GetList(0, "[FatherID] = " + byFatherID + " And [Display] = 1", "[OrderNum] Asc,[ID] Asc").Tables[0];// 没有发布时间
            // A branch with no visible children is a leaf. Its own description is returned instead
            // of the menu template.
            if (Data_Dial.Rows.Count == 0)
            {
                resStr = BLL_vallaTro_WeiXin_Dial.GetDescription(byFatherID);
            }
            else
            {
                for (int i = 0; i < Data_Dial.Rows.Count; i++)
                {
                    if (dialStr.Length > 0)
                    {
                        dialStr += "\r\n";
                    }
                    dialStr += "【" + Data_Dial.Rows[i]["OrderNum"] + "】" + Data_Dial.Rows[i]["Name"];
                }
                resStr = resStr.Replace("{weixin:拨号盘信息}", dialStr);
            }
            // The back-up and main-menu hints are appended in both branches.
            return resStr + "\r\n\r\n【0】返回上一级\r\n【?】进入主菜单";
        }

        /// <summary>
        /// 获取搜索的内容
        /// </summary>
        /// <param name="byKey">关键字</param>
        /// <returns>内容</returns>
        public DataTable Fun_GetSearchInfo(string byKey)
        {
            // Doubling single quotes keeps the key inside the SQL string literal. A null key
            // becomes empty, and '%%' then matches every non-null field.
            string safeKey = (byKey ?? "").Replace("'", "''");
            // Only visible items with an empty Jumpurl are returned. The order is newest
            // Modifytime first.
            string whereStr = "([Title] Like '%" + safeKey + "%' Or [Keywords] Like '%" + safeKey + "%' Or [Description] Like '%" + safeKey + "%') And [Jumpurl] = '' And [Display] = 1";
            return new BLL_vallaTro_Content().GetList(6, whereStr, "[Modifytime] Desc,[ID] Desc").Tables[0];
        }
    }
}
