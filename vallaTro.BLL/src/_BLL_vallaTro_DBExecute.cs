/*
 * Runs SQL strings through a data-access object created by DALFactory and returns the int that
 * GetSingle or ExecuteSql gives back. The text is passed on exactly as written, with no parameters
 * or filtering here.
 */
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class _BLL_vallaTro_DBExecute
    {
        private readonly _IDAL_vallaTro_DBExecute dal = DALFactory.DALFactory.Create_IDAL_vallaTro_DBExecute();

        public _BLL_vallaTro_DBExecute() { }

        #region 成员方法
        public int GetSingle(string SQLString)
        {
            return dal.GetSingle(SQLString);
        }

        public int ExecuteSql(string SQLString)
        {
            return dal.ExecuteSql(SQLString);
        }
        #endregion
    }
}
