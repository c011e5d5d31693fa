/*
 * Exercises two remote interfaces over raw HTTP. One is the MetaWeblog/Blogger XML-RPC endpoint
 * under plugs/wordtocms. The other is the iFairy SOAP service, whose results are strings with
 * fields split by "|&&|". The XML-RPC helpers build methodCall bodies from typed values and read
 * answers back with XPath. The SOAP helper posts an envelope that always ends with the admin name,
 * password and safety key. The tests create their own tagged channels and content rows, and delete
 * the files they cause the site to write.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace vallaTro.Tests
{
    /// <summary>Word publishing over XML-RPC, the iFairy SOAP service and its fast login.</summary>
    public class WordAndIFairyTests
    {
        /// <summary>
        /// Base64 image bytes, sent as a media object and later compared with what the site serves.
        /// </summary>
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        #region XML-RPC client
        /// <summary>
        /// SecurityElement.Escape turns XML special characters into entities, so "&lt;p&gt;" is
        /// sent as "&amp;lt;p&amp;gt;". HTML bodies therefore arrive as text.
        /// </summary>
        static string S(string v) { return "<string>" + SecurityElement.Escape(v) + "</string>"; }
        static string M(string name, string value) { return "<member><name>" + name + "</name><value>" + value + "</value></member>"; }

        static string Rpc(string method, params string[] values)
        {
            // Each value is already typed XML such as <string> or <struct>. It is wrapped in its
            // own <param><value>.
            string body = "<?xml version=\"1.0\"?><methodCall><methodName>" + method + "</methodName><params>"
                + string.Concat(values.Select(v => "<param><value>" + v + "</value></param>")) + "</params></methodCall>";
            return new Site().Send("POST", "/plugs/wordtocms/metaweblog.ashx", Encoding.UTF8.GetBytes(body), "text/xml", null);
        }

        // Every call but getPost/editPost opens with the site key; all take the admin's name and password next.
        static string Call(string method, string first, params string[] rest)
        {
            // The credentials follow the first value, and the extra values come after them in
            // order.
            return Rpc(method, new[] { S(first), S("admin"), S("admin888") }.Concat(rest).ToArray());
        }

        static string Post(string title, string text, string category)
        {
            // categories is an array with one string, which the endpoint reads as a channel name
            // or path.
            return "<struct>" + M("title", S(title)) + M("description", S(text))
                + M("categories", "<array><data><value>" + S(category) + "</value></data></array>") + "</struct>";
        }

        static XmlNode Node(string xml, string xpath)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectSingleNode(xpath);
        }

        /// <summary>
        /// Finds the first member with that name anywhere in the answer. InnerText throws if there
        /// is none.
        /// </summary>
        static string Member(string xml, string name) { return Node(xml, "//member[name='" + name + "']/value").InnerText; }

        static string Fault(string xml) { return Node(xml, "/methodResponse/fault//member[name='faultString']/value").InnerText; }

        static int Channel(string name, int father, int display)
        {
            // Channels are found by name afterwards, so callers pass tagged, unique names. Cid is
            // then set to the new ID.
            Site.Scalar("Insert Into [vallaTro_Channel] ([FatherID],[Name],[Mold],[OutSideLink],[Display],[OrderNum]) Values (" + father + ",'" + name + "',1,0," + display + ",0)");
            Site.Scalar("Update [vallaTro_Channel] Set [Cid]=[ID] Where [Name]='" + name + "'");
            return Convert.ToInt32(Site.Scalar("Select [ID] From [vallaTro_Channel] Where [Name]='" + name + "'"));
        }
        #endregion

        #region SOAP client
        static string Soap(string op, string args = "", string key = "vallaTroKey", string pass = "admin888")
        {
            // The operation element uses the tempuri namespace. Credentials and the safety key are
            // appended after the operation's own arguments.
            string body = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + op + " xmlns=\"http://tempuri.org/\">" + args
                + "<byUserName>admin</byUserName><byUserPass>" + pass + "</byUserPass><bySafetyKey>" + key + "</bySafetyKey></" + op + "></s:Body></s:Envelope>";
            var req = (HttpWebRequest)WebRequest.Create(Site.Url + "/api/ifairy/ifairy_svc.svc");
            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            req.Headers["SOAPAction"] = "\"http://tempuri.org/iFairyInterface/" + op + "\"";
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            using (var s = req.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
            using (var res = req.GetResponse())
            using (var r = new StreamReader(res.GetResponseStream()))
                return Node(r.ReadToEnd(), "//*[local-name()='" + op + "Result']").InnerText;
        }

        /// <summary>
        /// StringSplitOptions.None keeps empty fields, so positions stay stable.
        /// </summary>
        static string[] Parts(string result) { return result.Split(new[] { "|&&|" }, StringSplitOptions.None); }
        #endregion

        [Fact]
        public void WordListsChannelsThenPostsEditsAndListsAnArticle()
        {
            // The first value here is "any", yet the blog still answers. The site key is not
            // checked for this call.
            string blogs = Call("blogger.getUsersBlogs", "any");
            Assert.Equal("vallaTro", Member(blogs, "blogid"));
            Assert.Equal("vallaTro", Member(blogs, "blogName"));
            Assert.Equal(Site.Url, Member(blogs, "url"));

            string g = Guid.NewGuid().ToString("N").Substring(0, 8), a = "WA" + g, b = "WB" + g;
            int aId = Channel(a, 0, 1), bId = Channel(b, aId, 1);
            Channel("WH" + g, aId, 0);
            string cats = Call("metaWeblog.getCategories", "vallaTro");
            // The description gives the full path with " -> " between levels. The hidden WH
            // channel is left out of the list.
            Assert.Equal(a + " -> " + b, Node(cats, "//struct[member[name='title']/value='" + b + "']/member[name='description']/value").InnerText);
            Assert.Equal(a, Node(cats, "//struct[member[name='categoryid']/value='" + aId + "']/member[name='title']/value").InnerText);
            Assert.DoesNotContain("WH" + g, cats);

            string text = "<p>hi <img src=\"" + Site.Url + "/upload/x.jpg\"></p>";
            // "A->B", written without spaces, resolves to channel B. The boolean 1 publishes the
            // post, so Display becomes 1.
            string id = Node(Call("metaWeblog.newPost", "vallaTro", Post("Word " + g, text, a + "->" + b), "<boolean>1</boolean>"), "//param/value").InnerText;
            var row = Site.Query("Select * From [vallaTro_Content] Where [ID]=" + int.Parse(id)).Rows[0];
            Assert.Equal(bId, Convert.ToInt32(row["Cid"]));
            Assert.Equal("/upload/x.jpg", row["Indexpic"].ToString());
            // The site URL prefix is stripped from the stored body, and the first image becomes
            // Indexpic.
            Assert.Equal("<p>hi <img src=\"/upload/x.jpg\"></p>", row["Contents"].ToString());
            Assert.Equal(1, Convert.ToInt32(row["Display"]));

            string post = Call("metaWeblog.getPost", id);
            // getPost puts the prefix back and reports the category path with spaces.
            Assert.Equal(text, Member(post, "description"));
            Assert.Equal(a + " -> " + b, Member(post, "categories"));

            Assert.Equal("1", Node(Call("metaWeblog.editPost", id, Post("Edited " + g, text, b), "<boolean>1</boolean>"), "//param/value").InnerText);
            Assert.Equal("Edited " + g, Site.Scalar("Select [Title] From [vallaTro_Content] Where [ID]=" + int.Parse(id)));
            // Recent posts list each title prefixed by its channel name in brackets.
            Assert.Contains("[" + b + "] Edited " + g, Call("metaWeblog.getRecentPosts", "vallaTro", "<int>10</int>"));

            int cId = Channel("WC" + g, 0, 1);
            // The channel's Cid is moved away from its ID, so the next check shows that posts
            // store the channel's Cid rather than its ID.
            Site.Scalar("Update [vallaTro_Channel] Set [Cid] = " + (cId + 100000) + " Where [ID] = " + cId);
            id = Node(Call("metaWeblog.newPost", "vallaTro", Post("Word " + g, text, "WC" + g), "<boolean>1</boolean>"), "//param/value").InnerText;
            Assert.Equal(cId + 100000, Convert.ToInt32(Site.Scalar("Select [Cid] From [vallaTro_Content] Where [ID]=" + int.Parse(id))));
        }

        [Fact]
        public void WordMediaObjectIsSavedUnderUploadAndServed()
        {
            string media = "<struct>" + M("name", S("pic.png")) + M("type", S("image/png")) + M("bits", "<base64>" + Png + "</base64>") + "</struct>";
            string url = Member(Call("metaWeblog.newMediaObject", "vallaTro", media), "url");
            Assert.StartsWith(Site.Url + "/upload/", url);
            var site = new Site();
            site.Get(url);
            Assert.Equal(Convert.FromBase64String(Png), site.Bytes);
            // The URL path under the site maps to the file on disk, which is deleted afterwards.
            File.Delete(Path.Combine(Site.Web, url.Substring(Site.Url.Length + 1)));
        }

        [Fact]
        public void WordFaultsOnBadCredentialsKeyIdTypeAndClosedPlugin()
        {
            Assert.Equal("UserName/PassWord Error!", Fault(Rpc("blogger.getUsersBlogs", S("vallaTro"), S("admin"), S("wrong"))));
            Assert.Equal("SiteName Error!", Fault(Call("metaWeblog.newPost", "other", Post("t", "x", "y"), "<boolean>1</boolean>")));
            // "1,2" is not a single post ID, so getPost refuses it.
            Assert.Equal("NewsID Error!", Fault(Call("metaWeblog.getPost", "1,2")));
            // A file with an .aspx name is refused even with a harmless type and content.
            string exe = "<struct>" + M("name", S("run.aspx")) + M("type", S("text/plain")) + M("bits", "<base64>" + Png + "</base64>") + "</struct>";
            Assert.StartsWith("Upload file extensions", Fault(Call("metaWeblog.newMediaObject", "vallaTro", exe)));
            // With the plugin's state set to 0, every call faults.
            using (Site.Config("plugs/wordtocms/setting.xml", "//key[@name='state']/@value", "0"))
                Assert.Equal("wordtocms is close!", Fault(Call("metaWeblog.getCategories", "vallaTro")));
        }

        [Fact]
        public void IFairyTestAndAnalysisAnswerForTheAdminAndKey()
        {
            Assert.Equal("100", Soap("Interface_Test"));
            // The expected answer is "100" and then four counts joined by "|&|": hidden content,
            // hidden guestbook entries, hidden comments and all followers. The counts are read
            // from the database just before the call.
            string expected = "100|&&|" + string.Join("|&|", new[] {
                "[vallaTro_Content] Where [Display] = 0", "[vallaTro_Plugs_Guestbook] Where [Display] = 0",
                "[vallaTro_Plugs_Comment] Where [Display] = 0", "[vallaTro_WeiXin_User]" }.Select(t => Site.Scalar("Select Count([ID]) From " + t).ToString()));
            Assert.Equal(expected, Soap("Interface_Analysis"));
        }

        [Fact]
        public void IFairyRefusesOtherKeyWrongPasswordAndClosedApi()
        {
            // -2 means a wrong safety key, -3 a wrong password and -1 an API closed by SvcApiOpen.
            Assert.Equal("-2", Soap("Interface_Test", key: "otherKey"));
            Assert.Equal("-3", Soap("Interface_Test", pass: "wrong"));
            using (Site.Config("config/sys.config", "//SvcApiOpen", "false"))
                Assert.Equal("-1", Soap("Interface_Test"));
        }

        [Fact]
        public void IFairyFileCheckBackupAndBackupDelete()
        {
            string webConfig = Path.Combine(Site.Web, "web.config");
            string sha1;
            using (var h = SHA1.Create()) sha1 = string.Concat(h.ComputeHash(File.ReadAllBytes(webConfig)).Select(x => x.ToString("x2")));
            string files = Soap("Interface_FileCheck");
            Assert.StartsWith("100|&&|{", files);
            // The listing must contain the web.config entry at folder "/" with the SHA-1 hex just
            // computed from disk.
            Assert.Matches("\"folder\": \"/\",\"name\": \"web.config\",[^}]*\"hash\": \"" + sha1 + "\"", files);

            string[] backup = Parts(Soap("Interface_Backup", "<byTaskID>7</byTaskID>"));
            // The task ID is echoed back. The third field is the zip path under a folder carrying
            // the safety key.
            Assert.Equal(new[] { "100", "7" }, backup.Take(2));
            Assert.StartsWith("/backup_vallaTroKey/", backup[2]);
            string zip = Path.Combine(Site.Web, backup[2].TrimStart('/'));
            using (var zf = new ZipFile(zip))
            {
                var entry = zf.GetEntry("web.config");
                // The entry is encrypted with the admin password, and decrypting it gives back
                // web.config byte for byte.
                Assert.True(entry.IsCrypted);
                zf.Password = "admin888";
                using (var s = zf.GetInputStream(entry))
                using (var ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    Assert.Equal(File.ReadAllBytes(webConfig), ms.ToArray());
                }
            }

            Assert.StartsWith("-2|&&|", Soap("Interface_Backup_Del", "<byFilePath>/web.config</byFilePath>"));
            // Deletion is refused for paths outside the backup folder, including one that climbs
            // out of it with "..". web.config stays in place.
            Assert.StartsWith("-2|&&|", Soap("Interface_Backup_Del", "<byFilePath>/backup_vallaTroKey/../web.config</byFilePath>"));
            Assert.True(File.Exists(webConfig));
            Assert.StartsWith("100|&&|", Soap("Interface_Backup_Del", "<byFilePath>" + backup[2] + "</byFilePath>"));
            Assert.False(File.Exists(zip));
            // Directory.Delete throws unless the folder is empty, so this also checks the backup
            // left nothing else there.
            Directory.Delete(Path.GetDirectoryName(zip));
            // After cleanup, the file listing has as many entries as before the backup.
            Assert.Equal(Regex.Matches(files, "\"name\": ").Count, Regex.Matches(Soap("Interface_FileCheck"), "\"name\": ").Count);
        }

        [Fact]
        public void IFairyFastLoginCodeSignsTheAdminInOnce()
        {
            // The admin must start with an empty SecurityCode.
            Assert.Equal("", Site.Scalar("Select [SecurityCode] From [vallaTro_User] Where [UserName]='admin'"));
            string[] answer = Parts(Soap("Interface_Tool_FastLogin"));
            Assert.Equal("100", answer[0]);
            string url = "/admin/login.aspx?act=fastlogin&username=admin&code=" + answer[1];
            var site = new Site();
            site.Get(url);
            // The code signs the client in and redirects to the admin home page, which then opens
            // without a redirect.
            Assert.Equal("/admin/index.aspx", site.Location);
            site.Get("/admin/index.aspx");
            Assert.Equal(HttpStatusCode.OK, site.Status);
            Assert.Null(site.Location);

            var again = new Site();
            // A fresh client with the same code is refused, so a code works only once, and the
            // admin pages still send it to login.
            Assert.Contains("快速登录校验失败", again.Get(url));
            again.Get("/admin/index.aspx");
            Assert.StartsWith("/admin/login.aspx", again.Location);
        }
    }
}
