/*
 * Holds configuration values as plain get/set properties, each backed by one private field. There
 * is no validation and no default beyond the CLR zero values: false, 0 and null. Because the class
 * is [Serializable], binary serialization works on the private fields, so renaming a field changes
 * the serialized shape.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Site and SEO settings read from the config files.
    /// </summary>
    [Serializable]
    public class Model_Config
    {
        private bool _timingswitchenabled;
        private int _timingswitchrange;
        /// <summary>
        /// Start and end are held as strings, not times, so callers must parse them.
        /// </summary>
        private string _timingswitchstart;
        private string _timingswitchend;
        private string _timingswitchmessage;
        private int _iplocktype;
        private int _iplockrange;
        /// <summary>
        /// IPLockList is one string, so any splitting into entries is left to callers.
        /// </summary>
        private string _iplocklist;
        /// <summary>
        /// StopSQL and StopSQLWhiteUrl are single strings, and any splitting is likewise left to
        /// callers.
        /// </summary>
        private string _stopsql;
        private string _stopsqlwhiteurl;
        private string _cachekey;
        private string _webname;
        /// <summary>
        /// PageListNum and UpFileMaxSize are strings, so any numeric use needs parsing in the
        /// caller, along with handling of empty or non-numeric text.
        /// </summary>
        private string _pagelistnum;
        private string _upfiletype;
        private string _upfilemaxsize;
        /// <summary>
        /// SvcApiOpen is a string rather than a bool, so callers decide which text counts as on.
        /// </summary>
        private string _svcapiopen;
        private string _svcapikey;
        private string _urlrewriter;
        /// <summary>
        /// The SEO strings and AutoDescription are passed through unchanged, and null means the
        /// value was never set.
        /// </summary>
        private string _seotitle;
        private string _indexkeywords;
        private string _indexdescription;
        private string _autodescription;

        public Model_Config() { }

        /// <summary>
        /// Each accessor below only stores and returns its own field; setting one has no effect on
        /// any other.
        /// </summary>
        public bool TimingSwitchEnabled
        {
            set { _timingswitchenabled = value; }
            get { return _timingswitchenabled; }
        }

        public int TimingSwitchRange
        {
            set { _timingswitchrange = value; }
            get { return _timingswitchrange; }
        }

        public string TimingSwitchStart
        {
            set { _timingswitchstart = value; }
            get { return _timingswitchstart; }
        }

        public string TimingSwitchEnd
        {
            set { _timingswitchend = value; }
            get { return _timingswitchend; }
        }

        public string TimingSwitchMessage
        {
            set { _timingswitchmessage = value; }
            get { return _timingswitchmessage; }
        }

        public int IPLockType
        {
            set { _iplocktype = value; }
            get { return _iplocktype; }
        }

        public int IPLockRange
        {
            set { _iplockrange = value; }
            get { return _iplockrange; }
        }

        public string IPLockList
        {
            set { _iplocklist = value; }
            get { return _iplocklist; }
        }

        public string StopSQL
        {
            set { _stopsql = value; }
            get { return _stopsql; }
        }

        public string StopSQLWhiteUrl
        {
            set { _stopsqlwhiteurl = value; }
            get { return _stopsqlwhiteurl; }
        }

        public string CacheKey
        {
            set { _cachekey = value; }
            get { return _cachekey; }
        }

        public string WebName
        {
            set { _webname = value; }
            get { return _webname; }
        }

        public string PageListNum
        {
            set { _pagelistnum = value; }
            get { return _pagelistnum; }
        }

        public string UpFileType
        {
            set { _upfiletype = value; }
            get { return _upfiletype; }
        }

        public string UpFileMaxSize
        {
            set { _upfilemaxsize = value; }
            get { return _upfilemaxsize; }
        }

        public string SvcApiOpen
        {
            set { _svcapiopen = value; }
            get { return _svcapiopen; }
        }

        public string SvcApiKey
        {
            set { _svcapikey = value; }
            get { return _svcapikey; }
        }

        public string UrlRewriter
        {
            set { _urlrewriter = value; }
            get { return _urlrewriter; }
        }

        public string SeoTitle
        {
            set { _seotitle = value; }
            get { return _seotitle; }
        }

        public string IndexKeywords
        {
            set { _indexkeywords = value; }
            get { return _indexkeywords; }
        }

        public string IndexDescription
        {
            set { _indexdescription = value; }
            get { return _indexdescription; }
        }

        public string AutoDescription
        {
            set { _autodescription = value; }
            get { return _autodescription; }
        }
    }
}
