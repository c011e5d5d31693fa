/*
 * Dictionary data-access contract: insert, update and delete by ID, lookup by ID, counting, and
 * paged lists between start and end indexes.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Dict
    {
        int Add(Model_vallaTro_Dict model);
        bool Update(Model_vallaTro_Dict model);
        bool Delete(int ID);
        Model_vallaTro_Dict GetModel(int ID);
        int GetRecordCount(string strWhere);
        DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex);
    }
}
