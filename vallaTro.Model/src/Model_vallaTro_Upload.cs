/*
 * Holds one uploaded-file record as serializable get/set properties: an ID, a nullable upload
 * type, the nullable Aid and Cid links, directory and extension strings, and a nullable time. No
 * accessor checks or converts a value.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Uploaded file record.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_Upload
    {
        private int _id;
        private Nullable<int> _uptype;
        private Nullable<int> _aid;
        private Nullable<int> _cid;
        private string _dir;
        /// <summary>
        /// Stored exactly as assigned, with no lower-casing or dot trimming as
        /// WebUI_Function.GetFileExt does.
        /// </summary>
        private string _ext;
        /// <summary>
        /// Nullable, so a record built without a time keeps null.
        /// </summary>
        private Nullable<System.DateTime> _time;

        public Model_vallaTro_Upload() { }

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        public Nullable<int> UpType
        {
            set { _uptype = value; }
            get { return _uptype; }
        }

        public Nullable<int> Aid
        {
            set { _aid = value; }
            get { return _aid; }
        }

        public Nullable<int> Cid
        {
            set { _cid = value; }
            get { return _cid; }
        }

        public string Dir
        {
            set { _dir = value; }
            get { return _dir; }
        }

        public string Ext
        {
            set { _ext = value; }
            get { return _ext; }
        }

        public Nullable<System.DateTime> Time
        {
            set { _time = value; }
            get { return _time; }
        }
    }
}
