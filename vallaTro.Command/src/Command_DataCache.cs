/*
 * Gets and stores objects in the HttpRuntime.Cache, which is shared by the whole application.
 */
using System;
using System.Web;

namespace vallaTro.Command
{
    /// <summary>
    /// 数据缓存(HttpRuntime.Cache)
    /// </summary>
    public static class Command_DataCache
    {
        public static object GetCache(string byKey)
        {
            return HttpRuntime.Cache[byKey];
        }

        public static void SetCache(string byKey, object byValue, DateTime byAbsoluteExpiration, TimeSpan bySlidingExpiration)
        {
            // Insert replaces any entry under the same key. ASP.NET rejects setting both kinds of
            // expiration, so callers pass Cache.NoAbsoluteExpiration or Cache.NoSlidingExpiration
            // for one of them.
            HttpRuntime.Cache.Insert(byKey, byValue, null, byAbsoluteExpiration, bySlidingExpiration);
        }
    }
}
