/*
 * Carries one record's fields in a serializable object with direct get/set properties and no
 * logic. No field has an initializer, so each string and nullable field starts null and ID starts
 * 0.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Serializable writes these private fields, so their names and types form the serialized
    /// format.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_WeiXin_PushMsg
    {
        private int _id;
        private string _pushmsgidlist;
        /// <summary>
        /// PushMsgState and PushMsgTime are nullable, so callers must check HasValue before reading
        /// Value, or an InvalidOperationException is thrown.
        /// </summary>
        private Nullable<int> _pushmsgstate;
        private string _pushmsguser;
        private Nullable<System.DateTime> _pushmsgtime;
        private string _pushmediaid;
        private string _pushmsgid;

        public Model_vallaTro_WeiXin_PushMsg() { }

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        public string PushMsgIDList
        {
            set { _pushmsgidlist = value; }
            get { return _pushmsgidlist; }
        }

        public Nullable<int> PushMsgState
        {
            set { _pushmsgstate = value; }
            get { return _pushmsgstate; }
        }

        public string PushMsgUser
        {
            set { _pushmsguser = value; }
            get { return _pushmsguser; }
        }

        public Nullable<System.DateTime> PushMsgTime
        {
            set { _pushmsgtime = value; }
            get { return _pushmsgtime; }
        }

        public string PushMediaID
        {
            set { _pushmediaid = value; }
            get { return _pushmediaid; }
        }

        public string PushMsgID
        {
            set { _pushmsgid = value; }
            get { return _pushmsgid; }
        }
    }
}
