/*
 * Receives articles posted by an external collector as form fields and answers in a plain-text
 * protocol of [ok], [err]...[/err], or 1/0. Page_Load reads the plugin switch and the remote-image
 * option from the settings XML, reads the shared fields Act, Title, UserName and UserPass, then
 * dispatches on Act. The title check only counts matching records. The insert path validates the
 * fields and checks the posted user against the user store. When enabled, it then stores every img
 * source in the body in a dated local upload folder and rewrites the body to use the local copies,
 * and only after that saves the content record and updates upload entries with the new record's
 * id.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using vallaTro.Command;
using vallaTro.Helper;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Web.UI;

namespace vallaTro.Web.plugs.webcollect
{
    public class index : BasePage
    {
        Model_vallaTro_Content model = new Model_vallaTro_Content();
		BLL_vallaTro_Content bll = new BLL_vallaTro_Content();
        BLL_vallaTro_Upload BLL_vallaTro_Upload = new BLL_vallaTro_Upload();
        Model_vallaTro_Upload Model_vallaTro_Upload = new Model_vallaTro_Upload();
        
        /// <summary>
        /// Site-relative path to the plugin settings, mapped to a physical path on every request.
        /// </summary>
        private string vXmlPath = "/plugs/webcollect/setting.xml";
        private string vState;
        private string vSaveRemoteImg;
        private string vAct;
        private string vTitle;
        private string vUserName;
        private string vUserPass;
        /// <summary>
        /// Stays 0 when Cid is missing or blank, because TryParse is then never reached.
        /// </summary>
        private int vCid;
        private string vAuthor;
        private string vSource;
        private string vDescription;
        /// <summary>
        /// saveRemoteImg may fill this with the first stored image, so the model must read it only
        /// after Fun_SaveRemoteImg has run, as it does.
        /// </summary>
        private string vIndexpic;
        private string vViews;
        private string vCreatetime;
        private string vContents;
        protected void Page_Load(object sender, EventArgs e)
        {
            vState = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"state\"]", "value").Value.Trim();
            vSaveRemoteImg = XMLHelper.GetXmlAttribute(Server.MapPath(vXmlPath), "//plugs//config//key[@name=\"saveremoteimg\"]", "value").Value.Trim();
            // Only the exact value "0" disables the plugin. Any other state lets the request
            // continue.
            if (vState == "0")
            {
                Response.Write("[err]网站采集功能尚未开启![/err]");
                // Response.End stops the request here, so no later step runs after an error
                // message.
                Response.End();
            }

			vAct = Request.Form["Act"] != null ? Request.Form["Act"] : "";
            vTitle = Request.Form["Title"] != null ? Request.Form["Title"] : "";
            vTitle = Command_Validate.SqlTextClear(vTitle);
            vUserName = Request.Form["UserName"] != null ? Request.Form["UserName"] : "";
            vUserPass = Request.Form["UserPass"] != null ? Request.Form["UserPass"] : "";
            vUserPass = Command_MD5.md5(vUserPass);

			// Any Act other than checktitle, including none at all, takes the insert path.
			switch (vAct)
			{
				case "checktitle":
					Fun_CheckTitle();
					break;
				default:
					Fun_InsertNews();
					break;
			}
        }

        private void Fun_CheckTitle()
        {
            if (vTitle.Length == 0)
            {
                Response.Write("[err]文章标题不可为空![/err]");
                Response.End();
            }
            // Single quotes are doubled so the title fits inside the quoted literal of the
            // condition passed to GetRecordCount.
            if (bll.GetRecordCount("Title = '" + vTitle.Replace("'", "''") + "'") > 0)
            {
                Response.Write("1");
            }
            else
            {
                Response.Write("0");
            }
        }

        private void Fun_InsertNews()
        {
            // A parsable Cid such as "12" is stored by TryParse. A non-numeric one such as "x"
            // ends as 0.
            if (Request.Form["Cid"] != null && Request.Form["Cid"].Trim() != "" && !int.TryParse(Request.Form["Cid"], out vCid))
            {
                vCid = 0;
            }
            vAuthor = Request.Form["Author"] != null ? Request.Form["Author"] : "";
            vSource = Request.Form["Source"] != null ? Request.Form["Source"] : "";
            vDescription = Request.Form["Description"] != null ? Request.Form["Description"] : "";
            vIndexpic = Request.Form["Indexpic"] != null ? Request.Form["Indexpic"] : "";
            vViews = Request.Form["Views"] != null ? Request.Form["Views"] : "0";
            vCreatetime = Request.Form["Createtime"] != null ? Request.Form["Createtime"] : "";
            vContents = Request.Form["Contents"] != null ? Request.Form["Contents"] : "";

            vAuthor = Command_StringPlus.LostHTML(vAuthor.Trim());
            vSource = Command_StringPlus.LostHTML(vSource.Trim());
            // With no posted description, the first 500 characters of the body with HTML removed
            // are used instead.
            if (string.IsNullOrEmpty(vDescription))
            {
                vDescription = Command_StringPlus.Left(Command_StringPlus.LostHTML(vContents.Trim()), 500);
            }
            vViews = Command_StringPlus.LostHTML(vViews.Trim());
            int vIntViews = 0;
            // A non-numeric count such as "abc" falls back to 0 views.
            if (!int.TryParse(vViews, out vIntViews))
            {
                vIntViews = 0;
            }
            vCreatetime = Command_StringPlus.LostHTML(vCreatetime.Trim());
            DateTime vCreateTime = System.DateTime.Now;
            // An unparsable date falls back to the current time. The same value later fills both
            // Createtime and Modifytime.
            if (!System.DateTime.TryParse(vCreatetime, out vCreateTime))
            {
                vCreateTime = System.DateTime.Now;
            }

            // The required fields are checked only after all optional fields have been parsed, and
            // each failure ends the request at once.
            if (vTitle.Length == 0)
            {
                Response.Write("[err]文章标题不可为空![/err]");
                Response.End();
            }
            if (vContents.Length == 0)
            {
                Response.Write("[err]文章内容不可为空![/err]");
                Response.End();
            }
            if (vUserName.Length == 0 || vUserPass.Length == 0)
            {
                Response.Write("[err]无法进行授权验证(未接收到相应的用户名和密码信息)![/err]");
                Response.End();
            }

            BLL_vallaTro_User bll_user = new BLL_vallaTro_User();
            // This check must pass before any image is fetched or any record is written.
            if (!bll_user.Exists(1, vUserName, vUserPass))
            {
                Response.Write("[err]授权验证失败(用户名或密码错误)![/err]");
                Response.End();
            }
            
            try
            {
                // Only the value "1" turns on fetching and rewriting of image sources.
                if (vSaveRemoteImg == "1")
                {
                    vContents = Fun_SaveRemoteImg(vContents);
                }

                model.Cid = vCid;
                model.Sid = 0;
                model.Title = vTitle;
                model.SubTitle = "";
                model.Title_Color = "";
                model.Title_Style = "";
                model.Author = vAuthor;
                model.Source = vSource;
                model.Jumpurl = "";
                model.Keywords = "";
                model.Description = vDescription;
                model.Indexpic = vIndexpic;
                model.Views = vIntViews;
                model.DiggNumber = 0;
                model.Commend = 0;
                model.IsComment = 1;
                model.IsDigg = 0;
                model.Display = 1;
                model.Createtime = vCreateTime;
                model.Modifytime = vCreateTime;
                model.OrderNum = 0;
                model.Contents = vContents;
                model.FieldsInfo = "";
                // Add returns the new record's id, which goes to UpdateUploadFile together with
                // the rewritten body, the allowed upload types and vCid.
                int vNewsID = bll.Add(model);
                BLL_vallaTro_Upload.UpdateUploadFile(vContents, siteConfig.UpFileType, 1, vNewsID, vCid);

                Response.Write("[ok]");
            }
            catch (Exception ex)
            {
                Response.Write("[err]" + ex.Message + "[/err]");
            }
        }

        private string Fun_SaveRemoteImg(string byContents)
        {
            // Captures the src value of each img tag, quoted or not, as imgUrl. The value stops at
            // whitespace, a quote or an angle bracket.
            Regex reg = new Regex("<img\\b[^<>]*?\\bsrc[\\s\\t\\r\\n]*=[\\s\\t\\r\\n]*[\"']?[\\s\\t\\r\\n]*(?<imgUrl>[^\\s\\t\\r\\n\"'<>]*)[^<>]*?/?[\\s\\t\\r\\n]*>", RegexOptions.IgnoreCase);
            foreach (Match Match in reg.Matches(byContents))
            {
                string remotePath = Match.Groups["imgUrl"].Value;
                string localPath = saveRemoteImg(remotePath);
                if (!string.IsNullOrEmpty(localPath))
                {
                    // String.Replace swaps every occurrence of the source text in the body. When
                    // saving fails, the empty result keeps the original source.
                    byContents = byContents.Replace(remotePath, localPath);
                }
            }
            return byContents;
        }

        private string saveRemoteImg(string sUrl)
        {
            string allowType = ",jpg,jpeg,gif,png,bmp,";
            // UpFileMaxSize is taken as megabytes, so a setting of 2 allows 2,097,152 bytes.
            int vMaxSize = Convert.ToInt32(siteConfig.UpFileMaxSize) * 1024 * 1024;
            byte[] btImg;
            string fileExt, localPath;
            if (sUrl.StartsWith("data:image"))
            {
                // For "data:image/png;base64,AAA" the extension is the text between the first '/'
                // and the first ';', giving "png".
                int startIndex = sUrl.IndexOf('/') + 1;
                fileExt = sUrl.Substring(startIndex, sUrl.IndexOf(';') - startIndex).ToLower();
                // The commas around the extension make the lookup match whole entries only, so
                // "pn" is not accepted as part of "png".
                if (allowType.IndexOf("," + fileExt + ",") == -1)
                {
                    return "";
                }
                btImg = Convert.FromBase64String(sUrl.Substring(sUrl.IndexOf("base64,") + 7));
            }
            else
            {
                // The extension is everything after the last dot, so "a/b.JPG" gives "jpg", while
                // "x.jpg?v=1" gives "jpg?v=1" and is skipped.
                fileExt = sUrl.Substring(sUrl.LastIndexOf('.') + 1).ToLower();
                if (allowType.IndexOf("," + fileExt + ",") == -1)
                {
                    return "";
                }
                btImg = getUrl(sUrl);
            }
            // getUrl returns null on any download failure, and the image is then left unchanged.
            if (btImg == null)
            {
                return "";
            }
            if (btImg.Length > vMaxSize)
            {
                return "";
            }
            localPath = getLocalPath(fileExt);
            File.WriteAllBytes(Server.MapPath(localPath), btImg);
            // The first image saved becomes the index picture when none was posted. Later images
            // leave it unchanged.
            if (string.IsNullOrEmpty(vIndexpic))
            {
                vIndexpic = localPath;
            }
			// The same upload model instance is refilled and added again for each image, with Aid
			// and Cid set to 0.
			Model_vallaTro_Upload.UpType = 0;
			Model_vallaTro_Upload.Aid = 0;
			Model_vallaTro_Upload.Cid = 0;
			Model_vallaTro_Upload.Dir = localPath;
			Model_vallaTro_Upload.Ext = fileExt;
			Model_vallaTro_Upload.Time = DateTime.Now;
            BLL_vallaTro_Upload.Add(Model_vallaTro_Upload);
            return localPath;
        }
        
        private string getLocalPath(string extension)
        {
            int vSaveType = 1;
            string vSavePath = "/upload";
            string vDirName;
            // vSaveType is fixed at 1, so only the day branch runs, giving folders such as
            // /upload/day_yyyyMMdd/.
            switch (vSaveType)
            {
                case 1:
                    vDirName = "day_" + DateTime.Now.ToString("yyyyMMdd");
                    break;
                case 2:
                    vDirName = "month_" + DateTime.Now.ToString("yyMM");
                    break;
                default:
                    vDirName = "ext_" + extension;
                    break;
            }
            string dir = vSavePath + "/" + vDirName + "/";
            if (!Directory.Exists(Server.MapPath(dir)))
            {
                Directory.CreateDirectory(Server.MapPath(dir));
            }
            string fileName;
            // Seeding from a new Guid's hash gives each call its own sequence. The file name is
            // "r" plus a timestamp with a 12-hour hh field, a number from 0 to 9999, and the
            // extension.
            Random vRndNum = new Random(Guid.NewGuid().GetHashCode());
            fileName = "r" + DateTime.Now.ToString("yyyyMMddhhmmss") + vRndNum.Next(10000) + "." + extension;
            return dir+fileName;
        }
        
        /// <summary>
        /// Every download exception is swallowed and turned into null, which saveRemoteImg treats
        /// as a signal to skip the image.
        /// </summary>
        private byte[] getUrl(string sUrl)
        {
            WebClient wc = new WebClient();
            try
            {
                return wc.DownloadData(sUrl);
            }
            catch
            {
                return null;
            }
        }
    }
}
