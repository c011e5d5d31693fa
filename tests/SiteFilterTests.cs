/*
 * Drives the site-wide request filter through Site, a test client whose Get and Post record the
 * redirect target in Location, or null when there is none. Each filter test overrides values in
 * config/sys.config through Site.Config for the span of a using block. It then checks which
 * error.aspx act the filter sends the request to, and which paths are let through. The last two
 * tests check the text error.aspx shows for each act and the size of the captcha image.
 */
using System;
using Xunit;

namespace vallaTro.Tests
{
    /// <summary>The request filter, the error page, the captcha.</summary>
    public class SiteFilterTests
    {
        const string Sys = "config/sys.config";

        [Fact]
        public void TimingSwitchOutsideWindowRedirectsExceptAdminWithRange2()
        {
            // Start and end are both 00:00, which leaves no open window, so every request falls
            // outside it. With range 2 the front page is redirected to act=3, while /admin paths
            // pass in any letter case.
            using (Site.Config(Sys, "//TimingSwitchEnabled", "true", "//TimingSwitchStart", "00:00", "//TimingSwitchEnd", "00:00", "//TimingSwitchRange", "2"))
            {
                var site = new Site();
                site.Get("/special.aspx?ID=1");
                Assert.Equal("/error.aspx?act=3", site.Location);
                site.Get("/admin/login.aspx");
                Assert.Null(site.Location);
                site.Get("/ADMIN/login.aspx");
                Assert.Null(site.Location);
                // The page the filter redirects to must itself stay reachable and show the
                // opening-time message.
                Assert.Contains("网站开放时间", site.Get("/error.aspx?act=3"));
            }
        }

        [Fact]
        public void IPListTypesBlockAndAllow()
        {
            // One client is reused across four config scopes, so each request is judged only by
            // the settings of its own scope.
            var site = new Site();
            using (Site.Config(Sys, "//IPLockType", "1", "//IPLockList", "10.0.0.9\n127.0.0.1"))
            {
                site.Get("/special.aspx?ID=1");
                Assert.Equal("/error.aspx?act=2", site.Location);
            }
            using (Site.Config(Sys, "//IPLockType", "2", "//IPLockList", "127.0.0.1"))
            {
                site.Get("/special.aspx?ID=x");
                Assert.Null(site.Location);
            }
            using (Site.Config(Sys, "//IPLockType", "2", "//IPLockList", "10.0.0.9"))
            {
                site.Get("/special.aspx?ID=x");
                Assert.Equal("/error.aspx?act=2", site.Location);
            }
            // With range 2, a listed address under type 1 still reaches front pages, but every
            // /admin path, in any case, goes to act=2.
            using (Site.Config(Sys, "//IPLockType", "1", "//IPLockList", "127.0.0.1", "//IPLockRange", "2"))
            {
                site.Get("/special.aspx?ID=x");
                Assert.Null(site.Location);
                site.Get("/admin/login.aspx");
                Assert.Equal("/error.aspx?act=2", site.Location);
                site.Get("/Admin/login.aspx");
                Assert.Equal("/error.aspx?act=2", site.Location);
            }
        }

        [Fact]
        public void StopSqlRedirectsInjectionButNotWhitelistOrCleanRequests()
        {
            // The white list is separated by ';'. Requests to these paths are never checked for
            // SQL text.
            using (Site.Config(Sys, "//StopSQL", "true", "//StopSQLWhiteUrl", "/special.aspx;/plugs/webcollect/index.aspx"))
            {
                var site = new Site();
                // error.aspx is exempt from the check, even with injection text in its query.
                site.Get("/error.aspx?id=1%20union%20select%20name%20from%20x");
                Assert.Null(site.Location);
                site.Get("/inc/verificationcode.aspx?id=1%20union%20select%20name%20from%20x");
                Assert.Equal("/error.aspx?act=1", site.Location);
                // A POST body field is checked as well as the query string.
                site.Post("/inc/verificationcode.aspx", new System.Collections.Generic.Dictionary<string, string> { { "q", "1' or 1=1" } });
                Assert.Equal("/error.aspx?act=1", site.Location);
                // A whitelisted path passes the same query that sends /index.aspx, which is not
                // listed, to act=1.
                site.Get("/special.aspx?ID=1%20union%20select%20name%20from%20x");
                Assert.Null(site.Location);
                site.Get("/index.aspx?id=1%20union%20select%20name%20from%20x");
                Assert.Equal("/error.aspx?act=1", site.Location);
                site.Get("/inc/verificationcode.aspx?id=12");
                Assert.Null(site.Location);
            }
        }

        [Fact]
        public void ErrorPageShowsMessagePerAct()
        {
            var site = new Site();
            Assert.Contains("您提交的信息含有非法代码！", site.Get("/error.aspx?act=1"));
            Assert.Contains("您的IP在不允许访问的范围内！", site.Get("/error.aspx?act=2"));
            Assert.Contains("客户端IP：127.0.0.1", site.Get("/error.aspx"));
        }

        [Fact]
        public void CaptchaIsA72By24Gif()
        {
            var site = new Site();
            site.Get("/inc/verificationcode.aspx");
            Assert.Equal("image/gif", site.ContentType);
            // A GIF starts with the "GIF" signature. It stores the logical screen width at bytes
            // 6–7 and the height at 8–9, little-endian, so ToUInt16 at offsets 6 and 8 gives 72
            // and 24.
            Assert.Equal("GIF", System.Text.Encoding.ASCII.GetString(site.Bytes, 0, 3));
            Assert.Equal(72, BitConverter.ToUInt16(site.Bytes, 6));
            Assert.Equal(24, BitConverter.ToUInt16(site.Bytes, 8));
        }
    }
}
