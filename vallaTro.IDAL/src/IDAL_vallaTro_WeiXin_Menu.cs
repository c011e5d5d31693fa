/*
 * Contract that DAL_vallaTro_WeiXin_Menu fulfils: insert, update, delete by ID list, lookup by ID
 * or MenuKey, DeepPath by ID, and filtered lists, optionally capped and ordered.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_WeiXin_Menu
    {
        int Add(Model_vallaTro_WeiXin_Menu model);
        bool Update(Model_vallaTro_WeiXin_Menu model);
        bool DeleteList(string IDlist);
        Model_vallaTro_WeiXin_Menu GetModel(int ID);
        Model_vallaTro_WeiXin_Menu GetModel(string MenuKey);
        int GetDeepPath(int ID);
        DataSet GetList(string strWhere);
        DataSet GetList(int Top, string strWhere, string filedOrder);
    }
}
