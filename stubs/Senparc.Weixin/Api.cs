// Stand-in for the Senparc.Weixin.MP SDK (not served by NuGet here): access tokens and the API calls, made as
// HTTP+JSON requests to the host in appSettings "WeixinApiHost".
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using Senparc.Weixin.MP.AdvancedAPIs.GroupMessage;
using Senparc.Weixin.MP.AdvancedAPIs.Media;
using Senparc.Weixin.MP.CommonAPIs;
using Senparc.Weixin.MP.Entities.Menu;
using Senparc.Weixin.MP.Exceptions;

namespace Senparc.Weixin.MP
{
    /// <summary>
    /// Only image is declared, while the SDK's UploadMediaFileType also has voice, video and thumb
    /// members.
    /// </summary>
    public enum UploadMediaFileType { image }
}

namespace Senparc.Weixin.MP.Exceptions
{
    public class ErrorJsonResultException : Exception
    {
        public ErrorJsonResultException(WxJsonResult jsonResult, string url)
            : base("微信接口返回错误（" + url + "）：errcode=" + (int)jsonResult.errcode + "，errmsg=" + jsonResult.errmsg)
        {
        }
    }
}

namespace Senparc.Weixin.MP.CommonAPIs
{
    /// <summary>
    /// 调用接口：返回的JSON按同名属性填入结果，errcode不为0时抛出ErrorJsonResultException
    /// </summary>
    internal static class WeixinHttp
    {
        internal static T Get<T>(string path, int timeOut = 10000) where T : WxJsonResult, new()
        {
            return Send<T>(path, null, null, timeOut);
        }

        internal static T PostJson<T>(string path, object data, int timeOut) where T : WxJsonResult, new()
        {
            return Send<T>(path, Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(data)), "application/json; charset=utf-8", timeOut);
        }

        internal static T PostFile<T>(string path, string file, int timeOut) where T : WxJsonResult, new()
        {
            string vBoundary = "----WeixinBoundary" + DateTime.Now.Ticks.ToString("x");
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] vHead = Encoding.UTF8.GetBytes("--" + vBoundary + "\r\nContent-Disposition: form-data; name=\"media\"; filename=\"" + Path.GetFileName(file) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                byte[] vData = File.ReadAllBytes(file);
                byte[] vTail = Encoding.UTF8.GetBytes("\r\n--" + vBoundary + "--\r\n");
                ms.Write(vHead, 0, vHead.Length);
                ms.Write(vData, 0, vData.Length);
                ms.Write(vTail, 0, vTail.Length);
                return Send<T>(path, ms.ToArray(), "multipart/form-data; boundary=" + vBoundary, timeOut);
            }
        }

        private static T Send<T>(string path, byte[] body, string contentType, int timeOut) where T : WxJsonResult, new()
        {
            string vUrl = ConfigurationManager.AppSettings["WeixinApiHost"] + path;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(vUrl);
            request.Timeout = timeOut;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream rs = request.GetRequestStream()) rs.Write(body, 0, body.Length);
            }
            string vJson;
            using (WebResponse response = request.GetResponse())
            using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8)) vJson = sr.ReadToEnd();

            Dictionary<string, object> dict = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(vJson);
            T result = new T();
            foreach (PropertyInfo p in typeof(T).GetProperties())
            {
                object v;
                if (dict.TryGetValue(p.Name, out v) && v != null)
                {
                    p.SetValue(result, p.PropertyType.IsEnum ? Enum.ToObject(p.PropertyType, v) : Convert.ChangeType(v, p.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            if (result.errcode != ReturnCode.请求成功)
            {
                throw new ErrorJsonResultException(result, path.Split('?')[0]);
            }
            return result;
        }
    }

    public static class CommonApi
    {
        public static WxJsonResult CreateMenu(string accessToken, ButtonGroup buttonData, int timeOut = 10000)
        {
            return WeixinHttp.PostJson<WxJsonResult>("/cgi-bin/menu/create?access_token=" + accessToken, buttonData, timeOut);
        }

        public static WxJsonResult DeleteMenu(string accessToken)
        {
            return WeixinHttp.Get<WxJsonResult>("/cgi-bin/menu/delete?access_token=" + accessToken);
        }
    }
}

namespace Senparc.Weixin.MP.Containers
{
    internal class AccessTokenResult : WxJsonResult
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
    }

    /// <summary>
    /// 按AppId保存AppSecret与access_token，过期（expires_in秒）后重新获取
    /// </summary>
    public static class AccessTokenContainer
    {
        private class AccessTokenBag
        {
            public string AppSecret;
            public string AccessToken;
            public DateTime ExpireTime;
        }

        private static readonly Dictionary<string, AccessTokenBag> Bags = new Dictionary<string, AccessTokenBag>();

        public static string TryGetAccessToken(string appId, string appSecret, bool getNewToken = false)
        {
            lock (Bags)
            {
                AccessTokenBag bag;
                if (!Bags.TryGetValue(appId, out bag) || bag.AppSecret != appSecret)
                {
                    Bags[appId] = new AccessTokenBag() { AppSecret = appSecret };
                }
            }
            try
            {
                return GetAccessToken(appId, getNewToken);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetAccessToken(string appId, bool getNewToken = false)
        {
            lock (Bags)
            {
                AccessTokenBag bag;
                if (appId == null || !Bags.TryGetValue(appId, out bag))
                {
                    throw new InvalidOperationException("AppId尚未注册（缺少AppSecret）：" + appId);
                }
                if (getNewToken || bag.AccessToken == null || DateTime.Now >= bag.ExpireTime)
                {
                    AccessTokenResult result = WeixinHttp.Get<AccessTokenResult>("/cgi-bin/token?grant_type=client_credential&appid=" + Uri.EscapeDataString(appId) + "&secret=" + Uri.EscapeDataString(bag.AppSecret));
                    bag.AccessToken = result.access_token;
                    bag.ExpireTime = DateTime.Now.AddSeconds(result.expires_in);
                }
                return bag.AccessToken;
            }
        }
    }
}

namespace Senparc.Weixin.MP.AdvancedAPIs
{
    public class UserInfoJson : WxJsonResult
    {
        public int subscribe { get; set; }
        public string openid { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public string language { get; set; }
        public string city { get; set; }
        public string province { get; set; }
        public string country { get; set; }
        public string headimgurl { get; set; }
        public long subscribe_time { get; set; }
        public string unionid { get; set; }
        public string remark { get; set; }
        public int groupid { get; set; }
    }

    public static class UserApi
    {
        public static UserInfoJson Info(string accessToken, string openId)
        {
            // The language is fixed to zh_CN, while the SDK's Info takes it as an optional
            // argument that defaults to zh_CN.
            return WeixinHttp.Get<UserInfoJson>("/cgi-bin/user/info?access_token=" + accessToken + "&openid=" + Uri.EscapeDataString(openId ?? "") + "&lang=zh_CN");
        }
    }

    public static class MediaApi
    {
        public static UploadTemporaryMediaResult UploadTemporaryMedia(string accessToken, UploadMediaFileType type, string file, int timeOut)
        {
            return WeixinHttp.PostFile<UploadTemporaryMediaResult>("/cgi-bin/media/upload?access_token=" + accessToken + "&type=" + type, file, timeOut);
        }

        public static UploadTemporaryMediaResult UploadTemporaryNews(string accessToken, int timeOut, params NewsModel[] news)
        {
            return WeixinHttp.PostJson<UploadTemporaryMediaResult>("/cgi-bin/media/uploadnews?access_token=" + accessToken, new { articles = news }, timeOut);
        }

        public static UploadImgResult UploadImg(string accessToken, string file, int timeOut)
        {
            return WeixinHttp.PostFile<UploadImgResult>("/cgi-bin/media/uploadimg?access_token=" + accessToken, file, timeOut);
        }

        public static WxJsonResult DeleteForeverMedia(string accessToken, string mediaId, int timeOut)
        {
            return WeixinHttp.PostJson<WxJsonResult>("/cgi-bin/material/del_material?access_token=" + accessToken, new { media_id = mediaId }, timeOut);
        }
    }

    public static class GroupMessageApi
    {
        /// <summary>
        /// 预览：openId不为空时发给该用户，否则发给微信号wxName
        /// </summary>
        public static SendResult SendGroupMessagePreview(string accessToken, GroupMessageType type, string value, string openId, string wxName, int timeOut)
        {
            Dictionary<string, object> data = MessageData(type, value);
            data[string.IsNullOrEmpty(openId) ? "towxname" : "touser"] = string.IsNullOrEmpty(openId) ? wxName : openId;
            return WeixinHttp.PostJson<SendResult>("/cgi-bin/message/mass/preview?access_token=" + accessToken, data, timeOut);
        }

        public static SendResult SendGroupMessageByGroupId(string accessToken, string groupId, string value, GroupMessageType type, bool isToAll, int timeOut)
        {
            Dictionary<string, object> data = MessageData(type, value);
            data["filter"] = new Dictionary<string, object>() { { "is_to_all", isToAll }, { "group_id", groupId } };
            return WeixinHttp.PostJson<SendResult>("/cgi-bin/message/mass/sendall?access_token=" + accessToken, data, timeOut);
        }

        private static Dictionary<string, object> MessageData(GroupMessageType type, string value)
        {
            return new Dictionary<string, object>() { { type.ToString(), new Dictionary<string, object>() { { "media_id", value } } }, { "msgtype", type.ToString() } };
        }
    }
}

namespace Senparc.Weixin.MP.AdvancedAPIs.Media
{
    public class NewsModel
    {
        public string thumb_media_id { get; set; }
        public string author { get; set; }
        public string title { get; set; }
        public string content_source_url { get; set; }
        public string content { get; set; }
        public string digest { get; set; }
        public string show_cover_pic { get; set; }
    }

    public class UploadTemporaryMediaResult : WxJsonResult
    {
        public string media_id { get; set; }
    }

    public class UploadImgResult : WxJsonResult
    {
        public string url { get; set; }
    }
}

namespace Senparc.Weixin.MP.AdvancedAPIs.GroupMessage
{
    /// <summary>
    /// Only mpnews is declared, while the SDK's GroupMessageType also has text, image, voice and
    /// video members; MessageData always sends the value under media_id, which suits mpnews.
    /// </summary>
    public enum GroupMessageType { mpnews }

    public class SendResult : WxJsonResult
    {
        public string msg_id { get; set; }
    }
}
