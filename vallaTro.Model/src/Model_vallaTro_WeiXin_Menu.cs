/*
 * Carries one record's fields in a serializable object whose properties map one to one onto
 * private fields. Nothing is computed or validated, and fields such as MenuType, MenuKey and
 * MenuUrl are not kept consistent with each other, so callers own those rules.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Because the class is Serializable, the runtime's field-based serializers persist the private
    /// field names, so renaming one breaks reading data that was serialized earlier.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_WeiXin_Menu
    {
        private int _id;
        /// <summary>
        /// Cid, FatherID, DeepPath and Display default to 0, not null, while OrderNum and the
        /// string fields start null. Code testing HasValue on a new instance therefore sees true
        /// for those four and false for OrderNum.
        /// </summary>
        private Nullable<int> _cid = 0;
        private Nullable<int> _fatherid = 0;
        private string _childid = null;
        private string _childids = null;
        private string _menutype = null;
        private Nullable<int> _deeppath = 0;
        private string _name;
        private string _menukey;
        private string _menuurl;
        private string _menucontents;
        private Nullable<int> _display = 0;
        private Nullable<int> _ordernum = null;

        /// <summary>
        /// The empty constructor lets serializers and object initializers create an instance and
        /// then fill it property by property.
        /// </summary>
        public Model_vallaTro_WeiXin_Menu() { }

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

        public string MenuType
        {
            set { _menutype = value; }
            get { return _menutype; }
        }

        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        public string MenuKey
        {
            set { _menukey = value; }
            get { return _menukey; }
        }

        public string MenuUrl
        {
            set { _menuurl = value; }
            get { return _menuurl; }
        }

        public string MenuContents
        {
            set { _menucontents = value; }
            get { return _menucontents; }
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
