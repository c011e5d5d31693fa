/*
 * WeiXin dial contract: insert, update, delete by ID list, lookup by ID, DeepPath and Description
 * by ID, counting, and filtered lists, optionally capped and ordered.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_WeiXin_Dial
    {
        int Add(Model_vallaTro_WeiXin_Dial model);
        bool Update(Model_vallaTro_WeiXin_Dial model);
        bool DeleteList(string IDlist);
        Model_vallaTro_WeiXin_Dial GetModel(int ID);
        int GetDeepPath(int ID);
        string GetDescription(int ID);
        int GetRecordCount(string strWhere);
        DataSet GetList(string strWhere);
        DataSet GetList(int Top, string strWhere, string filedOrder);
    }
}
