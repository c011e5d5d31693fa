/*
 * User contract: existence check by type, name and password, update, lookup by UserGuid or name,
 * and filtered lists.
 */
using System;
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_User
    {
        bool Exists(int UserType, string UserName, string UserPass);
        bool Update(Model_vallaTro_User model);
        Model_vallaTro_User GetModel(Guid UserGuid);
        Model_vallaTro_User GetModel(string UserName);
        DataSet GetList(string strWhere);
    }
}
