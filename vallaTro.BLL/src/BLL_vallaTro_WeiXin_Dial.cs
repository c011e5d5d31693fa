/*
 * Forwards WeiXin dial records to a data-access object from DALFactory: add, update, delete a list
 * of IDs, read one record, count, and list all rows or the top N. GetDeepPath and GetDescription
 * return values for an ID that the data layer works out.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_WeiXin_Dial
    {
        private readonly IDAL_vallaTro_WeiXin_Dial dal = DALFactory.DALFactory.Create_IDAL_vallaTro_WeiXin_Dial();

        public BLL_vallaTro_WeiXin_Dial() { }

        #region 成员方法
        public int Add(Model_vallaTro_WeiXin_Dial model)
        {
            return dal.Add(model);
        }

        public bool Update(Model_vallaTro_WeiXin_Dial model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// IDlist is a single string that holds several IDs. Its separator format is set by the
        /// data layer, and this method passes it on untouched.
        /// </summary>
        public bool DeleteList(string IDlist)
        {
            return dal.DeleteList(IDlist);
        }

        public Model_vallaTro_WeiXin_Dial GetModel(int ID)
        {
            return dal.GetModel(ID);
        }

        public int GetDeepPath(int ID)
        {
            return dal.GetDeepPath(ID);
        }

        public string GetDescription(int ID)
        {
            return dal.GetDescription(ID);
        }

        public int GetRecordCount(string strWhere)
        {
            return dal.GetRecordCount(strWhere);
        }

        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }

        public DataSet GetList(int Top, string strWhere, string filedOrder)
        {
            return dal.GetList(Top, strWhere, filedOrder);
        }
        #endregion
    }
}
