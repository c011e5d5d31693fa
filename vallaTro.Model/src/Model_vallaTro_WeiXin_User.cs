/*
 * Carries one record's profile fields in a serializable object whose properties read and write
 * private fields directly, with no validation or derived values. No field has an initializer, so
 * strings and nullable fields start null.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Serializable makes the runtime's field-based serializers write these private fields, so
    /// renaming or retyping one changes what existing serialized data maps to.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_WeiXin_User
    {
        private int _id;
        /// <summary>
        /// UserGuid is a non-nullable Guid, so unlike the nullable fields it always holds some
        /// value, and an unassigned one cannot be told apart by a null check.
        /// </summary>
        private System.Guid _userguid;
        /// <summary>
        /// Subscribe, Sex and GroupID are nullable integers whose range the class does not
        /// restrict, so any int or null passes through unchanged.
        /// </summary>
        private Nullable<int> _subscribe;
        private string _openid;
        private string _nickname;
        private Nullable<int> _sex;
        private string _city;
        private string _country;
        private string _province;
        private string _language;
        private string _headimgurl;
        /// <summary>
        /// Subscribe_Time is a nullable DateTime with no time-zone handling here, so its Kind is
        /// whatever the caller supplied.
        /// </summary>
        private Nullable<System.DateTime> _subscribe_time;
        private string _unionid;
        private string _remark;
        private Nullable<int> _groupid;

        public Model_vallaTro_WeiXin_User() { }

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        public System.Guid UserGuid
        {
            set { _userguid = value; }
            get { return _userguid; }
        }

        public Nullable<int> Subscribe
        {
            set { _subscribe = value; }
            get { return _subscribe; }
        }

        public string Openid
        {
            set { _openid = value; }
            get { return _openid; }
        }

        public string NickName
        {
            set { _nickname = value; }
            get { return _nickname; }
        }

        public Nullable<int> Sex
        {
            set { _sex = value; }
            get { return _sex; }
        }

        public string City
        {
            set { _city = value; }
            get { return _city; }
        }

        public string Country
        {
            set { _country = value; }
            get { return _country; }
        }

        public string Province
        {
            set { _province = value; }
            get { return _province; }
        }

        public string Language
        {
            set { _language = value; }
            get { return _language; }
        }

        public string HeadImgUrl
        {
            set { _headimgurl = value; }
            get { return _headimgurl; }
        }

        public Nullable<System.DateTime> Subscribe_Time
        {
            set { _subscribe_time = value; }
            get { return _subscribe_time; }
        }

        public string UnionID
        {
            set { _unionid = value; }
            get { return _unionid; }
        }

        public string Remark
        {
            set { _remark = value; }
            get { return _remark; }
        }

        public Nullable<int> GroupID
        {
            set { _groupid = value; }
            get { return _groupid; }
        }
    }
}
