using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace XlsLibExport
{
    public class Export
    {
        public enum ExportFormat : int
        {
            Excel = 1
        }


        /// <summary>
        /// szApplicationType names the kind of program that exports; "Win" writes to a file.
        /// </summary>
        public Export(string szApplicationType)
        {
        } // End Export.


        /// <summary>
        /// Writes one sheet to an .xls workbook: the headers in the first row, then one row for each
        /// row of dtb with the columns of iAryColumn in that order, as text.
        /// </summary>
        public void ExportDetails(DataTable dtb, int[] iAryColumn, string[] szAryHeader, ExportFormat format, string szFileName)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Sheet1");

            IRow row = sheet.CreateRow(0);
            for (int c = 0; c < iAryColumn.Length; c++)
                row.CreateCell(c).SetCellValue(szAryHeader[c]);

            for (int r = 0; r < dtb.Rows.Count; r++)
            {
                row = sheet.CreateRow(r + 1);

                for (int c = 0; c < iAryColumn.Length; c++)
                    row.CreateCell(c).SetCellValue(dtb.Rows[r][iAryColumn[c]].ToString());
            }

            using (FileStream fs = new FileStream(szFileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }

        } // End ExportDetails.
    }
}
