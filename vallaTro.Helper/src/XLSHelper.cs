/*
 * Turns a DataTable into an HTML table labelled as an Excel file and sends it as a download on the
 * current HTTP response, then ends the response.
 */
using System;
using System.Data;
using System.Text;
using System.Web;

namespace vallaTro.Helper
{
    /// <summary>
    /// 导出Excel(HTML表格)
    /// </summary>
    public static class XLSHelper
    {
        public static void DataTableExportExcel(DataTable byTable, string byName)
        {
            StringBuilder vHtml = new StringBuilder("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/></head><body><table border=\"1\"><tr>");
            foreach (DataColumn vColumn in byTable.Columns)
            {
                vHtml.Append("<th>" + HttpUtility.HtmlEncode(vColumn.ColumnName) + "</th>");
            }
            vHtml.Append("</tr>");
            foreach (DataRow vRow in byTable.Rows)
            {
                vHtml.Append("<tr>");
                foreach (object vItem in vRow.ItemArray)
                {
                    // Convert.ToString turns DBNull into an empty cell, and HtmlEncode stops cell
                    // text from breaking the table markup.
                    vHtml.Append("<td>" + HttpUtility.HtmlEncode(Convert.ToString(vItem)) + "</td>");
                }
                vHtml.Append("</tr>");
            }
            vHtml.Append("</table></body></html>");

            HttpResponse vResponse = HttpContext.Current.Response;
            vResponse.Clear();
            vResponse.ContentType = "application/vnd.ms-excel";
            vResponse.ContentEncoding = Encoding.UTF8;
            vResponse.Charset = "utf-8";
            // UrlEncode turns spaces into '+', so they are rewritten as %20 for the download name,
            // and '.xls' is appended to byName.
            vResponse.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(byName, Encoding.UTF8).Replace("+", "%20") + ".xls");
            vResponse.Write(vHtml.ToString());
            // Response.End stops the request here, so no code after this call in the caller runs.
            vResponse.End();
        }
    }
}
