/*
 * Digg data-access contract: insert, delete by ID, lookup by ID, counting and paged lists; it
 * declares no update.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Plugs_Digg
    {
        int Add(Model_vallaTro_Plugs_Digg model);
        bool Delete(int ID);
        Model_vallaTro_Plugs_Digg GetModel(int ID);
        int GetRecordCount(string strWhere);
        DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex);
    }
}
