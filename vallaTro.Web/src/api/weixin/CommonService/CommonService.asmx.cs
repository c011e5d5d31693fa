/*
 * Extends the Senparc per-user MessageContext with one extra integer, DialFatherID, kept for as
 * long as the library holds that user's context. The constructor attaches a handler to the
 * library's context-removed event.
 */
using System.Web;
using Senparc.Weixin.MP.Entities;
using Senparc.Weixin.Context;
using Senparc.Weixin.MP.MessageHandlers;
using Senparc.Weixin.MP;
using Senparc.Weixin.MP.Entities.Request;
using Senparc.Weixin.MP.Helpers;
using vallaTro.BLL;
using vallaTro.Command;
using vallaTro.Model;
using vallaTro.Web.api.weixin;

namespace vallaTro.Web.api.weixin.CommonService
{
    public class CustomMessageContext : MessageContext<IRequestMessageBase, IResponseMessageBase>
    {
        /// <summary>
        /// 拨号盘的父级ID
        /// </summary>
        public int DialFatherID { get; set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        public CustomMessageContext()
            : base()
        {
            // The handler receives the removed context in its event args. Its body is empty, so
            // removing a context does nothing extra here.
            MessageContextRemoved += CustomMessageContext_MessageContextRemoved;
        }

        void CustomMessageContext_MessageContextRemoved(object sender, WeixinContextRemovedEventArgs<IRequestMessageBase, IResponseMessageBase> e)
        {
        }
    }
}
