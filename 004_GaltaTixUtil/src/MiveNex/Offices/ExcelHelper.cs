/*
 * Builds an .xls workbook from a DataTable and sends it to the browser as a download. Row 0 holds
 * the title, merged across all configured columns. Row 1 holds the column headers, and data starts
 * at row 2. Only the configured columns are written, in the order they are listed. The response is
 * ended afterwards, so the caller's code after the call does not run.
 */
using System.Data;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace MiveNex.Util.Offices
{
    /// <summary>
    /// Excel(.xls)导出
    /// </summary>
    public static class ExcelHelper
    {
        /// <summary>
        /// 把dt中配置的列写成.xls(标题行、列头行、数据行),作为附件写到当前响应并结束响应
        /// </summary>
        public static void ExcelDownload(DataTable dt, ExcelConfig excelConfig)
        {
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet();
            // The configured column count, not the width of dt, sets the header width and the
            // merge range.
            int columns = excelConfig.ColumnEntity.Count;

            IRow titleRow = sheet.CreateRow(0);
            titleRow.CreateCell(0).SetCellValue(excelConfig.Title);
            titleRow.GetCell(0).CellStyle = Style(workbook, excelConfig.TitleFont, excelConfig.TitlePoint);
            // With a single column there is nothing to merge, so the merge region is added only
            // for two or more columns.
            if (columns > 1)
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, columns - 1));

            IRow headRow = sheet.CreateRow(1);
            // One style is shared by all header cells, because each Style call adds a new font and
            // style to the workbook.
            ICellStyle headStyle = Style(workbook, null, excelConfig.HeadPoint);
            for (int i = 0; i < columns; i++)
            {
                headRow.CreateCell(i).SetCellValue(excelConfig.ColumnEntity[i].ExcelColumn);
                headRow.GetCell(i).CellStyle = headStyle;
            }

            for (int r = 0; r < dt.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 2);
                for (int i = 0; i < columns; i++)
                {
                    // Values are looked up by column name, so each configured Column must exist in
                    // dt.
                    object value = dt.Rows[r][excelConfig.ColumnEntity[i].Column];
                    // Numeric types become numeric cells that Excel can sum and sort. Other types,
                    // such as DateTime, float or short, are written as text. DBNull becomes an
                    // empty string.
                    if (value is int || value is long || value is decimal || value is double)
                        row.CreateCell(i).SetCellValue(System.Convert.ToDouble(value));
                    else
                        row.CreateCell(i).SetCellValue(value.ToString());
                }
            }
            // Auto-sizing runs after the data rows exist, so the widths fit the written contents.
            if (excelConfig.IsAllSizeColumn)
                for (int i = 0; i < columns; i++) sheet.AutoSizeColumn(i);

            // The whole file is built in memory before anything is sent.
            var ms = new MemoryStream();
            workbook.Write(ms);
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "application/vnd.ms-excel";
            // The file name is URL-encoded so that non-ASCII names survive in the header.
            response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(excelConfig.FileName));
            response.BinaryWrite(ms.ToArray());
            response.End();
        }

        private static ICellStyle Style(HSSFWorkbook workbook, string fontName, short point)
        {
            // Each call creates a new bold, centered font and style. A null font name or a point
            // of 0 keeps the workbook's default.
            IFont font = workbook.CreateFont();
            if (fontName != null) font.FontName = fontName;
            if (point > 0) font.FontHeightInPoints = point;
            font.IsBold = true;
            ICellStyle style = workbook.CreateCellStyle();
            style.SetFont(font);
            style.Alignment = HorizontalAlignment.Center;
            return style;
        }
    }
}
