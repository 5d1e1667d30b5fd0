/*
 * Command-line sample that opens an ODBC connection from the first argument and looks up a
 * material by its code. It prints the material's name and an amount given in small units, written
 * as larger-unit text. It then prints the material's cost per small unit for the named inventory
 * over the current calendar month. Every lookup shares the one open connection and the one CDBUtil
 * helper.
 */
using System;
using System.Data.Odbc;
using POSMySQL;
using DbUtilsModule;

namespace DbUtilsExample
{
    class Example
    {
        /// <summary>
        /// Example.exe "connection string" MaterialCode InventoryName SmallAmount
        /// </summary>
        static void Main(string[] args)
        {
            OdbcConnection conn = new OdbcConnection(args[0]);
            conn.Open();

            CDBUtil dbFunc = new CDBUtil();

            int iMaterialID = DbUtils.GetMaterialIDFromMaterialCode(conn, dbFunc, null, args[1]);
            Console.WriteLine("Material : " + DbUtils.GetMaterialNameFromMaterialID(conn, dbFunc, iMaterialID));
            // The fourth argument must parse as an int and is an amount in the material's smallest
            // unit; int.Parse throws on anything else.
            Console.WriteLine("Amount   : " + DbUtils.ConvertSmallUnitToStringUnitRatio(conn, dbFunc, null, iMaterialID, int.Parse(args[3])));

            int iInvID = DbUtils.GetProductLevelIDFromProductLevelName(conn, dbFunc, args[2]);
            // Both bounds come from today's month and year, so the cost takes in only documents
            // dated within the current month.
            DateTime dtStart = DbUtils.GetStartDate(DateTime.Today.Month, DateTime.Today.Year);
            DateTime dtEnd = DbUtils.GetEndDate(DateTime.Today.Month, DateTime.Today.Year);
            float fPrice = DbUtils.CalcProductPricePerSmallUnit(conn, dbFunc, null, iMaterialID, iInvID, dtStart, dtEnd);

            Console.WriteLine("Cost     : " + fPrice + " per " + DbUtils.GetUnitSmallNameFromMaterialID(conn, dbFunc, null, iMaterialID) +
                              " (" + dtStart.ToString("yyyy-MM-dd") + " to " + dtEnd.ToString("yyyy-MM-dd") + ")");

            conn.Close();

        } // End Main.
    }
}
