/*
 * Exposes the site's content store as a MetaWeblog-style XML-RPC service, so a desktop editor can
 * list channels, post and edit articles, upload media and read back recent posts. Each call first
 * checks the username and password against an MD5 hash, and most calls also check that bySiteKey
 * equals the site's CacheKey. Posted HTML has absolute upload links made site-relative before it
 * is stored, and Get_CmsContent makes them absolute again before returning content. Whether a post
 * is shown is decided by the plugin's setting.xml together with whether a channel was resolved.
 * The model and list fields are instance state reused across the helper methods.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using CookComputing.XmlRpc;
using System.Web;
using System.Web.Security;
using System.IO.Compression;
using vallaTro.Command;
using vallaTro.Helper;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Web.UI;

namespace vallaTro.Web.plugs.wordtocms
{
    public class MetaWebLog : XmlRpcService, interfaceMetaWebLog
    {
        Model_Config siteConfig = new BLL_Config().GetModel_SysConfig();
        Model_Config seoConfig = new BLL_Config().GetModel_SeoConfig();
        BLL_vallaTro_User bll_user = new BLL_vallaTro_User();
        BLL_vallaTro_Content bll_content = new BLL_vallaTro_Content();
        Model_vallaTro_Content model_content = new Model_vallaTro_Content();
        BLL_vallaTro_Channel bll_column = new BLL_vallaTro_Channel();
        Model_vallaTro_Channel model_column = new Model_vallaTro_Channel();
        BLL_vallaTro_Upload bll_upload = new BLL_vallaTro_Upload();
        
        private int vState;
        private int vContentDisplay;
        private int vContentIndexpic;
        private CmsClass cc;
        private string pHttpUrl = "";
        List<CmsClass> listcc = new List<CmsClass>();

        /// <summary>
        /// Reads three integer switches from setting.xml. A value that is not numeric makes
        /// Convert.ToInt32 throw, so the service cannot be created.
        /// </summary>
        public MetaWebLog()
        {
            string vXmlPath = HttpContext.Current.Server.MapPath("/plugs/wordtocms/setting.xml");
            vState = Convert.ToInt32(XMLHelper.GetXmlAttribute(vXmlPath, "//plugs//config//key[@name=\"state\"]", "value").Value.Trim());
            vContentDisplay = Convert.ToInt32(XMLHelper.GetXmlAttribute(vXmlPath, "//plugs//config//key[@name=\"contentdisplay\"]", "value").Value.Trim());
            vContentIndexpic = Convert.ToInt32(XMLHelper.GetXmlAttribute(vXmlPath, "//plugs//config//key[@name=\"contentindexpic\"]", "value").Value.Trim());
            // Throwing from the constructor means every XML-RPC call fails with this fault while
            // the plugin's state is 0.
            if (vState == 0)
            {
                throw new XmlRpcFaultException(0, "wordtocms is close!");
            }
            // Base URL used to turn site-relative upload paths into absolute ones and back again.
            pHttpUrl = WebUI_Function.Fun_GetHttpUrl();
        }
        
        #region CmsApi 成员
        
        /// <summary>
        /// Checks only the credentials, not bySiteKey. It returns a single blog entry whose blogid
        /// is the CacheKey that the other calls expect as bySiteKey.
        /// </summary>
        CmsUserInfo[] interfaceMetaWebLog.Get_CmsUserInfo(string bySiteKey, string byUserName, string byUserPass)
        {
            if (Fun_UserLogin(byUserName, byUserPass))
            {
                CmsUserInfo info = new CmsUserInfo();
                info.blogid = siteConfig.CacheKey;
                info.blogName = siteConfig.WebName;
                info.url = pHttpUrl;
                return new CmsUserInfo[] { info };
            }
            throw new XmlRpcFaultException(0, "UserName/PassWord Error!");
        }
        
        string interfaceMetaWebLog.Post_CmsContent(string bySiteKey, string byUserName, string byUserPass, CmsPostContent byPost, bool byPublish)
        {
            if (bySiteKey != siteConfig.CacheKey)
            {
                throw new XmlRpcFaultException(0, "SiteName Error!");
            }
            if (!Fun_UserLogin(byUserName, byUserPass))
            {
                throw new XmlRpcFaultException(0, "UserName/PassWord Error!");
            }
            int cid = 0;
            // Only the first category is used, and only its last "->" segment. For example, "News
            // -> Sports" splits into "News " and " Sports", and " Sports" is trimmed and looked up
            // by name. If the name is unknown, cid stays 0.
            if (byPost.categories != null && byPost.categories.Length != 0)
            {
                string[] channelArr = Regex.Split(byPost.categories[0], "->", RegexOptions.IgnoreCase);
                cid = Fun_GetChannelID(channelArr[channelArr.Length - 1]);
            }
            string vTitle = byPost.title;
            if (string.IsNullOrEmpty(vTitle))
            {
                throw new XmlRpcFaultException(0, "Title Error!");
            }
            // Unlike the update path, the title is stored without stripping HTML or trimming.
            string vContent = Fun_ReplaceWord(byPost.description);
            string vAuthor = Fun_GetUserTrueName(byUserName);
            string vDescription = "";
            // Auto description is the content with HTML removed, cut to its first 500 characters.
            if (seoConfig.AutoDescription == "1")
            {
                vDescription = Command_StringPlus.Left(Command_StringPlus.LostHTML(vContent), 500);
            }
            string vIndexpic = "";
            if (vContentIndexpic == 1)
            {
                vIndexpic = Fun_GetFirstPic(vContent);
            }
            int vDisplay = 0;
            // contentdisplay 0 always hides the post, 1 always shows it, and 2 follows the
            // client's publish flag. Any other value leaves the post hidden.
            switch (vContentDisplay)
            {
                case 0:
                    vDisplay = 0;
                    break;
                case 1:
                    vDisplay = 1;
                    break;
                case 2:
                    vDisplay = byPublish ? 1 : 0;
                    break;
            }
            // A post with no resolved channel is always stored hidden, whatever the setting says.
            if (cid == 0)
            {
                vDisplay = 0;
            }
            model_content.Cid = cid;
            model_content.Sid = 0;
            model_content.Title = vTitle;
            model_content.SubTitle = "";
            model_content.Title_Color = "";
            model_content.Title_Style = "";
            model_content.Author = vAuthor;
            model_content.Source = "";
            model_content.Jumpurl = "";
            model_content.Keywords = "";
            model_content.Description = vDescription;
            model_content.Indexpic = vIndexpic;
            model_content.Views = 0;
            model_content.DiggNumber = 0;
            model_content.Commend = 0;
            model_content.IsComment = 1;
            model_content.IsDigg = 0;
            model_content.Display = vDisplay;
            model_content.Createtime = DateTime.Now;
            model_content.Modifytime = DateTime.Now;
            model_content.OrderNum = 0;
            model_content.Contents = vContent;
            model_content.FieldsInfo = "";
            int vNewsID = bll_content.Add(model_content);
            // Links the uploaded files referenced in the stored content to the new item id and
            // channel. The call needs the id returned by Add, so it must come after the insert.
            bll_upload.UpdateUploadFile(vContent, siteConfig.UpFileType, 1, vNewsID, cid);
            return vNewsID.ToString();
        }
        
        bool interfaceMetaWebLog.Post_CmsContentUpdate(string byNewsID, string byUserName, string byUserPass, CmsPostContent byPost, bool byPublish)
        {
            // Rejects a null id, an id with a comma after its first character, and anything
            // Command_Validate.IsNumber refuses, before Convert.ToInt32 is called.
            if (byNewsID == null || byNewsID.IndexOf(",", 0) > 0 || !Command_Validate.IsNumber(byNewsID))
            {
                throw new XmlRpcFaultException(0, "ID Error!");
            }
            int vNewsID = Convert.ToInt32(byNewsID);
            if (!Fun_UserLogin(byUserName, byUserPass))
            {
                throw new XmlRpcFaultException(0, "UserName/PassWord Error!");
            }
            int cid = 0;
            if (byPost.categories != null && byPost.categories.Length != 0)
            {
                string[] channelArr = Regex.Split(byPost.categories[0], "->", RegexOptions.IgnoreCase);
                cid = Fun_GetChannelID(channelArr[channelArr.Length - 1]);
            }
            string vTitle = byPost.title;
            if (string.IsNullOrEmpty(vTitle))
            {
                throw new XmlRpcFaultException(0, "Title Error!");
            }
            // The update strips HTML from the title and trims it before saving.
            vTitle = Command_StringPlus.LostHTML(vTitle).Trim();
            string vContent = Fun_ReplaceWord(byPost.description);
            string vDescription = "";
            if (seoConfig.AutoDescription == "1")
            {
                vDescription = Command_StringPlus.Left(Command_StringPlus.LostHTML(vContent), 500);
            }
            string vIndexpic = "";
            if (vContentIndexpic == 1)
            {
                vIndexpic = Fun_GetFirstPic(vContent);
            }
            int vDisplay = 0;
            switch (vContentDisplay)
            {
                case 0:
                    vDisplay = 0;
                    break;
                case 1:
                    vDisplay = 1;
                    break;
                case 2:
                    vDisplay = byPublish ? 1 : 0;
                    break;
            }
            if (cid == 0)
            {
                vDisplay = 0;
            }
            // Only these fields are set on the model before WordUpdate. Author, source, keywords
            // and the other fields are not assigned in this method.
            model_content.ID = vNewsID;
            model_content.Cid = cid;
            model_content.Title = vTitle;
            model_content.Description = vDescription;
            model_content.Indexpic = vIndexpic;
            model_content.Display = vDisplay;
            model_content.Modifytime = DateTime.Now;
            model_content.Contents = vContent;
            bool updateState = bll_content.WordUpdate(model_content);
            // Upload links are first reset for this item, then rebuilt from the new content, so
            // files removed from the article are no longer attached to it.
            bll_upload.UpdateUploadFile_Reset(1, vNewsID, cid);
            bll_upload.UpdateUploadFile(vContent, siteConfig.UpFileType, 1, vNewsID, cid);
            return updateState;
        }
        
        CmsMediaObjectInfo interfaceMetaWebLog.Post_CmsMediaObject(string bySiteKey, string byUserName, string byUserPass, CmsMediaObject byMediaObject)
        {
            if (bySiteKey != siteConfig.CacheKey)
            {
                throw new XmlRpcFaultException(0, "SiteName Error!");
            }
            if (!Fun_UserLogin(byUserName, byUserPass))
            {
                throw new XmlRpcFaultException(0, "UserName/PassWord Error!");
            }
            // MediaConver reports its result as "code|text" in ErrorMsg. Code "100" means the text
            // is the saved site-relative path; otherwise the text is sent back as the fault
            // message.
            MediaConver mc = new MediaConver(byMediaObject.name, byMediaObject.type, byMediaObject.bits);
            mc.SaveAs();
            string[] msgInfo = mc.ErrorMsg.Split('|');
            string errMsg = msgInfo[0];
            string vLocalPath = msgInfo[1];
            if (errMsg == "100")
            {
                CmsMediaObjectInfo info = new CmsMediaObjectInfo();
                // The returned URL is absolute (base URL plus local path), so the editor can embed
                // it directly.
                info.url = pHttpUrl + vLocalPath;
                return info;
            }
            throw new XmlRpcFaultException(0, vLocalPath);
        }
        
        /// <summary>
        /// Returns only visible posts (Display=1), ordered by OrderNum and then ID, both
        /// descending. byNumberOfPosts is passed as GetList's first argument.
        /// </summary>
        CmsPostContent[] interfaceMetaWebLog.Get_RecentPosts(string bySiteKey, string byUserName, string byUserPass, int byNumberOfPosts)
        {
            if (bySiteKey != siteConfig.CacheKey)
            {
                throw new XmlRpcFaultException(0, "SiteName Error!");
            }
            if (!Fun_UserLogin(byUserName, byUserPass))
            {
                throw new XmlRpcFaultException(0, "UserName/PassWord Error!");
            }
            CmsPostContent contentInfo = new CmsPostContent();
            List<CmsPostContent> contentList = new List<CmsPostContent>();
            DataTable resultTable = bll_content.GetList(byNumberOfPosts, "[Display]=1", "[OrderNum] Desc,[ID] Desc").Tables[0];
            if (resultTable != null)
            {
                for (int i = 0; i < resultTable.Rows.Count; i++)
                {
                    contentInfo.postid = resultTable.Rows[i]["ID"].ToString();
                    // The channel name is put in front of the title in brackets, for example
                    // "[News] Title", so the client can see which channel each post is in.
                    contentInfo.title = "[" + Fun_ChannleInfo(resultTable.Rows[i]["CID"]) + "] " + resultTable.Rows[i]["Title"].ToString();
                    contentInfo.dateCreated = Convert.ToDateTime(resultTable.Rows[i]["Createtime"]);
                    contentList.Add(contentInfo);
                }
            }
            return contentList.ToArray();
        }
        
        /// <summary>
        /// Unlike the other readers, this checks the credentials first and then the id, and it does
        /// not check bySiteKey.
        /// </summary>
        CmsPostContent interfaceMetaWebLog.Get_CmsContent(string byNewsID, string byUserName, string byUserPass)
        {
            if (!Fun_UserLogin(byUserName, byUserPass))
            {
                throw new XmlRpcFaultException(0, "UserName/PassWord Error!");
            }
            if (byNewsID == null || byNewsID.IndexOf(",", 0) > 0 || !Command_Validate.IsNumber(byNewsID))
            {
                throw new XmlRpcFaultException(0, "NewsID Error!");
            }
            int newsid = Convert.ToInt32(byNewsID);
            model_content = bll_content.GetModel(newsid);
            string content = model_content.Contents;
            // Turns each stored "/upload/…" path with a listed extension into an absolute URL, the
            // reverse of Fun_ReplaceWord. The match stops at the first listed extension after
            // "/upload/".
            Regex reg = new Regex("/upload/(.+?)\\.(jpeg|gif|jpg|png|bmp|mp3|wma|rmvb|rm|rar|asf|avi|wmv|swf|ra|exe|zip|doc|xls)", RegexOptions.IgnoreCase);
            foreach (Match Match in reg.Matches(content))
            {
                string oValue = Match.Value;
                string nValue = pHttpUrl + oValue;
                content = content.Replace(oValue, nValue);
            }
            // The category is sent back as the full "Parent -> Child" path, whose last segment
            // Post_CmsContent resolves again by name.
            string[] categories = new string[] { Fun_GetSitePath(model_content.Cid.Value) ?? "" };
            return new CmsPostContent { postid = model_content.ID, title = model_content.Title, description = content, dateCreated = model_content.Createtime.Value.ToUniversalTime(), categories = categories };
        }

        /// <summary>
        /// Returns the channel tree as a flat list in depth-first order, built by BindDropdownList
        /// into listcc.
        /// </summary>
        CmsClass[] interfaceMetaWebLog.Get_CmsClass(string bySiteKey, string byUserName, string byUserPass)
        {
            if (!Fun_UserLogin(byUserName, byUserPass))
            {
                throw new XmlRpcFaultException(0, "UserName/PassWord Error!");
            }
            BindDropdownList();
            return listcc.ToArray();
        }
        
        #endregion
        
        protected void BindDropdownList()
        {
            // Only channels with Mold 1, no outside link and Display 1 are offered; GetList is
            // given 0 as its first argument. Because child rows are searched in this same table, a
            // child whose parent is filtered out is never listed.
            DataTable vDT = bll_column.GetList(0, "[Mold] = 1 And [OutSideLink] = 0 And [Display] = 1", "[OrderNum] Desc,[ID] Asc").Tables[0];
            if (vDT.Rows.Count > 0)
            {
                foreach (DataRow vDR in vDT.Rows)
                {
                    // Root channels (FatherID 0) use their plain name as the description. Children
                    // use their full path from Fun_GetSitePath.
                    if (vDR["FatherID"].ToString().Trim() == "0")
                    {
                        cc.categoryid = vDR["CID"].ToString();
                        cc.title = vDR["Name"].ToString();
                        cc.description = vDR["Name"].ToString();
                        cc.htmlUrl = "";
                        cc.rssUrl = "";
                        listcc.Add(cc);
                        bindChildItem(vDT, vDR["CID"].ToString(), 1);
                    }
                }
            }
        }
        
        protected void bindChildItem(DataTable dt, string id, int length)
        {
            // Finds the direct children of id in the filtered table, sorted by OrderNum
            // descending. Each child is added before its own children, which keeps the list
            // depth-first. length counts the depth but is not used for output.
            DataRow[] newsRows = dt.Select("FatherID=" + id ?? "", "OrderNum Desc");
            for (int i = 0; i < newsRows.Length; i++)
            {
                cc.categoryid = newsRows[i]["CID"].ToString();
                cc.title = newsRows[i]["Name"].ToString();
                cc.description = Fun_GetSitePath(Convert.ToInt32(newsRows[i]["CID"]));
                cc.htmlUrl = "";
                cc.rssUrl = "";
                listcc.Add(cc);
                bindChildItem(dt, newsRows[i]["CID"].ToString(), length + 1);
            }
        }

        protected bool Fun_UserLogin(string byUserName, string byUserPass)
        {
            // The password is trimmed, hashed with MD5 and lower-cased, then checked with the
            // username through bll_user.Exists, whose first argument is 1.
            byUserPass = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(byUserPass.Trim(), "MD5").ToLower();
            if (!bll_user.Exists(1, byUserName, byUserPass))
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Walks up through FatherID, adding each ancestor's name in front. For example, CID 7
        /// (Sports, father 3) and CID 3 (News, father 0) give "Sports -&gt; ", then "News -&gt;
        /// Sports -&gt; ", and finally "News -&gt; Sports" once the trailing separator is cut. The
        /// loop body always runs at least once, even for CID 0.
        /// </summary>
        protected string Fun_GetSitePath(int byCID)
        {
            string sitepath = "";
            int vCID = byCID;
            do
            {
                model_column = bll_column.GetModel(vCID);
                sitepath = model_column.Name + " -> " + sitepath;
                vCID = Convert.ToInt32(model_column.FatherID);
            }
            while (vCID > 0);
            if (Command_StringPlus.Right(sitepath, 4) == " -> ")
            {
                sitepath = Command_StringPlus.Left(sitepath, sitepath.Length - 4);
            }
            return sitepath;
        }
        
        protected string Fun_GetUserTrueName(string byUserName)
        {
            // Single quotes are doubled before the name is placed into the filter string. If no
            // user matches, an empty author is returned.
            DataTable dt = bll_user.GetList("[UserName] = '" + (byUserName ?? "").Replace("'", "''") + "'").Tables[0];
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0]["UserTrueName"].ToString();
            }
            return "";
        }
        
        /// <summary>
        /// Looks up a channel's name by CID for the recent-posts titles, and returns an empty
        /// string if no channel row is found.
        /// </summary>
        protected string Fun_ChannleInfo(object byCID)
        {
            byCID = Convert.ToInt32(byCID);
            DataTable dt = bll_column.GetList("Cid=" + byCID).Tables[0];
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0]["Name"].ToString();
            }
            return "";
        }
        
        protected int Fun_GetChannelID(string byChannelName)
        {
            byChannelName = byChannelName.Trim();
            int vChannelID = 0;
            // Matches the channel by exact, trimmed name. If several channels share a name, the
            // first row returned wins; if none match, the result is 0.
            DataTable dt = bll_column.GetList("[Name]='" + byChannelName.Replace("'", "''") + "'").Tables[0];
            if (dt != null && dt.Rows.Count > 0)
            {
                vChannelID = (int)dt.Rows[0]["CID"];
            }
            return vChannelID;
        }
        
        /// <summary>
        /// Prepares posted HTML for storage: non-breaking spaces become the &amp;nbsp; entity, the
        /// platform newline sequence is removed, and absolute links to this site's upload files are
        /// made site-relative.
        /// </summary>
        protected string Fun_ReplaceWord(string byContent)
        {
            byContent = byContent.Replace("\u00A0", "&nbsp;");
            byContent = byContent.Replace(Environment.NewLine, "");
            // pHttpUrl is put into the pattern as is, so only links that begin with this site's
            // base URL are rewritten; links to other hosts stay unchanged.
            Regex reg = new Regex(pHttpUrl + "/upload/(.+?)\\.(jpeg|gif|jpg|png|bmp|mp3|wma|rmvb|rm|rar|asf|avi|wmv|swf|ra|exe|zip|doc|xls)", RegexOptions.IgnoreCase);
            foreach (Match Match in reg.Matches(byContent))
            {
                string oValue = Match.Value;
                string nValue = oValue.Replace(pHttpUrl, "");
                byContent = byContent.Replace(oValue, nValue);
            }
            return byContent;
        }
        
        /// <summary>
        /// Returns the first "/upload/…" image path found in the content (jpeg, gif, jpg, png or
        /// bmp), or an empty string when there is none; it is used as the index picture.
        /// </summary>
        protected string Fun_GetFirstPic(string byContent)
        {
            string htmlPic = "";
            Regex reg = new Regex("/upload/(.+?)\\.(jpeg|gif|jpg|png|bmp)", RegexOptions.IgnoreCase);
            foreach (Match Match in reg.Matches(byContent))
            {
                htmlPic = Match.Value;
                if (htmlPic.Length > 0)
                {
                    break;
                }
            }
            return htmlPic;
        }
    }
}
