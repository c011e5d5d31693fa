/*
 * Drives the public pages, namely the topic page, comments, votes and the web collect endpoint, as
 * anonymous or signed-in Site clients. Test data is put straight into the database with
 * Site.Insert through Topic, Article and Comment, which return the new IDs so tests can chain
 * them, e.g. an article ID into its comments or a comment ID as a reply target. Every name carries
 * g, so one test's rows never match another's. Plug-in and system settings are changed only inside
 * Site.Config blocks, so each file is restored when its block ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace vallaTro.Tests
{
    /// <summary>The topic page, comments, votes, web collect.</summary>
    public class PublicPlugsTests
    {
        const string CommentPage = "/plugs/comment/index.aspx", ComSet = "plugs/comment/setting.xml", DiggSet = "plugs/digg/setting.xml", WebCollectPage = "/plugs/webcollect/index.aspx";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own 12-character tag.
        /// </summary>
        readonly string g = Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>
        /// The title stored is "T" plus name, which the page title shows; values are joined into
        /// the SQL as they are, so names must hold no apostrophe.
        /// </summary>
        static int Topic(string name, string template = "/template/default/special.html", int display = 1, string url = "")
        {
            return Site.Insert("Insert Into [vallaTro_Special] ([SpecialName],[SpecialTitle],[SpecialKeyword],[SpecialDescription],[SpecialTemplate],[SpecialUrl],[Display],[OrderNum]) Values ('"
                + name + "','T" + name + "','','','" + template + "','" + url + "'," + display + ",0)");
        }

        /// <summary>
        /// Sid 0 is used for articles outside any topic; comments and votes are allowed unless
        /// isComment or isDigg is 0.
        /// </summary>
        static int Article(int sid, string title, int display = 1, int isComment = 1, int isDigg = 1)
        {
            return Site.Insert("Insert Into [vallaTro_Content] ([Sid],[Title],[Display],[IsComment],[IsDigg]) Values (" + sid + ",'" + title + "'," + display + "," + isComment + "," + isDigg + ")");
        }

        /// <summary>
        /// replyTo goes into CommentID, so a non-zero value makes the comment a reply to that
        /// comment; the time is the database's own GetDate and both counts start at 0.
        /// </summary>
        static int Comment(int tid, string text, int display = 1, int replyTo = 0)
        {
            return Site.Insert("Insert Into [vallaTro_Plugs_Comment] ([Tid],[CommentID],[CommentNickname],[CommentContents],[CommentTime],[CommentSupport],[CommentOppose],[Display]) Values ("
                + tid + "," + replyTo + ",'n','" + text + "',GetDate(),0,0," + display + ")");
        }

        static Dictionary<string, string> Form(params string[] kv)
        {
            var d = new Dictionary<string, string>();
            // kv is read in key/value pairs; a repeated key keeps its last value.
            for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
            return d;
        }

        [Fact]
        public void TopicPageShowsShownArticlesPagedWithTagsAndRewrittenLinks()
        {
            int sid = Topic("S" + g);
            // The third article has Display 0 and must stay off the page.
            Article(sid, "A1" + g); Article(sid, "A2" + g); Article(sid, "H" + g, 0);
            var site = new Site();
            string html = site.Get("/special.aspx?ID=" + sid);
            Assert.Contains("<title>TS" + g + " - vallaTro</title>", html);
            Assert.Contains("A1" + g, html);
            Assert.Contains("A2" + g, html);
            Assert.DoesNotContain("H" + g, html);

            string tpl = "/template/t" + g + ".html";
            // The template shows a custom tag, an if on the topic's Display and a list of one
            // article per page ordered by ID; with two shown articles, A1 is on page 1 and A2 on
            // page 2.
            File.WriteAllText(Site.Web + tpl, "{mytag:tag" + g + "}{if:{field:Display}==1}open{else}shut{/if}{list:content where=\"Sid={field:ID} And Display=1\" order=\"ID\" size=\"1\" paged=\"1\"}[{item:Title}]{/list}{page}");
            Site.Scalar("Insert Into [vallaTro_Custom_Tags] ([Name],[Contents]) Values ('tag" + g + "','My" + g + "')");
            Site.Scalar("Update [vallaTro_Special] Set [SpecialTemplate] = '" + tpl + "' Where [ID] = " + sid);
            try
            {
                // With URL rewriting on, the link to page 2 is rendered as special_{sid}_2.html,
                // and that address must serve page 2 only.
                using (Site.Config("config/sys.config", "//UrlRewriter", "1"))
                {
                    html = site.Get("/special.aspx?ID=" + sid);
                    Assert.Contains("My" + g + "open[A1" + g + "]", html);
                    Assert.Contains("/special_" + sid + "_2.html", html);
                    html = site.Get("/special_" + sid + "_2.html");
                    Assert.Contains("[A2" + g + "]", html);
                    Assert.DoesNotContain("A1" + g, html);
                }
            }
            finally { File.Delete(Site.Web + tpl); }
        }

        [Fact]
        public void TopicPageRefusesBadMissingClosedAndRedirectsSpecialUrl()
        {
            var site = new Site();
            Assert.Contains("栏目ID错误!", site.Get("/special.aspx?ID=x"));
            Assert.Contains("不存在该栏目!", site.Get("/special.aspx?ID=99999999"));
            Assert.Contains("该栏目已被关闭!", site.Get("/special.aspx?ID=" + Topic("C" + g, display: 0)));
            // A topic with a SpecialUrl answers 301 with that URL as Location, which the client
            // does not follow.
            site.Get("/special.aspx?ID=" + Topic("U" + g, url: "http://example.com/u" + g));
            Assert.Equal(HttpStatusCode.MovedPermanently, site.Status);
            Assert.Equal("http://example.com/u" + g, site.Location);
        }

        [Fact]
        public void TopicPageServedFromCacheUntilCacheDropped()
        {
            // While page caching is on, the title change is not seen; once the using block
            // restores web.config, the fresh page shows the new title.
            int sid = Topic("K" + g), aid = Article(sid, "K1" + g);
            var site = new Site();
            // web.config changes restart the application; Mono loses a request sent while it unloads, so wait for it.
            using (Site.Config("web.config", "//appSettings/add[@key='WebPageCache']/@value", "true"))
            {
                Assert.Contains("K1" + g, AfterRestart(site, "/special.aspx?ID=" + sid));
                Site.Scalar("Update [vallaTro_Content] Set [Title] = 'K2" + g + "' Where [ID] = " + aid);
                Assert.Contains("K1" + g, site.Get("/special.aspx?ID=" + sid));
            }
            Assert.Contains("K2" + g, AfterRestart(site, "/special.aspx?ID=" + sid));
        }

        static string AfterRestart(Site site, string path)
        {
            string html = null;
            // Waits 3 s before each try and tries at most three times until a response comes back
            // 200; the last body is returned even if it still isn't OK, so the caller's check
            // reports the failure.
            for (int i = 0; i < 3 && (html == null || site.Status != System.Net.HttpStatusCode.OK); i++)
            {
                Thread.Sleep(3000);
                html = site.Get(path);
            }
            return html;
        }

        [Fact]
        public void CommentListShowsOnlyTheArticlesShownComments()
        {
            int tid = Article(0, "CL" + g);
            // One shown comment, one hidden, and one on article 0, so only the first may be
            // listed.
            Comment(tid, "shown" + g); Comment(tid, "hidden" + g, 0); Comment(0, "other" + g);
            string html = new Site().Get(CommentPage + "?tid=" + tid);
            Assert.Contains("shown" + g, html);
            Assert.DoesNotContain("hidden" + g, html);
            Assert.DoesNotContain("other" + g, html);
            // The page puts the article's ID in the sTid field of its comment form.
            Assert.Contains("name=\"sTid\" value=\"" + tid + "\"", html);
        }

        [Fact]
        public void CommentCountByArticleCountsRepliesOnlyInCountMode1()
        {
            int tid = Article(0, "CC" + g);
            // A comment and a reply to it; the count is 1 by default and 2 with countmode 1, so
            // replies are counted only in that mode.
            Comment(tid, "r", 1, Comment(tid, "c"));
            var form = Form("Mode", "t", "Tid", tid.ToString());
            Assert.Equal("document.write(1)", new Site().Post(CommentPage + "?Act=commentcount", form));
            using (Site.Config(ComSet, "//key[@name='countmode']/@value", "1"))
                Assert.Equal("document.write(2)", new Site().Post(CommentPage + "?Act=commentcount", form));
        }

        [Fact]
        public void CommentPostStoresShownCommentWithIp()
        {
            int tid = Article(0, "CP" + g);
            // The admin's ID is posted as sUserID by an anonymous client to show the form value is
            // not taken as the author.
            string admin = Site.Scalar("Select [ID] From [vallaTro_User] Where [UserName] = 'admin'").ToString();
            var site = new Site();
            // The comment page is loaded first and its URL sent as the referer of the post.
            site.Get(CommentPage + "?tid=" + tid);
            // The anonymous post is stored shown, with the local client's IP and UserID 0; posted
            // by the signed-in admin, the UserID stored is the admin's.
            Assert.Equal("E100", site.Post(CommentPage + "?Act=commentsubmit", Form("sTid", tid.ToString(), "sUserID", admin, "sCommentNickname", "nick", "sCommentContents", "hello" + g), CommentPage + "?tid=" + tid));
            var row = Site.Query("Select * From [vallaTro_Plugs_Comment] Where [Tid] = " + tid).Rows[0];
            Assert.Equal("hello" + g, row["CommentContents"]);
            Assert.Equal("127.0.0.1", row["CommentIP"]);
            Assert.Equal(1, row["Display"]);
            Assert.Equal(0, row["UserID"]);
            Assert.Equal("E100", Site.Admin().Post(CommentPage + "?Act=commentsubmit", Form("sTid", tid.ToString(), "sUserID", admin, "sCommentContents", "mine" + g), CommentPage + "?tid=" + tid));
            Assert.Equal(admin, Site.Scalar("Select [UserID] From [vallaTro_Plugs_Comment] Where [CommentContents] = 'mine" + g + "'").ToString());
        }

        [Fact]
        public void CommentPostErrorsAuditAndInterval()
        {
            // closed is a shown article with IsComment 0.
            int tid = Article(0, "CE" + g), closed = Article(0, "CX" + g, 1, 0);
            var site = new Site();
            Func<object, string, string, string> post = (t, text, code) => site.Post(CommentPage + "?Act=commentsubmit", Form("sTid", t.ToString(), "sCommentContents", text, "sCommentSecuritycode", code));
            Assert.Equal("E001", post(tid, "", ""));
            Assert.Equal("E004", post(99999999, "x", ""));
            Assert.Equal("E005", post(closed, "x", ""));
            using (Site.Config(ComSet, "//key[@name='securitycode']/@value", "1"))
            {
                // The code image is fetched before posting, as a page would; an empty code gives
                // E002 and a wrong one E003.
                site.Get("/inc/verificationcode.aspx");
                Assert.Equal("E002", post(tid, "x", ""));
                Assert.Equal("E003", post(tid, "x", "zzzz"));
            }
            // A null referer sends no Referer header and is refused; the lambda's posts get Post's
            // default referer.
            Assert.Contains("请勿外部提交!", site.Post(CommentPage + "?Act=commentsubmit", Form("sTid", tid.ToString(), "sCommentContents", "x"), null));
            // With audit on, the comment is stored hidden and answered E101; the post right after
            // is refused with E000, the same code a repeat vote gets inside the interval.
            using (Site.Config(ComSet, "//key[@name='auditdisplay']/@value", "1"))
                Assert.Equal("E101", post(tid, "audit" + g, ""));
            // Every earlier post for tid was refused, so the audited comment is the only row
            // Scalar can read.
            Assert.Equal(0, Site.Scalar("Select [Display] From [vallaTro_Plugs_Comment] Where [Tid] = " + tid));
            Assert.Equal("E000", post(tid, "again", ""));
        }

        [Fact]
        public void CommentSupportAndOpposeCountOncePerInterval()
        {
            // Support (mode 1) and oppose (mode 0) each answer "1"; the same client's second
            // support is refused with E000, while a new client's oppose counts, leaving both
            // columns at 1.
            int cid = Comment(Article(0, "CD" + g), "d");
            var site = new Site();
            string url = CommentPage + "?Act=commentdigg&sDiggCommentid=" + cid + "&sDiggMode=";
            Assert.Equal("1", site.Get(url + "1"));
            Assert.Equal("E000", site.Get(url + "1"));
            Assert.Equal("1", new Site().Get(url + "0"));
            var row = Site.Query("Select [CommentSupport], [CommentOppose] From [vallaTro_Plugs_Comment] Where [ID] = " + cid).Rows[0];
            Assert.Equal(1, row[0]);
            Assert.Equal(1, row[1]);
        }

        [Fact]
        public void VoteRecordsPointsAndRefusesOverMaxUnknownClosedAndRepeat()
        {
            // closed is a shown, commentable article with IsDigg 0.
            int aid = Article(0, "V" + g), closed = Article(0, "VX" + g, 1, 1, 0);
            var site = new Site();
            Func<object, int, string> vote = (t, p) => site.Get("/plugs/digg/index.aspx?Act=contentdigg&sTitleId=" + t + "&sDiggPoint=" + p);
            // Six points is over the allowed maximum (E001), the ID is unknown (E002), voting is
            // off (E003).
            Assert.Equal("E001", vote(aid, 6));
            Assert.Equal("E002", vote(99999999, 1));
            Assert.Equal("E003", vote(closed, 1));
            // An interval of 0 lets the vote through; afterwards the restored interval refuses the
            // next vote with E000.
            using (Site.Config(DiggSet, "//key[@name='timeinterval']/@value", "0"))
                Assert.Equal("3", vote(aid, 3));
            var row = Site.Query("Select [DiggIP], [DiggPoint] From [vallaTro_Plugs_Digg] Where [Tid] = " + aid).Rows[0];
            Assert.Equal("127.0.0.1", row[0]);
            Assert.Equal(3, row[1]);
            // DiggNumber rises from 0 by the 3 points voted.
            Assert.Equal(3, Site.Scalar("Select [DiggNumber] From [vallaTro_Content] Where [ID] = " + aid));
            Assert.Equal("E000", vote(aid, 1));
        }

        [Fact]
        public void WebCollectStoresArticleSavesDataImageAndChecksTitle()
        {
            string png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";
            var site = new Site();
            // The admin's name and password travel in the form itself; the image sent as a data
            // URI must be saved under /upload as a .png with the same bytes and an Upload row
            // pointing at the article.
            Assert.Equal("[ok]", site.Post(WebCollectPage, Form("Title", "W" + g, "UserName", "admin", "UserPass", "admin888", "Contents", "<p><img src=\"data:image/png;base64," + png + "\" /></p>")));
            var row = Site.Query("Select [ID], [Contents] From [vallaTro_Content] Where [Title] = 'W" + g + "'").Rows[0];
            string path = Regex.Match((string)row[1], "src=\"(/upload/[^\"]+\\.png)\"").Groups[1].Value;
            Assert.Equal(Convert.FromBase64String(png), File.ReadAllBytes(Site.Web + path));
            // The file is removed before the remaining checks so a failing check below still
            // leaves no file behind.
            File.Delete(Site.Web + path);
            Assert.Equal(row[0], Site.Scalar("Select [Aid] From [vallaTro_Upload] Where [Dir] = '" + path + "'"));
            // checktitle answers "1" for a title that exists and "0" for one that doesn't.
            Assert.Equal("1", site.Post(WebCollectPage, Form("Act", "checktitle", "Title", "W" + g)));
            Assert.Equal("0", site.Post(WebCollectPage, Form("Act", "checktitle", "Title", "N" + g)));
        }

        [Fact]
        public void WebCollectRefusesWrongPasswordAndEmptyTitle()
        {
            var site = new Site();
            // Both failures come back as the message wrapped in [err]…[/err] rather than [ok].
            Assert.Equal("[err]授权验证失败(用户名或密码错误)![/err]", site.Post(WebCollectPage, Form("Title", "W" + g, "UserName", "admin", "UserPass", "bad", "Contents", "x")));
            Assert.Equal("[err]文章标题不可为空![/err]", site.Post(WebCollectPage, Form("Title", "", "UserName", "admin", "UserPass", "admin888", "Contents", "x")));
        }
    }
}
