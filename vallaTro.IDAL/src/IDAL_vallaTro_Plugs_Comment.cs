/*
 * Comment data-access contract: insert, lookup by ID, capped ordered lists, counting and paged
 * lists; it declares no update or delete.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Plugs_Comment
    {
        int Add(Model_vallaTro_Plugs_Comment model);
        Model_vallaTro_Plugs_Comment GetModel(int ID);
        DataSet GetList(int Top, string strWhere, string filedOrder);
        int GetRecordCount(string strWhere);
        DataSet GetListByPage(string strWhere, string orderby, int startIndex, int endIndex);
    }
}
