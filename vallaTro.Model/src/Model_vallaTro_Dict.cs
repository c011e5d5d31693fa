/*
 * Holds one dictionary entry as a serializable bag of get/set properties (ID, type, name, display
 * flag, order number), with no checks or conversions in any accessor.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Dictionary entry.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_Dict
    {
        private int _id;
        /// <summary>
        /// DictType, Display and OrderNum are nullable, so an unset value reads as null rather than
        /// 0; ID is a plain int and DictName a plain string.
        /// </summary>
        private Nullable<int> _dicttype;
        private string _dictname;
        private Nullable<int> _display;
        private Nullable<int> _ordernum;

        public Model_vallaTro_Dict() { }

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        public Nullable<int> DictType
        {
            set { _dicttype = value; }
            get { return _dicttype; }
        }

        public string DictName
        {
            set { _dictname = value; }
            get { return _dictname; }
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
