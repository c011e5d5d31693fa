/*
 * Drives the admin pages of the running site through Site clients and then checks the effect in
 * the returned HTML, the database rows or the files under Site.Web. Each test makes its names
 * unique from a fresh Guid, so repeated runs do not collide with rows or folders left by earlier
 * runs. Most tests sign in with Site.Admin and submit forms through PostBack, so the page's hidden
 * fields go along with the fields the test sets. Config files a test changes are wrapped in
 * Site.Config, whose using block writes the original text back. Form rebuilds the visible fields
 * of a settings page so a post keeps the values the test leaves alone, and Attr reads a plug-in
 * setting back from its XML file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Xunit;

namespace vallaTro.Tests
{
    /// <summary>Sign-in, dictionary, template editor, WeChat and plug-in settings, vote records.</summary>
    public class AdminPagesTests
    {
        /// <summary>The form's fields as a browser posts them (text boxes, text areas, selected options), changed by the given ones.</summary>
        static Dictionary<string, string> Form(string html, params string[] nameValues)
        {
            // Later matches overwrite earlier ones for the same name, and the given pairs are
            // applied last, so they always win over what was read from the page.
            var f = new Dictionary<string, string>();
            // Only text inputs whose type attribute comes first are matched, and name must follow
            // value; a missing value attribute leaves group 1 empty, so that field is posted as an
            // empty string.
            foreach (Match m in Regex.Matches(html, "<input type=\"text\"(?: value=\"([^\"]*)\")?[^>]* name=\"([^\"]+)\""))
                f[m.Groups[2].Value] = HttpUtility.HtmlDecode(m.Groups[1].Value);
            // Textarea content may hold no '<'; the optional line break right after the opening
            // tag is left out, so it is not posted back as part of the value.
            foreach (Match m in Regex.Matches(html, "<textarea[^>]* name=\"([^\"]+)\"[^>]*>\r?\n?([^<]*)</textarea>"))
                f[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            // The lazy body match stops each select at its own closing tag, so the options of one
            // select are never read into another.
            foreach (Match m in Regex.Matches(html, "<select name=\"([^\"]+)\"[^>]*>([\\s\\S]*?)</select>"))
            {
                var o = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                // With no option marked selected, the first value attribute in the select is
                // taken, as a browser posts the first option; a select without options gets an
                // empty string from the failed match.
                f[m.Groups[1].Value] = (o.Success ? o : Regex.Match(m.Groups[2].Value, "value=\"([^\"]*)\"")).Groups[1].Value;
            }
            // nameValues is read in name/value pairs, so its length must be even, or the last
            // name's missing value throws.
            for (int i = 0; i < nameValues.Length; i += 2) f[nameValues[i]] = nameValues[i + 1];
            return f;
        }

        /// <summary>
        /// Loads the file fresh on each call so it shows what the page has just written; the key is
        /// put straight into the XPath, and a missing key makes SelectSingleNode return null, so
        /// reading Value throws.
        /// </summary>
        static string Attr(string file, string key)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(Site.Web, file));
            return doc.SelectSingleNode("//key[@name='" + key + "']/@value").Value;
        }

        /// <summary>
        /// One anonymous client checks the redirect to login and the failed and successful sign-in;
        /// a second client signs in as a low-power user.
        /// </summary>
        [Fact]
        public void SignInRefusesWrongPasswordNoSessionAndMissingPower()
        {
            var site = new Site();
            // The redirect is seen rather than followed because Send turns off automatic
            // redirects.
            site.Get("/admin/weixin/weixin_settings.aspx");
            Assert.StartsWith("/admin/login.aspx?reurl=", site.Location);
            Assert.Contains("用户名或密码错误!", site.SignIn("admin", "wrong"));
            site.SignIn("admin", "admin888");
            Assert.Equal("/admin/index.aspx", site.Location);
            Assert.Contains("extend_dict.aspx", site.Get("/admin/index.aspx"));

            // A user with type 1 and power 'c' is inserted directly under a fresh name; the two
            // checks below show this power is refused on the dictionary page but accepted on the
            // comment plug-in's manage page.
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Site.Scalar("Insert Into vallaTro_User (UserGuid, UserName, UserPass, UserType, UserPower) Values ('" + Guid.NewGuid() + "', '" + name + "', 'e10adc3949ba59abbe56e057f20f883e', 1, 'c')");
            var user = new Site();
            user.SignIn(name, "123456");
            Assert.Contains("您没有此项操作的权限!", user.Get("/admin/extend/extend_dict.aspx"));
            Assert.Contains("txtTemplatepath", user.Get("/plugs/comment/manage.aspx"));
        }

        [Fact]
        public void DictionaryAddRefuseEditSearchDelete()
        {
            var site = Site.Admin();
            const string list = "/admin/extend/extend_dict.aspx", add = list + "?act=guide";
            // Only b contains key, and a starts with a different prefix, so the later search for
            // key must list b and leave out a.
            string a = "来源A" + Guid.NewGuid().ToString("N").Substring(0, 8), key = Guid.NewGuid().ToString("N").Substring(0, 8), b = "来源B" + key;
            // Each call loads the add form again so the post carries that page's current hidden
            // fields, then submits a shown type-1 entry with order 0 and the given name.
            Func<string, string> post = n => site.PostBack(add, site.Get(add), new Dictionary<string, string> { { "txtDictType", "1" }, { "txtDictName", n }, { "txtDisplay", "on" }, { "txtOrderNum", "0" }, { "Button_Submit", "保存" } });
            post(a);
            Assert.Equal(list, site.Location);
            post(b);
            // A second add of the same name and a blank name are both refused; the count of 1
            // proves neither refusal added a row.
            Assert.Contains("已经存在!", post(a));
            Assert.Contains("请输入字典名称!", post(" "));
            Assert.Equal(1L, Convert.ToInt64(Site.Scalar("Select Count(*) From vallaTro_Dict Where DictName = '" + a + "'")));

            string id = Site.Scalar("Select ID From vallaTro_Dict Where DictName = '" + a + "'").ToString(), edit = list + "?act=guide&id=" + id;
            // txtDisplay is left out, as an unchecked box is, so Display is saved as 0; this
            // redirect comes back as an absolute URL, while the one after adding was a relative
            // path.
            site.PostBack(edit, site.Get(edit, list), new Dictionary<string, string> { { "txtDictType", "2" }, { "txtDictName", a }, { "txtOrderNum", "7" }, { "Button_Submit", "保存" } });
            Assert.Equal(Site.Url + list, site.Location);
            var row = Site.Query("Select DictType, Display, OrderNum From vallaTro_Dict Where ID = " + id).Rows[0];
            // The three columns are joined to be compared at once: type 2, display 0, order 7.
            Assert.Equal("2 0 7", row[0] + " " + row[1] + " " + row[2]);

            // The search posts back and is redirected; the results are read from the page at
            // Location.
            site.PostBack(list, site.Get(list), new Dictionary<string, string> { { "sKeyType", "DictName" }, { "sKey", key }, { "Button_Search", "搜索" } });
            string found = site.Get(site.Location);
            Assert.Contains(b, found);
            Assert.DoesNotContain(a, found);

            // Deleting is a plain GET with the list as referer; the count of 0 shows the row is
            // gone.
            site.Get(list + "?act=delete&id=" + id, list);
            Assert.Equal(0L, Convert.ToInt64(Site.Scalar("Select Count(*) From vallaTro_Dict Where ID = " + id)));
        }

        [Fact]
        public void TemplateEditorFoldersFilesAndNamesOutsideTemplate()
        {
            var site = Site.Admin();
            const string page = "/admin/sys/sys_templateedit.aspx";
            // All folders the test makes are d or its renamed form d + "x", which is what the
            // finally block removes.
            string d = "t" + Guid.NewGuid().ToString("N").Substring(0, 8), root = Path.Combine(Site.Web, "template");
            Assert.Contains("default", site.Get(page));
            try
            {
                // Every action is a GET with the editor page as referer; the steps make folder d,
                // make a.html in it, rename the file to b.html and the folder to d + "x", so
                // b.html must end up in the renamed folder.
                site.Get(page + "?act=mkdir&baseurl=/template&mkdirname=" + d, page);
                site.Get(page + "?act=mkfile&baseurl=/template/" + d + "&mkfilename=a.html", page);
                Assert.True(File.Exists(Path.Combine(root, d, "a.html")));
                Assert.Contains("请输入文件扩展（后缀）名！", site.Get(page + "?act=mkfile&baseurl=/template/" + d + "&mkfilename=noext", page));
                site.Get(page + "?act=refile&baseurl=/template/" + d + "&oldfilename=a.html&refilename=b.html", page);
                site.Get(page + "?act=redir&baseurl=/template&olddirname=" + d + "&redirname=" + d + "x", page);
                Assert.True(File.Exists(Path.Combine(root, d + "x", "b.html")));

                string edit = page + "?act=edit&baseurl=/template/" + d + "x/b.html";
                // The saved text holds a {sys:...} tag, which must reach the file exactly as
                // posted, not expanded, and must come back HTML-encoded when the editor is opened
                // again.
                Assert.Contains("文件保存成功!", site.PostBack(edit, site.Get(edit, page), new Dictionary<string, string> { { "txtContents", "<p>模板{sys:WebName}</p>" }, { "Button_Submit", "保存" } }));
                Assert.Equal("<p>模板{sys:WebName}</p>", File.ReadAllText(Path.Combine(root, d + "x", "b.html")));
                Assert.Contains(HttpUtility.HtmlEncode("<p>模板{sys:WebName}</p>"), site.Get(edit, page));
                site.Get(page + "?act=delfile&baseurl=/template/" + d + "x&delfilename=b.html", page);
                Assert.False(File.Exists(Path.Combine(root, d + "x", "b.html")));

                // Names that climb out with ../ are refused for both a new file and a new folder,
                // and the last check shows nothing was made at the site root.
                Assert.Contains("FileName Error", site.Get(page + "?act=mkfile&baseurl=/template&mkfilename=../" + d + ".html", page));
                Assert.Contains("FileName Error", site.Get(page + "?act=mkdir&baseurl=/template/default&mkdirname=../../" + d, page));
                Assert.False(File.Exists(Path.Combine(Site.Web, d + ".html")) || Directory.Exists(Path.Combine(Site.Web, d)));
            }
            finally
            {
                // Both names are removed recursively whatever step failed, since a failure can
                // leave either the first or the renamed folder behind.
                foreach (var dir in new[] { d, d + "x" }) if (Directory.Exists(Path.Combine(root, dir))) Directory.Delete(Path.Combine(root, dir), true);
            }
        }

        [Fact]
        public void TemplateEditorLinksKeepQuotedNamesShowWriteTimeAndOfferNoSaveForUnreadFile()
        {
            var site = Site.Admin();
            const string page = "/admin/sys/sys_templateedit.aspx";
            // The folder name holds an apostrophe, a space and a '#', so its links must keep it
            // intact inside a JavaScript string and inside a URL.
            string d = "it's #" + Guid.NewGuid().ToString("N").Substring(0, 8), dir = Path.Combine(Site.Web, "template", d), file = Path.Combine(dir, "a.html");
            // link finds the anchor with the given text and gives its href HTML-decoded and then
            // URL-unescaped, so the checks compare plain script text.
            Func<string, string, string> link = (html, text) => Uri.UnescapeDataString(HttpUtility.HtmlDecode(Regex.Match(html, "<a[^>]* href=\"([^\"]*)\"[^>]*>" + text + "</a>").Groups[1].Value));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(file, "x");
                // The write and access times are set to different values so the listing can be
                // shown to use the write time.
                File.SetLastWriteTime(file, new DateTime(2019, 5, 6, 7, 8, 9));
                File.SetLastAccessTime(file, new DateTime(2020, 1, 1));
                // The name is HTML-encoded as the cell shows it and regex-escaped so its
                // characters match literally; the match runs to the end of that table row.
                string row = Regex.Match(site.Get(page), "<td>" + Regex.Escape(HttpUtility.HtmlEncode(d)) + "</td>.*?</tr>").Value;
                Assert.Equal("javascript:js_tlEdit('redir', '/template','" + d.Replace("'", "\\u0027") + "');", link(row, "更名"));
                // The link to open the folder is a relative query string, so it is appended to the
                // page path.
                string html = site.Get(page + HttpUtility.HtmlDecode(Regex.Match(row, "href=\"([^\"]*)\">进入").Groups[1].Value));
                Assert.Contains("<td>a.html</td><td>", html);
                Assert.Contains("<td>2019/5/6 7:08:09</td>", html);
                Assert.Equal("javascript:js_tlEdit('mkdir','/template/" + d.Replace("'", "\\u0027") + "','');", link(html, "新建文件夹"));

                // Asking to edit a file that does not exist shows a read failure and no save
                // button.
                html = site.Get(page + "?act=edit&baseurl=" + HttpUtility.UrlEncode("/template/" + d + "/none.html"));
                Assert.Contains("文件读取失败！", html);
                Assert.DoesNotContain("Button_Submit", html);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void WeiXinSettingsShowSaveAndRefuseNonNumericMinutes()
        {
            const string page = "/admin/weixin/weixin_settings.aspx";
            string text = "没有找到" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // With no pairs, Config only keeps the file's text, so whatever the page saves is
            // written back when the block ends.
            using (Site.Config("config/weixin.config"))
            {
                var site = Site.Admin();
                string html = site.Get(page);
                Assert.Contains("vallaTroToken", html);
                // Form carries every visible field of the page and changes only the ones given, so
                // the other settings and the token are posted unchanged.
                Assert.Contains("微信平台设置保存成功!", site.PostBack(page, html, Form(html, "txtWeiXinExpireMinutes", "15", "txtUsersTextBack", text, "txtWeiXinDebug", "true", "Submit_WeiXin_Setting", "保存设置")));
                var doc = new XmlDocument();
                doc.Load(Path.Combine(Site.Web, "config/weixin.config"));
                // The debug flag, posted as "true", is stored as "True", and the token is still
                // the one the page showed.
                Assert.Equal("15 " + text + " True vallaTroToken", doc.SelectSingleNode("//WeiXinExpireMinutes").InnerText + " " + doc.SelectSingleNode("//UsersTextBack").InnerText
                    + " " + doc.SelectSingleNode("//WeiXinDebug").InnerText + " " + doc.SelectSingleNode("//WeiXinToken").InnerText);
                html = site.Get(page);
                Assert.Contains(text, html);
                // A non-numeric timeout is refused, and the file still contains the saved value as
                // "[15]", so the refused post wrote nothing.
                Assert.Contains("信息交互超时只能为数字!", site.PostBack(page, html, Form(html, "txtWeiXinExpireMinutes", "1x", "Submit_WeiXin_Setting", "保存设置")));
                Assert.Contains("[15]", File.ReadAllText(Path.Combine(Site.Web, "config/weixin.config")));
            }
        }

        [Fact]
        public void PlugSettingsShowSaveAndRefuseNonNumericInterval()
        {
            var site = Site.Admin();
            // Each plug-in has a manage page and a setting.xml; Config restores each file at the
            // end of its own pass.
            foreach (var p in new[] { "comment", "digg", "webcollect", "wordtocms" })
            {
                string page = "/plugs/" + p + "/manage.aspx", file = "plugs/" + p + "/setting.xml";
                using (Site.Config(file))
                {
                    string html = site.Get(page);
                    // The state select starts with option 1 selected; posting 0 redirects to the
                    // page itself as an absolute URL, and Attr reads the stored state back as 0.
                    Assert.Contains("<option selected=\"selected\" value=\"1\">开启</option>", html);
                    site.PostBack(page, html, Form(html, "txtState", "0", "Button_Submit", "保存设置"));
                    Assert.Equal(Site.Url + page, site.Location);
                    Assert.Equal("0", Attr(file, "state"));
                    // Only comment and digg have a time interval field; a non-numeric interval is
                    // refused and never reaches the file.
                    if (p == "comment" || p == "digg")
                    {
                        html = site.Get(page);
                        Assert.Contains("时间间隔只能为数字!", site.PostBack(page, html, Form(html, "txtTimeinterval", "abc", "Button_Submit", "保存设置")));
                        Assert.NotEqual("abc", Attr(file, "timeinterval"));
                    }
                }
            }
        }

        [Fact]
        public void VoteRecordsDeleteTakesPointsBackAndExportRanking()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // A topic, an article in it with DiggNumber 10 and a 3-point vote for the article are
            // inserted directly, each ID read back with Max(ID).
            Site.Scalar("Insert Into vallaTro_Special (SpecialName, Display, OrderNum) Values ('专题" + tag + "', 1, 0)");
            string sid = Site.Scalar("Select Max(ID) From vallaTro_Special").ToString();
            Site.Scalar("Insert Into vallaTro_Content (Sid, Title, DiggNumber, Display) Values (" + sid + ", '文章" + tag + "', 10, 1)");
            string tid = Site.Scalar("Select Max(ID) From vallaTro_Content").ToString();
            string vote;
            // Every pass adds another 3-point vote for the same article, so several may exist, but
            // only the last one's ID is deleted below.
            do
            {
                Site.Scalar("Insert Into vallaTro_Plugs_Digg (Tid, DiggIP, DiggPoint, DiggTime) Values (" + tid + ", '10.9.9.9', 3, '2026/01/01 10:00:00')");
                vote = Site.Scalar("Select Max(ID) From vallaTro_Plugs_Digg").ToString();
            } while (vote == tid); // a vote ID apart from the article's

            var site = Site.Admin();
            const string page = "/plugs/digg/digg_manage.aspx";
            // Filtering the list by Tid shows the vote's IP.
            string html = site.Get(page + "?skeytype=Tid&skey=" + tid);
            Assert.Contains("10.9.9.9", html);
            // Deleting the vote takes its points off the article: 10 − 3 = 7; the second delete
            // finds no such vote and changes nothing more.
            site.Get(page + "?act=delete&id=" + vote, page);
            Assert.Contains("不存在", site.Get(page + "?act=delete&id=" + vote, page));
            Assert.Equal("7", Site.Scalar("Select DiggNumber From vallaTro_Content Where ID = " + tid).ToString());
            Assert.Equal(0L, Convert.ToInt64(Site.Scalar("Select Count(*) From vallaTro_Plugs_Digg Where ID = " + vote)));

            html = site.Get(page);
            // Exporting with topic 0 is refused; with the topic's ID the answer comes as an Excel
            // content type and lists the article with its 7 points.
            Assert.Contains("请选择相应的专题!", site.PostBack(page, html, new Dictionary<string, string> { { "exportSID", "0" }, { "Button_Export", "导出投票排名" } }));
            string xls = site.PostBack(page, html, new Dictionary<string, string> { { "exportSID", sid }, { "Button_Export", "导出投票排名" } });
            Assert.StartsWith("application/vnd.ms-excel", site.ContentType);
            Assert.Contains("文章" + tag, xls);
            Assert.Contains("<td>7</td>", xls);
        }
    }
}
