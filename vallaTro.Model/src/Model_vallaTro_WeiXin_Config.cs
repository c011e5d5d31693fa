/*
 * Holds a set of WeChat-related settings as serializable get/set properties: two switches, two
 * numeric limits, several reply-text strings, a preview user name, and the app ID, secret, token
 * and AES key strings. No accessor checks, trims or defaults a value, so whatever loads these
 * settings decides what an absent entry becomes.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// WeChat settings of config/weixin.config.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_WeiXin_Config
    {
        /// <summary>
        /// The bool fields read false until they are assigned.
        /// </summary>
        private bool _weixindebug;
        /// <summary>
        /// WeiXinExpireMinutes and WeiXinRecordCount are plain ints, so an unset one reads 0. No
        /// range is enforced, and zero or negative values pass through unchanged.
        /// </summary>
        private int _weixinexpireminutes;
        private int _weixinrecordcount;
        /// <summary>
        /// The reply-text strings that follow start as null when never assigned, so callers see
        /// null as distinct from an empty text.
        /// </summary>
        private string _usermaininfo;
        private string _usersevent;
        private string _userscancelevent;
        private string _usersqcodefocuson;
        private string _usersqcodefocusoff;
        private string _userstextback;
        private bool _weixincoverpic;
        private string _weixinpreviewusername;
        /// <summary>
        /// The app ID, secret, token and AES key are stored and returned exactly as given, with no
        /// encoding or decoding here.
        /// </summary>
        private string _weixinappid;
        private string _weixinappsecret;
        private string _weixintoken;
        private string _weixinencodingaeskey;

        public Model_vallaTro_WeiXin_Config() { }

        public bool WeiXinDebug
        {
            set { _weixindebug = value; }
            get { return _weixindebug; }
        }

        public int WeiXinExpireMinutes
        {
            set { _weixinexpireminutes = value; }
            get { return _weixinexpireminutes; }
        }

        public int WeiXinRecordCount
        {
            set { _weixinrecordcount = value; }
            get { return _weixinrecordcount; }
        }

        public string UserMainInfo
        {
            set { _usermaininfo = value; }
            get { return _usermaininfo; }
        }

        public string UsersEvent
        {
            set { _usersevent = value; }
            get { return _usersevent; }
        }

        public string UsersCancelEvent
        {
            set { _userscancelevent = value; }
            get { return _userscancelevent; }
        }

        public string UsersQCodeFocusOn
        {
            set { _usersqcodefocuson = value; }
            get { return _usersqcodefocuson; }
        }

        public string UsersQCodeFocusOff
        {
            set { _usersqcodefocusoff = value; }
            get { return _usersqcodefocusoff; }
        }

        public string UsersTextBack
        {
            set { _userstextback = value; }
            get { return _userstextback; }
        }

        public bool WeiXinCoverPic
        {
            set { _weixincoverpic = value; }
            get { return _weixincoverpic; }
        }

        public string WeiXinPreviewUserName
        {
            set { _weixinpreviewusername = value; }
            get { return _weixinpreviewusername; }
        }

        public string WeiXinAppID
        {
            set { _weixinappid = value; }
            get { return _weixinappid; }
        }

        public string WeiXinAppSecret
        {
            set { _weixinappsecret = value; }
            get { return _weixinappsecret; }
        }

        public string WeiXinToken
        {
            set { _weixintoken = value; }
            get { return _weixintoken; }
        }

        public string WeiXinEncodingAESKey
        {
            set { _weixinencodingaeskey = value; }
            get { return _weixinencodingaeskey; }
        }
    }
}
