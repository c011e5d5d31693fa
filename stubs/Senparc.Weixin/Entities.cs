// Stand-in for the Senparc.Weixin.MP SDK (not served by NuGet here): message, menu and result entities.
using System;
using System.Collections.Generic;

namespace Senparc.Weixin
{
    /// <summary>
    /// Only the success code is declared, while the SDK's ReturnCode names the WeChat error codes;
    /// any other errcode in a reply becomes an unnamed ReturnCode value through Enum.ToObject and
    /// still raises ErrorJsonResultException.
    /// </summary>
    public enum ReturnCode { 请求成功 = 0 }

    public class WxJsonResult
    {
        public ReturnCode errcode { get; set; }
        public string errmsg { get; set; }
    }
}

namespace Senparc.Weixin.MP.Entities.Request
{
    public class PostModel
    {
        public string Signature { get; set; }
        public string Msg_Signature { get; set; }
        public string Timestamp { get; set; }
        public string Nonce { get; set; }
        public string Token { get; set; }
        public string EncodingAESKey { get; set; }
        public string AppId { get; set; }
    }
}

namespace Senparc.Weixin.MP.Entities
{
    #region 请求消息
    public interface IRequestMessageBase
    {
        string ToUserName { get; set; }
        string FromUserName { get; set; }
        DateTime CreateTime { get; set; }
        string MsgType { get; set; }
    }

    public class RequestMessageBase : IRequestMessageBase
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        public DateTime CreateTime { get; set; }
        public string MsgType { get; set; }
    }

    public class RequestMessageText : RequestMessageBase { public string Content { get; set; } }
    /// <summary>
    /// These request types and the base class carry no type-specific properties and no MsgId,
    /// unlike the SDK's classes, so EntityHelper.GetRequestEntity drops elements such as MsgId,
    /// PicUrl, MediaId or Location_X.
    /// </summary>
    public class RequestMessageImage : RequestMessageBase { }
    public class RequestMessageVoice : RequestMessageBase { }
    public class RequestMessageVideo : RequestMessageBase { }
    public class RequestMessageLink : RequestMessageBase { }
    public class RequestMessageLocation : RequestMessageBase { }

    public interface IRequestMessageEventBase : IRequestMessageBase
    {
        string Event { get; set; }
        string EventKey { get; set; }
    }

    public class RequestMessageEventBase : RequestMessageBase, IRequestMessageEventBase
    {
        public string Event { get; set; }
        public string EventKey { get; set; }
    }

    public class RequestMessageEvent_Subscribe : RequestMessageEventBase { }
    public class RequestMessageEvent_Unsubscribe : RequestMessageEventBase { }
    public class RequestMessageEvent_Click : RequestMessageEventBase { }
    public class RequestMessageEvent_View : RequestMessageEventBase { }
    public class RequestMessageEvent_Scan : RequestMessageEventBase { }
    public class RequestMessageEvent_Location : RequestMessageEventBase { }
    public class RequestMessageEvent_MassSendJobFinish : RequestMessageEventBase { }
    public class RequestMessageEvent_Scancode_Push : RequestMessageEventBase { }
    public class RequestMessageEvent_Scancode_Waitmsg : RequestMessageEventBase { }
    public class RequestMessageEvent_Pic_Sysphoto : RequestMessageEventBase { }
    public class RequestMessageEvent_Pic_Photo_Or_Album : RequestMessageEventBase { }
    public class RequestMessageEvent_Pic_Weixin : RequestMessageEventBase { }
    public class RequestMessageEvent_Location_Select : RequestMessageEventBase { }
    #endregion

    #region 回复消息
    public interface IResponseMessageBase
    {
        string ToUserName { get; set; }
        string FromUserName { get; set; }
        DateTime CreateTime { get; set; }
        string MsgType { get; }
    }

    public abstract class ResponseMessageBase : IResponseMessageBase
    {
        public string ToUserName { get; set; }
        public string FromUserName { get; set; }
        public DateTime CreateTime { get; set; }
        public abstract string MsgType { get; }

        /// <summary>
        /// 回复给请求的发送者：收发双方互换
        /// </summary>
        public static T CreateFromRequestMessage<T>(IRequestMessageBase requestMessage) where T : ResponseMessageBase, new()
        {
            return new T() { ToUserName = requestMessage.FromUserName, FromUserName = requestMessage.ToUserName, CreateTime = DateTime.Now };
        }
    }

    public class ResponseMessageText : ResponseMessageBase
    {
        public override string MsgType { get { return "text"; } }
        public string Content { get; set; }
    }

    public class Article
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string PicUrl { get; set; }
        public string Url { get; set; }
    }

    public class ResponseMessageNews : ResponseMessageBase
    {
        public override string MsgType { get { return "news"; } }
        public List<Article> Articles { get; set; } = new List<Article>();
    }

    public class ResponseMessageMusic : ResponseMessageBase
    {
        public override string MsgType { get { return "music"; } }
    }
    #endregion
}

namespace Senparc.Weixin.MP.Entities.Menu
{
    public class BaseButton { public string name { get; set; } }
    public class SingleButton : BaseButton { public string type { get; set; } }
    public class SingleClickButton : SingleButton { public string key { get; set; } }
    public class SingleViewButton : SingleButton { public string url { get; set; } }
    public class SubButton : BaseButton { public List<SingleButton> sub_button { get; set; } = new List<SingleButton>(); }
    public class ButtonGroup { public List<BaseButton> button { get; set; } = new List<BaseButton>(); }
}
