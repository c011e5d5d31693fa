/*
 * Updates, deletes, reads, counts and pages WeiXin push messages, each call delegated unchanged to
 * a data-access object from DALFactory. This class has no Add method. For pages, startIndex and
 * endIndex go through exactly as given.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_WeiXin_PushMsg
    {
        private readonly IDAL_vallaTro_WeiXin_PushMsg dal = DALFactory.DALFactory.Create_IDAL_vallaTro_WeiXin_PushMsg();

        public BLL_vallaTro_WeiXin_PushMsg() { }

        #region 成员方法
        public bool Update(Model_vallaTro_WeiXin_PushMsg model)
        {
            return dal.Update(model);
        }

        public bool Delete(int ID)
        {
            return dal.Delete(ID);
        }

        public Model_vallaTro_WeiXin_PushMsg GetModel(int ID)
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
