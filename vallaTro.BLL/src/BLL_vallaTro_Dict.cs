/*
 * Relays dictionary records to a data-access object from DALFactory: add, update, delete by ID,
 * read one by ID, count and page. Results come back exactly as the data layer returns them, such
 * as the int from Add and the flags from Update and Delete.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_Dict
    {
        private readonly IDAL_vallaTro_Dict dal = DALFactory.DALFactory.Create_IDAL_vallaTro_Dict();

        public BLL_vallaTro_Dict() { }

        #region 成员方法
        public int Add(Model_vallaTro_Dict model)
        {
            return dal.Add(model);
        }

        public bool Update(Model_vallaTro_Dict model)
        {
            return dal.Update(model);
        }

        public bool Delete(int ID)
        {
            return dal.Delete(ID);
        }

        public Model_vallaTro_Dict GetModel(int ID)
        {
            return dal.GetModel(ID);
        }

        public int GetRecordCount(string strWhere)
        {
            return dal.GetRecordCount(strWhere);
        }

        public DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex)
        {
            return dal.GetListByPage(strWhere, orderby, startIndex, endIndex);
        }
        #endregion
    }
}
