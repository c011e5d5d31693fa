/*
 * Holds one special page as serializable get/set properties: an ID, a nullable display flag, and
 * the page's URL and template strings, each stored and returned unchanged.
 */
using System;

namespace vallaTro.Model
{
    /// <summary>
    /// Special (topic) page.
    /// </summary>
    [Serializable]
    public class Model_vallaTro_Special
    {
        private int _id;
        /// <summary>
        /// Nullable, so an unset flag reads as null rather than 0.
        /// </summary>
        private Nullable<int> _display;
        private string _specialurl;
        private string _specialtemplate;

        public Model_vallaTro_Special() { }

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }

        public Nullable<int> Display
        {
            set { _display = value; }
            get { return _display; }
        }

        public string SpecialUrl
        {
            set { _specialurl = value; }
            get { return _specialurl; }
        }

        public string SpecialTemplate
        {
            set { _specialtemplate = value; }
            get { return _specialtemplate; }
        }
    }
}
