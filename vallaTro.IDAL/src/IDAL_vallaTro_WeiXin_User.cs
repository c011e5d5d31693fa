/*
 * Contract for DAL_vallaTro_WeiXin_User: insert, an update that leaves UserGuid alone, clearing a
 * binding by ID, lookup, counting and paged lists.
 */
using System;
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_WeiXin_User
    {
        int Add(Model_vallaTro_WeiXin_User model);
        bool Update_NoUserGuid(Model_vallaTro_WeiXin_User model);
        int DeleteBinding(int ID);
        Model_vallaTro_WeiXin_User GetModel(int ID);
        int GetRecordCount(string strWhere);
        DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex);
    }
}
