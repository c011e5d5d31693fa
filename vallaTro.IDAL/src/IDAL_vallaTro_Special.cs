/*
 * Special-topic read contract: lookup by ID, and lists filtered by a where string, optionally
 * capped and ordered.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Special
    {
        Model_vallaTro_Special GetModel(int ID);
        DataSet GetList(string strWhere);
        DataSet GetList(int Top, string strWhere, string filedOrder);
    }
}
