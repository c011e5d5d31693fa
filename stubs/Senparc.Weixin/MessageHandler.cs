// Stand-in for the Senparc.Weixin.MP SDK (not served by NuGet here): signature check, message parsing,
// per-user context and the message handler (plain, unencrypted messages only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Senparc.Weixin.Context;
using Senparc.Weixin.Helpers;
using Senparc.Weixin.MP.Entities;
using Senparc.Weixin.MP.Entities.Request;
using Senparc.Weixin.MP.Helpers;

namespace Senparc.Weixin.Helpers
{
    public static class DateTimeHelper
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 微信的Unix时间戳（秒）转为本地时间
        /// </summary>
        public static DateTime GetDateTimeFromXml(long dateTimeFromXml)
        {
            return Epoch.AddSeconds(dateTimeFromXml).ToLocalTime();
        }

        internal static long GetWeixinDateTime(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }
    }
}

namespace Senparc.Weixin.MP
{
    public static class CheckSignature
    {
        /// <summary>
        /// token、timestamp、nonce按字典序排序后拼接，SHA1（小写十六进制）与signature比较
        /// </summary>
        public static bool Check(string signature, string timestamp, string nonce, string token)
        {
            string[] vArr = { token ?? "", timestamp ?? "", nonce ?? "" };
            Array.Sort(vArr, StringComparer.Ordinal);
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] vHash = sha1.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(vArr)));
                return signature != null && signature.ToLower() == string.Concat(vHash.Select(b => b.ToString("x2")));
            }
        }
    }
}

namespace Senparc.Weixin.MP.Helpers
{
    public static class EntityHelper
    {
        private static readonly Dictionary<string, Type> EventTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "subscribe", typeof(RequestMessageEvent_Subscribe) }, { "unsubscribe", typeof(RequestMessageEvent_Unsubscribe) },
            { "CLICK", typeof(RequestMessageEvent_Click) }, { "VIEW", typeof(RequestMessageEvent_View) },
            { "SCAN", typeof(RequestMessageEvent_Scan) }, { "LOCATION", typeof(RequestMessageEvent_Location) },
            { "MASSSENDJOBFINISH", typeof(RequestMessageEvent_MassSendJobFinish) },
            { "scancode_push", typeof(RequestMessageEvent_Scancode_Push) }, { "scancode_waitmsg", typeof(RequestMessageEvent_Scancode_Waitmsg) },
            { "pic_sysphoto", typeof(RequestMessageEvent_Pic_Sysphoto) }, { "pic_photo_or_album", typeof(RequestMessageEvent_Pic_Photo_Or_Album) },
            { "pic_weixin", typeof(RequestMessageEvent_Pic_Weixin) }, { "location_select", typeof(RequestMessageEvent_Location_Select) }
        };

        /// <summary>
        /// 按MsgType（事件按Event）建立请求实体，并以同名元素填充属性
        /// </summary>
        public static IRequestMessageBase GetRequestEntity(XDocument doc)
        {
            XElement root = doc.Root;
            string vMsgType = (string)root.Element("MsgType") ?? "";
            Type vType;
            switch (vMsgType.ToLower())
            {
                case "text": vType = typeof(RequestMessageText); break;
                case "image": vType = typeof(RequestMessageImage); break;
                case "voice": vType = typeof(RequestMessageVoice); break;
                case "video": vType = typeof(RequestMessageVideo); break;
                case "link": vType = typeof(RequestMessageLink); break;
                case "location": vType = typeof(RequestMessageLocation); break;
                case "event":
                    if (!EventTypes.TryGetValue(((string)root.Element("Event") ?? "").Trim(), out vType)) vType = typeof(RequestMessageEventBase);
                    break;
                // Message types outside this switch, such as shortvideo, which the SDK parses, end
                // in an ArgumentException here.
                default: throw new ArgumentException("未知的消息类型：" + vMsgType);
            }
            object entity = Activator.CreateInstance(vType);
            foreach (XElement el in root.Elements())
            {
                PropertyInfo p = vType.GetProperty(el.Name.LocalName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p == null || !p.CanWrite || (el.Value == "" && p.PropertyType != typeof(string))) continue;
                p.SetValue(entity, p.PropertyType == typeof(DateTime) ? DateTimeHelper.GetDateTimeFromXml(long.Parse(el.Value))
                    : Convert.ChangeType(el.Value, p.PropertyType, CultureInfo.InvariantCulture));
            }
            return (IRequestMessageBase)entity;
        }

        /// <summary>
        /// 回复实体转为微信的回复XML
        /// </summary>
        public static XDocument ConvertEntityToXml(IResponseMessageBase message)
        {
            XElement xml = new XElement("xml", Cdata("ToUserName", message.ToUserName), Cdata("FromUserName", message.FromUserName),
                new XElement("CreateTime", DateTimeHelper.GetWeixinDateTime(message.CreateTime)), Cdata("MsgType", message.MsgType));
            // Only text and news replies get type-specific elements, so a ResponseMessageMusic is
            // written with just the four common elements, while the SDK's music reply carries a
            // Music element.
            if (message is ResponseMessageText text)
            {
                xml.Add(Cdata("Content", text.Content));
            }
            else if (message is ResponseMessageNews news)
            {
                xml.Add(new XElement("ArticleCount", news.Articles.Count), new XElement("Articles", news.Articles.Select(a => new XElement("item",
                    Cdata("Title", a.Title), Cdata("Description", a.Description), Cdata("PicUrl", a.PicUrl), Cdata("Url", a.Url)))));
            }
            return new XDocument(xml);
        }

        private static XElement Cdata(string name, string value)
        {
            return new XElement(name, new XCData(value ?? ""));
        }
    }
}

namespace Senparc.Weixin.Context
{
    public class WeixinContextRemovedEventArgs<TRequest, TResponse> : EventArgs
        where TRequest : IRequestMessageBase where TResponse : IResponseMessageBase
    {
        public MessageContext<TRequest, TResponse> MessageContext { get; private set; }

        public WeixinContextRemovedEventArgs(MessageContext<TRequest, TResponse> messageContext)
        {
            MessageContext = messageContext;
        }
    }

    public class MessageContext<TRequest, TResponse>
        where TRequest : IRequestMessageBase where TResponse : IResponseMessageBase
    {
        public string UserName { get; set; }
        public DateTime LastActiveTime { get; set; }
        public List<TRequest> RequestMessages { get; set; } = new List<TRequest>();
        public List<TResponse> ResponseMessages { get; set; } = new List<TResponse>();
        public object StorageData { get; set; }

        public event EventHandler<WeixinContextRemovedEventArgs<TRequest, TResponse>> MessageContextRemoved;

        internal void OnRemoved()
        {
            MessageContextRemoved?.Invoke(this, new WeixinContextRemovedEventArgs<TRequest, TResponse>(this));
        }
    }

    /// <summary>
    /// 所有用户的上下文：超过ExpireMinutes未活动即移除，每个列表最多保留MaxRecordCount条（0不限）
    /// </summary>
    public class WeixinContext<TM, TRequest, TResponse> where TM : MessageContext<TRequest, TResponse>, new()
        where TRequest : IRequestMessageBase where TResponse : IResponseMessageBase
    {
        private readonly Dictionary<string, TM> MessageCollection = new Dictionary<string, TM>();

        public int ExpireMinutes { get; set; } = 90;
        public int MaxRecordCount { get; set; }

        internal TM GetMessageContext(string userName)
        {
            lock (MessageCollection)
            {
                DateTime vNow = DateTime.Now;
                foreach (TM expired in MessageCollection.Values.Where(c => ExpireMinutes > 0 && c.LastActiveTime.AddMinutes(ExpireMinutes) < vNow).ToList())
                {
                    MessageCollection.Remove(expired.UserName);
                    expired.OnRemoved();
                }
                TM context;
                if (!MessageCollection.TryGetValue(userName ?? "", out context))
                {
                    context = new TM() { UserName = userName ?? "", LastActiveTime = vNow };
                    MessageCollection[context.UserName] = context;
                }
                return context;
            }
        }

        internal void InsertMessage(string userName, TRequest request, TResponse response)
        {
            TM context = GetMessageContext(userName);
            lock (MessageCollection)
            {
                context.LastActiveTime = DateTime.Now;
                if (request != null) Append(context.RequestMessages, request);
                if (response != null) Append(context.ResponseMessages, response);
            }
        }

        private void Append<T>(List<T> list, T item)
        {
            list.Add(item);
            while (MaxRecordCount > 0 && list.Count > MaxRecordCount) list.RemoveAt(0);
        }
    }
}

namespace Senparc.Weixin.MP.MessageHandlers
{
    public abstract class MessageHandler<TC> where TC : MessageContext<IRequestMessageBase, IResponseMessageBase>, new()
    {
        private static readonly WeixinContext<TC, IRequestMessageBase, IResponseMessageBase> GlobalWeixinContext = new WeixinContext<TC, IRequestMessageBase, IResponseMessageBase>();

        public WeixinContext<TC, IRequestMessageBase, IResponseMessageBase> WeixinContext { get { return GlobalWeixinContext; } }
        public XDocument RequestDocument { get; private set; }
        public XDocument ResponseDocument { get; private set; }
        public IRequestMessageBase RequestMessage { get; private set; }
        public IResponseMessageBase ResponseMessage { get; private set; }
        public TC CurrentMessageContext { get { return WeixinContext.GetMessageContext(RequestMessage.FromUserName); } }

        /// <summary>
        /// 读取明文消息XML（postModel仅用于加密模式，此处不需要）
        /// </summary>
        protected MessageHandler(Stream inputStream, PostModel postModel, int maxRecordCount = 0)
        {
            // Loads the body as plain XML and never decrypts it; in safe mode the root holds an
            // Encrypt element and no MsgType, so such a message ends in the unknown-type
            // ArgumentException.
            RequestDocument = XDocument.Load(inputStream);
            RequestMessage = EntityHelper.GetRequestEntity(RequestDocument);
            WeixinContext.MaxRecordCount = maxRecordCount;
        }

        public T CreateResponseMessage<T>() where T : ResponseMessageBase, new()
        {
            return ResponseMessageBase.CreateFromRequestMessage<T>(RequestMessage);
        }

        public void Execute()
        {
            OnExecuting();
            // The SDK can skip a message it has already seen (OmitRepeatedMessage), but here every
            // message is handled and recorded, including the retries WeChat sends for the same
            // message.
            WeixinContext.InsertMessage(RequestMessage.FromUserName, RequestMessage, null);
            IRequestMessageBase r = RequestMessage;
            // Execute passes only text messages to OnTextOrEventRequest; the SDK also routes CLICK
            // menu events there with the EventKey as the text, but here a click goes straight to
            // OnEvent_ClickRequest.
            if (r is RequestMessageText text) ResponseMessage = OnTextOrEventRequest(text) ?? OnTextRequest(text);
            else if (r is RequestMessageLocation location) ResponseMessage = OnLocationRequest(location);
            else if (r is RequestMessageImage image) ResponseMessage = OnImageRequest(image);
            else if (r is RequestMessageVoice voice) ResponseMessage = OnVoiceRequest(voice);
            else if (r is RequestMessageVideo video) ResponseMessage = OnVideoRequest(video);
            else if (r is RequestMessageLink link) ResponseMessage = OnLinkRequest(link);
            else if (r is IRequestMessageEventBase ev) ResponseMessage = OnEventRequest(ev);
            else ResponseMessage = DefaultResponseMessage(r);
            OnExecuted();
            if (ResponseMessage != null)
            {
                WeixinContext.InsertMessage(RequestMessage.FromUserName, null, ResponseMessage);
                ResponseDocument = EntityHelper.ConvertEntityToXml(ResponseMessage);
            }
        }

        public virtual void OnExecuting() { }
        public virtual void OnExecuted() { }

        public abstract IResponseMessageBase DefaultResponseMessage(IRequestMessageBase requestMessage);
        public virtual IResponseMessageBase OnTextOrEventRequest(RequestMessageText requestMessage) { return null; }
        public virtual IResponseMessageBase OnTextRequest(RequestMessageText requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnLocationRequest(RequestMessageLocation requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnImageRequest(RequestMessageImage requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnVoiceRequest(RequestMessageVoice requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnVideoRequest(RequestMessageVideo requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnLinkRequest(RequestMessageLink requestMessage) { return DefaultResponseMessage(requestMessage); }

        public virtual IResponseMessageBase OnEventRequest(IRequestMessageEventBase requestMessage)
        {
            switch (requestMessage)
            {
                case RequestMessageEvent_Subscribe m: return OnEvent_SubscribeRequest(m);
                case RequestMessageEvent_Unsubscribe m: return OnEvent_UnsubscribeRequest(m);
                case RequestMessageEvent_Click m: return OnEvent_ClickRequest(m);
                case RequestMessageEvent_View m: return OnEvent_ViewRequest(m);
                case RequestMessageEvent_Scan m: return OnEvent_ScanRequest(m);
                case RequestMessageEvent_Location m: return OnEvent_LocationRequest(m);
                case RequestMessageEvent_MassSendJobFinish m: return OnEvent_MassSendJobFinishRequest(m);
                case RequestMessageEvent_Scancode_Push m: return OnEvent_ScancodePushRequest(m);
                case RequestMessageEvent_Scancode_Waitmsg m: return OnEvent_ScancodeWaitmsgRequest(m);
                case RequestMessageEvent_Pic_Sysphoto m: return OnEvent_PicSysphotoRequest(m);
                case RequestMessageEvent_Pic_Photo_Or_Album m: return OnEvent_PicPhotoOrAlbumRequest(m);
                case RequestMessageEvent_Pic_Weixin m: return OnEvent_PicWeixinRequest(m);
                case RequestMessageEvent_Location_Select m: return OnEvent_LocationSelectRequest(m);
                default: return DefaultResponseMessage(requestMessage);
            }
        }

        public virtual IResponseMessageBase OnEvent_SubscribeRequest(RequestMessageEvent_Subscribe requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_UnsubscribeRequest(RequestMessageEvent_Unsubscribe requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_ClickRequest(RequestMessageEvent_Click requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_ViewRequest(RequestMessageEvent_View requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_ScanRequest(RequestMessageEvent_Scan requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_LocationRequest(RequestMessageEvent_Location requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_MassSendJobFinishRequest(RequestMessageEvent_MassSendJobFinish requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_ScancodePushRequest(RequestMessageEvent_Scancode_Push requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_ScancodeWaitmsgRequest(RequestMessageEvent_Scancode_Waitmsg requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_PicSysphotoRequest(RequestMessageEvent_Pic_Sysphoto requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_PicPhotoOrAlbumRequest(RequestMessageEvent_Pic_Photo_Or_Album requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_PicWeixinRequest(RequestMessageEvent_Pic_Weixin requestMessage) { return DefaultResponseMessage(requestMessage); }
        public virtual IResponseMessageBase OnEvent_LocationSelectRequest(RequestMessageEvent_Location_Select requestMessage) { return DefaultResponseMessage(requestMessage); }
    }
}
