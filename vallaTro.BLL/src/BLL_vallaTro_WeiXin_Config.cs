/*
 * Reads and saves the WeiXin configuration model through a DAL instance created directly with new,
 * rather than through DALFactory and an interface as the other BLL classes here do.
 */
using vallaTro.Model;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_WeiXin_Config
    {
        private readonly DAL.DAL_vallaTro_WeiXin_Config dal = new DAL.DAL_vallaTro_WeiXin_Config();

        public BLL_vallaTro_WeiXin_Config() { }

        #region 成员方法
        public Model_vallaTro_WeiXin_Config GetModel_WeiXinConfig()
        {
            return dal.GetModel_WeiXin_Config();
        }

        public bool Update_WeiXinConfig(Model_vallaTro_WeiXin_Config model)
        {
            return dal.Update_WeiXin_Config(model);
        }
        #endregion
    }
}
