/*
 * Reads and writes cookies for the current request. Values are URL-encoded on save and decoded on
 * read, so a value round-trips.
 */
using System;
using System.Web;

namespace vallaTro.Command
{
    /// <summary>
    /// Cookie操作
    /// </summary>
    public static class Command_Cookie
    {
        public static string GetCookie(string byKey)
        {
            HttpCookie vCookie = HttpContext.Current.Request.Cookies[byKey];
            // Returns null, not an empty string, when the cookie is absent.
            return vCookie == null ? null : HttpUtility.UrlDecode(vCookie.Value);
        }

        public static void SaveCookie(string byKey, string byValue, int byMinutes)
        {
            HttpCookie vCookie = new HttpCookie(byKey, HttpUtility.UrlEncode(byValue));
            // The expiry is based on the server's local time. A negative byMinutes sets a past
            // date, which makes the browser drop the cookie.
            vCookie.Expires = DateTime.Now.AddMinutes(byMinutes);
            HttpContext.Current.Response.Cookies.Set(vCookie);
        }
    }
}
