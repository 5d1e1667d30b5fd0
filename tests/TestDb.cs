/*
 * Test base class that gives each test an open ODBC connection to a freshly seeded database. xUnit
 * builds a new instance for each test, so the constructor reruns the schema and reseeds every
 * table, and Dispose closes the connection. Insert adds one row by position, and Boxes runs a call
 * while closing or answering the forms it opens.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Windows.Forms;
using POSMySQL;

/// <summary>
/// Opens the test database, lays the schema anew with a small data set, and closes the message
/// boxes that DbUtils shows.
/// </summary>
public class TestDb : IDisposable
{
    /// <summary>
    /// DBUTILS_TEST_ODBC, when set, replaces the built-in connection string to a local MariaDB.
    /// </summary>
    public static string szConnStr = Environment.GetEnvironmentVariable("DBUTILS_TEST_ODBC") ??
        "Driver={MariaDB Unicode};Server=localhost;Database=dbutils_test;User=dbutils;Password=dbutils;";

    public OdbcConnection conn = new OdbcConnection(szConnStr);
    public CDBUtil dbFunc = new CDBUtil();

    public TestDb()
    {
        conn.Open();

        string szSchema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
        // The schema file is split on semicolons, and only pieces containing CREATE are run, so
        // any other statement in it is skipped.
        foreach (string szSql in szSchema.Split(';'))
        {
            if (szSql.Contains("CREATE"))
                dbFunc.sqlExecute(szSql, conn);
        }

        Insert("VendorGroup", 3, "Fresh", 1);
        Insert("Provinces", 10, "Bangkok", 1);
        Insert("TermOfPayment", 2, "Cash 30 days", 1);
        Insert("DocumentType", 1, 1, 1, "Receive", 1, 1, 0);
        Insert("DocumentType", 2, 1, 1, "Sale", -1, 1, 0);
        Insert("DocumentType", 10, 1, 1, "Monthly count", 0, 0, 1);
        // Document values follow the table's column order with no column list. The 10th value, 5,
        // matches the seeded ProductLevel row, and the 11th is a staff ID.
        Insert("Document", 100, 1, new DateTime(2026, 3, 5), "first", 1, 7, 2026, 3, 2, 5, 42, 0);
        Insert("Document", 101, 1, new DateTime(2026, 3, 20), "second", 2, 8, 2026, 3, 2, 5, 43, 100);
        Insert("Document", 102, 1, new DateTime(2026, 2, 28), "count", 10, 1, 2026, 2, 2, 5, 42, 0);
        // Material 7 holds price 1500 for amount 60 and 300 for 12, and material 8 holds 100 for
        // 10, which the cost tests average to 25 and 10.
        Insert("DocDetail", 1, 100, 1, 7, 1500m, 60m);
        Insert("DocDetail", 2, 101, 1, 7, 300m, 12m);
        Insert("DocDetail", 3, 100, 1, 8, 100m, 10m);
        Insert("DocDetailTemp", 4, 1);
        Insert("Property", 2569, 1);
        Insert("Materials", 7, "M-007", "Sugar", 1, 0);
        Insert("Materials", 8, "M-008", "Syrup", 2, 0);
        Insert("Materials", 9, "PF-009", "Dressing", 1, 0);
        Insert("Materials", 6, "M-006", "Old", 1, 1);
        Insert("MaterialComponent", 9, 7, 0.2m);
        Insert("MaterialComponent", 9, 8, 1.5m);
        Insert("UnitSmall", 1, "piece");
        Insert("UnitSmall", 2, "bottle");
        Insert("UnitLarge", 1, "piece");
        Insert("UnitLarge", 2, "dozen");
        Insert("UnitLarge", 3, "gross");
        Insert("UnitLarge", 4, "bottle");
        // Unit small 1 has ratios 1, 12 and 144, and unit small 2 has 1 and 12; the unit-text
        // tests break amounts down by these.
        Insert("UnitRatio", 1, 1, 1);
        Insert("UnitRatio", 1, 2, 12);
        Insert("UnitRatio", 1, 3, 144);
        Insert("UnitRatio", 2, 4, 1);
        Insert("UnitRatio", 2, 2, 12);
        Insert("ProductLevel", 5, "Main store");
        Insert("Staffs", 42, "Somchai", "Dee", 2);
        Insert("Staffs", 43, "Nok", "Noi", 3);
        Insert("StockHistory", 1);
        Insert("StockHistory", 6);

    } // End TestDb.


    public void Insert(string szTable, params object[] aryValue)
    {
        // One "?" placeholder per value, with no column list, so values must be given in the
        // table's column order and must cover every column.
        using (OdbcCommand cmd = new OdbcCommand("INSERT INTO " + szTable + " VALUES (" +
                                                 string.Join(", ", Array.ConvertAll(aryValue, v => "?")) + ")", conn))
        {
            foreach (object value in aryValue)
                cmd.Parameters.AddWithValue("?", value);

            cmd.ExecuteNonQuery();
        }

    } // End Insert.


    /// <summary>
    /// Runs the action while a timer on this thread answers each form that opens: frmAnswer when
    /// given, else the form is closed. Returns the captions of the forms that were answered.
    /// </summary>
    public static List<string> Boxes(Action action, Action<Form> frmAnswer = null)
    {
        List<string> lstCaption = new List<string>();
        // A WinForms Timer ticks only while a message loop runs, which the modal loop of a message
        // box or dialog provides, so it fires while the action waits on a form.
        Timer timer = new Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            foreach (Form frm in Application.OpenForms)
            {
                lstCaption.Add(frm.Text);
                if (frmAnswer != null)
                    frmAnswer(frm);
                else
                    frm.Close();
                // At most one form is handled per tick, so each tick records one caption and the
                // next form waits for the next 100 ms tick.
                return;
            }
        };

        timer.Start();
        try
        {
            action();
        }
        finally
        {
            // The timer is disposed even when the action throws, so no tick outlives the call.
            timer.Dispose();
        }

        return lstCaption;

    } // End Boxes.


    public void Dispose()
    {
        conn.Close();

    } // End Dispose.
}
