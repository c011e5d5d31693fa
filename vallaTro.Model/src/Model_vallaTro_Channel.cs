/*
 * Plain serializable record of a channel, holding an ID, a Name and an optional FatherID.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Channel (column) of the site.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_Channel
    {
        private int _id;
        private string _name;
        /// <summary>
        /// FatherID is nullable, so a channel can have no FatherID at all, which stays distinct
        /// from 0.
        /// </summary>
        private Nullable<int> _fatherid;

        public Model_vallaTro_Channel() { }

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        public Nullable<int> FatherID
        {
            set { _fatherid = value; }
            get { return _fatherid; }
        }
    }
}
