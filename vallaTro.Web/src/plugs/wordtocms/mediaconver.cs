/*
 * Saves an in-memory file to a dated folder under /upload and records it through the upload
 * business layer. Callers construct it with a name, type and byte buffer, call SaveAs, then read
 * ErrorMsg. ErrorMsg holds a "status|text" pair: "100|" plus the site-relative path on success, or
 * "0|" plus a reason on a rejected or failed save.
 */
using System.IO;
using System;

namespace vallaTro.Web.plugs.wordtocms
{
    public class MediaConver
    {
        public string isName { get; private set; }
        public string isType { get; private set; }
        public byte[] isBuffer { get; private set; }
        public string ErrorMsg { get; private set; }

        public MediaConver(string byName, string byType, byte[] byBuffer)
        {
            this.isName = byName;
            this.isType = byType;
            this.isBuffer = byBuffer;
        }

        public void SaveAs()
        {
            BLL.BLL_vallaTro_Upload iBLLUpload = new BLL.BLL_vallaTro_Upload();
            Model.Model_vallaTro_Upload iMode = new Model.Model_vallaTro_Upload();
            Model.Model_Config siteConfig = new BLL.BLL_Config().GetModel_SysConfig();

            string uploadRootFolder = "/upload";
            int saveType = 1;
            // The configured limit is in megabytes, so a setting of 2 allows 2 × 1024 × 1024 =
            // 2097152 bytes.
            int uploadLimit = Convert.ToInt32(siteConfig.UpFileMaxSize)*1024 * 1024;
            string validExtensions = siteConfig.UpFileType;
            string sFileRoot, fileFloder, fileNewName;

            string fileExt = vallaTro.Web.UI.WebUI_Function.GetFileExt(this.isName);
            if (this.isBuffer.Length > uploadLimit)
            {
                this.ErrorMsg = "0|More than limit the file size!";
                return;
            }
            // Commas around both sides force a whole-entry, case-sensitive match. With "jpg,png",
            // "jpg" matches ",jpg,png,", but "pn" does not.
            if (("," + validExtensions + ",").IndexOf("," + fileExt + ",") < 0)
            {
                this.ErrorMsg = "0|Upload file extensions as is necessary：" + validExtensions;
                return;
            }
            // saveType is fixed at 1, so the default branch applies and files go into a "day_"
            // folder named with the current yyyyMMdd.
            switch (saveType)
            {
                case 2:
                    fileFloder = "month_" + DateTime.Now.ToString("yyyyMM");
                    break;
                case 3:
                    fileFloder = "ext_" + fileExt;
                    break;
                default:
                    fileFloder = "day_" + DateTime.Now.ToString("yyyyMMdd");
                    break;
            }
            sFileRoot = uploadRootFolder + "/" + fileFloder + "/";
            string sFilePath;
            // Seeding from a GUID hash keeps two instances created in the same tick from producing
            // the same number. The suffix is 0 to 9999.
            Random r = new Random(Guid.NewGuid().GetHashCode());
            fileNewName = DateTime.Now.ToString("yyyyMMddhhmmss") + r.Next(10000) + "." + fileExt;
            sFilePath = sFileRoot + fileNewName;
            try
            {
                // The folder must exist before the stream opens. FileMode.Create overwrites any
                // file that already has the same name.
                vallaTro.Web.UI.WebUI_Function.CreateFolder(System.Web.HttpContext.Current.Server.MapPath(sFileRoot));
                FileStream newFile = new FileStream(System.Web.HttpContext.Current.Server.MapPath(sFilePath), FileMode.Create, FileAccess.Write);
                newFile.Write(this.isBuffer, 0, this.isBuffer.Length);
                newFile.Flush();
                newFile.Close();
                iMode.UpType = 0;
                iMode.Aid = 0;
                iMode.Cid = 0;
                // Stores the site-relative path, not the mapped physical one.
                iMode.Dir = sFilePath;
                iMode.Ext = fileExt;
                iMode.Time = System.DateTime.Now;
                iBLLUpload.Add(iMode);
                this.ErrorMsg = "100|" + sFilePath;
            }
            catch (Exception ex)
            {
                // A failure in the database Add also lands here, after the file has already been
                // written to disk.
                ErrorMsg = "0|" + ex.Message;
            }
        }
    }
}
