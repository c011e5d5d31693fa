/*
 * Acts as a browser-like client of the running site and as the way into its database and config
 * files. Each instance has its own CookieContainer, so one instance is one browser session. Get,
 * Post, PostBack and SignIn all go through Send, which overwrites Status, Location, ContentType
 * and Bytes, so those fields describe only the latest request. The static helpers open a new
 * connection per call to the database file under App_Data and run raw SQL. Config edits a site
 * file in place and returns a disposable that writes the original text back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace vallaTro.Tests
{
    /// <summary>
    /// A browser-like client of the started site (cookies kept, redirects not followed), with access to its database
    /// and config files.
    /// </summary>
    public partial class Site
    {
        /// <summary>
        /// The port comes from the PORT environment variable, or 18080 when it is unset.
        /// </summary>
        public static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "18080");
        /// <summary>
        /// The site root is reached by going two folders up from the test binaries; files, configs
        /// and the database path all build on it.
        /// </summary>
        public static readonly string Web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../vallaTro.Web/src"));
        public CookieContainer Cookies = new CookieContainer();
        public HttpStatusCode Status;
        public string Location, ContentType;
        public byte[] Bytes;

        /// <summary>
        /// A null referer sends no Referer header.
        /// </summary>
        public string Get(string path, string referer = null) { return Send("GET", path, null, null, referer); }

        public string Post(string path, IDictionary<string, string> form, string referer = "/")
        {
            // Only values are URL-encoded and keys are sent as given, so keys must be plain field
            // names; a null value posts as empty.
            string body = string.Join("&", form.Select(kv => kv.Key + "=" + HttpUtility.UrlEncode(kv.Value ?? "")));
            return Send("POST", path, Encoding.UTF8.GetBytes(body), "application/x-www-form-urlencoded", referer);
        }

        /// <summary>Posts a Web Forms page back: its hidden fields and the given fields.</summary>
        public string PostBack(string path, string html, IDictionary<string, string> fields)
        {
            var form = new Dictionary<string, string>();
            // Captures hidden inputs whose name comes before value, such as the page's state
            // fields, with values HTML-decoded.
            foreach (Match m in Regex.Matches(html, "<input[^>]*type=\"hidden\"[^>]*name=\"([^\"]+)\"[^>]*value=\"([^\"]*)\"", RegexOptions.IgnoreCase))
                form[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            // The given fields replace hidden ones of the same name, and the post goes to the page
            // itself with that page as referer.
            foreach (var kv in fields) form[kv.Key] = kv.Value;
            return Post(path, form, path);
        }

        public string Send(string method, string path, byte[] body, string contentType, string referer)
        {
            // Absolute addresses, such as a Location header, are used as given; paths get Url in
            // front.
            var req = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : Url + path);
            req.Method = method;
            // Redirects stay unfollowed so callers can read the 3xx status and its Location.
            req.AllowAutoRedirect = false;
            // The shared container sends cookies set by earlier answers, such as the sign-in, with
            // later requests.
            req.CookieContainer = Cookies;
            req.Timeout = 120000;
            if (referer != null) req.Referer = referer.StartsWith("/") ? Url + referer : referer;
            if (body != null)
            {
                req.ContentType = contentType;
                using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            HttpWebResponse res;
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
            using (res)
            using (var ms = new MemoryStream())
            {
                res.GetResponseStream().CopyTo(ms);
                Bytes = ms.ToArray();
                Status = res.StatusCode;
                Location = res.Headers["Location"];
                ContentType = res.ContentType;
            }
            // The body is kept as bytes in Bytes and returned decoded as UTF-8.
            return Encoding.UTF8.GetString(Bytes);
        }

        /// <summary>Posts the login form; gives the page that answers.</summary>
        public string SignIn(string name, string pass)
        {
            // The login page is loaded first so the post carries its hidden fields.
            return PostBack("/admin/login.aspx", Get("/admin/login.aspx"), new Dictionary<string, string> { { "txtUserName", name }, { "txtUserPass", pass }, { "Button_Login", "登录" } });
        }

        /// <summary>Signs the seed admin in.</summary>
        public static Site Admin()
        {
            var site = new Site();
            site.SignIn("admin", "admin888");
            return site;
        }

        public static DbConnection Open()
        {
            // Every call opens a new connection to the database file under App_Data; the caller
            // must dispose it.
            var conn = SqlServerStandIn.SqlServerStandInFactory.Instance.CreateConnection();
            conn.ConnectionString = "Data Source=" + Path.Combine(Web, "App_Data/vallaTro.db") + ";BinaryGUID=False";
            conn.Open();
            return conn;
        }

        public static DataTable Query(string sql)
        {
            using (var conn = Open())
            {
                var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                var dt = new DataTable();
                // DataTable.Load reads every row before the connection is closed, so the table
                // stays usable after return.
                using (var r = cmd.ExecuteReader()) dt.Load(r);
                return dt;
            }
        }

        public static object Scalar(string sql)
        {
            using (var conn = Open())
            {
                var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                // Gives the first column of the first row, or null when there is none; inserts run
                // through here as well.
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>Runs an insert and gives the new row's ID.</summary>
        public static int Insert(string sql) { return Convert.ToInt32(Scalar(sql + "; Select @@IDENTITY")); }

        /// <summary>Sets XML values in a site file (xpath -> inner text or attribute value); Dispose puts the file back.</summary>
        public static IDisposable Config(string file, params string[] xpathValues)
        {
            // The original text is kept so Dispose can write it back exactly, whatever the edits
            // did.
            string full = Path.Combine(Web, file);
            string old = File.ReadAllText(full);
            var doc = new XmlDocument();
            doc.Load(full);
            for (int i = 0; i < xpathValues.Length; i += 2)
            {
                var node = doc.SelectSingleNode(xpathValues[i]);
                // An attribute node takes the value, any other node its inner text; an XPath that
                // matches nothing gives null and throws here, before the file is saved, so the
                // file stays as it was.
                if (node is XmlAttribute) node.Value = xpathValues[i + 1]; else node.InnerText = xpathValues[i + 1];
            }
            // The file is rewritten even when no pairs are given.
            doc.Save(full);
            return new Restore(() => File.WriteAllText(full, old));
        }

        /// <summary>
        /// Dispose runs the stored action each time it is called, so disposing twice writes the old
        /// text twice.
        /// </summary>
        class Restore : IDisposable
        {
            readonly Action act;
            public Restore(Action a) { act = a; }
            public void Dispose() { act(); }
        }
    }
}
