/*
 * Answers the messages and events that a WeChat official account forwards to the site, built on
 * Senparc's MessageHandler. The base parses the request stream and calls the matching On…
 * override. Text drives a short dialogue: "?" or "退出" resets the per-user context, and a number
 * walks a numbered menu through the DialFatherID kept in CurrentMessageContext between messages.
 * Any other text becomes a content search answered with news articles. Subscribe and unsubscribe
 * events keep vallaTro_WeiXin_User in step with the account's followers, and menu clicks return
 * stored menu text. The remaining message and event types get empty replies. Configuration, menu
 * text and search results come from the WeiXin_Function helper wf.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Text;
using System.Data;

using Senparc.Weixin;
using Senparc.Weixin.MP;
using Senparc.Weixin.MP.AdvancedAPIs;
using Senparc.Weixin.MP.Entities;
using Senparc.Weixin.MP.Entities.Request;
using Senparc.Weixin.MP.Helpers;
using Senparc.Weixin.Helpers;
using Senparc.Weixin.MP.Containers;
using Senparc.Weixin.MP.MessageHandlers;

using vallaTro.Command;
using vallaTro.BLL;
using vallaTro.Model;

namespace vallaTro.Web.api.weixin.CommonService
{
    /// <summary>
    /// 自定义MessageHandler
    /// 把MessageHandler作为基类重写的时候，常用的方法是重写OnTextRequest方法，
    ///     假如你想自己手动写出ResponseMessage，则可以重写OnTextRequest()方法
    /// </summary>
    public class CustomMessageHandler : MessageHandler<CustomMessageContext>
    {
        /// <summary>
        /// 网站路径
        /// </summary>
        private string nowUrl = "http://" + HttpContext.Current.Request.Url.Host;
        /// <summary>
        /// nowUrl above reads HttpContext.Current when the handler is constructed, so the handler
        /// must be built inside a web request; links always use http and the request host. wf
        /// supplies the configuration and the menu and search text.
        /// </summary>
        vallaTro.Web.api.weixin.WeiXin_Function wf = new vallaTro.Web.api.weixin.WeiXin_Function();

        /// <summary>
        /// A single model instance that OnEvent_SubscribeRequest fills field by field and then
        /// saves as the follower's row.
        /// </summary>
        Model_vallaTro_WeiXin_User Model_vallaTro_WeiXin_User = new Model_vallaTro_WeiXin_User();
        BLL_vallaTro_WeiXin_User BLL_vallaTro_WeiXin_User = new BLL_vallaTro_WeiXin_User();

        /// <summary>
        /// Replaced by the looked-up menu on every click event.
        /// </summary>
        Model_vallaTro_WeiXin_Menu Model_vallaTro_WeiXin_Menu = new Model_vallaTro_WeiXin_Menu();
        BLL_vallaTro_WeiXin_Menu BLL_vallaTro_WeiXin_Menu = new BLL_vallaTro_WeiXin_Menu();

        System.Text.StringBuilder sb = new StringBuilder();

        /// <summary>
        /// The handler is built from the incoming stream, so there is one instance per request;
        /// maxRecordCount goes unchanged to the base handler.
        /// </summary>
        public CustomMessageHandler(Stream inputStream, PostModel postModel, int maxRecordCount = 0)
            : base(inputStream, postModel, maxRecordCount)
        {
            // The context lifetime is reset from configuration on every construction, so a changed
            // WeiXinExpireMinutes takes effect on the next message.
            WeixinContext.ExpireMinutes = wf.weixinConfig.WeiXinExpireMinutes;
        }

        /// <summary>
        /// OnExecuting and OnExecuted only defer to the base; they are the hooks around the
        /// dispatch to the On… methods.
        /// </summary>
        public override void OnExecuting()
        {
            base.OnExecuting();
        }

        public override void OnExecuted()
        {
            base.OnExecuted();
        }

        /// <summary>
        /// 文本请求
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnTextRequest(RequestMessageText requestMessage)
        {
            string reStr = "";

            // Both a text reply and a news reply are prepared; only the search branch that finds
            // rows returns the news one.
            var responseMessage = CreateResponseMessage<ResponseMessageText>();
            var newsResponseMessage = CreateResponseMessage<ResponseMessageNews>();

            string keyWord = requestMessage.Content;

            // The keyword is cleaned by SqlTextClear first and trimmed afterwards, so spaces
            // around "?" or a number do not prevent a match.
            keyWord = Command_Validate.SqlTextClear(keyWord);
            keyWord = keyWord.Trim();

            bool isNumber = Command_Validate.IsNumber(keyWord);

            // Both the ASCII and the full-width question mark reset the dialogue. Stored messages
            // are cleared and StorageData and DialFatherID return to 0 before the main menu text
            // is sent.
            if (keyWord == "?" || keyWord == "？")
            {
                CurrentMessageContext.RequestMessages.Clear();
                CurrentMessageContext.StorageData = 0;
                CurrentMessageContext.DialFatherID = 0;

                reStr = wf.Fun_GetMainInfo();

                responseMessage.Content = reStr;
            }
            else if (keyWord == "退出")
            {
                // Does the same reset as "?" but answers with a confirmation instead of the menu.
                CurrentMessageContext.RequestMessages.Clear();
                CurrentMessageContext.StorageData = 0;
                CurrentMessageContext.DialFatherID = 0;

                reStr = "已经为您清空相应的服务器缓存信息！";

                responseMessage.Content = reStr;
            }
            else if (isNumber == true)
            {
                // The current parent and the typed number go to Fun_GetDialNowID, and its result
                // is kept in the context as the parent for the next message. int.Parse throws if
                // the digits exceed the int range.
                if (int.Parse(keyWord) == 0)
                {
                    CurrentMessageContext.DialFatherID = wf.Fun_GetDialNowID(CurrentMessageContext.DialFatherID, 0);
                }
                else
                {
                    CurrentMessageContext.DialFatherID = wf.Fun_GetDialNowID(CurrentMessageContext.DialFatherID, int.Parse(keyWord));
                }

                int _fatherID = CurrentMessageContext.DialFatherID;

                // A parent of 0 means the top level, so the main menu is shown; any other parent
                // lists its children.
                if (_fatherID == 0)
                {
                    reStr = wf.Fun_GetMainInfo();
                }
                else
                {
                    reStr = wf.Fun_GetChildInfo(_fatherID);
                }

                responseMessage.Content = reStr;
            }
            else
            {
                // Any other text is treated as a search; when no rows come back, the reply is the
                // configured UsersTextBack text.
                DataTable dt = wf.Fun_GetSearchInfo(keyWord);

                if (dt.Rows.Count <= 0)
                {
                    reStr = wf.weixinConfig.UsersTextBack;

                    responseMessage.Content = reStr;
                }
                else
                {                   
                    // Each row becomes one article, added in the DataTable's row order.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string _Title = dt.Rows[i]["Title"].ToString();
                        // The description is shortened with LeftCN to 360 before it goes into the
                        // article.
                        string _Description = Command_StringPlus.LeftCN(dt.Rows[i]["Description"].ToString(), 360);
                        string _Indexpic = dt.Rows[i]["Indexpic"].ToString();

                        // Rows without an index picture fall back to the bundled thumbnail. Either
                        // way the path is appended to nowUrl, so Indexpic is treated as
                        // site-relative.
                        if (_Indexpic == "")
                        {
                            _Indexpic = "/api/weixin/resource/wx_thumb.jpg";
                        }

                        // The article links to content.aspx for the row's ID on the current host.
                        string _Url = nowUrl + "/content.aspx?id=" + dt.Rows[i]["ID"];

                        newsResponseMessage.Articles.Add(
                            new Article()
                            {
                                Title = _Title,
                                Description = _Description,
                                PicUrl = nowUrl + _Indexpic,
                                Url = _Url
                            });
                    }

                    // Returns early so the text reply at the end is not sent.
                    return newsResponseMessage;
                }

            }

            return responseMessage;
        }

        /// <summary>
        /// 位置请求
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnLocationRequest(RequestMessageLocation requestMessage)
        {
            // Location messages get a text reply with empty content.
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 图片请求
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnImageRequest(RequestMessageImage requestMessage)
        {
            // Image messages get an empty news reply and voice messages an empty music reply;
            // neither fills in any content.
            return CreateResponseMessage<ResponseMessageNews>();
        }

        /// <summary>
        /// 语音请求
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnVoiceRequest(RequestMessageVoice requestMessage)
        {
            return CreateResponseMessage<ResponseMessageMusic>();
        }

        /// <summary>
        /// 视频请求
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnVideoRequest(RequestMessageVideo requestMessage)
        {
            // Video and link messages are answered with a text reply whose content is never set.
            return base.CreateResponseMessage<ResponseMessageText>();
        }

        public override IResponseMessageBase OnLinkRequest(RequestMessageLink requestMessage)
        {
            return base.CreateResponseMessage<ResponseMessageText>();
        }

        /// <summary>
        /// Events go to the base, which dispatches by event type to the OnEvent_… overrides below.
        /// </summary>
        public override IResponseMessageBase OnEventRequest(IRequestMessageEventBase requestMessage)
        {
            return base.OnEventRequest(requestMessage);
        }

        /// <summary>
        /// 默认返回消息（当任何OnXX消息没有被重写，都将自动走这个默认方法）
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase DefaultResponseMessage(IRequestMessageBase requestMessage)
        {
            // Fallback for message types that have no override here: a text reply with empty
            // content.
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// Returning null lets Senparc go on to the regular text or event handler, so this hook
        /// never answers by itself.
        /// </summary>
        public override IResponseMessageBase OnTextOrEventRequest(RequestMessageText requestMessage)
        {
            return null;
        }

        /// <summary>
        /// 点击按钮
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_ClickRequest(RequestMessageEvent_Click requestMessage)
        {
            var openId = requestMessage.FromUserName;

            IResponseMessageBase responseMessage = null;
            var resMsg = CreateResponseMessage<ResponseMessageText>();

            // The clicked button's EventKey is looked up as a menu key; the model field is
            // replaced with the result, which is null when no menu matches.
            Model_vallaTro_WeiXin_Menu = BLL_vallaTro_WeiXin_Menu.GetModel(requestMessage.EventKey);

            // A menu that no longer exists gets an apology text; otherwise the stored MenuContents
            // is sent as it is.
            if (Model_vallaTro_WeiXin_Menu == null)
            {
                responseMessage = resMsg;
                resMsg.Content = "抱歉！该功能按钮已经不存在！";
            }
            else
            {
                responseMessage = resMsg;
                resMsg.Content = Model_vallaTro_WeiXin_Menu.MenuContents;
            }

            return responseMessage;
        }

        /// <summary>
        /// 上报地理位置事件
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_LocationRequest(RequestMessageEvent_Location requestMessage)
        {
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 扫描带参数二维码事件
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_ScanRequest(RequestMessageEvent_Scan requestMessage)
        {
            return CreateResponseMessage<ResponseMessageText>();
        }

        /// <summary>
        /// 访问链接
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_ViewRequest(RequestMessageEvent_View requestMessage)
        {
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 群发
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_MassSendJobFinishRequest(RequestMessageEvent_MassSendJobFinish requestMessage)
        {
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 订阅
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_SubscribeRequest(RequestMessageEvent_Subscribe requestMessage)
        {
            //获取用户详细信息

            var responseMessage = ResponseMessageBase.CreateFromRequestMessage<ResponseMessageText>(requestMessage);
            // The reply above takes its sender and receiver from the request, so the greeting goes
            // back to the new follower.
            var openId = requestMessage.FromUserName;
            string nickName = "";
            //通过openId同步获取
            var userInfo = UserApi.Info(AccessTokenContainer.GetAccessToken(wf.weixinConfig.WeiXinAppID), openId);
            // The profile is fetched synchronously with an access token that AccessTokenContainer
            // caches per AppID. If it comes back null, the user table is left untouched and the
            // greeting uses an empty nickname.
            if (userInfo != null)
            {
                nickName = userInfo.nickname;

                // The highest ID for this openid decides between insert and update, and the code
                // treats 0 as no existing row; quotes in the openid are doubled before it goes
                // into the SQL.
                int userID = new BLL._BLL_vallaTro_DBExecute().GetSingle("Select Max(ID) From [vallaTro_WeiXin_User] Where [Openid] = '" + (openId ?? "").Replace("'", "''") + "'");

                //赋值Model
                Model_vallaTro_WeiXin_User.Subscribe = userInfo.subscribe;
                Model_vallaTro_WeiXin_User.Openid = userInfo.openid;
                Model_vallaTro_WeiXin_User.NickName = userInfo.nickname;
                Model_vallaTro_WeiXin_User.Sex = userInfo.sex;
                Model_vallaTro_WeiXin_User.City = userInfo.city;
                Model_vallaTro_WeiXin_User.Country = userInfo.country;
                Model_vallaTro_WeiXin_User.Province = userInfo.province;
                Model_vallaTro_WeiXin_User.Language = userInfo.language;
                Model_vallaTro_WeiXin_User.HeadImgUrl = userInfo.headimgurl;
                // subscribe_time arrives as a Unix timestamp and Senparc's helper converts it to a
                // DateTime.
                Model_vallaTro_WeiXin_User.Subscribe_Time = DateTimeHelper.GetDateTimeFromXml(userInfo.subscribe_time);
                // A missing unionid is stored as an empty string.
                Model_vallaTro_WeiXin_User.UnionID = userInfo.unionid == null ? "" : userInfo.unionid;
                Model_vallaTro_WeiXin_User.Remark = userInfo.remark;
                Model_vallaTro_WeiXin_User.GroupID = userInfo.groupid;

                // New followers are inserted with Guid.Empty as UserGuid. Returning followers have
                // the row with the highest matching ID updated through Update_NoUserGuid.
                if (userID == 0)
                {
                    Model_vallaTro_WeiXin_User.UserGuid = Guid.Empty;
                    BLL_vallaTro_WeiXin_User.Add(Model_vallaTro_WeiXin_User);
                }
                else
                {
                    Model_vallaTro_WeiXin_User.ID = userID;
                    BLL_vallaTro_WeiXin_User.Update_NoUserGuid(Model_vallaTro_WeiXin_User);
                }
            }

            // Every "{weixin:用户昵称}" in the UsersEvent template is replaced by the nickname, or by
            // an empty string when no profile was fetched.
            responseMessage.Content = wf.weixinConfig.UsersEvent.Replace("{weixin:用户昵称}", nickName);

            return responseMessage;
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_UnsubscribeRequest(RequestMessageEvent_Unsubscribe requestMessage)
        {
            //设定关注状态
            var openId = requestMessage.FromUserName;
            // Unsubscribing keeps the follower's rows and sets Subscribe to 0 on every row with
            // this openid; a later subscribe then updates the newest of them.
            new vallaTro.BLL._BLL_vallaTro_DBExecute().ExecuteSql("Update [vallaTro_WeiXin_User] Set [Subscribe] = 0 Where [Openid] = '" + (openId ?? "").Replace("'", "''") + "'");

            var responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        #region 二级菜单
        /// <summary>
        /// 扫码推事件的事件推送
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_ScancodePushRequest(RequestMessageEvent_Scancode_Push requestMessage)
        {
            // The scan-code, picture and location-picker events of the sub-menu buttons all get a
            // text reply with empty content.
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 扫码推事件且弹出“消息接收中”提示框的事件推送
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_ScancodeWaitmsgRequest(RequestMessageEvent_Scancode_Waitmsg requestMessage)
        {
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 弹出拍照或者相册发图的事件推送
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_PicPhotoOrAlbumRequest(RequestMessageEvent_Pic_Photo_Or_Album requestMessage)
        {
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 弹出系统拍照发图的事件推送
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_PicSysphotoRequest(RequestMessageEvent_Pic_Sysphoto requestMessage)
        {
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 弹出微信相册发图器的事件推送
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_PicWeixinRequest(RequestMessageEvent_Pic_Weixin requestMessage)
        {
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }

        /// <summary>
        /// 弹出地理位置选择器的事件推送
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public override IResponseMessageBase OnEvent_LocationSelectRequest(RequestMessageEvent_Location_Select requestMessage)
        {
            ResponseMessageText responseMessage = CreateResponseMessage<ResponseMessageText>();
            responseMessage.Content = "";
            return responseMessage;
        }
        #endregion
    }
}
