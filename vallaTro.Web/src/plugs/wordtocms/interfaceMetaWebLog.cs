/*
 * Declares the XML-RPC contract for the Blogger and MetaWeblog calls an external editor uses to
 * publish to the CMS, together with structs that mirror the protocol's structures. Each
 * XmlRpcMethod attribute binds a wire method name to a C# member. Every call carries a user name
 * and password. Calls that edit or read one post identify it by byNewsID where the others take a
 * site key.
 */
using System;
using CookComputing.XmlRpc;

namespace vallaTro.Web.plugs.wordtocms
{
    #region MetaWeblog 结构
    public struct CmsUserInfo
    {
        public string blogid;
        public string blogName;
        public string url;
    }

    public struct CmsPostContent
    {
        /// <summary>
        /// Typed as object so it can carry whichever XML-RPC value type the post id arrives as.
        /// </summary>
        public object postid;
        public string title;
        public string description;
        public DateTime dateCreated;
        public string[] categories;
    }

    public struct CmsMediaObject
    {
        public string name;
        public string type;
        /// <summary>
        /// Raw file contents, carried as base64 in the XML-RPC message.
        /// </summary>
        public byte[] bits;
    }

    public struct CmsMediaObjectInfo
    {
        public string url;
    }

    public struct CmsClass
    {
        public string categoryid;
        public string title;
        public string description;
        public string htmlUrl;
        public string rssUrl;
    }
    #endregion

    public interface interfaceMetaWebLog
    {
        [XmlRpcMethod("blogger.getUsersBlogs")]
        CmsUserInfo[] Get_CmsUserInfo(string bySiteKey, string byUserName, string byUserPass);

        /// <summary>
        /// Returns the new post's id as a string.
        /// </summary>
        [XmlRpcMethod("metaWeblog.newPost")]
        string Post_CmsContent(string bySiteKey, string byUserName, string byUserPass, CmsPostContent byPost, bool byPublish);

        [XmlRpcMethod("metaWeblog.editPost")]
        bool Post_CmsContentUpdate(string byNewsID, string byUserName, string byUserPass, CmsPostContent byPost, bool byPublish);

        [XmlRpcMethod("metaWeblog.newMediaObject")]
        CmsMediaObjectInfo Post_CmsMediaObject(string bySiteKey, string byUserName, string byUserPass, CmsMediaObject byMediaObject);

        /// <summary>
        /// byNumberOfPosts sets how many recent posts the client asks for.
        /// </summary>
        [XmlRpcMethod("metaWeblog.getRecentPosts")]
        CmsPostContent[] Get_RecentPosts(string bySiteKey, string byUserName, string byUserPass, int byNumberOfPosts);

        [XmlRpcMethod("metaWeblog.getPost")]
        CmsPostContent Get_CmsContent(string byNewsID, string byUserName, string byUserPass);

        [XmlRpcMethod("metaWeblog.getCategories")]
        CmsClass[] Get_CmsClass(string bySiteKey, string byUserName, string byUserPass);
    }
}
