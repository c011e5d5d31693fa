/*
 * Records uploads in vallaTro_Upload and links them to content. UpdateUploadFile finds upload
 * paths inside a block of text and tags their rows with upType, aid and cid.
 * UpdateUploadFile_Reset sets those tags back to zero for every row that carries a given upType
 * and aid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using vallaTro.IDAL;
using vallaTro.Model;

namespace vallaTro.DAL.SQLServer
{
    public class DAL_vallaTro_Upload : IDAL_vallaTro_Upload
    {
        private const string TableName = "vallaTro_Upload";

        public DAL_vallaTro_Upload() { }

        #region 成员方法
        public int Add(Model_vallaTro_Upload model)
        {
            return DbHelperSQL.Insert("Insert Into [vallaTro_Upload] ([UpType],[Aid],[Cid],[Dir],[Ext],[Time]) Values (@UpType,@Aid,@Cid,@Dir,@Ext,@Time)", Fun_Params(model).ToArray());
        }

        public void UpdateUploadFile(string contents, string fileTypes, int upType, int aid, int cid)
        {
            // Nothing happens when either the text or the extension list is null or empty.
            if (string.IsNullOrEmpty(contents) || string.IsNullOrEmpty(fileTypes)) return;
            string vExts = "";
            foreach (string vExt in fileTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each extension is trimmed and escaped, then joined with | into a regex
                // alternation; for example, "jpg, png" gives jpg|png.
                vExts += (vExts == "" ? "" : "|") + Regex.Escape(vExt.Trim());
            }
            // The lazy match starts at /upload/ and stops at the first listed extension followed
            // by a word boundary, so src="/upload/a/b.png" yields /upload/a/b.png. That text must
            // equal the stored Dir exactly for the update to change a row. Each match runs its own
            // update, and a repeated path simply updates again.
            foreach (Match m in Regex.Matches(contents, "/upload/[^\"'<>\\s]+?\\.(" + vExts + ")\\b", RegexOptions.IgnoreCase))
            {
                DbHelperSQL.ExecuteSql("Update [vallaTro_Upload] Set [UpType]=@UpType,[Aid]=@Aid,[Cid]=@Cid Where [Dir]=@Dir",
                    DbHelperSQL.MakeParam("@UpType", upType), DbHelperSQL.MakeParam("@Aid", aid), DbHelperSQL.MakeParam("@Cid", cid), DbHelperSQL.MakeParam("@Dir", m.Value));
            }
        }

        public void UpdateUploadFile_Reset(int upType, int aid, int cid)
        {
            // Rows are selected by UpType and Aid only, and all three tag columns are set to 0.
            DbHelperSQL.ExecuteSql("Update [vallaTro_Upload] Set [UpType]=0,[Aid]=0,[Cid]=0 Where [UpType]=@UpType And [Aid]=@Aid", DbHelperSQL.MakeParam("@UpType", upType), DbHelperSQL.MakeParam("@Aid", aid));
        }

        private List<DbParameter> Fun_Params(Model_vallaTro_Upload model)
        {
            return new List<DbParameter> {
                DbHelperSQL.MakeParam("@UpType", model.UpType), DbHelperSQL.MakeParam("@Aid", model.Aid),
                DbHelperSQL.MakeParam("@Cid", model.Cid), DbHelperSQL.MakeParam("@Dir", model.Dir),
                DbHelperSQL.MakeParam("@Ext", model.Ext), DbHelperSQL.MakeParam("@Time", model.Time) };
        }
        #endregion
    }
}
