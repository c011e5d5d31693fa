/*
 * Upload contract: insert a record, then update or reset upload files keyed by upload type, aid
 * and cid.
 */
using System.Data;
using vallaTro.Model;

namespace vallaTro.IDAL
{
    public interface IDAL_vallaTro_Upload
    {
        int Add(Model_vallaTro_Upload model);
        void UpdateUploadFile(string contents, string fileTypes, int upType, int aid, int cid);
        void UpdateUploadFile_Reset(int upType, int aid, int cid);
    }
}
