/*
 * Stores, reads and removes string values in the current user's session state.
 */
using System;
using System.Web;

namespace vallaTro.Command
{
    /// <summary>
    /// Session操作
    /// </summary>
    public static class Command_Session
    {
        public static void Add(string byKey, string byValue)
        {
            HttpContext.Current.Session[byKey] = byValue;
        }

        public static string Get(string byKey)
        {
            // Get returns null when session state is unavailable or the stored value is not a
            // string. Add and Del have no such guard and need a live session.
            return HttpContext.Current.Session == null ? null : HttpContext.Current.Session[byKey] as string;
        }

        public static void Del(string byKey)
        {
            HttpContext.Current.Session.Remove(byKey);
        }
    }
}
