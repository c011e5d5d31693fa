/*
 * Read contract for channels: filtered lists, optionally capped and ordered, and lookup of one
 * channel by ID.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Channel
    {
        DataSet GetList(string strWhere);
        DataSet GetList(int Top, string strWhere, string filedOrder);
        Model_vallaTro_Channel GetModel(int ID);
    }
}
