/*
 * Holds one vote record as serializable get/set properties: the target Tid, the voter's IP and
 * cookie/session key, a point value and a time. Tid, DiggPoint and DiggTime are nullable and stay
 * null until set.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Digg (vote) on an article.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_Plugs_Digg
    {
        private int _id;
        private Nullable<int> _tid;
        /// <summary>
        /// DiggIP and CookieSessionKey are plain strings that start as null, and nothing here
        /// limits their length or format.
        /// </summary>
        private string _diggip;
        private Nullable<int> _diggpoint;
        private Nullable<System.DateTime> _diggtime;
        private string _cookiesessionkey;

        public Model_vallaTro_Plugs_Digg() { }

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        public Nullable<int> Tid
        {
            set { _tid = value; }
            get { return _tid; }
        }

        public string DiggIP
        {
            set { _diggip = value; }
            get { return _diggip; }
        }

        public Nullable<int> DiggPoint
        {
            set { _diggpoint = value; }
            get { return _diggpoint; }
        }

        public Nullable<System.DateTime> DiggTime
        {
            set { _diggtime = value; }
            get { return _diggtime; }
        }

        public string CookieSessionKey
        {
            set { _cookiesessionkey = value; }
            get { return _cookiesessionkey; }
        }
    }
}
