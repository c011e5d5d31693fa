/*
 * Keeps one template's text in vContent and rewrites it in place through parser calls for custom
 * tags, content or comment lists, a pager and if/else blocks. Callers load the file, set vPage,
 * and call Parser_List before Parser_Page, because the list pass records the page count, record
 * count and page size that the pager reads. Each parser rescans the whole text, so later passes
 * also see text that earlier ones inserted.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using vallaTro.BLL;

namespace vallaTro.Web.UI
{
    /// <summary>
    /// 模板解析 {mytag:名称} {list:content|comment ...}{item:字段}{/list} {page} {if:A==B}..{else}..{/if}
    /// </summary>
    public class WebUI_Template
    {
        public string vContent = "";
        /// <summary>
        /// 1-based page number used by paged lists. It must be set before Parser_List.
        /// </summary>
        public int vPage = 1;
        public int vCID = 0;
        /// <summary>
        /// Set only by a paged list. While it stays 0, Parser_Page removes {page}.
        /// </summary>
        private int vPageCount = 0;
        private int vRecordCount = 0;
        private int vPageSize = 0;

        #region 加载模板
        public void Load_Template(string byPath)
        {
            vContent = File.ReadAllText(HttpContext.Current.Server.MapPath(byPath), Encoding.UTF8);
        }
        #endregion

        #region 字段标签
        /// <summary>
        /// pattern的第1组为字段名 替换为该行字段值(mode为1时HTML编码) 不存在的字段保持原样
        /// </summary>
        public string Parser_Tags(int byMode, string byPattern, string byContent, DataRow byRow)
        {
            // Only group 1 is used as the column name. A name that the row's table lacks leaves
            // the tag text unchanged, and a DBNull value becomes an empty string.
            return Regex.Replace(byContent, byPattern, delegate (Match m)
            {
                string vName = m.Groups[1].Value.Trim();
                if (!byRow.Table.Columns.Contains(vName))
                {
                    return m.Value;
                }
                string vValue = byRow[vName].ToString();
                return byMode == 1 ? HttpUtility.HtmlEncode(vValue) : vValue;
            }, RegexOptions.IgnoreCase);
        }
        #endregion

        #region 自定义标签
        public void Parser_MyTag()
        {
            // Fetches all custom tags once per call. Each {mytag:Name} is looked up by exact name,
            // with quotes doubled for the Select filter, and unknown names stay as written.
            DataTable dt = new BLL_vallaTro_Custom_Tags().GetList("").Tables[0];
            vContent = Regex.Replace(vContent, @"\{mytag:(.+?)\}", delegate (Match m)
            {
                DataRow[] dr = dt.Select("Name = '" + m.Groups[1].Value.Replace("'", "''") + "'");
                return dr.Length > 0 ? dr[0]["Contents"].ToString() : m.Value;
            }, RegexOptions.IgnoreCase);
        }
        #endregion

        #region 循环列表
        /// <summary>
        /// {list:content where="..." order="..." size="N" paged="1"}...{item:字段}...{/list}
        /// </summary>
        public void Parser_List()
        {
            // The lazy body ends at the first {/list}, so lists do not nest. Singleline lets a
            // body span several lines.
            vContent = Regex.Replace(vContent, @"\{list:(content|comment)([^}]*)\}(.*?)\{/list\}", Fun_ListMatch, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private string Fun_ListMatch(Match m)
        {
            bool vComment = m.Groups[1].Value.ToLower() == "comment";
            string vWhere = Fun_ListAttr(m.Groups[2].Value, "where", "");
            string vOrder = Fun_ListAttr(m.Groups[2].Value, "order", "ID Desc");
            // A size attribute that is not a whole number makes int.Parse throw.
            int vSize = int.Parse(Fun_ListAttr(m.Groups[2].Value, "size", "10"));
            BLL_vallaTro_Content bllContent = new BLL_vallaTro_Content();
            BLL_vallaTro_Plugs_Comment bllComment = new BLL_vallaTro_Plugs_Comment();
            DataSet ds;
            if (Fun_ListAttr(m.Groups[2].Value, "paged", "0") == "1")
            {
                // Paged mode overwrites the shared pager fields, so when there are several paged
                // lists the last one decides the pager.
                vPageSize = vSize;
                vRecordCount = vComment ? bllComment.GetRecordCount(vWhere) : bllContent.GetRecordCount(vWhere);
                // For example, 25 records at size 10 give 3 pages, and page 2 then passes start 10
                // and end 20.
                vPageCount = (int)Math.Ceiling((double)vRecordCount / vSize);
                int vStart = (vPage - 1) * vSize;
                ds = vComment ? bllComment.GetListByPage(vWhere, vOrder, vStart, vStart + vSize) : bllContent.GetListByPage(vWhere, vOrder, vStart, vStart + vSize);
            }
            else
            {
                ds = vComment ? bllComment.GetList(vSize, vWhere, vOrder) : bllContent.GetList(vSize, vWhere, vOrder);
            }
            StringBuilder vHtml = new StringBuilder();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Each row gets its own copy of the body, with field values inserted unencoded
                // (mode 0).
                vHtml.Append(Parser_Tags(0, @"\{item:(.+?)\}", m.Groups[3].Value, dr));
            }
            return vHtml.ToString();
        }

        private string Fun_ListAttr(string byAttrs, string byName, string byDefault)
        {
            // Reads values only from double-quoted name="..." pairs, and returns the default when
            // the attribute is absent.
            Match m = Regex.Match(byAttrs, byName + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : byDefault;
        }
        #endregion

        #region 分页
        public void Parser_Page()
        {
            // When no paged list ran or it found no records, {page} is replaced with nothing.
            vContent = Regex.Replace(vContent, Regex.Escape("{page}"), vPageCount > 0 ? WebUI_PageList.GetPagingInfo_Manage(vPageCount, vRecordCount, vPage, vPageSize) : "", RegexOptions.IgnoreCase);
        }
        #endregion

        #region IF标签
        public void Parser_IF()
        {
            vContent = Regex.Replace(vContent, @"\{if:(.*?)(==|!=)(.*?)\}(.*?)(?:\{else\}(.*?))?\{/if\}", delegate (Match m)
            {
                // Both sides are compared as trimmed text: {if:0==0}a{else}b{/if} gives a, and
                // {if:x!=x}a{/if} gives nothing, because a missing else yields an empty string.
                bool vEqual = m.Groups[1].Value.Trim() == m.Groups[3].Value.Trim();
                return vEqual == (m.Groups[2].Value == "==") ? m.Groups[4].Value : m.Groups[5].Value;
            }, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
        #endregion
    }
}
