/*
 * Data-access contract for content records: insert, WordUpdate, lookup by ID, capped lists with or
 * without a field list, counting, and paged lists between start and end indexes.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Content
    {
        int Add(Model_vallaTro_Content model);
        bool WordUpdate(Model_vallaTro_Content model);
        Model_vallaTro_Content GetModel(int ID);
        DataSet GetList(int Top, string strWhere, string filedOrder);
        DataSet GetList(int Top, string fields, string strWhere, string filedOrder);
        int GetRecordCount(string strWhere);
        DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex);
    }
}
