/*
 * Serves as the WeChat callback URL. A GET request is the server-verification handshake: it echoes
 * echostr when the signature matches the configured token. A POST request is checked the same way,
 * then its body is parsed by CustomMessageHandler using a PostModel built from the query string
 * and configuration. The handler is executed, and its XML reply is written back. In debug mode,
 * request, response and error details go to timestamped files under the log folder. Any failure in
 * processing yields an empty body.
 */
using System;
using System.IO;
using System.Web;
using Senparc.Weixin.MP;
using Senparc.Weixin.MP.Entities;
using Senparc.Weixin.MP.Entities.Request;
using Senparc.Weixin.MP.MessageHandlers;
using Senparc.Weixin.MP.CommonAPIs;
using vallaTro.Web.UI;
using Senparc.Weixin.Context;

namespace vallaTro.Web.api.weixin
{
    public class index : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, whether or not debug logging is on, so later MapPath writes
            // always find the folder.
            if (!System.IO.Directory.Exists(Server.MapPath(logFolderPath)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(logFolderPath));
            }
            var signature = Request["signature"];
            var timestamp = Request["timestamp"];
            var nonce = Request["nonce"];
            var echostr = Request["echostr"];

            // Echoing echostr back is how WeChat confirms the URL belongs to the holder of the
            // token. A mismatch returns an empty body.
            if (Request.HttpMethod == "GET")
            {
                if (Senparc.Weixin.MP.CheckSignature.Check(signature, timestamp, nonce, wf.weixinConfig.WeiXinToken))
                {
                    Response.Output.Write(echostr);
                }
                else
                {
                    Response.Output.Write("");
                }
                // Ends the request here, so nothing else is written after the echo.
                Response.End();
            }
            else
            {
                // On a mismatch, the error text is written and the method returns without calling
                // Response.End.
                if (!Senparc.Weixin.MP.CheckSignature.Check(signature, timestamp, nonce, wf.weixinConfig.WeiXinToken))
                {
                    Response.Output.Write("参数错误！");
                    return;
                }

                // Msg_Signature, EncodingAESKey and AppId are what the handler needs when messages
                // arrive in encrypted mode.
                PostModel postModel = new PostModel()
                {
                    Signature = Request.QueryString["signature"],
                    Msg_Signature = Request.QueryString["msg_signature"],
                    Timestamp = Request.QueryString["timestamp"],
                    Nonce = Request.QueryString["nonce"],
                    Token = wf.weixinConfig.WeiXinToken,
                    EncodingAESKey = wf.weixinConfig.WeiXinEncodingAESKey,
                    AppId = wf.weixinConfig.WeiXinAppID,
                };


                // Passed through unchanged to the handler's constructor.
                int recordCount = wf.weixinConfig.WeiXinRecordCount;
                api.weixin.CommonService.CustomMessageHandler messageHandler = null;
                try
                {
                    // Built inside the try, so a body that can't be parsed is logged and answered
                    // with an empty body like any other failure.
                    messageHandler = new api.weixin.CommonService.CustomMessageHandler(Request.InputStream, postModel, recordCount);

                    if (wf.weixinConfig.WeiXinDebug)
                    {
                        // The file name is ticks, "_Request_", the sender's OpenID, then ".txt",
                        // so log files sort by time.
                        messageHandler.RequestDocument.Save(Server.MapPath(logFolderPath + DateTime.Now.Ticks + "_Request_" + messageHandler.RequestMessage.FromUserName + ".txt"));
                    }

                    //执行微信处理过程
                    messageHandler.Execute();
                    if (wf.weixinConfig.WeiXinDebug)
                    {
                        // The reply's ToUserName is the same user who sent the request, so request
                        // and response files pair up by name.
                        messageHandler.ResponseDocument.Save(Server.MapPath(logFolderPath + DateTime.Now.Ticks + "_Response_" + messageHandler.ResponseMessage.ToUserName + ".txt"));
                    }
                    Response.Output.Write(messageHandler.ResponseDocument.ToString());


                }
                catch (Exception ex)
                {
                    // The error file is only written in debug mode. Either way the client receives
                    // an empty body.
                    if (wf.weixinConfig.WeiXinDebug)
                    {
                        using (TextWriter tw = new StreamWriter(Server.MapPath(logFolderPath + "Error_" + DateTime.Now.Ticks + ".txt")))
                        {
                            tw.WriteLine(ex.Message);
                            if (ex.InnerException != null)
                            {
                                tw.WriteLine(ex.InnerException.Message);
                            }

                            // The failure may happen before the handler or a response was built, so
                            // either can be null.
                            if (messageHandler != null && messageHandler.ResponseDocument != null)
                            {
                                tw.WriteLine(messageHandler.ResponseDocument.ToString());
                            }

                            tw.Flush();
                            tw.Close();
                        }
                    }
                    Response.Output.Write("");
                }
                finally
                {
                    // Placed in finally so both the success and failure paths end the response.
                    Response.End();
                }
            }
        }
        string logFolderPath = "~/api/weixin/log/";
        /// <summary>
        /// Created per page instance, so every request reloads the configuration from the database
        /// and retries the token preload.
        /// </summary>
        WeiXin_Function wf = new WeiXin_Function();
    }
}
