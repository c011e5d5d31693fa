/*
 * Carries one record's fields in a serializable object. Each property reads and writes its own
 * private backing field directly, with no validation, conversion or cross-field checks, so callers
 * can set values in any order.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Serializable makes the runtime's field-based serializers write the private fields below, so
    /// renaming or retyping one of them changes the serialized shape.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_WeiXin_Dial
    {
        private int _id;
        /// <summary>
        /// Cid, FatherID, DeepPath and Display start at 0 rather than null, so a fresh instance
        /// reports 0 for them. OrderNum stays null until it is set.
        /// </summary>
        private Nullable<int> _cid = 0;
        private Nullable<int> _fatherid = 0;
        private string _childid = null;
        private string _childids = null;
        private Nullable<int> _deeppath = 0;
        private string _name;
        private string _description;
        private Nullable<int> _display = 0;
        private Nullable<int> _ordernum = null;

        public Model_vallaTro_WeiXin_Dial() { }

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

        public Nullable<int> FatherID
        {
            set { _fatherid = value; }
            get { return _fatherid; }
        }

        public string ChildID
        {
            set { _childid = value; }
            get { return _childid; }
        }

        public string ChildIDs
        {
            set { _childids = value; }
            get { return _childids; }
        }

        public Nullable<int> DeepPath
        {
            set { _deeppath = value; }
            get { return _deeppath; }
        }

        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        public string Description
        {
            set { _description = value; }
            get { return _description; }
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
