/*
 * Runs the Excel export in DbUtils from a ListView and from a DataGrid, with the settings dialog
 * and without it. Each test reads the written .xls back as a grid of strings. Boxes closes the
 * success message or answers the dialog through Answer, and the constructor deletes the output
 * file so that each test starts without one.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DbUtilsModule;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using XlsLibExport;
using Xunit;

public class XlsExportTests : TestDb
{
    /// <summary>
    /// One shared file in the temp folder; the constructor removes it, and the Cancel test relies
    /// on that to prove nothing was written.
    /// </summary>
    string szFileName = Path.Combine(Path.GetTempPath(), "DbUtilsTest.xls");

    public XlsExportTests()
    {
        File.Delete(szFileName);
    }

    ListView NewListView()
    {
        ListView lvSrc = new ListView();
        lvSrc.Columns.Add("Code", 80);
        // Width 0 marks a hidden column, which the export and the dialog list both leave out.
        lvSrc.Columns.Add("Hidden", 0);
        lvSrc.Columns.Add("Name", 120);
        lvSrc.Items.Add(new ListViewItem(new[] { "M-007", "x", "Sugar 'fine'" }));
        lvSrc.Items.Add(new ListViewItem(new[] { "M-008", "y", "Syrup" }));
        return lvSrc;
    }

    DataGrid NewDataGrid()
    {
        DataTable dtb = new DataTable();
        dtb.Columns.Add("Code");
        dtb.Columns.Add("Amount", typeof(int));
        dtb.Rows.Add("M-007", 12);
        dtb.Rows.Add("M-008", 30);

        DataGrid dataGrid = new DataGrid();
        // A grid not placed on a form has no BindingContext of its own, and the DataSource cannot
        // bind without one.
        dataGrid.BindingContext = new BindingContext();
        dataGrid.DataSource = dtb;
        return dataGrid;
    }

    string[][] ReadBack()
    {
        using (FileStream fs = File.OpenRead(szFileName))
        {
            ISheet sheet = new HSSFWorkbook(fs).GetSheetAt(0);
            // Export writes every cell as text, so StringCellValue works even for the int column,
            // e.g. 12 reads back as "12".
            return Enumerable.Range(0, sheet.LastRowNum + 1)
                             .Select(r => sheet.GetRow(r).Cells.Select(cell => cell.StringCellValue).ToArray()).ToArray();
        }
    }

    static void Answer(Form frm, bool bOK)
    {
        if (frm is FormXlsExport)
        {
            CheckedListBox chkLstColumn = frm.Controls.OfType<CheckedListBox>().Single();
            // Unchecking item 0 drops Code from the list view, whose items are Code and Name. From
            // the grid it drops Code and leaves Amount.
            chkLstColumn.SetItemChecked(0, false);
            ((Button)(bOK ? frm.AcceptButton : frm.CancelButton)).PerformClick();
        }
        else
            frm.Close();
    }

    [Fact]
    public void ListView_DefaultSettingsLeaveOutHiddenColumns()
    {
        ListView lvSrc = NewListView();
        bool bDone = false;

        Assert.True(DbUtils.XLS_PrepareTableFromListView(conn, dbFunc, lvSrc));
        // A direct export shows one success box, and Boxes closes it.
        Assert.Equal(new[] { "Success Export Excel" }, Boxes(() => bDone = DbUtils.XLS_ConvertListViewToExcel(null, conn, dbFunc, lvSrc, false, szFileName)));

        Assert.True(bDone);
        Assert.Equal(new[] { new[] { "Code", "Name" }, new[] { "M-007", "Sugar 'fine'" }, new[] { "M-008", "Syrup" } }, ReadBack());
    }

    [Fact]
    public void DataGrid_DefaultSettingsTakeEveryColumn()
    {
        DataGrid dataGrid = NewDataGrid();
        bool bDone = false;

        Assert.True(DbUtils.XLS_PrepareTableFromDataGrid(conn, dbFunc, dataGrid));
        Boxes(() => bDone = DbUtils.XLS_ConvertDataGridToExcel(null, conn, dbFunc, dataGrid, false, szFileName));

        Assert.True(bDone);
        Assert.Equal(new[] { new[] { "Code", "Amount" }, new[] { "M-007", "12" }, new[] { "M-008", "30" } }, ReadBack());
    }

    [Fact]
    public void SettingsDialog_OKExportsTheCheckedColumns()
    {
        ListView lvSrc = NewListView();
        DataGrid dataGrid = NewDataGrid();
        bool bListView = false, bDataGrid = false;

        DbUtils.XLS_PrepareTableFromListView(conn, dbFunc, lvSrc);
        // Answer clicks OK on the dialog and closes any other form, such as the success box that
        // follows.
        Boxes(() => bListView = DbUtils.XLS_ConvertListViewToExcel(null, conn, dbFunc, lvSrc, true, szFileName), frm => Answer(frm, true));
        Assert.True(bListView);
        Assert.Equal(new[] { new[] { "Name" }, new[] { "Sugar 'fine'" }, new[] { "Syrup" } }, ReadBack());

        DbUtils.XLS_PrepareTableFromDataGrid(conn, dbFunc, dataGrid);
        Boxes(() => bDataGrid = DbUtils.XLS_ConvertDataGridToExcel(null, conn, dbFunc, dataGrid, true, szFileName), frm => Answer(frm, true));
        Assert.True(bDataGrid);
        Assert.Equal(new[] { new[] { "Amount" }, new[] { "12" }, new[] { "30" } }, ReadBack());
    }

    [Fact]
    public void SettingsDialog_CancelExportsNothing()
    {
        ListView lvSrc = NewListView();
        bool bDone = true;

        DbUtils.XLS_PrepareTableFromListView(conn, dbFunc, lvSrc);
        // Cancel closes the dialog and ends the export with false, so the only caption seen is the
        // dialog's title and no file is created.
        Assert.Equal(new[] { "Export to Excel" }, Boxes(() => bDone = DbUtils.XLS_ConvertListViewToExcel(null, conn, dbFunc, lvSrc, true, szFileName), frm => Answer(frm, false)));

        Assert.False(bDone);
        Assert.False(File.Exists(szFileName));
    }
}
