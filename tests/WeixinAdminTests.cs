/*
 * Signs in as the admin and drives the WeChat admin pages through Site, posting each page's own
 * form back with chosen fields. Effects are checked directly in the database through Site.Scalar
 * and Site.Query. For actions that reach WeChat, they are checked through the JSON that the
 * WeixinApiHost named in web.config serves at /_state. Every test suffixes its row names with a
 * random Tag, so its rows can be found by name and told apart from rows left by other runs. The
 * tree tests check the DeepPath, ChildID and ChildIDs columns after adds, refusals, moves and
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace vallaTro.Tests
{
    /// <summary>The WeChat admin pages (dial, menu, push messages, followers), signed in as the admin.</summary>
    public class WeixinAdminTests
    {
        const string DialPage = "/admin/weixin/weixin_dial.aspx", MenuPage = "/admin/weixin/weixin_menu.aspx",
            PushPage = "/admin/weixin/weixin_pushmsg.aspx", UserPage = "/admin/weixin/weixin_user.aspx";

        /// <summary>
        /// A GUID in "N" format is 32 hex digits with no hyphens, so this gives 8 hex characters.
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }


        /// <summary>
        /// The name is pasted into the SQL as it is, so callers pass only tagged names without
        /// quotes. If several rows share the name, the database picks which ID comes back.
        /// </summary>
        static int Id(string table, string name) { return Convert.ToInt32(Site.Scalar("Select [ID] From [" + table + "] Where [Name]='" + name + "'")); }

        /// <summary>
        /// Packs one row's tree columns as "DeepPath:ChildID:ChildIDs". For example, root 11 with
        /// children 12 and 13 gives "0:12,13:11,12,13". Rows[0] throws when no row has that ID.
        /// </summary>
        static string Node(string table, int id)
        {
            var r = Site.Query("Select * From [" + table + "] Where [ID]=" + id).Rows[0];
            return r["DeepPath"] + ":" + r["ChildID"] + ":" + r["ChildIDs"];
        }

        /// <summary>Opens a page's form and posts it back with the given fields.</summary>
        static string Submit(Site s, string path, Dictionary<string, string> fields, string button = "Button_Submit")
        {
            // Loads the form first, so PostBack can build the postback from the rendered page. The
            // button field is written into the caller's dictionary, so the server sees that button
            // pressed.
            string page = s.Get(path, path);
            fields[button] = "保存";
            return s.PostBack(path, page, fields);
        }

        /// <summary>
        /// The dial key is posted as txtOrderNum. The page refuses keys of 0 or less, and keys
        /// already used under the same father.
        /// </summary>
        static string Dial(Site s, string query, int father, int key, string name)
        {
            return Submit(s, DialPage + "?act=guide" + query, new Dictionary<string, string> {
                { "txtFatherID", father.ToString() }, { "txtOrderNum", key.ToString() }, { "txtName", name }, { "txtDescription", "说明" }, { "txtDisplay", "on" } });
        }

        /// <summary>
        /// MenuKey and MenuContents are derived from the name, so they stay unique with the tag.
        /// The URL defaults to empty, which the page refuses for a "view" menu.
        /// </summary>
        static string Menu(Site s, string query, int father, string type, string name, string url = "")
        {
            return Submit(s, MenuPage + "?act=guide" + query, new Dictionary<string, string> {
                { "txtFatherID", father.ToString() }, { "txtName", name }, { "txtMenuType", type }, { "txtMenuKey", "K" + name },
                { "txtMenuUrl", url }, { "txtMenuContents", "内容" + name }, { "txtOrderNum", "0" }, { "txtDisplay", "on" } });
        }

        static string Search(Site s, string path, string type, string key)
        {
            // The search postback answers with a redirect to the filtered list. The list is read
            // by following Location.
            s.PostBack(path, s.Get(path), new Dictionary<string, string> { { "sKeyType", type }, { "sKey", key }, { "Button_Search", "搜索" } });
            return s.Get(s.Location);
        }

        /// <summary>What the WeChat API stand-in holds, its JSON read as XML.</summary>
        static XElement State()
        {
            // Takes the value of the <add key="WeixinApiHost"> entry in the site's web.config and
            // appends /_state. First throws if the entry is missing.
            string url = XDocument.Load(Path.Combine(Site.Web, "web.config")).Descendants("add").First(e => (string)e.Attribute("key") == "WeixinApiHost").Attribute("value").Value + "/_state";
            // JsonReaderWriterFactory maps JSON onto XML. Object members become child elements
            // named after their keys, and array items become <item> elements. A key that is not a
            // valid XML name becomes an item element carrying the key in its "item" attribute. A
            // JSON null becomes an element with type="null".
            using (var r = JsonReaderWriterFactory.CreateJsonReader(new WebClient().DownloadData(url), XmlDictionaryReaderQuotas.Max)) return XElement.Load(r);
        }

        static XElement Key(XElement parent, string key)
        {
            // Checks both the element name and the item attribute, because ids used as keys in the
            // JSON may fall into either form of the mapping.
            return parent.Elements().FirstOrDefault(e => e.Name.LocalName == key || (string)e.Attribute("item") == key);
        }

        [Fact]
        public void DialTreeAddRefuseMoveDelete()
        {
            var s = Site.Admin();
            string k = Tag();
            // The new root takes one more than the highest root dial key, so it never clashes with
            // roots already in the shared table.
            int top = Convert.ToInt32(Site.Scalar("Select Coalesce(Max([OrderNum]),0)+1 From [vallaTro_WeiXin_Dial] Where [FatherID]=0"));
            Dial(s, "", 0, top, "T" + k);
            // A saved form answers with a 302 redirect. A refused form re-renders with its message
            // instead.
            Assert.Equal(HttpStatusCode.Found, s.Status);
            int t = Id("vallaTro_WeiXin_Dial", "T" + k);
            Dial(s, "&parentid=" + t, t, 1, "A" + k);
            Dial(s, "&parentid=" + t, t, 2, "B" + k);
            Assert.Contains("拨号键不能小于等于0!", Dial(s, "&parentid=" + t, t, 0, "Z" + k));
            Assert.Contains("该层级下的拨号键 [1] 已经存在!", Dial(s, "&parentid=" + t, t, 1, "Z" + k));
            // Neither refused post wrote a row.
            Assert.Equal(0, Convert.ToInt32(Site.Scalar("Select Count(*) From [vallaTro_WeiXin_Dial] Where [Name]='Z" + k + "'")));
            int a = Id("vallaTro_WeiXin_Dial", "A" + k), b = Id("vallaTro_WeiXin_Dial", "B" + k);
            // After two children, the root reads DeepPath 0 and ChildID "b,a". Its ChildIDs
            // "t,b,a" lists itself first, then its descendants.
            Assert.Equal("0:" + b + "," + a + ":" + t + "," + b + "," + a, Node("vallaTro_WeiXin_Dial", t));
            Dial(s, "&parentid=" + a, a, 1, "G" + k);
            int g = Id("vallaTro_WeiXin_Dial", "G" + k);
            // In the list page the grandchild G is drawn with the dash marker.
            Assert.Contains("|&#8211;</span>&nbsp;G" + k, s.Get(DialPage));
            Assert.Matches(">(\u00A0\u00A0\u00A0\u00A0)+├ A" + k + "<", HttpUtility.HtmlDecode(s.Get(DialPage + "?act=guide&parentid=" + t)));

            // Re-saving A with father B moves it under B. The save succeeds because B has no child
            // with dial key 1 yet.
            Dial(s, "&id=" + a, b, 1, "A" + k);
            Assert.Equal(HttpStatusCode.Found, s.Status);
            // The move recomputes depth for the whole moved branch: t 0, b 1, a 2, g 3. It also
            // rewires ChildID down the new chain t→b→a→g.
            Assert.Equal(new[] { "0:" + b, "1:" + a, "2:" + g, "3:" }, new[] { t, b, a, g }.Select(i => string.Join(":", Node("vallaTro_WeiXin_Dial", i).Split(':').Take(2))));

            // Deleting B also removes A and G beneath it, so only the tagged root remains. That
            // root is deleted next as cleanup.
            s.Get(DialPage + "?act=delete&id=" + b, DialPage);
            Assert.Equal(new[] { t }, Site.Query("Select [ID] From [vallaTro_WeiXin_Dial] Where [Name] Like '%" + k + "'").Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r[0])));
            s.Get(DialPage + "?act=delete&id=" + t, DialPage);
        }

        [Fact]
        public void MenuTreeMovesBranchWithLargeIdAndItsDescendants()
        {
            var s = Site.Admin();
            string k = Tag();
            Assert.Contains("请输入网页链接!", Menu(s, "", 0, "view", "V" + k));
            Menu(s, "", 0, "click", "T" + k);
            int t = Id("vallaTro_WeiXin_Menu", "T" + k);
            Menu(s, "&parentid=" + t, t, "click", "B" + k);
            int b = Id("vallaTro_WeiXin_Menu", "B" + k);
            // A branch whose ID is larger than the length of its ChildIDs ("105,106")
            int a = b + 100;
            // The row is inserted directly so its ID can be chosen. Cid equals the ID, ChildIDs
            // holds only itself and DeepPath is 1 under the root T.
            Site.Scalar("Insert Into [vallaTro_WeiXin_Menu] ([ID],[Cid],[FatherID],[ChildID],[ChildIDs],[DeepPath],[MenuType],[Name],[MenuKey],[MenuUrl],[MenuContents],[Display],[OrderNum]) Values (" + a + "," + a + "," + t + ",'','" + a + "',1,'click','A" + k + "','KA" + k + "','','',1,0)");
            Menu(s, "&parentid=" + a, a, "view", "G" + k, "http://127.0.0.1/g");
            int g = Id("vallaTro_WeiXin_Menu", "G" + k);
            Assert.Equal(0, Convert.ToInt32(Site.Scalar("Select Count(*) From [vallaTro_WeiXin_Menu] Where [Name]='V" + k + "'")));
            // Adding G under A also appends G to the root's ChildIDs, so the root lists b, a and
            // g.
            Assert.Equal("0:" + b + "," + a + ":" + t + "," + b + "," + a + "," + g, Node("vallaTro_WeiXin_Menu", t));

            Menu(s, "&id=" + a, b, "click", "A" + k);
            // Moving A under B gives A depth 2 and G depth 3. B's ChildID becomes A's ID, and A's
            // becomes G's.
            Assert.Equal(new[] { "1:" + a, "2:" + g, "3:" }, new[] { b, a, g }.Select(i => string.Join(":", Node("vallaTro_WeiXin_Menu", i).Split(':').Take(2))));

            s.Get(MenuPage + "?act=delete&id=" + t, MenuPage);
            // Deleting the root removes every tagged row, including the directly inserted branch.
            Assert.Equal(0, Convert.ToInt32(Site.Scalar("Select Count(*) From [vallaTro_WeiXin_Menu] Where [Name] Like '%" + k + "'")));
        }

        [Fact]
        public void MenuSendAndDeleteAtWeChat()
        {
            var s = Site.Admin();
            string k = Tag();
            // This empties the whole menu table, so the menu sent to WeChat holds exactly the rows
            // made below. The Count == 2 check depends on that.
            Site.Scalar("Delete From [vallaTro_WeiXin_Menu]");
            Menu(s, "", 0, "view", "V" + k, "http://127.0.0.1/v");
            Menu(s, "", 0, "click", "C" + k);
            int c = Id("vallaTro_WeiXin_Menu", "C" + k);
            Menu(s, "&parentid=" + c, c, "click", "C1" + k);
            Menu(s, "&parentid=" + c, c, "click", "C2" + k);

            Assert.Contains("当前微信菜单信息已经上传至微信服务器", s.Get(MenuPage + "?act=sendmenu"));
            // Top-level buttons keep the table order. The view button carries its URL, and the
            // click parent carries its children as sub_button.
            var buttons = State().Element("menu").Element("button").Elements().ToList();
            Assert.Equal(2, buttons.Count);
            Assert.Equal("http://127.0.0.1/v", (string)buttons[0].Element("url"));
            Assert.Equal(new[] { "C1" + k, "C2" + k }, buttons[1].Element("sub_button").Elements().Select(e => (string)e.Element("name")));

            Assert.Contains("取消微信菜单成功", s.Get(MenuPage + "?act=delmenu"));
            // After delmenu the JSON menu is null, which the mapping shows as type="null".
            Assert.Equal("null", (string)State().Element("menu").Attribute("type"));
        }

        [Fact]
        public void PushMessageListEditUploadPreviewSendDelete()
        {
            var s = Site.Admin();
            // The temp folder is created if needed and then listed. That way the finally block
            // deletes only files this test's upload adds.
            string k = Tag(), pic = "/upload/wx_" + k + ".jpg", temp = Path.Combine(Site.Web, "upload/temp");
            Directory.CreateDirectory(temp);
            // The copied picture makes both c1's index picture and the image in its body point to
            // a real file. File.Copy throws if the target exists, which the tag prevents.
            File.Copy(Path.Combine(Site.Web, "api/weixin/resource/wx_thumb.jpg"), Site.Web + pic);
            var before = Directory.GetFiles(temp);
            const string Content = "Insert Into [vallaTro_Content] ([Title],[Author],[Description],[Indexpic],[Display],[Modifytime],[Contents]) Values ";
            // c1 has an index picture and an inline image. c2 has neither, so the upload must
            // supply a thumbnail for an article without one.
            int c1 = Site.Insert(Content + "('推送一" + k + "','作者','摘要','" + pic + "',1,'2026/01/01 08:00:00','<p>正文<img src=\"" + pic + "\" /></p>')");
            int c2 = Site.Insert(Content + "('推送二" + k + "','作者','摘要','',1,'2026/01/01 08:00:00','<p>正文二</p>')");
            int id = Site.Insert("Insert Into [vallaTro_WeiXin_PushMsg] ([PushMsgIDList],[PushMsgState],[PushMsgUser],[PushMsgTime],[PushMediaID],[PushMsgID]) Values ('" + c1 + "',0,'','2026/01/01 08:00:00','','')");
            try
            {
                // The list row shows the ID, an article count of 1 and the not-yet-sent state 0.
                Assert.Contains("<td>" + id + "</td><td>1</td><td>尚未发送</td>", Search(s, PushPage, "ID", id.ToString()));
                Submit(s, PushPage + "?act=guide&id=" + id, new Dictionary<string, string> { { "txtPushMsgIDList", c1 + "," + c2 } });
                Assert.Equal(c1 + "," + c2, Site.Scalar("Select [PushMsgIDList] From [vallaTro_WeiXin_PushMsg] Where [ID]=" + id));

                Assert.Contains("图文信息素材上传成功！", s.Get(PushPage + "?act=pushmediaup&id=" + id));
                string media = (string)Site.Scalar("Select [PushMediaID] From [vallaTro_WeiXin_PushMsg] Where [ID]=" + id);
                var state = State();
                // The news entry is keyed by the PushMediaID stored in the row. It holds the
                // articles in the order of PushMsgIDList.
                var articles = Key(state.Element("news"), media).Element("articles").Elements().ToList();
                Assert.Equal(new[] { "推送一" + k, "推送二" + k }, articles.Select(e => (string)e.Element("title")));
                // Every article, including c2, has a thumb_media_id that names an uploaded media
                // entry.
                Assert.All(articles, e => Assert.NotNull(Key(state.Element("media"), (string)e.Element("thumb_media_id"))));
                // The inline image in c1's body is replaced by an address on the WeChat image
                // host.
                Assert.Contains("http://mmbiz.qpic.cn/", (string)articles[0].Element("content"));

                Assert.Contains("消息预览推送成功！", s.Get(PushPage + "?act=pushpreview&id=" + id));
                Assert.Contains("群发消息推送成功！", s.Get(PushPage + "?act=pushnews&id=" + id));
                var r = Site.Query("Select * From [vallaTro_WeiXin_PushMsg] Where [ID]=" + id).Rows[0];
                var sent = State().Element("sends").Elements().Last();
                // Sending sets state 1, records "admin" as the sender and stores the msg_id of the
                // latest send in the JSON state.
                Assert.Equal(new object[] { 1, "admin", (string)sent.Element("msg_id") }, new[] { r["PushMsgState"], r["PushMsgUser"], r["PushMsgID"] });
                Assert.InRange((DateTime)r["PushMsgTime"], DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(1));

                s.Get(PushPage + "?act=delete&id=" + id, PushPage);
                // Deleting the row also removes its news entry at WeChat.
                Assert.Null(Key(State().Element("news"), media));
                Assert.Equal(0, Convert.ToInt32(Site.Scalar("Select Count(*) From [vallaTro_WeiXin_PushMsg] Where [ID]=" + id)));

                int empty = Site.Insert("Insert Into [vallaTro_WeiXin_PushMsg] ([PushMsgIDList],[PushMsgState],[PushMsgTime],[PushMediaID]) Values ('',0,'2026/01/01 08:00:00','')");
                // With an empty article list the upload is refused and PushMediaID stays empty.
                Assert.Contains("尚未添加任何新闻信息！", s.Get(PushPage + "?act=pushmediaup&id=" + empty));
                Assert.Equal("", Site.Scalar("Select [PushMediaID] From [vallaTro_WeiXin_PushMsg] Where [ID]=" + empty));
            }
            finally
            {
                File.Delete(Site.Web + pic);
                Directory.GetFiles(temp).Except(before).ToList().ForEach(File.Delete);
            }
        }

        [Fact]
        public void FollowerListDetailAndUnbind()
        {
            var s = Site.Admin();
            string k = Tag();
            int id = Site.Insert("Insert Into [vallaTro_WeiXin_User] ([UserGuid],[Subscribe],[Openid],[NickName],[Sex],[City],[Country],[Province],[Subscribe_Time],[GroupID]) Values ('5f3c2a9e-8d41-4b6a-9c07-2e1d6b8a4f13',1,'o" + k + "','粉丝" + k + "',2,'杭州','中国','浙江','2026/01/01 08:00:00',0)");
            // The list shows the nickname, the bound site user, Sex 2 as its label, "country /
            // province / city" and the subscribed state.
            Assert.Contains("<td>粉丝" + k + "</td><td>admin</td><td>女</td><td>中国 / 浙江 / 杭州</td><td>已关注</td>", Search(s, UserPage, "Openid", "o" + k));
            string detail = s.Get(UserPage + "?act=guide&id=" + id);
            Assert.Contains("o" + k, detail);
            Assert.Contains("<td>性别</td><td>女</td>", detail);
            // Unbinding keeps the follower row and resets UserGuid to Guid.Empty.
            s.Get(UserPage + "?act=deletebinding&id=" + id, UserPage);
            Assert.Equal(Guid.Empty, Site.Scalar("Select [UserGuid] From [vallaTro_WeiXin_User] Where [ID]=" + id));
        }
    }
}
