/*
 * Holds one comment row as serializable get/set properties with no checks. The comment plugin page
 * fills every property before passing the object to BLL_vallaTro_Plugs_Comment.Add, and reads a
 * row back by ID to report vote totals, so every rule about these values lives in that page.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Comment on an article.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_Plugs_Comment
    {
        private int _id;
        /// <summary>
        /// The comment page stores 0 here unless the posted ID equals the ID of the user named in
        /// the admin session.
        /// </summary>
        private Nullable<int> _userid;
        private Nullable<int> _cid;
        /// <summary>
        /// Cid, Sid and Tid come from posted numbers and default to 0. The counter filters on one
        /// of them, and a Tid above 0 must name content that allows comments.
        /// </summary>
        private Nullable<int> _sid;
        private Nullable<int> _tid;
        /// <summary>
        /// Unless the plugin's countmode setting is "1", the counter includes only rows whose
        /// CommentID is 0.
        /// </summary>
        private Nullable<int> _commentid;
        private string _commentnickname;
        private string _commentcontents;
        private string _commentip;
        private Nullable<System.DateTime> _commenttime;
        /// <summary>
        /// Both counters start at 0 when a comment is submitted, and each vote raises one of them
        /// by one.
        /// </summary>
        private Nullable<int> _commentsupport;
        private Nullable<int> _commentoppose;
        /// <summary>
        /// Submit stores 0 when the plugin's auditdisplay setting is "1", otherwise 1.
        /// </summary>
        private Nullable<int> _display;
        private Nullable<int> _ordernum;

        public Model_vallaTro_Plugs_Comment() { }

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        public Nullable<int> UserID
        {
            set { _userid = value; }
            get { return _userid; }
        }

        public Nullable<int> Cid
        {
            set { _cid = value; }
            get { return _cid; }
        }

        public Nullable<int> Sid
        {
            set { _sid = value; }
            get { return _sid; }
        }

        public Nullable<int> Tid
        {
            set { _tid = value; }
            get { return _tid; }
        }

        public Nullable<int> CommentID
        {
            set { _commentid = value; }
            get { return _commentid; }
        }

        public string CommentNickname
        {
            set { _commentnickname = value; }
            get { return _commentnickname; }
        }

        public string CommentContents
        {
            set { _commentcontents = value; }
            get { return _commentcontents; }
        }

        public string CommentIP
        {
            set { _commentip = value; }
            get { return _commentip; }
        }

        public Nullable<System.DateTime> CommentTime
        {
            set { _commenttime = value; }
            get { return _commenttime; }
        }

        public Nullable<int> CommentSupport
        {
            set { _commentsupport = value; }
            get { return _commentsupport; }
        }

        public Nullable<int> CommentOppose
        {
            set { _commentoppose = value; }
            get { return _commentoppose; }
        }

        public Nullable<int> Display
        {
            set { _display = value; }
            get { return _display; }
        }

        public Nullable<int> OrderNum
        {
            set { _ordernum = value; }
            get { return _ordernum; }
        }
    }
}
