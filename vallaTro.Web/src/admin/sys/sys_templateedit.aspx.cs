/*
 * Lets an administrator browse, create, rename, delete and edit files and folders under the site's
 * /template folder, with the action chosen by the Act query value. Page_Load first normalises
 * BaseUrl into vBaseUrl and then dispatches. The file operations resolve names through
 * Fun_MapTemplatePath and end by redirecting. Edit loads a file into txtContents, and
 * Button_Submit_Click writes it back. Any other Act lists the folder. Fun_JsText escapes every
 * value that is placed inside the javascript: links built for the list and the toolbar.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Web;
using vallaTro.Model;
using vallaTro.BLL;
using vallaTro.Command;
using vallaTro.Web.UI;

namespace vallaTro.Web.admin.sys
{
    public partial class sys_templateedit : Admin_BasePage
    {
        string vNavInfo = "当前位置：";
        string vAct = "";
        /// <summary>
        /// Site-relative path of the folder being listed, or of the file being edited in edit mode;
        /// every disk path on this page is mapped from it.
        /// </summary>
        public string vBaseUrl = "";
        /// <summary>
        /// Editor mode for the loaded file, set by Fun_SetFileInfo from the extension; it stays
        /// empty on postbacks and in every other mode.
        /// </summary>
        public string vCodeMode = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUserPower("e5");
            vAct = Request.QueryString["Act"] != null ? Request.QueryString["Act"] : "";
            vBaseUrl = Request.QueryString["BaseUrl"] != null ? Request.QueryString["BaseUrl"] : "/template";
            // Any BaseUrl that does not start with /template (case ignored) or that contains ".."
            // falls back to the root, e.g. "/Template/skin" is kept while "/template/../bin"
            // becomes "/template".
            if (!vBaseUrl.StartsWith("/template", StringComparison.OrdinalIgnoreCase) || vBaseUrl.Contains(".."))
            {
                vBaseUrl = "/template";
            }
            // Both panels start hidden; only edit shows guideID and only the list shows mainID, so
            // the file actions render neither.
            mainID.Visible = false;
            guideID.Visible = false;
            switch (vAct)
            {
                case "mkdir":
                    string vMkDirName = Request.QueryString["MkDirName"] != null ? Request.QueryString["MkDirName"] : "";
                    // Response.End stops the request here, so Fun_MkDir is never called with an
                    // empty name; the other actions follow the same pattern for their own
                    // parameters.
                    if (vMkDirName == "")
                    {
                        Response.Write("MkDirName Error");
                        Response.End();
                    }
                    Fun_MkDir(vMkDirName);
                    break;
                case "mkfile":
                    string vMkFileName = Request.QueryString["MkFileName"] != null ? Request.QueryString["MkFileName"] : "";
                    if (vMkFileName == "")
                    {
                        Response.Write("MkFileName Error");
                        Response.End();
                    }
                    Fun_MkFile(vMkFileName);
                    break;
                case "redir":
                    string vOldDirName = Request.QueryString["OldDirName"] != null ? Request.QueryString["OldDirName"] : "";
                    if (vOldDirName == "")
                    {
                        Response.Write("OldDirName Error");
                        Response.End();
                    }
                    string vReDirName = Request.QueryString["ReDirName"] != null ? Request.QueryString["ReDirName"] : "";
                    if (vReDirName == "")
                    {
                        Response.Write("ReDirName Error");
                        Response.End();
                    }
                    Fun_ReDir(vOldDirName, vReDirName);
                    break;
                case "refile":
                    string vOldFileName = Request.QueryString["OldFileName"] != null ? Request.QueryString["OldFileName"] : "";
                    if (vOldFileName == "")
                    {
                        Response.Write("OldFileName Error");
                        Response.End();
                    }
                    string vReFileName = Request.QueryString["ReFileName"] != null ? Request.QueryString["ReFileName"] : "";
                    if (vReFileName == "")
                    {
                        Response.Write("ReFileName Error");
                        Response.End();
                    }
                    Fun_ReFile(vOldFileName, vReFileName);
                    break;
                case "edit":
                    guideID.Visible = true;
                    // The referrer and the file text are captured only on the first GET; on the
                    // save postback the ViewState value survives and txtContents keeps the user's
                    // edits instead of being reloaded from disk.
                    if (!IsPostBack)
                    {
                        if (Request.UrlReferrer != null)
                        {
                            ViewState["reJumpUrl"] = Request.UrlReferrer.AbsoluteUri;
                        }
                        else
                        {
                            // Without a referrer the page returns to itself after saving, because
                            // Button_Submit_Click needs reJumpUrl to be set.
                            ViewState["reJumpUrl"] = Request.Url.AbsoluteUri;
                        }
                        Fun_SetFileInfo();
                    }
                    idMkDir.Visible = false;
                    idMkFile.Visible = false;
                    break;
                case "delfile":
                    string vDelFileName = Request.QueryString["DelFileName"] != null ? Request.QueryString["DelFileName"] : "";
                    if (vDelFileName == "")
                    {
                        Response.Write("DelFileName Error");
                        Response.End();
                    }
                    Fun_DelFile(vDelFileName);
                    break;
                default:
                    mainID.Visible = true;
                    Fun_EditList();
                    break;
            }
            // Toolbar links always target the current folder, and Fun_JsText keeps BaseUrl inside
            // the quoted script argument.
            idMkDir.NavigateUrl = "javascript:js_tlEdit('mkdir','" + Fun_JsText(vBaseUrl) + "','');";
            idMkFile.NavigateUrl = "javascript:js_tlEdit('mkfile','" + Fun_JsText(vBaseUrl) + "','');";

            navInfoID.InnerText = vNavInfo + "模板编辑";
            txtNowUrl.Text = vBaseUrl;
        }

        #region TemplateList
        /// <summary>
        /// Builds one table row per subfolder and then one per file of vBaseUrl's folder, in the
        /// order GetDirectories and GetFiles return them, and binds the table to Repeater.
        /// </summary>
        private void Fun_EditList()
        {
            // Counts folders plus files; the iNoInfo row is shown only when both are zero.
            int vCount = 0;
            DataTable vTableInfo = new DataTable("Datas");
            vTableInfo.Columns.Add("EditType", Type.GetType("System.String"));
            vTableInfo.Columns.Add("EditName", Type.GetType("System.String"));
            vTableInfo.Columns.Add("EditCreateTime", Type.GetType("System.DateTime"));
            vTableInfo.Columns.Add("EditModifyTime", Type.GetType("System.DateTime"));
            vTableInfo.Columns.Add("EditFileSize", Type.GetType("System.String"));
            vTableInfo.Columns.Add("ManageUrl", Type.GetType("System.String"));

            DirectoryInfo vTempDir = new DirectoryInfo(Server.MapPath(vBaseUrl));
            // The value is escaped for script and then for the HTML attribute, because it is
            // placed inside an href that holds a javascript: call.
            string vJsBaseUrl = HttpUtility.HtmlAttributeEncode(Fun_JsText(vBaseUrl));
            //获取子文件夹信息
            DirectoryInfo[] vTempSubDirs = vTempDir.GetDirectories();
            foreach (DirectoryInfo tmpDir in vTempSubDirs)
            {
                vCount++;
                string vEditType = "文件夹";
                string vEditName = tmpDir.Name;
                DateTime vEditCreateTime = tmpDir.CreationTime;
                DateTime vEditModifyTime = tmpDir.LastWriteTime;
                string vEditFileSize = "-";
                // Entering a folder reloads this page with the child path as BaseUrl, URL-encoded
                // so that names with spaces or & survive the query string.
                string vManageUrl = "<a href=\"?act=dir&baseurl=" + HttpUtility.UrlEncode(vBaseUrl + "/" + vEditName) + "\">进入</a>";
                vManageUrl += "&nbsp;&nbsp;<a href=\"javascript:js_tlEdit('redir', '" + vJsBaseUrl + "','" + HttpUtility.HtmlAttributeEncode(Fun_JsText(vEditName)) + "');\">更名</a>";

                //添加列表
                vTableInfo.Rows.Add(vEditType, vEditName, vEditCreateTime, vEditModifyTime, vEditFileSize, vManageUrl);
            }
            //获取文件夹中的文件信息
            FileInfo[] vTempFiles = vTempDir.GetFiles();
            foreach (FileInfo tmpFile in vTempFiles)
            {
                vCount++;
                // Type is the extension upper-cased without the dot, e.g. "index.Html" gives
                // "HTML"; a file without an extension gets an empty type and falls into the
                // confirm branch.
                string vEditType = Path.GetExtension(tmpFile.Name).Replace(".", "").ToUpper();
                string vEditName = tmpFile.Name;
                DateTime vEditCreateTime = tmpFile.CreationTime;
                DateTime vEditModifyTime = tmpFile.LastWriteTime;
                string vEditFileSize = tmpFile.Length.ToString();
                string vManageUrl = "";
                // Plain-text types get a direct edit link. Other types are wrapped in a confirm
                // prompt before goJump, and their URL-encoded path also goes through Fun_JsText
                // because it sits inside a script string.
                if (vEditType == "TXT" || vEditType == "HTM" || vEditType == "HTML" || vEditType == "JS" || vEditType == "CSS")
                {
                    vManageUrl = "<a href =\"?act=edit&baseurl=" + HttpUtility.UrlEncode(vBaseUrl + "/" + vEditName) + "\">编辑</a>";
                }
                else
                {
                    vManageUrl = "<a href=\"javascript:if(confirm('对非“txt、html、css、js”类型的文件进行编辑，可能会引起文件损坏！\\n您确定要编辑该文件吗?')){goJump('?act=edit&baseurl=" + Fun_JsText(HttpUtility.UrlEncode(vBaseUrl + "/" + vEditName)) + "');}\">编辑</a>";
                }
                // Rename passes the folder and the file name to js_tlEdit; delete asks for
                // confirmation and then requests Act=delfile with the folder and the file name as
                // separate query values.
                vManageUrl += "&nbsp;&nbsp;<a href=\"javascript:js_tlEdit('refile', '" + vJsBaseUrl + "','" + HttpUtility.HtmlAttributeEncode(Fun_JsText(vEditName)) + "');\">更名</a>"
                    + "&nbsp;&nbsp;<a href=\"javascript:if(confirm('您确定要删除该文件吗?')){goJump('?act=delfile&baseurl="
                    + Fun_JsText(HttpUtility.UrlEncode(vBaseUrl)) + "&delfilename=" + Fun_JsText(HttpUtility.UrlEncode(vEditName)) + "');}\">删除</a>";

                //添加列表
                vTableInfo.Rows.Add(vEditType, vEditName, vEditCreateTime, vEditModifyTime, vEditFileSize, vManageUrl);
            }
            //绑定数据
            Repeater.DataSource = vTableInfo;
            Repeater.DataBind();
            iNoInfo.Visible = vCount == 0 ? true : false;
        }
        #endregion

        #region TemplateEdit
        /// <summary>
        /// Reads the whole file named by vBaseUrl as UTF-8 into txtContents and picks vCodeMode
        /// from its extension.
        /// </summary>
        private void Fun_SetFileInfo()
        {
            string vTempFilePath = Server.MapPath(vBaseUrl);
            //获取文件
            string vTempFilecontents = "";
            try
            {
                vTempFilecontents = File.ReadAllText(vTempFilePath, System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // On a read failure the message replaces the content and the save button is
                // hidden, so the message cannot be written back over the file.
                vTempFilecontents = "文件读取失败！" + ex.Message;
                Button_Submit.Visible = false;
            }

            // The extension is lower-cased first, so ".CSS" maps to text/css; .txt, .htm, .html
            // and any other extension share text/html.
            switch (Path.GetExtension(vTempFilePath).ToLower())
            {
                case ".css":
                    vCodeMode = "text/css";
                    break;
                case ".js":
                    vCodeMode = "text/javascript";
                    break;
                case ".txt":
                case ".htm":
                case ".html":
                default:
                    vCodeMode = "text/html";
                    break;
            }
            this.txtContents.Text = vTempFilecontents;
        }

        /// <summary>
        /// Overwrites the file at vBaseUrl with the text box content as UTF-8, then reports the
        /// outcome and returns to the reJumpUrl stored in ViewState on the first load of edit mode.
        /// </summary>
        protected void Button_Submit_Click(object sender, EventArgs e)
        {
            string vTempFilePath = Server.MapPath(vBaseUrl);
            string vTempFilecontents = txtContents.Text;

            try
            {
                // WriteAllText replaces the whole file, and creates it if it is missing.
                File.WriteAllText(vTempFilePath, vTempFilecontents, System.Text.Encoding.UTF8);
                MessageBox.ShowAndRedirect(this, "文件保存成功!", this.ViewState["reJumpUrl"].ToString());
            }
            catch (Exception ex)
            {
                MessageBox.ShowAndRedirect(this, "文件保存失败，请稍后再试!" + @"\n" + ex.Message, this.ViewState["reJumpUrl"].ToString());
            }
        }
        #endregion

        #region DirEdit
        /// <summary>
        /// javascript:链接中的字符串参数: 脚本转义, 并保留链接解码后的%
        /// </summary>
        private string Fun_JsText(string tmpText)
        {
            // E.g. a name "50%.css" becomes "50%25.css", which the browser decodes back to
            // "50%.css" before the script runs; quotes and backslashes are escaped by
            // JavaScriptStringEncode.
            return HttpUtility.JavaScriptStringEncode(tmpText).Replace("%", "%25");
        }

        /// <summary>
        /// Resolves a name relative to vBaseUrl to a full disk path. It ends the response with
        /// "FileName Error" unless that path lies inside the mapped /template folder, and every
        /// create, rename and delete goes through it.
        /// </summary>
        private string Fun_MapTemplatePath(string tmpName)
        {
            // The root gets exactly one trailing separator, so a sibling folder such as
            // ...\template2\x does not pass the prefix test.
            string vRootPath = Path.GetFullPath(Server.MapPath("/template")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath collapses . and .. segments, so a name like "../../web.config" is
            // checked by where it actually lands.
            string vPath = Path.GetFullPath(Server.MapPath(vBaseUrl + "/" + tmpName));
            if (!vPath.StartsWith(vRootPath, StringComparison.OrdinalIgnoreCase))
            {
                Response.Write("FileName Error");
                Response.End();
            }
            return vPath;
        }

        /// <summary>
        /// Creates the folder under vBaseUrl and redirects to ReJumpUrl; an existing folder is left
        /// untouched and reported instead.
        /// </summary>
        private void Fun_MkDir(string tmpMkDirName)
        {
            string vTempFilePath = Fun_MapTemplatePath(tmpMkDirName);
            if (!Directory.Exists(vTempFilePath))
            {
                Directory.CreateDirectory(vTempFilePath);
                Response.Redirect(ReJumpUrl);
            }
            else
            {
                MessageBox.ShowAndRedirect(this, "待新建的文件夹“" + tmpMkDirName + "”已经存在！", ReJumpUrl);
            }
        }

        private void Fun_MkFile(string tmpMkFileName)
        {
            // A name without an extension is refused before any path is mapped, e.g. "readme" is
            // rejected while "readme.txt" is created empty.
            if (Path.GetExtension(tmpMkFileName) != "")
            {
                string vTempFilePath = Fun_MapTemplatePath(tmpMkFileName);
                if (!File.Exists(vTempFilePath))
                {
                    // File.Create returns an open stream; closing it at once releases the handle,
                    // so the new empty file can be edited or renamed afterwards.
                    File.Create(vTempFilePath).Close();
                    Response.Redirect(ReJumpUrl);
                }
                else
                {
                    MessageBox.ShowAndRedirect(this, "待新建的文件“" + tmpMkFileName + "”已经存在！", ReJumpUrl);
                }
            }
            else
            {
                MessageBox.ShowAndRedirect(this, "请输入文件扩展（后缀）名！", ReJumpUrl);
            }
        }

        private void Fun_ReDir(string tmpOldDirName, string tmpReDirName)
        {
            // Both names are mapped, and either one outside /template ends the request before
            // anything is moved.
            string vTempOldFilePath = Fun_MapTemplatePath(tmpOldDirName);
            string vTempReFilePath = Fun_MapTemplatePath(tmpReDirName);
            // The move runs only when the target name is free; Directory.Move then renames or
            // relocates the folder together with its contents.
            if (!Directory.Exists(vTempReFilePath))
            {
                Directory.Move(vTempOldFilePath, vTempReFilePath);
                Response.Redirect(ReJumpUrl);
            }
            else
            {
                MessageBox.ShowAndRedirect(this, "待命名的文件夹“" + tmpReDirName + "”已经存在！", ReJumpUrl);
            }
        }

        private void Fun_ReFile(string tmpOldFileName, string tmpReFileName)
        {
            string vTempOldFilePath = Fun_MapTemplatePath(tmpOldFileName);
            // Both paths are mapped before the extension check, so an out-of-range name ends the
            // request even when the new name lacks an extension.
            string vTempReFilePath = Fun_MapTemplatePath(tmpReFileName);
            if (Path.GetExtension(tmpReFileName) != "")
            {
                // An existing target is reported rather than overwritten.
                if (!File.Exists(vTempReFilePath))
                {
                    File.Move(vTempOldFilePath, vTempReFilePath);
                    Response.Redirect(ReJumpUrl);
                }
                else
                {
                    MessageBox.ShowAndRedirect(this, "待更名的文件“" + tmpReFileName + "”已经存在！", ReJumpUrl);
                }
            }
            else
            {
                MessageBox.ShowAndRedirect(this, "请输入文件扩展（后缀）名！", ReJumpUrl);
            }
        }

        private void Fun_DelFile(string tmpDelFileName)
        {
            string vTempFilePath = Fun_MapTemplatePath(tmpDelFileName);
            try
            {
                // File.Delete does not throw when the file is already gone, so that case takes the
                // same path as a successful delete.
                File.Delete(vTempFilePath);
                Response.Redirect(ReJumpUrl);
            }
            catch (Exception ex)
            {
                MessageBox.ShowAndRedirect(this, "文件删除失败！" + @"\n" + ex.Message, ReJumpUrl);
            }
        }
        #endregion
    }
}
