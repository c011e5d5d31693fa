/*
 * Contract for DAL_vallaTro_WeiXin_PushMsg: update, delete by ID, lookup by ID, counting and paged
 * lists; no insert is declared.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_WeiXin_PushMsg
    {
        bool Update(Model_vallaTro_WeiXin_PushMsg model);
        bool Delete(int ID);
        Model_vallaTro_WeiXin_PushMsg GetModel(int ID);
        int GetRecordCount(string strWhere);
        DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex);
    }
}
