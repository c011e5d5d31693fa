/*
 * Carries one content record as get/set properties over private fields, with no logic of its own.
 * ID is a plain int, while every other numeric or date field is Nullable, so an unset value stays
 * null instead of reading as 0 or DateTime.MinValue. Because the class is [Serializable], binary
 * serialization stores its private fields.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Article of the content table.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_Content
    {
        /// <summary>
        /// ID has no Nullable wrapper, so a new instance reads ID 0 until it is set.
        /// </summary>
        private int _id;
        /// <summary>
        /// Cid and Sid are nullable, so a record can exist without either being set.
        /// </summary>
        private Nullable<int> _cid;
        private Nullable<int> _sid;
        private string _title;
        private string _subtitle;
        private string _title_color;
        private string _title_style;
        private string _author;
        private string _source;
        private string _jumpurl;
        private string _keywords;
        private string _description;
        private string _indexpic;
        /// <summary>
        /// Views, DiggNumber and the flag-like fields below are Nullable&lt;int&gt;. Arithmetic on
        /// a null one gives null and comparisons with it are false, so callers usually apply
        /// GetValueOrDefault first.
        /// </summary>
        private Nullable<int> _views;
        private Nullable<int> _diggnumber;
        private Nullable<int> _commend;
        private Nullable<int> _iscomment;
        private Nullable<int> _isdigg;
        private Nullable<int> _display;
        /// <summary>
        /// Createtime and Modifytime are independent nullables, and nothing here keeps Modifytime
        /// later than Createtime.
        /// </summary>
        private Nullable<System.DateTime> _createtime;
        private Nullable<System.DateTime> _modifytime;
        private Nullable<int> _ordernum;
        /// <summary>
        /// Contents and FieldsInfo are stored as text exactly as given, and no structure is
        /// enforced on FieldsInfo here.
        /// </summary>
        private string _contents;
        private string _fieldsinfo;

        public Model_vallaTro_Content() { }

        /// <summary>
        /// Each accessor only stores and returns its field, and none validates or triggers other
        /// changes. Setting Display or OrderNum, for example, affects nothing else in the object.
        /// </summary>
        public int ID
        {
            set { _id = value; }
            get { return _id; }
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

        public string Title
        {
            set { _title = value; }
            get { return _title; }
        }

        public string SubTitle
        {
            set { _subtitle = value; }
            get { return _subtitle; }
        }

        public string Title_Color
        {
            set { _title_color = value; }
            get { return _title_color; }
        }

        public string Title_Style
        {
            set { _title_style = value; }
            get { return _title_style; }
        }

        public string Author
        {
            set { _author = value; }
            get { return _author; }
        }

        public string Source
        {
            set { _source = value; }
            get { return _source; }
        }

        public string Jumpurl
        {
            set { _jumpurl = value; }
            get { return _jumpurl; }
        }

        public string Keywords
        {
            set { _keywords = value; }
            get { return _keywords; }
        }

        public string Description
        {
            set { _description = value; }
            get { return _description; }
        }

        public string Indexpic
        {
            set { _indexpic = value; }
            get { return _indexpic; }
        }

        public Nullable<int> Views
        {
            set { _views = value; }
            get { return _views; }
        }

        public Nullable<int> DiggNumber
        {
            set { _diggnumber = value; }
            get { return _diggnumber; }
        }

        public Nullable<int> Commend
        {
            set { _commend = value; }
            get { return _commend; }
        }

        /// <summary>
        /// IsComment, IsDigg and Display are ints rather than bools, so callers decide what each
        /// number means.
        /// </summary>
        public Nullable<int> IsComment
        {
            set { _iscomment = value; }
            get { return _iscomment; }
        }

        public Nullable<int> IsDigg
        {
            set { _isdigg = value; }
            get { return _isdigg; }
        }

        public Nullable<int> Display
        {
            set { _display = value; }
            get { return _display; }
        }

        public Nullable<System.DateTime> Createtime
        {
            set { _createtime = value; }
            get { return _createtime; }
        }

        public Nullable<System.DateTime> Modifytime
        {
            set { _modifytime = value; }
            get { return _modifytime; }
        }

        public Nullable<int> OrderNum
        {
            set { _ordernum = value; }
            get { return _ordernum; }
        }

        public string Contents
        {
            set { _contents = value; }
            get { return _contents; }
        }

        public string FieldsInfo
        {
            set { _fieldsinfo = value; }
            get { return _fieldsinfo; }
        }
    }
}
