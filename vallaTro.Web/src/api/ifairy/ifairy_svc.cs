/*
 * Exposes a WCF service through which a remote caller reads site statistics, lists every file
 * under the application root with its SHA-1, creates and deletes password-protected zip backups,
 * and obtains a one-time login code. Each caller must present a shared key plus a user name and
 * password. Every public operation first calls Cls_CheckUser and goes on only when it returns 100.
 * Replies are strings whose first field is a status code, separated from the payload by "|&&|".
 * Cls_GetFileList fills the instance list FileList recursively, and Interface_FileCheck reads the
 * whole tree from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Security.Cryptography;
using System.Web;
using System.Web.Hosting;

namespace vallaTro.Web.api.ifairy
{
    /// <summary>
    /// PerCall gives each request a fresh instance, so FileList starts empty on every
    /// Interface_FileCheck call; with a shared instance the list would keep growing from call to
    /// call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class ifairy_svc : iFairyInterface
    {
        /// <summary>
        /// Accumulator written by Cls_GetFileList at every recursion level; only the top-level
        /// call's returned array covers the whole tree.
        /// </summary>
        public List<string> FileList = new List<string>();

        /// <summary>
        /// 测试连通性
        /// int Interface_Test(string byUserName, string byUserPass, string bySafetyKey);
        /// </summary>
        /// <returns></returns>
        public int Interface_Test(string byUserName, string byUserPass, string bySafetyKey)
        {
            // Returns Cls_CheckUser's code unchanged: 100 on success, or -1, -2 or -3 for the
            // check that failed.
            return Cls_CheckUser(byUserName, byUserPass, bySafetyKey);
        }

        /// <summary>
        /// iFairy-信息统计
        /// string Interface_Analysis(string byUserName, string byUserPass, string bySafetyKey);
        /// </summary>
        /// <returns></returns>
        public string Interface_Analysis(string byUserName, string byUserPass, string bySafetyKey)
        {
            // Any result other than 100 stops here, before any database or file access.
            if (Cls_CheckUser(byUserName, byUserPass, bySafetyKey) != 100)
                return "-1|&&|接口校验错误！请进入“设置”中进行通讯测试！";

            // Each count creates its own BLL helper and runs a scalar query; the three Display = 0
            // filters and the unfiltered follower count go through exactly as written.
            int _news = new BLL._BLL_vallaTro_DBExecute().GetSingle("Select Count([ID]) From [vallaTro_Content] Where [Display] = 0");
            int _guestbook = new BLL._BLL_vallaTro_DBExecute().GetSingle("Select Count([ID]) From [vallaTro_Plugs_Guestbook] Where [Display] = 0");
            int _comment = new BLL._BLL_vallaTro_DBExecute().GetSingle("Select Count([ID]) From [vallaTro_Plugs_Comment] Where [Display] = 0");
            int _weixinUser = new BLL._BLL_vallaTro_DBExecute().GetSingle("Select Count([ID]) From [vallaTro_WeiXin_User]");

            // Counts are joined by "|&|" after the status, so counts 3, 0, 5 and 120 give
            // "100|&&|3|&|0|&|5|&|120".
            return "100|&&|" + _news + "|&|" + _guestbook + "|&|" + _comment + "|&|" + _weixinUser;
        }

        /// <summary>
        /// iFairy-获取网站文件信息
        /// string Interface_FileCheck(string byUserName, string byUserPass, string bySafetyKey);
        /// </summary>
        /// <param name="byUserName"></param>
        /// <param name="byUserPass"></param>
        /// <param name="bySafetyKey"></param>
        /// <returns></returns>
        public string Interface_FileCheck(string byUserName, string byUserPass, string bySafetyKey)
        {
            if (Cls_CheckUser(byUserName, byUserPass, bySafetyKey) != 100)
                return "-1|&&|接口校验错误！请进入“设置”中进行通讯测试！";

            // The scan starts at the application's physical directory, and the same string is
            // stripped from each folder below to make site-relative paths.
            string _path = HostingEnvironment.ApplicationPhysicalPath;
            string[] _filelist = Cls_GetFileList(_path);
            int _num = _filelist.Length;

            // The total size is only known after the loop, so the header carries a "{$:size}"
            // placeholder that is replaced once every file has been read.
            long _size = 0;
            StringBuilder _sb = new StringBuilder();

            _sb.Append("{");
            _sb.Append("\"count\": \"" + _num + "\",");
            _sb.Append("\"size\": \"{$:size}\",");
            _sb.Append("\"items\": [");
            // Each entry is emitted as hand-built JSON text, with every value, numbers included,
            // written as a string.
            for (int i = 0; i < _num; i++)
            {
                FileInfo _file = new FileInfo(_filelist[i]);
                string _folder = _file.DirectoryName + Path.DirectorySeparatorChar;
                // Worked example: with root D:\site\ and file D:\site\img\a.png, the folder
                // D:\site\img\ becomes /img\ and then /img/; files in the root itself get "/".
                _folder = _folder.Replace(_path, "/");
                _folder = _folder.Replace("\\", "/");
                string _name = _file.Name;
                long _length = _file.Length;
                _size += _length;
                string _property = _file.Attributes.ToString();
                // Cls_SHA1 opens the file only for reading and returns an empty string if the file
                // has disappeared since it was listed.
                string _hash = Cls_SHA1(_filelist[i]);
                DateTime _creationtime = _file.CreationTime;
                DateTime _modifytime = _file.LastWriteTime;

                _sb.Append("{");
                _sb.Append(" \"folder\": \"" + _folder + "\",");
                _sb.Append("\"name\": \"" + _name + "\",");
                _sb.Append("\"size\": \"" + _length + "\",");
                _sb.Append("\"property\": \"" + _property + "\",");
                _sb.Append("\"hash\": \"" + _hash + "\",");
                // DateTime values use the default ToString, so their format follows the server's
                // current culture.
                _sb.Append("\"creationtime\": \"" + _creationtime + "\",");
                _sb.Append("\"modifytime\": \"" + _modifytime + "\"");
                _sb.Append("}");

                // A comma separates entries but is left out after the last one; with no files the
                // array is just [] and the size is 0.
                if (i < _num - 1)
                {
                    _sb.Append(",");
                }
            }
            _sb.Append("]");
            _sb.Append("}");

            string _str = _sb.ToString();
            // The placeholder is filled only now, after every file's length has been added to
            // _size.
            _str = _str.Replace("{$:size}", _size.ToString());

            _str = "100|&&|" + _str;

            return _str;
        }

        /// <summary>
        /// iFairy-备份
        /// string Interface_Backup(int byTaskID, string byUserName, string byUserPass, string bySafetyKey);
        /// </summary>
        /// <param name="byTaskID"></param>
        /// <param name="byUserName"></param>
        /// <param name="byUserPass"></param>
        /// <param name="bySafetyKey"></param>
        /// <returns></returns>
        public string Interface_Backup(int byTaskID, string byUserName, string byUserPass, string bySafetyKey)
        {
            // Backup replies also echo byTaskID as a second field, so the caller can match each
            // reply to its task.
            if (Cls_CheckUser(byUserName, byUserPass, bySafetyKey) != 100)
                return "-1|&&|" + byTaskID + "|&&|接口校验错误！请进入“设置”中进行通讯测试！";

            string _path = HostingEnvironment.ApplicationPhysicalPath;
            // Backups go into a folder per key under the application root; key k1 gives backup_k1,
            // which is created on first use.
            string _backupDestinationDir = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "backup_" + bySafetyKey);
            // The key is joined with a millisecond timestamp, so backups made at different
            // milliseconds get different names.
            string _zipFile = bySafetyKey + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".zip";
            // In FastZip a leading '-' marks an exclusion filter, so any path containing "backup_"
            // stays out of the archive, including the backup folders and the archive being
            // written.
            string _fileFilter = "-backup_";

            if (!Directory.Exists(_backupDestinationDir))
            {
                Directory.CreateDirectory(_backupDestinationDir);
            }

            try
            {
                ICSharpCode.SharpZipLib.Zip.FastZip zipClass = new ICSharpCode.SharpZipLib.Zip.FastZip();
                // The archive is encrypted with the password the caller authenticated with, so
                // restoring it needs that password. Zip64 is forced on so archives past the
                // classic 4 GB or 65,535-entry limits still work.
                zipClass.Password = byUserPass;
                zipClass.UseZip64 = ICSharpCode.SharpZipLib.Zip.UseZip64.On;
                zipClass.RestoreAttributesOnExtract = true;
                zipClass.RestoreDateTimeOnExtract = true;

                // Arguments: target file, source root, recurse into subfolders, no directory
                // filter, then the exclusion filter above.
                zipClass.CreateZip(
                    Path.Combine(_backupDestinationDir, _zipFile),
                    _path,
                    true,
                    null,
                    _fileFilter
                    );

                // On success the reply carries the archive's site-relative path, in the form
                // /backup_<key>/<key>_<timestamp>.zip.
                return "100|&&|" + byTaskID + "|&&|/backup_" + bySafetyKey + "/" + _zipFile;
            }
            catch (Exception ex)
            {
                // Any zip or IO exception becomes status -2 followed by the task ID and the
                // exception message.
                return "-2|&&|" + byTaskID + "|&&|" + ex.Message;
            }
        }

        /// <summary>
        /// iFairy-备份删除
        /// string Interface_Backup_Del(string byFilePath, string byUserName, string byUserPass, string bySafetyKey);
        /// </summary>
        /// <param name="byFilePath"></param>
        /// <param name="byUserName"></param>
        /// <param name="byUserPass"></param>
        /// <param name="bySafetyKey"></param>
        /// <returns></returns>
        public string Interface_Backup_Del(string byFilePath, string byUserName, string byUserPass, string bySafetyKey)
        {
            if (Cls_CheckUser(byUserName, byUserPass, bySafetyKey) != 100)
                return "-1|&&|接口校验错误！请进入“设置”中进行通讯测试！";

            // The concatenation turns a null byFilePath into an empty string. Leading slashes are
            // trimmed so Path.Combine does not treat the value as rooted and drop the application
            // path.
            string _filepath = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, ("" + byFilePath).TrimStart('/'));
            string _backupDir = Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "backup_" + bySafetyKey);

            try
            {
                // Both paths go through GetFullPath so '..' segments resolve before the prefix
                // test. The added trailing separator stops a sibling such as backup_k10 from
                // matching backup_k1.
                string _fullBackupDir = Path.GetFullPath(_backupDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string _fullFilePath = Path.GetFullPath(_filepath);

                // Only files inside this key's own backup folder can be deleted. An empty
                // byFilePath resolves to the application root and is rejected here.
                if (!_fullFilePath.StartsWith(_fullBackupDir, StringComparison.OrdinalIgnoreCase))
                {
                    return "-2|&&|文件路径错误！";
                }

                // File.Delete does not throw for a missing file, so deleting a backup that is
                // already gone still reports success.
                File.Delete(_fullFilePath);
                return "100|&&|文件删除成功！";
            }
            catch (Exception ex)
            {
                return "-2|&&|" + ex.Message;
            }
        }

        /// <summary>
        /// iFairy-快速登陆
        /// string Interface_Tool_FastLogin(string byUserName, string byUserPass, string bySafetyKey);
        /// </summary>
        /// <param name="byUserName"></param>
        /// <param name="byUserPass"></param>
        /// <param name="bySafetyKey"></param>
        /// <returns></returns>
        public string Interface_Tool_FastLogin(string byUserName, string byUserPass, string bySafetyKey)
        {
            if (Cls_CheckUser(byUserName, byUserPass, bySafetyKey) != 100)
                return "-1|&&|接口校验错误！请进入“设置”中进行通讯测试！";

            Model.Model_Config _modelConfig = new BLL.BLL_Config().GetModel_SysConfig();
            string _cacheKey = _modelConfig.CacheKey;

            // The stored security code is the hash of a random eight-character string plus the
            // user name.
            string _code = Command.Command_MD5.md5(Command.Command_StringPlus.RandomCode("all", 8) + byUserName);
            // The caller gets a hash that binds the code to the site's CacheKey and the client IP
            // from Cls_GetClientIp, not the code itself. Matching it therefore needs the same
            // three values.
            string _codeout = Command.Command_MD5.md5(_cacheKey + Cls_GetClientIp() + _code);

            // Single quotes in the name are doubled so the name stays inside the SQL literal, and
            // a null name is sent as an empty one.
            new BLL._BLL_vallaTro_DBExecute().ExecuteSql("Update [vallaTro_User] Set SecurityCode='" + _code + "' Where UserName='" + (byUserName ?? "").Replace("'", "''") + "'");

            return "100|&&|" + _codeout;
        }


        /// <summary>
        /// 检测权限
        /// </summary>
        /// <param name="byUserName"></param>
        /// <param name="byUserPass"></param>
        private int Cls_CheckUser(string byUserName, string byUserPass, string bySafetyKey)
        {
            // Checks run in a fixed order and the first failure decides the result: the API
            // switch, then the shared key, then the credentials.
            Model.Model_Config _modelConfig = new BLL.BLL_Config().GetModel_SysConfig();

            // SvcApiOpen goes through bool.Parse, so any value other than "True" or "False" (in
            // any case) throws instead of returning -1.
            if (!bool.Parse(_modelConfig.SvcApiOpen))
                return -1;

            if (_modelConfig.SvcApiKey != bySafetyKey)
                return -2;

            // The password reaches Exists only as its Command_MD5.md5 hash.
            if (new BLL.BLL_vallaTro_User().Exists(1, byUserName, Command.Command_MD5.md5(byUserPass)) == false)
                return -3;

            return 100;
        }

        /// <summary>
        /// 获取客户端IP，不是有效的IPv4地址时返回0.0.0.0.
        /// </summary>
        /// <returns></returns>
        private string Cls_GetClientIp()
        {
            // The address comes from the WCF remote-endpoint property of the current message and
            // is returned only when it looks like dotted IPv4.
            string result;
            bool isErr = false;

            OperationContext context = OperationContext.Current;
            MessageProperties properties = context.IncomingMessageProperties;
            RemoteEndpointMessageProperty endpoint = properties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            result = endpoint.Address;

            if (result.Length > 15)
            {
                isErr = true;
            }
            else
            {
                string[] temp = result.Split('.');

                if (temp.Length == 4)
                {
                    for (int i = 0; i < temp.Length; i++)
                    {
                        if (temp[i].Length > 3)
                        {
                            isErr = true;
                        }
                    }
                }
                else
                {
                    isErr = true;
                }
            }

            if (isErr == true)
            {
                return "0.0.0.0";
            }

            return result;
        }

        /// <summary>
        /// 获取全部文件的列表
        /// </summary>
        /// <param name="byPath"></param>
        /// <returns></returns>
        private string[] Cls_GetFileList(string byPath)
        {
            // Files in the current folder are added before recursing, so each folder's files come
            // before those of its subfolders.
            DirectoryInfo dir = new DirectoryInfo(byPath);

            foreach (FileInfo file in dir.GetFiles())
            {
                FileList.Add(file.FullName);
            }

            // The recursive calls' returned arrays are ignored; those calls only add to FileList.
            foreach (DirectoryInfo subDir in dir.GetDirectories())
            {
                Cls_GetFileList(subDir.FullName);
            }

            // The result is a snapshot of FileList, so the top-level call returns every file found
            // in the tree.
            return FileList.ToArray();
        }

        /// <summary>
        /// 返回文件的SHA1
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string Cls_SHA1(string fileName)
        {
            string fileHash = string.Empty;

            // A missing file gives an empty string instead of an exception.
            if (File.Exists(fileName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
                    byte[] hash = sha1.ComputeHash(fs);
                    sha1.Clear();
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < hash.Length; i++)
                    {
                        // "x2" writes each byte as two lowercase hex digits, so the 20-byte SHA-1
                        // becomes a 40-character string.
                        sb.Append(hash[i].ToString("x2"));
                    }
                    fileHash = sb.ToString();
                }
            }

            return fileHash;
        }

    }
}
