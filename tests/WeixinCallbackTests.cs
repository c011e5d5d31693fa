/*
 * Calls the WeChat callback page the way WeChat's servers do and checks its replies. Each call
 * carries a signature query built from timestamp, nonce and a token the site must share, plus an
 * XML message with the sender's openid. Signed builds the query; Wx wraps a body in the message
 * envelope and posts it with a fresh Site. Text and Event build the two message kinds on top of
 * Wx. The tests cover the address check, the numbered dial-menu walk kept per sender, article
 * search, debug logs, follower subscribe and unsubscribe, and replies to menu events.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace vallaTro.Tests
{
    /// <summary>The WeChat callback api/weixin/index.aspx, called as WeChat's servers call it.</summary>
    public class WeixinCallbackTests
    {
        /// <summary>
        /// Known is the openid whose fetched profile the subscribe test expects to find stored in
        /// the follower table.
        /// </summary>
        const string Api = "/api/weixin/index.aspx", Known = "oTestUser0000000000000000002";

        static string Signed(bool good = true)
        {
            string ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), nonce = new Random().Next().ToString();
            string[] parts = { "vallaTroToken", ts, nonce };
            // WeChat's signature: sort the token, timestamp and nonce ordinally, concatenate them,
            // take SHA-1 and write it as lowercase hex.
            Array.Sort(parts, StringComparer.Ordinal);
            string sig = string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(string.Concat(parts))).Select(b => b.ToString("x2")));
            // For a bad signature the first hex digit is swapped: "0" becomes "1" and anything
            // else becomes "0". For example "a3…" gives "03…" and "0f…" gives "1f…", so the result
            // always differs from the real one.
            return Api + "?signature=" + (good ? sig : (sig[0] == '0' ? "1" : "0") + sig.Substring(1)) + "&timestamp=" + ts + "&nonce=" + nonce;
        }

        static string Wx(string from, string body, bool good = true)
        {
            string xml = "<xml><ToUserName><![CDATA[gh_site]]></ToUserName><FromUserName><![CDATA[" + from + "]]></FromUserName><CreateTime>"
                + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "</CreateTime>" + body + "</xml>";
            // Every call uses a new Site with no shared cookies. The dial position that the walk
            // test relies on must therefore be kept server-side per FromUserName.
            return new Site().Send("POST", Signed(good), Encoding.UTF8.GetBytes(xml), "text/xml", null);
        }

        static string Text(string from, string content, bool good = true)
        {
            return Wx(from, "<MsgType><![CDATA[text]]></MsgType><Content><![CDATA[" + content + "]]></Content><MsgId>1</MsgId>", good);
        }

        static string Event(string from, string ev, string key = "")
        {
            return Wx(from, "<MsgType><![CDATA[event]]></MsgType><Event><![CDATA[" + ev + "]]></Event><EventKey><![CDATA[" + key + "]]></EventKey>");
        }


        /// <summary>
        /// Cid and the tree columns are left for the caller to fill after the IDs are known.
        /// </summary>
        const string Dial = "Insert Into [vallaTro_WeiXin_Dial] ([FatherID],[ChildID],[ChildIDs],[DeepPath],[Name],[Description],[Display],[OrderNum]) Values ";

        [Fact]
        public void AddressCheckEchoesEchostrOnlyForGoodSignature()
        {
            var site = new Site();
            // A good signature echoes echostr unchanged. A bad one gets an empty body.
            Assert.Equal("hello123", site.Get(Signed() + "&echostr=hello123"));
            Assert.Equal("", site.Get(Signed(false) + "&echostr=hello123"));
        }

        [Fact]
        public void TextWalksDialMenuAndSearchesArticles()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8), user = "oDial" + tag;
            // Two roots get dial keys 1 and 2. The child under A gets key 1 and has a description
            // to show as a leaf.
            int a = Site.Insert(Dial + "(0,'','',0,'栏目A" + tag + "','',1,1)");
            Site.Insert(Dial + "(0,'','',0,'栏目B" + tag + "','',1,2)");
            int c = Site.Insert(Dial + "(" + a + ",'','',1,'子项" + tag + "','子项说明" + tag + "',1,1)");
            // Every row from A onward gets Cid = ID and ChildIDs set to its own ID. A is then
            // linked to its child.
            Site.Scalar("Update [vallaTro_WeiXin_Dial] Set [Cid]=[ID],[ChildIDs]=CAST([ID] AS nvarchar(10)) Where [ID] > " + (a - 1) + "; Update [vallaTro_WeiXin_Dial] Set [ChildID]='" + c + "',[ChildIDs]='" + a + "," + c + "' Where [ID]=" + a);

            string main = Text(user, "?");
            Assert.Contains("欢迎关注！", main);
            Assert.Contains("【1】栏目A" + tag, main);
            Assert.Contains("【2】栏目B" + tag, main);
            // At the top, "1" enters A and lists its children with a "0" entry to go up.
            string child = Text(user, "1");
            Assert.Contains("【1】子项" + tag, child);
            Assert.Contains("【0】返回上一级", child);
            // "1" on a leaf answers with that item's description.
            string leaf = Text(user, "1");
            Assert.Contains("子项说明" + tag, leaf);
            Assert.Contains("【0】返回上一级", leaf);
            // Each "0" climbs one level: from the leaf back to A's list, then to the top list.
            Assert.Contains("【1】子项" + tag, Text(user, "0"));
            Assert.Contains("【2】栏目B" + tag, Text(user, "0"));
            Text(user, "1");
            // The clear command drops the stored position. After it, "1" works from the top again
            // and re-enters A.
            Assert.Contains("已经为您清空", Text(user, "退出"));
            Assert.Contains("【1】子项" + tag, Text(user, "1"));

            // Jumpurl is empty, so the news link points at content.aspx for the new row.
            int id = Site.Insert("Insert Into [vallaTro_Content] ([Title],[Description],[Jumpurl],[Display],[Modifytime]) Values ('微信文章" + tag + "','摘要','',1,'2026/01/01 08:00:00')");
            // Text that matches no dial key is searched as an article title. A hit answers with a
            // news message.
            string news = Text(user, "微信文章" + tag);
            Assert.Contains("<MsgType><![CDATA[news]]></MsgType>", news);
            Assert.Contains("<Title><![CDATA[微信文章" + tag + "]]></Title>", news);
            Assert.Contains("/content.aspx?id=" + id + "]]>", news);
            Assert.Contains("没有找到相关内容", Text(user, "无此文章" + tag));

            string log = Path.Combine(Site.Web, "api/weixin/log");
            // The log folder is listed beforehand, so only files this request adds are asserted
            // and deleted.
            var before = Directory.Exists(log) ? Directory.GetFiles(log) : new string[0];
            using (Site.Config("config/weixin.config", "//WeiXinDebug", "True")) Text(user, "?");
            var added = Directory.GetFiles(log).Except(before).ToList();
            // Files are deleted before the checks, so they are cleaned up even when an assertion
            // fails.
            added.ForEach(File.Delete);
            Assert.Contains(added, f => f.EndsWith("_Request_" + user + ".txt"));
            Assert.Contains(added, f => f.EndsWith("_Response_" + user + ".txt"));
        }

        [Fact]
        public void SubscribeStoresFollowerAndEventsAnswer()
        {
            Assert.Contains("Alice，感谢您的关注！", Event(Known, "subscribe"));
            // The newest row for the openid is taken, since earlier runs may have left rows for
            // it.
            string rowQuery = "Select * From [vallaTro_WeiXin_User] Where [ID] = (Select Max([ID]) From [vallaTro_WeiXin_User] Where [Openid]='" + Known + "')";
            var r = Site.Query(rowQuery).Rows[0];
            Assert.Equal(new object[] { "Alice", 2, "Guangzhou", 1 }, new[] { r["NickName"], r["Sex"], r["City"], r["Subscribe"] });
            // Subscribe_Time holds the profile's Unix-seconds subscribe time converted to local
            // time.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1710000000).LocalDateTime, r["Subscribe_Time"]);

            Guid bound = Guid.NewGuid();
            Site.Scalar("Update [vallaTro_WeiXin_User] Set [UserGuid]='" + bound + "',[NickName]='x',[Subscribe]=0 Where [ID]=" + r["ID"]);
            Event(Known, "subscribe");
            r = Site.Query(rowQuery).Rows[0];
            // Subscribing again updates the existing row. It keeps the bound UserGuid while
            // refreshing the nickname and the subscribed flag.
            Assert.Equal(new object[] { bound, "Alice", 1 }, new[] { r["UserGuid"], r["NickName"], r["Subscribe"] });
            Event(Known, "unsubscribe");
            Assert.Equal(0, Site.Query(rowQuery).Rows[0]["Subscribe"]);

            string key = "K" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Site.Insert("Insert Into [vallaTro_WeiXin_Menu] ([FatherID],[ChildID],[ChildIDs],[DeepPath],[MenuType],[Name],[MenuKey],[MenuUrl],[MenuContents],[Display],[OrderNum]) Values (0,'','',0,'click','关于','" + key + "','','关于我们" + key + "',1,1)");
            Site.Scalar("Update [vallaTro_WeiXin_Menu] Set [Cid]=[ID] Where [MenuKey]='" + key + "'");
            // A CLICK event carrying a menu's MenuKey answers with that menu's MenuContents as
            // text.
            Assert.Contains("<Content><![CDATA[关于我们" + key + "]]></Content>", Event("oClick", "CLICK", key));
        }

        [Fact]
        public void BadSignatureUnknownKeyAndOtherEventsAnswerPlainly()
        {
            // A bad signature gets a plain-text error instead of an XML message.
            Assert.Equal("参数错误！", Text("oBad", "?", false));
            Assert.Contains("抱歉！该功能按钮已经不存在！", Event("oClick", "CLICK", "NoSuchKey" + Guid.NewGuid().ToString("N")));
            // A VIEW event is answered with an empty text message.
            Assert.Contains("<Content><![CDATA[]]></Content>", Event("oView", "VIEW", "http://127.0.0.1/"));
        }
    }
}
