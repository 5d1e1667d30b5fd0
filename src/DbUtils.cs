/*
 * Static helpers for a stock and purchasing program that works against an ODBC database. Each
 * lookup builds a SQL string and runs it through the passed CDBUtil's List method, using the
 * transaction overload when a transaction is given, then reads the first cell of the first row.
 * Failures are handled inside most methods by writing a block of log lines, often showing a
 * MessageBox, and returning a fallback such as 0, "", "0", "*" or "---", so callers test return
 * values rather than catch exceptions. Price helpers chain: per-small-unit prices come from summed
 * confirmed document movements, prefinish costs multiply those by recipe amounts, and the unit
 * helpers turn small-unit quantities into mixed-unit text. The Excel helpers work in pairs: a
 * Prepare method rebuilds the ExcelTable table from a ListView or DataGrid, then the matching
 * Convert method reads that table back and writes the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using POSMySQL;
using POSMySQL.POSControl;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Drawing;
using PinkieControls;
using XlsLibExport;

namespace DbUtilsModule
{
    public class DbUtils
    {
        /// <summary>
        /// The public static fields from here down are shared settings with no locking. Any code
        /// can read or change them, and nothing in this class reads or writes them after
        /// initialization.
        /// </summary>
        public static bool bSaveLog;
        public static string szLogFileName;
        public static long lLogFileSize; // Log File Size in KB
        public static bool chkVendorAccess;

        public static int iOrderType;
        /// <summary>
        /// Each of these four arrays has two elements that start at 0. The array objects themselves
        /// are shared, so writing one element changes what every reader sees.
        /// </summary>
        public static int[] iOrderGGroup = new int[2] { 0, 0 };
        public static int[] iOrderGDept = new int[2] { 0, 0 };
        public static int[] iOrderGMaterial = new int[2] { 0, 0 };
        public static int[] iOrderOMaterial = new int[2] { 0, 0 };

        /// <summary>
        /// Color.FromArgb takes alpha, red, green and blue in that order. Alpha 0xFF makes these
        /// colours fully opaque.
        /// </summary>
        public static Color clBkWnd = Color.FromArgb(0xFF, 0xFF, 0xE6, 0xC8);
        public static Color clBkList1 = Color.White;
        public static Color clBkList2 = Color.FromArgb(0xFF, 0xDF, 0xDF, 0xFF);

        public static bool bAlertDoc;
        public static int iTimerAlert;
        public static bool bTbarAlert;
        public static bool bPlaySound;
        public static string szSoundAlert;
        public static string szSoundPath;
        public static int iShowWindow;

        public static int iConfigStockType;    // 0-ต้นเดือน, 1-สิ้นเดือน
        public static bool bShowWeekly;

        /// <summary>
        /// Native entry points are bound on their first call, so a missing DLL or entry point
        /// throws DllNotFoundException or EntryPointNotFoundException at that call, not when the
        /// program starts.
        /// </summary>
        [DllImport("SynVC6Module.dll")]
        public static extern string GetDeviceCode();

        [DllImport("SynVC6Module.dll")]
        public static extern string GetDeviceCodeExternalHardDisk_CurrentDrive();

        /// <summary>
        /// The registration check method below is the only caller in this class. Its argument order
        /// differs from the wrapper's, which takes the product code first.
        /// </summary>
        [DllImport("SynVC6Module.dll")]
        public static extern int CheckThaiSoftwareSerialNumber(string szKeyCode, string szDeviceCode, string szRegCode, string szProductCode);


        /// <summary>
        /// Prepares text for use inside a single-quoted SQL literal. Each backslash is doubled and
        /// each single quote becomes two, so a'b\c becomes a''b\\c. Null turns into an empty
        /// string, so the literal ends up as ''. Every name or code lookup below passes its string
        /// argument through here before concatenation.
        /// </summary>
        private static string EscapeSqlString(string szValue)
        {
            if (szValue == null)
                return "";

            return szValue.Replace("\\", "\\\\").Replace("'", "''");

        } // End EscapeSqlString.


        /// <summary>
        /// Looks up a vendor group's name within one shop. string.Format puts the escaped ID inside
        /// quotes as {0} and the int shop ID bare as {1}. The result is the first row's name, a
        /// Thai not-found text when no row matches, or an empty string after an ODBC failure, so
        /// callers can tell the two failure cases apart.
        /// </summary>
        public static string FindVendorGroupName(OdbcConnection conn, CDBUtil dbFunc, string szVendorGroupID, int iShopID)
        {
            string sqlStr = "SELECT VendorGroupName FROM VendorGroup WHERE VendorGroupID='{0}' AND ShopID={1}";
            sqlStr = string.Format(sqlStr, EscapeSqlString(szVendorGroupID), iShopID);

            try
            {
                DataTable dtb = dbFunc.List(sqlStr, conn);

                // A NULL name in a matching row is not caught here: DBNull's ToString returns an
                // empty string, so it comes back as "".
                if (dtb.Rows.Count > 0)
                    return dtb.Rows[0][0].ToString();
                else
                    return "- ไม่พบกลุ่มผู้จัดจำหน่าย-";
            }
            catch (OdbcException odbcEx)
            {
                // The log entry has four lines: a header naming the method, the SQL text, the
                // driver message, and a blank line that separates entries. Most catch blocks below
                // repeat this shape.
                Log.WriteLog("***Error - DbUtils() - FindVendorGroupName().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                // The dialog is modal, so the method does not return its fallback until the user
                // closes it. The SQL text is shown to the user exactly as it was sent.
                MessageBox.Show("Error !!! Cannot connect database.\r\n\r\nSql: " + sqlStr,
                                "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return "";
            }


        } // End FindVendorGroupName.


        /// <summary>
        /// An unknown name shows a message and returns 0. If names are duplicated, the first row is
        /// used.
        /// </summary>
        public static int FindVendorGroupIDFromVendorGroupName(OdbcConnection conn, CDBUtil dbFunc, string szVendorGroupName)
        {
            // The name match is not limited by ShopID, so the same name in several shops also
            // resolves to the first row the database returns.
            string sqlStr = "SELECT VendorGroupID FROM VendorGroup WHERE VendorGroupName='" + EscapeSqlString(szVendorGroupName) + "'";

            try
            {
                DataTable dtb = dbFunc.List(sqlStr, conn);

                // The DBNull test must come before int.Parse, because DBNull's ToString is an
                // empty string and int.Parse would throw FormatException on it.
                if (dtb.Rows.Count == 0 || dtb.Rows[0][0] == DBNull.Value)
                {
                    MessageBox.Show("Error! ไม่พบ VendorGroupID จาก VendorGroupName=" + szVendorGroupName,
                                    "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 0;
                }

                // int.Parse throws FormatException for a non-numeric ID. Only OdbcException is
                // caught below, so that exception would reach the caller.
                return int.Parse(dtb.Rows[0][0].ToString());
            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - FindVendorGroupIDFromVendorGroupName().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! FindVendorGroupIDFromVendorGroupName.\r\n\r\nSql: " + sqlStr,
                                "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }

        } // End FindVendorGroupIDFromVendorGroupName.


        /// <summary>
        /// Fails quietly. A missing province and an ODBC error both return an empty string; only
        /// the error is logged, and no dialog is shown.
        /// </summary>
        public static string FindProvinceName(OdbcConnection conn, CDBUtil dbFunc, string szProvinceID, int iLangID)
        {
            string sqlStr = "SELECT ProvinceName FROM Provinces WHERE ProvinceID='" + EscapeSqlString(szProvinceID) + "' AND LangID=" + iLangID;

            try
            {
                DataTable dtb = dbFunc.List(sqlStr, conn);

                if (dtb.Rows.Count == 0)
                    return "";
                else
                    return dtb.Rows[0][0].ToString();
            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - FindProvinceName().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                return "";
            }

        } // End FindProvinceName.




        /// <summary>
        /// Returns the province ID as text. The string "0" stands for both not found and ODBC
        /// failure, so callers cannot tell those apart. Matching is on the name alone, across every
        /// LangID.
        /// </summary>
        public static string FindProvinceIDFromProvinceName(OdbcConnection conn, CDBUtil dbFunc, string szProvinceName)
        {
            string sqlStr = "SELECT ProvinceID FROM Provinces WHERE ProvinceName='" + EscapeSqlString(szProvinceName) + "'";

            try
            {
                DataTable dtb = dbFunc.List(sqlStr, conn);

                if (dtb.Rows.Count == 0)
                    return "0";
                else
                    return dtb.Rows[0][0].ToString();
            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - FindProvinceIDFromProvinceName().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                return "0";
            }

        } // End FindProvinceIDFromProvinceName.


        /// <summary>
        /// An unknown ID, or a NULL description, returns an empty string.
        /// </summary>
        public static string FindTermOfPayment(OdbcConnection conn, CDBUtil dbFunc, string szTermPaymentID, int iLangID)
        {
            string sqlStr = "SELECT Description FROM TermOfPayment WHERE TermOfPaymentID='" + EscapeSqlString(szTermPaymentID) + "' AND LangID=" + iLangID;

            try
            {
                DataTable dtb = dbFunc.List(sqlStr, conn);

                // Both a missing row and a NULL Description end here with "", which is the same
                // value the ODBC failure path returns after its dialog.
                if (dtb.Rows.Count == 0 || dtb.Rows[0][0] == DBNull.Value)
                    return "";

                return dtb.Rows[0][0].ToString();
            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - FindTermOfPayment().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! DbUils.FindTermOfPayment.\r\n\r\n\r\nSql: " + sqlStr,
                                "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return "";
            }

        } // End FindTermOfPayment.


        /// <summary>
        /// Matches Description alone, across all LangID values. The same text stored in two
        /// languages returns whichever row the database lists first. Not found shows a dialog and
        /// returns 0.
        /// </summary>
        public static int FindTermOfPaymentIDFromTermOfPaymentName(OdbcConnection conn, CDBUtil dbFunc, string szTermPayment)
        {
            string sqlStr = "SELECT TermOfPaymentID FROM TermOfPayment WHERE Description='" + EscapeSqlString(szTermPayment) + "'";

            try
            {
                DataTable dtb = dbFunc.List(sqlStr, conn);

                if (dtb.Rows.Count == 0 || dtb.Rows[0][0] == DBNull.Value)
                {
                    MessageBox.Show("Error! ไม่พบ PaymenID จาก PaymentName=" + szTermPayment,
                                    "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 0;
                }

                return int.Parse(dtb.Rows[0][0].ToString());
            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - FindTermOfPaymentIDFromTermOfPaymentName().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! DbUtils.FindTermOfPaymentIDFromTermOfPaymentName.\r\n\r\n\r\nSql: " + sqlStr,
                                "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }


        } // End FindTermOfPaymentIDFromTermOfPaymentName.



        /// <summary>
        /// Builds an ODBC timestamp escape literal that can be pasted into SQL text.
        /// InvariantCulture fixes the Gregorian calendar and ASCII digits whatever the thread
        /// culture is. The pattern stops at whole seconds, so milliseconds are dropped.
        /// </summary>
        public static string FormatDateTime(DateTime dt)
        {
            System.Globalization.CultureInfo format = System.Globalization.CultureInfo.InvariantCulture;
            return "{ ts '" + dt.ToString("yyyy-MM-dd HH:mm:ss", format) + "' }";

        } // End FormatDateTime.


        /// <summary>
        /// Builds an ODBC date escape literal in the same way. The time of day is dropped, which is
        /// why the price queries below compare against the day after the end date to make the end
        /// inclusive.
        /// </summary>
        public static string FormatDate(DateTime dt)
        {
            System.Globalization.CultureInfo format = System.Globalization.CultureInfo.InvariantCulture;
            return "{ d '" + dt.ToString("yyyy-MM-dd", format) + "' }";

        } // End FormatDate.


        /// <summary>
        /// Returns the date cell through ToString, so its text format follows the current culture
        /// and the column type the driver reports. A caller that parses it back must use the same
        /// culture. A missing document returns an empty string, and so does an ODBC failure after
        /// its dialog.
        /// </summary>
        public static string GetDocDateFromDocumentID(OdbcConnection conn, CDBUtil dbFunc, int iDocumentID, int iShopID)
        {
            string sqlStr = "SELECT DocumentDate FROM Document WHERE DocumentID=" + iDocumentID + " AND ShopID=" + iShopID;
            DataTable dtb;

            try
            {
                dtb = dbFunc.List(sqlStr, conn);

                if (dtb.Rows.Count == 0)
                    return "";

                return dtb.Rows[0][0].ToString();    // ClientAssessDateTime

            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - GetDocDateFromDocumentID().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! DbUtils.GetDocDateFromDocumentID().\r\n\r\n\r\nSql: " + sqlStr, "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return "";
            }

        } // End GetDocDateFromDocumentID.


        /// <summary>
        /// A NULL remark and a missing document both come back as an empty string, because DBNull's
        /// ToString is empty.
        /// </summary>
        public static string GetRemarkFromDocumentID(OdbcConnection conn, CDBUtil dbFunc, int iDocumentID, int iShopID)
        {
            string sqlStr = "SELECT Remark FROM Document WHERE DocumentID=" + iDocumentID + " AND ShopID=" + iShopID;
            DataTable dtb;

            try
            {
                dtb = dbFunc.List(sqlStr, conn);

                if (dtb.Rows.Count == 0)
                    return "";

                return dtb.Rows[0][0].ToString();

            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - GetRemarkFromDocumentID().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! DbUtils.GetRemarkFromDocumentID().\r\n\r\n\r\nSql: " + sqlStr, "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return "";
            }

        } // End GetRemarkFromDocumentID.


        /// <summary>
        /// The name is filtered by type, language and shop together. If no row matches all three,
        /// the result is an empty string, the same value the error path returns.
        /// </summary>
        public static string GetDocumentTypeName(OdbcConnection conn, CDBUtil dbFunc, int iDocTypeID, int iLangID, int iShopID)
        {
            string sqlStr = "SELECT DocumentTypeName FROM DocumentType WHERE DocumentTypeID=" + iDocTypeID + " AND LangID=" + iLangID +
                            " AND ShopID=" + iShopID;
            DataTable dtb;

            try
            {
                dtb = dbFunc.List(sqlStr, conn);

                if (dtb.Rows.Count == 0)
                    return "";

                return dtb.Rows[0][0].ToString();

            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - GetDocumentTypeName().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! DbUtils.GetDocumentTypeName().\r\n\r\n\r\nSql: " + sqlStr, "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return "";
            }

        } // End GetDocumentTypeName.



        /// <summary>
        /// Returns the largest DocumentID in the shop. It returns 0 when the shop has no documents
        /// and also when the query fails. Passing the caller's transaction runs the read inside it,
        /// so rows inserted earlier in that transaction are counted.
        /// </summary>
        public static int GetMaxDocumentID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iShopID)
        {
            string sqlStr = "SELECT MAX(DocumentID) FROM Document WHERE ShopID=" + iShopID;
            DataTable dtb;

            try
            {
                if (dbTrans == null)
                    dtb = dbFunc.List(sqlStr, conn);
                else
                    dtb = dbFunc.List(sqlStr, conn, dbTrans);

                // An aggregate without GROUP BY returns exactly one row, so Rows[0] exists even
                // when nothing matches. The empty case shows up as DBNull, not as zero rows.
                if (dtb.Rows[0][0] == DBNull.Value) return 0;

                return Convert.ToInt32(dtb.Rows[0][0].ToString());

            }
            catch (OdbcException)
            {
                // This failure is silent: nothing is logged and no dialog appears. The 0 returned
                // here is indistinguishable from an empty shop.
                return 0;
            }


        } // End GetMaxDocumentID.



        /// <summary>
        /// Returns the highest DocDetailID across every document of the shop. Unlike
        /// GetMaxDocumentID, a failure here shows a dialog but writes no log entry.
        /// </summary>
        public static int GetMaxDocDetailIDFromDocDetail(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iShopID)
        {
            string sqlStr = "SELECT MAX(DocDetailID) FROM DocDetail WHERE ShopID=" + iShopID;
            DataTable dtb;

            try
            {
                if (dbTrans == null)
                    dtb = dbFunc.List(sqlStr, conn);
                else
                    dtb = dbFunc.List(sqlStr, conn, dbTrans);

                if (dtb.Rows[0][0] == DBNull.Value) return 0;

                return int.Parse(dtb.Rows[0][0].ToString());
            }
            catch (OdbcException)
            {
                MessageBox.Show("Error !!! GetMaxDocDetailID.\r\n\r\n\r\nSql: " + sqlStr, "< Error odbc >", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return 0;
            }


        } // End GetMaxDocDetailIDFromDocDetail.


        /// <summary>
        /// Overload that narrows the maximum to one document's detail rows. A document with no
        /// detail rows gives 0 through the DBNull branch.
        /// </summary>
        public static int GetMaxDocDetailIDFromDocDetail(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iShopID, int iDocumentID)
        {
            string sqlStr = "SELECT MAX(DocDetailID) FROM DocDetail WHERE ShopID=" + iShopID + " AND DocumentID=" + iDocumentID;
            DataTable dtb;

            try
            {
                if (dbTrans == null)
                    dtb = dbFunc.List(sqlStr, conn);
                else
                    dtb = dbFunc.List(sqlStr, conn, dbTrans);

                if (dtb.Rows[0][0] == DBNull.Value) return 0;

                return int.Parse(dtb.Rows[0][0].ToString());
            }
            catch (OdbcException)
            {
                MessageBox.Show("Error !!! GetMaxDocDetailID.\r\n\r\n\r\nSql: " + sqlStr, "< Error odbc >", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return 0;
            }


        } // End GetMaxDocDetailIDFromDocDetail.


        /// <summary>
        /// Same pattern against the DocDetailTemp table. Empty input and failure both return 0
        /// silently.
        /// </summary>
        public static int GetMaxDocDetailIDFromDocDetailTemp(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iShopID)
        {
            string sqlStr = "SELECT MAX(DocDetailID) FROM DocDetailTemp WHERE ShopID=" + iShopID;
            DataTable dtb;

            try
            {
                if (dbTrans == null)
                    dtb = dbFunc.List(sqlStr, conn);
                else
                    dtb = dbFunc.List(sqlStr, conn, dbTrans);

                if (dtb.Rows[0][0] == DBNull.Value) return 0;

                return Convert.ToInt32(dtb.Rows[0][0].ToString());
            }
            catch (OdbcException)
            {
                return 0;
            }


        } // End GetMaxDocDetailIDFromDocDetailTemp.



        /// <summary>
        /// The maximum is scoped to one document type, shop, year and month. A type with no
        /// documents yet in a month therefore gives 0 for that month, whatever earlier months hold.
        /// </summary>
        public static int GetMaxDocumentNumber(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iDocTypeID, int iShopID, int iYear, int iMonth)
        {
            string sqlStr = "SELECT MAX(DocumentNumber) FROM Document " +
                            "WHERE  DocumentTypeID=" + iDocTypeID + " AND ShopID=" + iShopID + " AND DocumentYear=" + iYear +
                            " AND DocumentMonth=" + iMonth;


            DataTable dtb;

            try
            {
                if (dbTrans == null)
                    dtb = dbFunc.List(sqlStr, conn);
                else
                    dtb = dbFunc.List(sqlStr, conn, dbTrans);

                if (dtb.Rows[0][0] == DBNull.Value) return 0;

                return Convert.ToInt32(dtb.Rows[0][0].ToString());
            }
            catch (OdbcException)
            {
                return 0;
            }


        } // End GetMaxDocumentNumber.


        /// <summary>
        /// Reads the first row of Property. An empty Property table makes Rows[0] throw
        /// IndexOutOfRangeException, and a NULL value makes Convert.ToInt32("") throw
        /// FormatException. Neither is an OdbcException, so both reach the caller.
        /// </summary>
        public static int GetYearSetting(OdbcConnection conn, CDBUtil dbFunc)
        {
            string sqlStr = "SELECT YearSetting FROM Property";
            DataTable dtb;

            try
            {
                dtb = dbFunc.List(sqlStr, conn);

                return Convert.ToInt32(dtb.Rows[0][0].ToString());
            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - GetYearSetting().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! DbUtils.GetYearSetting().\r\n\r\n\r\nSql: " + sqlStr, "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }

        } // End GetYearSetting.


        /// <summary>
        /// Takes the month first and the year second, the reverse of the DateTime constructor. A
        /// month outside 1 to 12 throws ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime GetStartDate(int iMonth, int iYear)
        {
            DateTime dtStart = new DateTime(iYear, iMonth, 1);
            return dtStart;

        } // End GetStartDate.



        public static DateTime GetEndDate(int iMonth, int iYear)
        {
            // DaysInMonth accounts for leap years, so month 2 gives day 29 in a leap year and day
            // 28 otherwise. The result is midnight at the start of that last day, which is why the
            // inclusive range queries below add a day before comparing.
            DateTime dtEnd = new DateTime(iYear, iMonth, DateTime.DaysInMonth(iYear, iMonth));
            return dtEnd;

        } // End GetEndDate.


        /// <summary>
        /// Average price of one smallest unit of a product at one product level over a date range.
        /// It divides the sum of net prices by the sum of small-unit amounts, both weighted by the
        /// document type's MovementInStock and taken only from status-2 documents whose type counts
        /// in profit and loss. Example: a net sum of 120 and a small-amount sum of 48 give 2.5. An
        /// empty, NULL or zero sum returns 0, and so does an ODBC failure after a log entry and a
        /// dialog.
        /// </summary>
        public static float CalcProductPricePerSmallUnit(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans
                                                        , int iProductID, int iInvID, DateTime dtStartDate, DateTime dtEndDate)
        {
            string sqlStr;
            DataTable dtb;
            float fUnitNetPrice, fSmallAmount, fResult;

            // 1. หา Net Price จาก รายการ ยกยอดมา (s) ของ Current Year

            sqlStr = "SELECT SUM(DocDetail.ProductNetPrice*DocumentType.MovementInStock) AS NetPrice FROM DocDetail, DocumentType, Document " +
                     "WHERE " +
                     "Document.DocumentID=DocDetail.DocumentID AND " +
                     "Document.ShopID=DocDetail.ShopID AND " +
                     "Document.DocumentTypeID=DocumentType.DocumentTypeID AND " +
                     "Document.ShopID=DocumentType.ShopID  AND " +
                     "Document.DocumentDate>=" + FormatDate(dtStartDate) + " AND " +
                     "Document.DocumentDate<" + FormatDate(dtEndDate.AddDays(1)) + " AND " +
                     "DocumentType.LangID=1 AND " +
                     "DocumentType.CalculateInProfitLoss=1 AND " +
                     "Document.DocumentStatus=2 AND " +
                     "DocDetail.ProductID=" + iProductID + " AND Document.ProductLevelID=" + iInvID + " GROUP BY DocDetail.ProductID";
            // The lower bound is inclusive and the upper bound is strictly less than the day after
            // dtEndDate. Every time of day on the end date is therefore included, for example an
            // end on a month's last day stops at midnight of the next month's first day.
            try
            {
                if (dbTrans == null)
                    dtb = dbFunc.List(sqlStr, conn);
                else
                    dtb = dbFunc.List(sqlStr, conn, dbTrans);

                // GROUP BY on a single product yields either no row or one row. No row means no
                // confirmed movements in the range, and a SUM over NULL prices gives DBNull; the
                // price comes back as 0 for both.
                if (dtb.Rows.Count == 0 || dtb.Rows[0][0] == DBNull.Value) return 0;

                fUnitNetPrice = float.Parse(dtb.Rows[0][0].ToString());

                // A zero net price returns before the second query runs, so a product whose
                // movements net to zero costs 0 without a further round trip.
                if (fUnitNetPrice == 0) return 0;


                // 2. หา UnitSmallAmount ของรายการ ยกยอดมา เพื่อจะได้คำนวณ unit ต่อ ชิ้น

                sqlStr = "SELECT SUM(DocDetail.UnitSmallAmount*DocumentType.MovementInStock) AS Amount FROM DocDetail, DocumentType, Document " +
                            "WHERE " +
                            "Document.DocumentID=DocDetail.DocumentID AND " +
                            "Document.ShopID=DocDetail.ShopID AND " +
                            "Document.DocumentTypeID=DocumentType.DocumentTypeID AND " +
                            "Document.ShopID=DocumentType.ShopID  AND " +
                            "Document.DocumentDate>=" + FormatDate(dtStartDate) + " AND " +
                            "Document.DocumentDate<" + FormatDate(dtEndDate.AddDays(1)) + " AND " +
                            "DocumentType.LangID=1 AND " +
                            "DocumentType.CalculateInProfitLoss=1 AND " +
                            "Document.DocumentStatus=2 AND " +
                            "DocDetail.ProductID=" + iProductID + " AND Document.ProductLevelID=" + iInvID + " GROUP BY DocDetail.ProductID";

                // The second query repeats the first query's joins and filters and only changes
                // the summed column. The two WHERE clauses must stay identical, or the quotient
                // would mix two different sets of rows.
                if (dbTrans == null)
                    dtb = dbFunc.List(sqlStr, conn);
                else
                    dtb = dbFunc.List(sqlStr, conn, dbTrans);


                // Only DBNull is tested here, not an empty result. Reading Rows[0] relies on the
                // first query having found a row for the same filters.
                if (dtb.Rows[0][0] == DBNull.Value) return 0;

                fSmallAmount = float.Parse(dtb.Rows[0][0].ToString());

                if (fSmallAmount == 0) return 0;

                try
                {
                    // Example: 120 / 48 = 2.5 per smallest unit. The zero test just above is what
                    // keeps the divisor nonzero at this point.
                    fResult = fUnitNetPrice / fSmallAmount;

                    return fResult;
                }
                catch (DivideByZeroException divEx)
                {
                    Log.WriteLog("***Error - DbUtils() - CalcProductPricePerSmallUnit().");
                    Log.WriteLog("** Error - Error divide by zero ! Sum of Unit Small Amount is zero (0).");
                    Log.WriteLog("** Error SQL : " + sqlStr);
                    Log.WriteLog("*  Error : " + divEx.Message);
                    Log.WriteLog("");

                    MessageBox.Show("Error divide by zero ! Sum of Unit Small Amount is zero (0).\r\n\r\nไม่พบข้อมูลรายการยกยอดมา ของ ProductID=" + iProductID,
                                    "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return 0;
                }


            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - CalcProductPricePerSmallUnit().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! DbUtils.CalcProductPricePerSmallUnit().\r\n\r\n\r\nSql: " + sqlStr,
                                "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }


        } // End CalcProductPricePerSmallUnit.


        /// <summary>
        /// Prices a prefinish from its recipe rows in MaterialComponent. For each component it
        /// takes the per-small-unit price from CalcProductPricePerSmallUnit, multiplies by
        /// MaterialAmount, and sums. Example: components priced 2.5 and 4 with amounts 3 and 0.5
        /// give 7.5 + 2 = 9.5. A prefinish with no recipe shows a message and returns 0. A
        /// component with no priced movements adds 0, so the total is lower without any notice.
        /// </summary>
        public static float CalcPreFinishPricePerSmallUnit(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans
                                                         , int iPreFinishID, int iInvID, DateTime dtStartDate, DateTime dtEndDate)
        {
            // Loop วัตถุดิบที่เป็นส่วนประกอบของ PreFinish ที่เลือกนี้ และคำนวณหาราคาจาก CalcProductPricePerSmallUnit
            string sqlStr = "SELECT SelMaterialID, MaterialAmount FROM MaterialComponent WHERE MaterialID=" + iPreFinishID;

            // There is no try here, so an ODBC failure on the recipe query propagates to the
            // caller. Failures inside CalcProductPricePerSmallUnit are handled there and arrive as
            // 0.
            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count <= 0)
            {
                MessageBox.Show("Cannot find MaterialComponent of this PreFinish = " + iPreFinishID +
                                "\r\n\r\nPreFinish ที่เลือกนี้ ไม่มีสูตรในการสร้าง. โปรดตรวจสอบใหม่อีกครั้ง.\t",
                                "< Warning >", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return 0;
            }

            float fPreFinishPrice = 0;

            for (int i = 0; i < dtb.Rows.Count; i++)
            {
                // Each component runs up to two more queries, so a recipe of n components runs at
                // most 1 + 2n queries. MaterialAmount goes through decimal before the float cast,
                // so a NULL amount throws InvalidCastException here.
                fPreFinishPrice += CalcProductPricePerSmallUnit(conn, dbFunc, dbTrans, Convert.ToInt32(dtb.Rows[i]["SelMaterialID"].ToString()), iInvID
                                                                , dtStartDate, dtEndDate) * (float)Convert.ToDecimal(dtb.Rows[i]["MaterialAmount"]);
            }

            return fPreFinishPrice;

        } // End CalcPreFinishPricePerSmallUnit.


        /// <summary>
        /// Returns the cost one component contributes to a prefinish: its recipe amount times its
        /// per-small-unit price. Example: amount 3 at 2.5 gives 7.5, the same term
        /// CalcPreFinishPricePerSmallUnit adds for that component.
        /// </summary>
        public static float CalcMaterialPriceOfPreFinish(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans
                                                       , int iPreFinishID, int iMaterialID, int iInvID, DateTime dtStartDate, DateTime dtEndDate)
        {
            // 1. ดึง Material Amount จาก MaterialComponent of PreFinish
            string sqlStr = "SELECT MaterialAmount FROM MaterialComponent WHERE MaterialID=" + iPreFinishID + " AND SelMaterialID=" + iMaterialID;

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - CalcMaterialPriceOfPreFinish().");
                Log.WriteLog("** Error - Cannot find MaterialComponent = " + iMaterialID + " of this PreFinish = " + iPreFinishID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Cannot find MaterialComponent = " + iMaterialID + " of this PreFinish = " + iPreFinishID +
                                "\r\n\r\nMaterial ที่เลือกนี้ ไม่มีวัตถุดิบนี้ในการสร้าง. โปรดตรวจสอบใหม่อีกครั้ง.\t",
                                "< Warning >", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return 0;
            }

            float fMaterialAmount;
            float fPricePerSmallUnit;

            // If the component appears on more than one recipe row, only the first row's amount is
            // used.
            fMaterialAmount = float.Parse(dtb.Rows[0][0].ToString());

            // 2. หา พรต่อ หน่วย ย่อยที่สุด
            fPricePerSmallUnit = CalcProductPricePerSmallUnit(conn, dbFunc, dbTrans, iMaterialID, iInvID, dtStartDate, dtEndDate);

            return fPricePerSmallUnit * fMaterialAmount;

        } // End CalcMaterialPriceOfPreFinish.


        /// <summary>
        /// Only rows with Deleted=0 match, so a code that belongs only to deleted materials counts
        /// as not found. Not found logs, shows a dialog and returns 0. ODBC errors are not caught
        /// here.
        /// </summary>
        public static int GetMaterialIDFromMaterialCode(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, string szMaterialCode)
        {
            string sqlStr = "SELECT MaterialID FROM Materials WHERE Deleted=0 AND MaterialCode='" + EscapeSqlString(szMaterialCode) + "'";

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetMaterialIDFromMaterialCode().");
                Log.WriteLog("** Error - Cannot find this MaterialCode=" + szMaterialCode);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this MaterialCode=" + szMaterialCode,
                                "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
            else
                return Convert.ToInt32(dtb.Rows[0][0].ToString());

        } // End GetMaterialIDFromMaterialCode.


        /// <summary>
        /// Reads the material's smallest-unit ID, skipping deleted materials. Not found gives 0
        /// after a log entry and a dialog.
        /// </summary>
        public static int GetUnitSmallIDFromMaterialID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iMaterialID)
        {
            string sqlStr = "SELECT UnitSmallID FROM Materials WHERE Deleted=0 AND MaterialID=" + iMaterialID;

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetUnitSmallIDFromMaterialID().");
                Log.WriteLog("** Error - Cannot find this MaterialID=" + iMaterialID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this MaterialID=" + iMaterialID, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
            else
                return Convert.ToInt32(dtb.Rows[0][0].ToString());

        } // End GetUnitSmallIDFromMaterialID.


        /// <summary>
        /// Returns the name for a UnitSmall ID. Not found gives an empty string after a log entry
        /// and a dialog.
        /// </summary>
        public static string GetUnitSmallNameFromUnitSmallID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iUnitSmallID)
        {
            string sqlStr = "SELECT UnitSmallName FROM UnitSmall WHERE UnitSmallID=" + iUnitSmallID;

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetUnitSmallNameFromUnitSmallID().");
                Log.WriteLog("** Error - Cannot find this UnitSmallID=" + iUnitSmallID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this UnitSmallID=" + iUnitSmallID, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
            else
                return dtb.Rows[0][0].ToString();

        } // End GetUnitSmallNameFromUnitSmallID.


        /// <summary>
        /// Unlike the two lookups above, this join has no Deleted filter, so deleted materials
        /// still resolve to a unit name.
        /// </summary>
        public static string GetUnitSmallNameFromMaterialID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iMaterialID)
        {
            string sqlStr = "SELECT UnitSmall.UnitSmallName FROM UnitSmall, Materials " +
                            "WHERE Materials.UnitSmallID=UnitSmall.UnitSmallID AND Materials.MaterialID=" + iMaterialID;

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetUnitSmallNameFromMaterialID().");
                Log.WriteLog("** Error - Cannot find this MaterialID=" + iMaterialID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this MaterialID=" + iMaterialID, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
            else
                return dtb.Rows[0][0].ToString();

        } // End GetUnitSmallNameFromMaterialID.


        /// <summary>
        /// Returns the UnitLarge name at index 1 of the material's units, ordered by ascending
        /// ratio: the next unit above the one with the smallest ratio. Example: ratios 1, 12 and
        /// 144 give the name on the ratio-12 row. Fewer than two rows logs, shows a dialog and
        /// returns an empty string.
        /// </summary>
        public static string GetUnitSmallName2FromMaterialID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iMaterialID)
        {
            string sqlStr = "SELECT UnitLarge.UnitLargeName FROM UnitLarge, UnitSmall, UnitRatio, Materials " +
                            "WHERE Materials.UnitSmallID=UnitSmall.UnitSmallID AND UnitRatio.UnitSmallID=Materials.UnitSmallID AND " +
                            "UnitRatio.UnitSmallID=UnitSmall.UnitSmallID AND UnitRatio.UnitLargeID=UnitLarge.UnitLargeID AND Materials.MaterialID=" +
                            iMaterialID + " ORDER BY UnitRatio.UnitSmallRatio ASC";
            // *** ORDER BY UnitRatio.UnitSmallRatio ASC เรียงจาก หน่วย ย่อยสุด ไป หน่วย ใหญ่สุด

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count < 2)
            {
                Log.WriteLog("***Error - DbUtils() - GetUnitSmallName2FromMaterialID().");
                Log.WriteLog("** Error - Cannot find this second unit of MaterialID=" + iMaterialID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this second unit of MaterialID=" + iMaterialID, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
            else
                return dtb.Rows[1][0].ToString();

        } // End GetUnitSmallName2FromMaterialID.



        /// <summary>
        /// iOrderUnit is a zero-based index into the material's ratios in ascending order. With
        /// ratios 1, 12 and 144, index 0 gives 1, index 2 gives 144, and index 3 logs, shows a
        /// dialog and returns 0. A negative index passes the range test and makes the Rows indexer
        /// throw.
        /// </summary>
        public static int GetUnitSmallRatioFromMaterialID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iMaterialID, int iOrderUnit)
        {
            // ORDER BY UnitRatio.UnitSmallRatio ASC เรียงจาก หน่วย ย่อยสุด ไป หน่วย ใหญ่สุด
            string sqlStr = "SELECT UnitRatio.UnitSmallRatio FROM UnitLarge, UnitSmall, UnitRatio, Materials " +
                            "WHERE Materials.UnitSmallID=UnitSmall.UnitSmallID AND UnitRatio.UnitSmallID=Materials.UnitSmallID AND " +
                            "UnitRatio.UnitSmallID=UnitSmall.UnitSmallID AND UnitRatio.UnitLargeID=UnitLarge.UnitLargeID AND Materials.MaterialID=" +
                            iMaterialID + " ORDER BY UnitRatio.UnitSmallRatio ASC";

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (iOrderUnit >= dtb.Rows.Count)
            {
                Log.WriteLog("***Error - DbUtils() - GetUnitSmallRatioFromMaterialID().");
                Log.WriteLog("** Error - Cannot find this ratio because of iOrderUnit > MaxUnitType.");
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this ratio because of iOrderUnit > MaxUnitType.", "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
            else
                return int.Parse(dtb.Rows[iOrderUnit][0].ToString());

        } // End GetUnitSmallRatioFromMaterialID.



        /// <summary>
        /// Runs the same query and ordering as GetUnitSmallRatioFromMaterialID but returns the unit
        /// name. The same index therefore gives a matching ratio and name pair, and that pairing
        /// holds only while both queries keep the same joins and ORDER BY.
        /// </summary>
        public static string GetUnitNameRatioFromMaterialID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iMaterialID, int iOrderUnit)
        {
            string sqlStr = "SELECT UnitLarge.UnitLargeName FROM UnitLarge, UnitSmall, UnitRatio, Materials " +
                            "WHERE Materials.UnitSmallID=UnitSmall.UnitSmallID AND UnitRatio.UnitSmallID=Materials.UnitSmallID AND " +
                            "UnitRatio.UnitSmallID=UnitSmall.UnitSmallID AND UnitRatio.UnitLargeID=UnitLarge.UnitLargeID AND Materials.MaterialID=" +
                            iMaterialID + " ORDER BY UnitRatio.UnitSmallRatio ASC";
            // *** ORDER BY UnitRatio.UnitSmallRatio ASC เรียงจาก หน่วย ย่อยสุด ไป หน่วย ใหญ่สุด

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (iOrderUnit >= dtb.Rows.Count)
            {
                Log.WriteLog("***Error - DbUtils() - GetUnitNameRatioFromMaterialID().");
                Log.WriteLog("** Error - Cannot find this ratio because of iOrderUnit > MaxUnitType.");
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this ratio because of iOrderUnit > MaxUnitType.", "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
            else
                return dtb.Rows[iOrderUnit][0].ToString();

        } // End GetUnitNameRatioFromMaterialID.



        /// <summary>
        /// Counts the material's UnitRatio rows. ConvertSmallUnitToStringUnitRatio uses this count
        /// as the number of indexes to walk. This join leaves out UnitLarge and UnitSmall, which
        /// the ratio and name queries require, so the walk assumes every UnitRatio row has matches
        /// in both.
        /// </summary>
        public static int FindTotalAmountOfUnit(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, int iMaterialID)
        {
            // Count row ใน UnitRatio ซึ่งมี UnitSmallID ตาม MaterialID ที่เลือกนี้ 
            string sqlStr = "SELECT COUNT(*) FROM UnitRatio, Materials " +
                            "WHERE UnitRatio.UnitSmallID=Materials.UnitSmallID AND Materials.MaterialID=" + iMaterialID;

            try
            {
                DataTable dtb;

                if (dbTrans == null)
                    dtb = dbFunc.List(sqlStr, conn);
                else
                    dtb = dbFunc.List(sqlStr, conn, dbTrans);

                // COUNT(*) returns one row even when nothing matches, so Rows[0] exists and a
                // material with no ratios gives 0.
                return int.Parse(dtb.Rows[0][0].ToString());
            }
            catch (OdbcException odbcEx)
            {
                Log.WriteLog("***Error - DbUtils() - FindTotalAmountOfUnit().");
                Log.WriteLog("** Error SQL : " + sqlStr);
                Log.WriteLog("*  Error : " + odbcEx.Message);
                Log.WriteLog("");

                MessageBox.Show("Error !!! Cannot connect database.\r\n\r\n\r\nSql: " + sqlStr,
                                "< Error odbc >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }

        } // End FindTotalAmountOfUnit.



        /// <summary>
        /// Resolves a product level by name with no try block, so ODBC errors reach the caller. An
        /// unknown name logs, shows a dialog and returns 0.
        /// </summary>
        public static int GetProductLevelIDFromProductLevelName(OdbcConnection conn, CDBUtil dbFunc, string szProductLevelName)
        {
            string sqlStr = "SELECT ProductLevelID FROM ProductLevel WHERE ProductLevelName='" + EscapeSqlString(szProductLevelName) + "'";

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetProductLevelIDFromProductLevelName().");
                Log.WriteLog("** Error - Cannot find this Inventory Name=" + szProductLevelName);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this Inventory Name=" + szProductLevelName, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
            else
                return Convert.ToInt32(dtb.Rows[0][0].ToString());

        } // End GetProductLevelIDFromProductLevelName.


        /// <summary>
        /// An unknown ID returns "*" rather than an empty string, so callers comparing against ""
        /// will not see this failure.
        /// </summary>
        public static string GetProductLevelNameFromProductLevelID(OdbcConnection conn, CDBUtil dbFunc, int iProductLevelID)
        {
            string sqlStr = "SELECT ProductLevelName FROM ProductLevel WHERE ProductLevelID=" + iProductLevelID;

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetProductLevelNameFromProductLevelID().");
                Log.WriteLog("** Error - Cannot find this ProductLevelID=" + iProductLevelID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this ProductLevelID=" + iProductLevelID, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "*";
            }
            else
                return dtb.Rows[0][0].ToString();

        } // End GetProductLevelNameFromProductLevelID.


        /// <summary>
        /// Joins first and last name with one space. A NULL part becomes an empty string and leaves
        /// a stray leading or trailing space. Not found returns "---".
        /// </summary>
        public static string GetStaffFullNameFromStaffID(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            // Find StaffName จาก StaffID
            string sqlStr = "SELECT StaffFirstName, StaffLastName FROM Staffs WHERE StaffID=" + iStaffID;

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetStaffFullNameFromStaffID().");
                Log.WriteLog("** Error - Cannot find this StaffID=" + iStaffID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this StaffID=" + iStaffID, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "---";
            }
            else
                return dtb.Rows[0][0].ToString() + " " + dtb.Rows[0][1].ToString();

        } // End GetStaffFullNameFromStaffID.


        /// <summary>
        /// Not found returns "---", a value callers need to test for because it is not a real code.
        /// </summary>
        public static string GetMaterialCodeFromMaterialID(OdbcConnection conn, CDBUtil dbFunc, int iMaterialID)
        {
            // Find MaterialCode จาก MaterialID
            string sqlStr = "SELECT MaterialCode FROM Materials WHERE MaterialID=" + iMaterialID;

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetMaterialCodeFromMaterialID().");
                Log.WriteLog("** Error - Cannot find this MaterialID=" + iMaterialID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this MaterialID=" + iMaterialID, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "---";
            }
            else
                return dtb.Rows[0][0].ToString();

        } // End GetMaterialCodeFromMaterialID.


        /// <summary>
        /// Same pattern for the material name, also returning "---" when the ID is unknown.
        /// </summary>
        public static string GetMaterialNameFromMaterialID(OdbcConnection conn, CDBUtil dbFunc, int iMaterialID)
        {
            // Find MaterialName จาก MaterialID
            string sqlStr = "SELECT MaterialName FROM Materials WHERE MaterialID=" + iMaterialID;

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetMaterialNameFromMaterialID().");
                Log.WriteLog("** Error - Cannot find this MaterialID=" + iMaterialID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! Cannot find this MaterialID=" + iMaterialID, "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "---";
            }
            else
                return dtb.Rows[0][0].ToString();

        } // End GetMaterialNameFromMaterialID.


        /// <summary>
        /// Picks the newest DocumentDate by sorting in descending order and reading row 0. Not
        /// found is logged with no dialog and returns an empty string. The date text follows the
        /// current culture, as in GetDocDateFromDocumentID.
        /// </summary>
        public static string GetLastDocDateFromDocType(OdbcConnection conn, CDBUtil dbFunc, int iDocType, int iDocStatus, int iShopID, int iInvID)
        {
            // ดูวันที่ล่าสุด ที่มีการ confirm. เช่น หา รอบนับสต๊อก สิ้นเดือน หายอดล่าสุดที่ทำไว้
            // โดย iDocType = รอบนับสต๊อก   iDocStatus = 2 (confirm อนุมัติ)
            string sqlStr = "SELECT DocumentDate FROM Document WHERE DocumentTypeID=" + iDocType + " AND ProductLevelID=" + iInvID + 
                            " AND DocumentStatus=" + iDocStatus + " ORDER BY DocumentDate DESC";
            DataTable dtb;
            
            dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetLastDocDateFromDocType().");
                Log.WriteLog("** Error - Cannot find last update of DocType=" + iDocType + " ,คลัง=" + iInvID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                return "";
            }
            else
                return dtb.Rows[0][0].ToString();

        } // End GetLastDocDateFromDocType.


        /// <summary>
        /// Runs the same query as GetLastDocDateFromDocType but returns the ID. When several
        /// documents share the newest date, the one that comes first is up to the database, because
        /// DocumentDate is the only sort key. The dialog appears only for status 2; other statuses
        /// return 0 with no notice and no log entry.
        /// </summary>
        public static int GetDocIDFromLastDocDateOfDocType(OdbcConnection conn, CDBUtil dbFunc, int iDocType, int iDocStatus, int iShopID, int iInvID)
        {
            // ดูวันที่ล่าสุด ที่มีการ confirm. เช่น หา รอบนับสต๊อก สิ้นเดือน หายอดล่าสุดที่ทำไว้
            // DocType=รอบนับสต๊อก  iDocStatus = 2 (confirm อนุมัติ)

            string sqlStr = "SELECT DocumentID FROM Document WHERE DocumentTypeID=" + iDocType + " AND ProductLevelID=" + iInvID + 
                            " AND DocumentStatus=" + iDocStatus + " ORDER BY DocumentDate DESC";
            DataTable dtb;

            dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                if (iDocStatus == 2) // Confirm
                    MessageBox.Show("Error! Cannot find last update of DocType=" + iDocType + "\r\nเอกสารเริ่มต้นครั้งแรก...",
                                    "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }
            else
                return int.Parse(dtb.Rows[0][0].ToString());


        } // End GetDocIDFromLastDocDateOfDocType.


        /// <summary>
        /// Resolves a type name within one language and shop. Not found logs, shows a dialog and
        /// returns 0.
        /// </summary>
        public static int GetDocTypeIDFromDocTypeName(OdbcConnection conn, CDBUtil dbFunc, string szDocTypeName, int iLangID, int iShopID)
        {
            // Find DocTypeID จาก DocTypeName
            string sqlStr = "SELECT DocumentTypeID FROM DocumentType " +
                            " WHERE DocumentTypeName='" + EscapeSqlString(szDocTypeName) + "' " +
                            " AND LangID=" + iLangID + " AND ShopID=" + iShopID;

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetDocTypeIDFromDocTypeName().");
                Log.WriteLog("** Error - Cannot find DocTypeID of DocTypeName =" + szDocTypeName);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! GetDocTypeIDFromDocTypeName()\t\r\nCannot find DocTypeID of DocTypeName =" + szDocTypeName,
                                "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
            else
                return Convert.ToInt32(dtb.Rows[0][0].ToString());

        } // End GetDocTypeIDFromDocTypeName.


        /// <summary>
        /// Writes the newest type-10 date for the product level through the ref parameter and
        /// returns whether one exists. This query matches any status, not only confirmed documents.
        /// With no document, dtLastMonthly is set to today and false is returned, so callers need
        /// the return value to tell a real date from the fallback.
        /// </summary>
        public static bool CheckLastUpdateMonthly(OdbcConnection conn, CDBUtil dbFunc, ref DateTime dtLastMonthly, int iShopID, int iInvID)
        {
            // ดูวันที่ล่าสุด ที่มีการ เช็กสต๊อก สิ้นเดือน (DocumentType = 10)
            string sqlStr = "SELECT DocumentDate FROM Document WHERE DocumentTypeID=10  AND ProductLevelID=" + iInvID + 
                            " ORDER BY DocumentDate DESC";
            DataTable dtb;

            dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count <= 0)
            {
                dtLastMonthly = DateTime.Today;
                return false;
            }
            else
            {
                // The cell goes through ToString and back through Convert.ToDateTime, both using
                // the current culture, so the round trip only works if that culture does not
                // change in between.
                dtLastMonthly = Convert.ToDateTime(dtb.Rows[0][0].ToString());
                return true;
            }

        } // End CheckLastUpdateMonthly.


        /// <summary>
        /// Writes a small-unit quantity as a mix of units, largest first. With ratios 1, 12 and
        /// 144, an amount of 300 gives 2 of the ratio-144 unit and 1 of the ratio-12 unit; the
        /// ratio-1 step is skipped because its count is 0. Each part ends with two spaces. An
        /// amount of 0 gives an empty string, and every step runs two queries.
        /// </summary>
        public static string ConvertSmallUnitToStringUnitRatio(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans
                                                              , int iMaterialID, int iSmallAmount)
        {
            int iTotalAmountOfUnit = FindTotalAmountOfUnit(conn, dbFunc, dbTrans, iMaterialID);

            int iUnitSmallRatio = 0;
            string szResult = ""; // Initialize

            // An amount of exactly 1 goes straight to the name at index 0, without walking the
            // ratios.
            if (iSmallAmount == 1)
            {
                szResult = iSmallAmount + " " + GetUnitNameRatioFromMaterialID(conn, dbFunc, dbTrans, iMaterialID, 0) + "  ";
                return szResult;
            }


            int iUnitCount;

            // Walks indexes from the largest ratio down to index 0. The i - 1 turns the one-based
            // count into a zero-based index.
            for (int i = iTotalAmountOfUnit; i > 0; i--)
            {
                iUnitSmallRatio = GetUnitSmallRatioFromMaterialID(conn, dbFunc, dbTrans, iMaterialID, i - 1);
                // Integer division, so this is the whole count of the current unit.
                // A ratio of zero stored in UnitRatio throws DivideByZeroException here, and
                // nothing in this method catches it.
                iUnitCount = iSmallAmount / iUnitSmallRatio;

                if (iUnitCount != 0)
                {
                    szResult = szResult + iUnitCount + " " + GetUnitNameRatioFromMaterialID(conn, dbFunc, dbTrans, iMaterialID, i - 1) + "  ";
                    // Subtracting the units just consumed leaves the remainder for the smaller
                    // ratios. With 300 and ratio 144 the remainder is 300 - 288 = 12, which the
                    // ratio-12 step turns into 1.
                    iSmallAmount = iSmallAmount - (iUnitCount * iUnitSmallRatio);
                }
            }

            return szResult;

        } // End ConvertSmallUnitToStringUnitRatio.




        // ** For Unit is number have period
        public static string ConvertSmallUnitToStringUnitRatio(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans
                                                              , int iMaterialID, float fSmallAmount)
        {
            // Float overload for fractional quantities, where only the smallest unit may carry a
            // fraction. Any amount of 1 or less, including 0 and negative values, is printed as-is
            // next to the index-0 unit name. Numbers are turned into text with the current
            // culture's decimal separator.
            int iTotalAmountOfUnit = FindTotalAmountOfUnit(conn, dbFunc, dbTrans, iMaterialID);

            int iUnitSmallRatio = 0;
            string szResult = ""; // Initialize

            if (fSmallAmount <= 1)
            {
                szResult = fSmallAmount + " " + GetUnitNameRatioFromMaterialID(conn, dbFunc, dbTrans, iMaterialID, 0) + "  ";
                return szResult;
            }


            float fQuotient;
            float fUnitCount;

            for (int i = iTotalAmountOfUnit; i > 0; i--)
            {
                iUnitSmallRatio = GetUnitSmallRatioFromMaterialID(conn, dbFunc, dbTrans, iMaterialID, i - 1);
                // A float divided by an int ratio is float division, so the fraction survives
                // here, unlike in the int overload.
                fQuotient = fSmallAmount / iUnitSmallRatio;

                if (fQuotient >= 1 || (i == 1 && fQuotient > 0)) // A fraction left over stays in the smallest unit
                {
                    fUnitCount = fQuotient;
                    // Every unit but the smallest is floored to a whole count, so the fraction
                    // ends up in the smallest unit. Example: ratios 1, 12 and 144 with 300.5 give
                    // 2 at ratio 144, 1 at ratio 12, then 0.5 at ratio 1.
                    if (i > 1) // **
                        fUnitCount = Convert.ToInt32(Math.Floor(fQuotient));

                    szResult = szResult + fUnitCount + " " + GetUnitNameRatioFromMaterialID(conn, dbFunc, dbTrans, iMaterialID, i - 1) + "  ";

                    // With 300.5 and ratio 144, the floored count of 2 leaves 300.5 - 288 = 12.5
                    // for the smaller units. At index 0 the whole remaining quotient is printed
                    // and subtracted.
                    fSmallAmount = fSmallAmount - (fUnitCount * iUnitSmallRatio);
                }
            }

            return szResult;

        } // End ConvertSmallUnitToStringUnitRatio.



        /// <summary>
        /// Returns the highest HistoryID across all of StockHistory, not scoped to a shop, or 0
        /// when the table is empty. There is no try, so ODBC errors propagate.
        /// </summary>
        public static int GetMaxStockHistroyID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans)
        {
            string sqlStr = "SELECT MAX(HistoryID) FROM StockHistory";

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows[0][0] == DBNull.Value) return 0;

            return Convert.ToInt32(dtb.Rows[0][0].ToString());

        } // End GetMaxStockHistroyID.



        // ** For Delete Document (ตอนลบเอกสาร จะได้ลบข้อมูลไม่ผิดคน)
        public static int GetCreateStaffIDFromDocumentID(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans
                                                        , int iDocumentID, int iShopID, int iInvID)
        {
            // ดูว่าพนักงานที่รับผิดชอบเอกสาร ณ วันที่สร้าง หรือ นำข้อมูลขาเข้า มีนามว่าอะไร
            string sqlStr = "SELECT InputBy FROM Document WHERE DocumentID=" + iDocumentID + " AND ProductLevelID=" + iInvID;
            DataTable dtb;

            // Returns InputBy as an int. A NULL InputBy hands an empty string to int.Parse, which
            // throws FormatException. A missing document logs, shows the SQL in a dialog and
            // returns 0.
            dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count == 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetCreateStaffIDFromDocumentID().");
                Log.WriteLog("** Error - ไม่พบเอกสารที่กำหนด DocumentID=" + iDocumentID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! DbUtils.GetCreateStaffIDFromDocumentID()\t\r\nไม่พบเอกสารที่กำหนด DocumentID=" + iDocumentID +
                                "\r\n\r\nSql : " + sqlStr,
                                "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }
            else
                return int.Parse(dtb.Rows[0][0].ToString());

        } // End GetCreateStaffIDFromDocumentID.


        /// <summary>
        /// Unlike GetDocTypeIDFromDocTypeName, this ignores LangID and accepts a transaction. A
        /// name stored in several languages returns whichever matching row comes first.
        /// </summary>
        public static int GetDocumentTypeIDFromDocumentTypeName(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans
                                                               , string szDocumentTypeName, int iShopID)
        {
            string sqlStr = "SELECT DocumentTypeID FROM DocumentType WHERE DocumentTypeName='" + EscapeSqlString(szDocumentTypeName) + "' AND ShopID=" + iShopID;

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count == 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetDocumentTypeIDFromDocumentTypeName().");
                Log.WriteLog("** Error - ไม่พบเอกสารที่กำหนด DocumentTypeName=" + szDocumentTypeName);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! DbUtils.GetDocumentTypeIDFromDocumentTypeName()\t\r\nไม่พบเอกสารที่กำหนด DocumentTypeName=" + szDocumentTypeName +
                                "\r\n\r\nSql : " + sqlStr,
                                "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }
            else
                return int.Parse(dtb.Rows[0][0].ToString());

        } // End GetDocumentTypeIDFromDocumentTypeName.


        /// <summary>
        /// Returns the type's MovementInStock as stored, the same factor that weights rows in
        /// CalcProductPricePerSmallUnit. The value 0 is also the not-found result, so a type stored
        /// with 0 looks the same as a missing one apart from the dialog.
        /// </summary>
        public static int GetMovementInStockFromDocumentTypeName(OdbcConnection conn, CDBUtil dbFunc, OdbcTransaction dbTrans, string szDocumentTypeName, int iShopID)
        {
            string sqlStr = "SELECT MovementInStock FROM DocumentType WHERE DocumentTypeName='" + EscapeSqlString(szDocumentTypeName) + "' AND ShopID=" + iShopID;

            DataTable dtb = (dbTrans == null) ? dbFunc.List(sqlStr, conn) : dbFunc.List(sqlStr, conn, dbTrans);

            if (dtb.Rows.Count == 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetMovementInStockFromDocumentTypeName().");
                Log.WriteLog("** Error - ไม่พบ Movement ที่กำหนด DocumentTypeName=" + szDocumentTypeName);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! DbUtils.GetMovementInStockFromDocumentTypeName()\t\r\nไม่พบ Movement ที่กำหนด DocumentTypeName=" +
                                szDocumentTypeName + "\r\n\r\nSql : " + sqlStr,
                                "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }
            else
                return int.Parse(dtb.Rows[0][0].ToString());

        } // End GetMovementInStockFromDocumentTypeName.


        
        /// <summary>
        /// Not found logs, shows a dialog and returns role 0. A NULL role makes int.Parse throw
        /// FormatException to the caller.
        /// </summary>
        public static int GetStaffRoleIDFromStaffID(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            string sqlStr = "SELECT StaffRoleID FROM Staffs WHERE StaffID=" + iStaffID;

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count == 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetStaffRoleIDFromStaffID().");
                Log.WriteLog("** Error - ไม่พบ StaffID ที่กำหนด =" + iStaffID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! DbUtils.GetStaffRoleIDFromStaffID()\t\r\nไม่พบ StaffID ที่กำหนด =" + iStaffID +
                                "\r\n\r\nSql : " + sqlStr,
                                "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }
            else
                return int.Parse(dtb.Rows[0][0].ToString());

        } // End GetStaffRoleIDFromStaffID.


        /// <summary>
        /// Looks up the document by ID alone, with no shop filter. A missing document gives status
        /// 0 after a log entry and a dialog.
        /// </summary>
        public static int GetDocStatusFromDocumentID(OdbcConnection conn, CDBUtil dbFunc, int iDocumentID)
        {
            string sqlStr = "SELECT DocumentStatus FROM Document WHERE DocumentID=" + iDocumentID;

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count == 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetDocStatusFromDocumentID().");
                Log.WriteLog("** Error - ไม่พบเอกสารที่กำหนด DocumentID=" + iDocumentID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! DbUtils.GetDocStatusFromDocumentID()\t\r\nไม่พบเอกสารที่กำหนด DocumentID=" + iDocumentID +
                                "\r\n\r\nSql : " + sqlStr,
                                "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }
            else
                return int.Parse(dtb.Rows[0][0].ToString());

        } // End GetDocStatusFromDocumentID.


        /// <summary>
        /// A NULL DocumentIDRef gives an empty string to int.Parse, which throws FormatException
        /// that is not caught here. A missing document returns 0.
        /// </summary>
        public static int GetDocIDRefFromDocumentID(OdbcConnection conn, CDBUtil dbFunc, int iDocumentID)
        {
            string sqlStr = "SELECT DocumentIDRef FROM Document WHERE DocumentID=" + iDocumentID;

            DataTable dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count == 0)
            {
                Log.WriteLog("***Error - DbUtils() - GetDocIDRefFromDocumentID().");
                Log.WriteLog("** Error - ไม่พบเอกสารที่กำหนด DocumentID=" + iDocumentID);
                Log.WriteLog("* Error SQL : " + sqlStr);
                Log.WriteLog("");

                MessageBox.Show("Error! DbUtils.GetDocIDRefFromDocumentID()\t\r\nไม่พบเอกสารที่กำหนด DocumentID=" + iDocumentID +
                                "\r\n\r\nSql : " + sqlStr,
                                "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return 0;
            }
            else
                return int.Parse(dtb.Rows[0][0].ToString());

        } // End GetDocIDRefFromDocumentID.



        /// <summary>
        /// Reads the first matching row. No row makes Rows[0] throw IndexOutOfRangeException to the
        /// caller.
        /// </summary>
        public static bool GetCalcCostNetUseFromDocumentTypeID(OdbcConnection conn, CDBUtil dbFunc, int iDocTypeID, int iShopID)
        {
            // คิดต้นทุนหรือไม่
            // CalculateNetUse=0 ใช้คิด , CalculateNetUse=1 ไม่ใช้คิด
            string sqlStr = "SELECT CalculateNetUse FROM DocumentType WHERE DocumentTypeID=" + iDocTypeID + " AND ShopID=" + iShopID;
            DataTable dtb;

            dtb = dbFunc.List(sqlStr, conn);

            // Only a stored 0 maps to true. Any other number, not just 1, returns false.
            if (int.Parse(dtb.Rows[0][0].ToString()) == 0)
                return true;
            else
                return false;


        } // End GetCalcCostNetUseFromDocumentTypeID


        /// <summary>
        /// Grants access when at least one row links the staff member's role to the permission
        /// item. PermissionItemParam is selected but never examined, so a row with any parameter,
        /// even NULL, grants access. An unknown staff ID or item ID returns false, and ODBC errors
        /// are not caught.
        /// </summary>
        public static bool CheckAccessPermission(OdbcConnection conn, CDBUtil dbFunc, int iStaffID, int iPermissionItemID)
        {
            // ดูว่าทำได้หรือไม่

            /* PermissionItem
             * 16-->Over view (ดู รายการสินค้า), 17-->ทำรายการ สั่งซื้อ PO (ทำ รายการ สั่งซื้อ), 21-->ทำรายการ โอน สินค้า
             * 32-->ปรับปรุงยอดสินค้าคงเหลือ, 41-->ยอดนับสต๊อก สิ้นเดือน, 111-->Search document
             * 112-->ยอดนับสต๊อก ประจำวัน MonthlyOpenPeriod, 113-->ยอดนับสต๊อก รายสัปดาห์,114-->รอบการนับสต๊อก เวลา และ วันที่
             * 115-->ประวัติ การเคลื่อนไหว Stock card, 116-->อาหาร pre-finish
             * 117-->วิธีการทำอาหาร pre-finish manual , 118-->ขั้นต่ำสินค้า สำรอง
             * 19-->ทำรายการ Authorize (approve), 20-->ยกเลิก รายการ (ต้อง Authorize < approve > ก่อน)
             * 120-->User-->สามารถ ดูค่าใช้จ่าย
             * 121-->Edit สูตร pre-finish
             */

            // StaffPermssion.StaffRoleID = getStaffsRoleID  =>  StaffPermission.PermissionItemID = PermissionItem.PermissionItemID
            string sqlStr = "SELECT A.PermissionItemParam " +
                            "FROM PermissionItem A, StaffPermission B, Staffs C " +
                            "WHERE C.StaffRoleID=B.StaffRoleID AND B.PermissionItemID=A.PermissionItemID AND C.StaffID=" + iStaffID +
                            " AND A.PermissionItemID=" + iPermissionItemID;

            DataTable dtb;

            dtb = dbFunc.List(sqlStr, conn);

            if (dtb.Rows.Count == 0)
                return false;
            else
                return true;

        } // End CheckAccessPermission.


        /// <summary>
        /// Each CanAccess and CanAction wrapper from here on passes one fixed PermissionItemID to
        /// CheckAccessPermission and returns its answer unchanged, so every call costs one query.
        /// </summary>
        public static bool CanAccessVendor(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 16);

        } // End CanAccessVendor


        public static bool CanAccessDailyStock(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 112);

        } // End CanAccessDailyStock.


        public static bool CanAccessWeeklyStock(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 113);

        } // End CanAccessWeeklyStock.


        public static bool CanAccessMonthlyStock(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 41);

        } // End CanAccessMonthlyStock.


        public static bool CanAccessConfigStock(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 114);

        } // End CanAccessConfigStock.


        public static bool CanAccessPreFinish(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 116);

        } // End CanAccessPreFinish.


        public static bool CanAccessPreFinishFormular(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 117);

        } // End CanAccessPreFinishFormular.


        public static bool CanAccessPurchaseOrder(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 17);

        } // End CanAccessPurchaseOrder.


        public static bool CanAccessReceiveOrder(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 18);

        } // End CanAccessReceiveOrder.


        public static bool CanAccessRequestDoc(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 110);

        } // End CanAccessRequestDoc.


        public static bool CanAccessTransfer(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 21);

        } // End CanAccessTransfer.


        public static bool CanAccessSearchDoc(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 111);

        } // End CanAccessSearchDoc.


        public static bool CanAccessStockCard(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 115);

        } // End CanAccessStockCard.


        public static bool CanAccessMinStock(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 118);

        } // End CanAccessMinStock.



        public static bool CanAccessAdjustStock(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 32);

        } // End CanAccessAdjustStock.


        public static bool CanAccessAlertDoc(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 119);

        } // End CanAccessAlertDoc.


        public static bool CanActionApproveDoc(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 19);

        } // End CanActionApproveDoc.


        public static bool CanActionCancelDoc(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 20);

        } // End CanActionCancelDoc.



        public static bool CanActionSeeCost(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 120);

        } // End CanActionSeeCost.


        public static bool CanActionSeePFFormular(OdbcConnection conn, CDBUtil dbFunc, int iStaffID)
        {
            return CheckAccessPermission(conn, dbFunc, iStaffID, 121);

        } // End CanActionSeePFFormular


        /// <summary>
        /// Reads the first Property row's flag as an int and converts it with Convert.ToBoolean, so
        /// any nonzero value means true and 0 means false. An empty Property table or a NULL value
        /// throws to the caller.
        /// </summary>
        public static bool CanAllowDoneWhenNoMaterialInStock(OdbcConnection conn, CDBUtil dbFunc)
        {
            string sqlStr = "SELECT AllowTranferWhenNoMaterialInStock FROM Property";

            DataTable dtb = dbFunc.List(sqlStr, conn);

            return Convert.ToBoolean(int.Parse(dtb.Rows[0][0].ToString()));

        } // End CanAllowDoneWhenNoMaterialInStock.


        /// <summary>
        /// Chooses the native device-code routine by OS version: major 5 with minor 2 uses the
        /// current-drive variant, and every other version uses the default one.
        /// </summary>
        public static string GetSerialHardDisk()
        {
            // If Windows XP ให้เรียกใช้ GetDeviceCodeExternalHardDisk_CurrentDrive()
            // ** Important !
            if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 2)
                return GetDeviceCodeExternalHardDisk_CurrentDrive();
            else
                return GetDeviceCode();

        } // End GetSerialHardDisk.


        /// <summary>
        /// Returns true only when the native check returns exactly 1; every other value counts as
        /// not registered. The product code is passed last to the native call, though this method
        /// takes it first.
        /// </summary>
        public static bool CheckCallenorRegisterSoftware(string szProductCode, string szKeyCode, string szDeviceCode, string szRegCode)
        {
            int i = CheckThaiSoftwareSerialNumber(szKeyCode, szDeviceCode, szRegCode, szProductCode);
            if (i == 1)
                return true;
            else
                return false;

        } // End CheckCallenorRegisterSoftware.


        /// <summary>
        /// Reads KeyCode and RegCode from a per-product key under HKEY_LOCAL_MACHINE into the ref
        /// parameters. The key is opened writable, which can need elevated rights and otherwise
        /// throws a SecurityException. A missing key returns false and leaves both parameters
        /// unchanged. A missing value sets its parameter to null, because GetValue returns null. A
        /// value of another type, such as a DWORD, makes the cast throw InvalidCastException.
        /// </summary>
        public static bool GetKeyCodeRegCode(string szProductCode, ref string szKeyCode, ref string szRegCode)
        {
            // *** Call CheckCallenorRegisterSoftware() before call this method.
            // ** Important ! if Windows XP ให้เรียกใช้ GetDeviceCodeExternalHardDisk_CurrentDrive()

            RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Callenor\\Register\\" + szProductCode, true);

            if (regKey == null)
                return false;

            szKeyCode = (string)regKey.GetValue("KeyCode");
            szRegCode = (string)regKey.GetValue("RegCode");

            regKey.Close();

            return true;

        } // End GetKeyCodeRegCode.
        


        #region // ** ConvertExcel

        /// <summary>
        /// Copies the visible columns of a ListView into a database table named ExcelTable,
        /// dropping and recreating it each time, so XLS_ConvertListViewToExcel can read it back. A
        /// column counts as hidden when its Width is 0. Each visible column becomes a varchar(200)
        /// field named Field_ plus its visible position. Any exception shows a dialog and returns
        /// false, and rows inserted before the failure stay in the table.
        /// </summary>
        public static bool XLS_PrepareTableFromListView(OdbcConnection conn, CDBUtil dbFunc, ListView lvSrc)
        {
            // Clear/Create Table in MySQL
            string szTableName = "ExcelTable";
            string szStrFields = "";
            string szStrInsert = "";

            // Check Sum of Column Width -Not Zero (0 = Hide, Not to export)
            int iHide = 0;
            // The hidden count decides how many fields to create, so each INSERT must supply
            // exactly one value per visible column.
            for (int c = 0; c < lvSrc.Columns.Count; c++)
            {
                if (lvSrc.Columns[c].Width == 0)
                    iHide++;
            }
            
            // Create table for loop insert
            for (int c = 0; c < (lvSrc.Columns.Count - iHide); c++)
            {
                // Example: 4 columns with 1 hidden create Field_0 to Field_2, and the comma goes
                // after the first two only.
                szStrFields += "Field_" + c + " varchar(200)";

                if (c < (lvSrc.Columns.Count - iHide - 1)) // Not last column
                    szStrFields += ", ";
            }

            try
            {
                // Dropping first makes the table match the current column count. The table name is
                // fixed, so two exports running against the same database at once would replace
                // each other's rows.
                dbFunc.sqlExecute("DROP TABLE IF EXISTS " + szTableName, conn);

                dbFunc.sqlExecute("CREATE TABLE " + szTableName + " (" + szStrFields + ")", conn);

                for (int item = 0; item < lvSrc.Items.Count; item++)
                {
                    szStrInsert = "INSERT INTO " + szTableName + " VALUES (";

                    for (int c = 0; c < lvSrc.Columns.Count; c++)
                    {
                        if (lvSrc.Columns[c].Width != 0) // Not hide
                        {
                            // SubItems[c] needs every item to have a subitem for each column. A
                            // shorter item throws, and the catch below turns that into a dialog
                            // and false.
                            szStrInsert += "'" + EscapeSqlString(lvSrc.Items[item].SubItems[c].Text) + "'";

                            // The comma test uses the full column count, so it cannot see whether
                            // later columns are hidden. A hidden last column leaves a trailing ",
                            // " that the check below removes. Example: widths 50, 80 and 0 add ",
                            // " after both visible values.
                            if (c < (lvSrc.Columns.Count - 1)) // For not last column
                                szStrInsert += ", ";
                        }
                    }

                    if (szStrInsert.EndsWith(", "))
                        szStrInsert = szStrInsert.Substring(0, szStrInsert.Length - 2);

                    szStrInsert += ")";

                    // Each item is one INSERT sent through sqlExecute with no transaction, so rows
                    // already inserted stay if a later insert fails.
                    dbFunc.sqlExecute(szStrInsert, conn);

                } // for (int item=0; item<lvSrc.Items.Count, item++)
            }
            catch (Exception e)
            {
                // Bypass this method
                MessageBox.Show("Error! Cannot create table for convert to Excel.\t\r\nError : " + e.ToString(), "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            
            return true;

        } // End XLS_PrepareTableFromListView.



        /// <summary>
        /// Exports ExcelTable to an Excel file, so XLS_PrepareTableFromListView must have run first
        /// on the same database and ListView. With the settings dialog, the file name, column
        /// indexes and headers come from that dialog, and Cancel returns false. Without it, every
        /// table field is exported in order under the ListView's visible headers. Success and
        /// failure are both reported in a dialog.
        /// </summary>
        public static bool XLS_ConvertListViewToExcel(Form frm, OdbcConnection conn, CDBUtil dbFunc, ListView lvSrc, bool bUseSettingDlg, string szFileName)
        {
            // Get ExcelTable
            string szTableName = "ExcelTable";
            string szSQL = "SELECT * FROM " + szTableName;

            // This read sits outside the try, so an ODBC error here, such as a missing ExcelTable,
            // reaches the caller.
            DataTable dtb = dbFunc.List(szSQL, conn);

            // XlsLibExport
            int[] iAryColumn;
            string[] szAryHeader;

            if (bUseSettingDlg == true)
            {
                // Call Setting dialog
                FormXlsExport dlg = new FormXlsExport(szFileName, lvSrc, null);
                if (dlg.ShowDialog(frm) == DialogResult.OK)
                {
                    szFileName = dlg.szFileName;
                    iAryColumn = dlg.iAryColumn;
                    szAryHeader = dlg.szAryHeader;
                }
                else
                    return false;
            }
            else
            {
                // Use Default setting
                iAryColumn = new int[dtb.Columns.Count];
                // Both arrays are sized by the table's field count, which equals the visible
                // column count at prepare time. Headers are filled in the same visible order, so
                // Field_n lines up with the nth visible header.
                szAryHeader = new string[dtb.Columns.Count];

                // Init array
                for (int c = 0; c < dtb.Columns.Count; c++)
                {
                    // Create default Column
                    iAryColumn[c] = c;
                }

                // From listview (can order column index, and hide/show column)
                int iTemp = 0;
                // The header loop relies on the visible columns being the same as when the table
                // was prepared, so that iTemp stays below the array length.
                for (int c = 0; c < lvSrc.Columns.Count; c++)
                {
                    // Get header
                    if (lvSrc.Columns[c].Width != 0) // Not Hide
                        szAryHeader[iTemp++] = lvSrc.Columns[c].Text;
                }
            }

            // XLS
            try
            {
                // Any exception from the export library is shown in a dialog and turned into
                // false. The success dialog shows only after the export call returns.
                XlsLibExport.Export xce = new XlsLibExport.Export("Win");
                xce.ExportDetails(dtb, iAryColumn, szAryHeader, XlsLibExport.Export.ExportFormat.Excel, szFileName);

                // Prompt Msg
                MessageBox.Show("Success...Export to Excel file.\t\r\nFile : " + szFileName, "Success Export Excel", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                // Bypass this method
                MessageBox.Show("Error! Cannot convert to Excel file.\t\r\nError : " + e.ToString(), "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            
            return true;

        } // End XLS_ConvertListViewToExcel.


        /// <summary>
        /// Works like XLS_PrepareTableFromListView but reads a DataGrid whose DataSource must be a
        /// DataTable; otherwise the cast throws before the try. Every column is exported, with no
        /// hidden-column test. The DataTable supplies only the row and column counts, and the cell
        /// text is read through the grid indexer.
        /// </summary>
        public static bool XLS_PrepareTableFromDataGrid(OdbcConnection conn, CDBUtil dbFunc, DataGrid dataGrid)
        {
            // Clear/Create Table in MySQL
            string szTableName = "ExcelTable";
            string szStrFields = "";
            string szStrInsert = "";

            DataTable dtb = (DataTable)dataGrid.DataSource;
            int iCols = dtb.Columns.Count;
            int iRows = dtb.Rows.Count;

            for (int c = 0; c < iCols; c++)
            {
                szStrFields += "Field_" + c + " varchar(200)";

                if (c < (iCols - 1)) // Not last column
                    szStrFields += ", ";
            }

            try
            {
                dbFunc.sqlExecute("DROP TABLE IF EXISTS " + szTableName, conn);

                dbFunc.sqlExecute("CREATE TABLE " + szTableName + " (" + szStrFields + ")", conn);

                string szTemp = "";

                for (int r = 0; r < iRows; r++)
                {
                    szStrInsert = "INSERT INTO " + szTableName + " VALUES (";

                    for (int c = 0; c < iCols; c++)
                    {
                        // Each cell is stored as its ToString text, so numbers and dates take the
                        // current culture's format inside ExcelTable.
                        szTemp = dataGrid[r, c].ToString();
                        szStrInsert += "'" + EscapeSqlString(szTemp) + "'";

                        if (c < (iCols - 1)) // For not last column
                            szStrInsert += ", ";
                    }

                    if (szStrInsert.EndsWith(", "))
                        szStrInsert = szStrInsert.Substring(0, szStrInsert.Length - 2);

                    szStrInsert += ")";

                    // Each row is one INSERT with no transaction, just as in the ListView version.
                    dbFunc.sqlExecute(szStrInsert, conn);

                } // for (int r=0; r<iRows, r++)
            }
            catch (Exception e)
            {
                // Bypass this method
                MessageBox.Show("Error! Cannot create table for convert to Excel.\t\r\nError : " + e.ToString(), "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            
            return true;

        } // End XLS_PrepareTableFromDataGrid.


        /// <summary>
        /// Reads ExcelTable back and exports it, so XLS_PrepareTableFromDataGrid must have run
        /// first. The default headers are the DataTable's column names. The iTemp test caps them at
        /// the table's field count, so a grid with more columns cannot overrun the array. A grid
        /// with fewer columns leaves the remaining headers null.
        /// </summary>
        public static bool XLS_ConvertDataGridToExcel(Form frm, OdbcConnection conn, CDBUtil dbFunc, DataGrid dataGrid, bool bUseSettingDlg, string szFileName)
        {
            // Get ExcelTable
            string szTableName = "ExcelTable";
            string szSQL = "SELECT * FROM " + szTableName;

            // This read and the DataSource cast below both sit outside the try, so their
            // exceptions reach the caller.
            DataTable dtb = dbFunc.List(szSQL, conn);

            // XlsLibExport
            int[] iAryColumn;
            string[] szAryHeader;

            // Get DtG
            DataTable dtGrd = (DataTable)dataGrid.DataSource;
            int iGrdCol = dtGrd.Columns.Count;

            if (bUseSettingDlg == true)
            {
                // Call Setting dialog
                FormXlsExport dlg = new FormXlsExport(szFileName, null, dataGrid);
                if (dlg.ShowDialog(frm) == DialogResult.OK)
                {
                    szFileName = dlg.szFileName;
                    iAryColumn = dlg.iAryColumn;
                    szAryHeader = dlg.szAryHeader;
                }
                else
                    return false;
            }
            else
            {
                // Use Default setting
                iAryColumn = new int[dtb.Columns.Count];
                szAryHeader = new string[dtb.Columns.Count];

                // Init array
                for (int c = 0; c < dtb.Columns.Count; c++)
                {
                    // Create default Column
                    iAryColumn[c] = c;
                }

                // From DataGrid
                int iTemp = 0;
                for (int c = 0; c < iGrdCol && iTemp < szAryHeader.Length; c++)
                {
                    // Get header
                    szAryHeader[iTemp++] = dtGrd.Columns[c].ColumnName;
                }
            }

            // XLS
            try
            {
                // The export uses the same library call as the ListView version. Any exception
                // becomes a dialog and false.
                XlsLibExport.Export xce = new XlsLibExport.Export("Win");
                xce.ExportDetails(dtb, iAryColumn, szAryHeader, XlsLibExport.Export.ExportFormat.Excel, szFileName);

                // Prompt Msg
                MessageBox.Show("Success...Export to Excel file.\t\r\nFile : " + szFileName, "Success Export Excel", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                // Bypass this method
                MessageBox.Show("Error! Cannot convert to Excel file.\t\r\nError : " + e.ToString(), "< Error >", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;

        } // End XLS_ConvertDataGridToExcel.

        #endregion


    }
}
