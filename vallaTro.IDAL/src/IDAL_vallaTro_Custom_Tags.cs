/*
 * Custom-tag contract with a single member: lists filtered by a where string.
 */
using System.Data;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Custom_Tags
    {
        DataSet GetList(string strWhere);
    }
}
