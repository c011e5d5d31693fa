/*
 * Passes upload records and the two UpdateUploadFile operations to a data-access object created by
 * DALFactory. UpdateUploadFile takes content text, file types, a type code and two IDs. The _Reset
 * variant takes only the type code and the IDs. Both return nothing.
 */
using System.Data;
using vallaTro.Model;
using vallaTro.IDAL;

namespace vallaTro.BLL
{
    public class BLL_vallaTro_Upload
    {
        private readonly IDAL_vallaTro_Upload dal = DALFactory.DALFactory.Create_IDAL_vallaTro_Upload();

        public BLL_vallaTro_Upload() { }

        #region 成员方法
        public int Add(Model_vallaTro_Upload model)
        {
            return dal.Add(model);
        }

        public void UpdateUploadFile(string contents, string fileTypes, int upType, int aid, int cid)
        {
            dal.UpdateUploadFile(contents, fileTypes, upType, aid, cid);
        }

        public void UpdateUploadFile_Reset(int upType, int aid, int cid)
        {
            dal.UpdateUploadFile_Reset(upType, aid, cid);
        }
        #endregion
    }
}
