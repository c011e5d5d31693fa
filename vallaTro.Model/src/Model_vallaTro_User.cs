/*
 * Holds one site user as serializable get/set properties. The login page reads users by name and
 * writes one back after using its one-time code.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Site user.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_User
    {
        private int _id;
        private System.Guid _userguid;
        private string _username;
        /// <summary>
        /// The login page compares this with Command_MD5.md5 of the typed password, so it must hold
        /// that function's output, not the plain password.
        /// </summary>
        private string _userpass;
        private string _usertruename;
        /// <summary>
        /// Only users whose UserType is 1 can sign in to the admin area, whether by password or by
        /// code.
        /// </summary>
        private Nullable<int> _usertype;
        /// <summary>
        /// A comma-separated list of power codes that is copied into session at login and searched
        /// by Admin_BasePage.CheckUserPower.
        /// </summary>
        private string _userpower;
        /// <summary>
        /// One-time code for the fast login. It is emptied after a successful use, and an empty
        /// value always fails.
        /// </summary>
        private string _securitycode;

        public Model_vallaTro_User() { }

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

        public string UserName
        {
            set { _username = value; }
            get { return _username; }
        }

        public string UserPass
        {
            set { _userpass = value; }
            get { return _userpass; }
        }

        public string UserTrueName
        {
            set { _usertruename = value; }
            get { return _usertruename; }
        }

        public Nullable<int> UserType
        {
            set { _usertype = value; }
            get { return _usertype; }
        }

        public string UserPower
        {
            set { _userpower = value; }
            get { return _userpower; }
        }

        public string SecurityCode
        {
            set { _securitycode = value; }
            get { return _securitycode; }
        }
    }
}
