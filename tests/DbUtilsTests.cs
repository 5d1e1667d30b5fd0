/*
 * Runs the DbUtils lookups against the seeded test database, one fact per test. Each test checks
 * both the value for a known key and the fallback for an unknown one. Boxes counts or names the
 * message boxes DbUtils shows on a miss, so a fallback value and its message are checked together.
 * DbUtils keeps the log switch, file name and size in static fields, so the logging tests reset
 * them before they return.
 */
using System;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DbUtilsModule;
using POSMySQL.POSControl;
using Xunit;

public class DbUtilsTests : TestDb
{
    /// <summary>
    /// One month range shared by the cost tests; the seeded documents 100 and 101 fall inside it,
    /// and document 102 falls in the month before.
    /// </summary>
    DateTime dtStart = new DateTime(2026, 3, 1);
    DateTime dtEnd = new DateTime(2026, 3, 31);

    [Fact]
    public void MasterData_ByIDAndByName()
    {
        // The last argument 1 matches the flag seeded with each master row; the unknown-row test
        // passes 2 and gets an empty string back.
        Assert.Equal("Fresh", DbUtils.FindVendorGroupName(conn, dbFunc, "3", 1));
        Assert.Equal(3, DbUtils.FindVendorGroupIDFromVendorGroupName(conn, dbFunc, "Fresh"));
        Assert.Equal("Bangkok", DbUtils.FindProvinceName(conn, dbFunc, "10", 1));
        Assert.Equal("10", DbUtils.FindProvinceIDFromProvinceName(conn, dbFunc, "Bangkok"));
        Assert.Equal("Cash 30 days", DbUtils.FindTermOfPayment(conn, dbFunc, "2", 1));
        Assert.Equal(2, DbUtils.FindTermOfPaymentIDFromTermOfPaymentName(conn, dbFunc, "Cash 30 days"));
    }

    [Fact]
    public void MasterData_UnknownNameGivesFallbackAndMessage()
    {
        int iVendorGroupID = -1, iTermID = -1;
        // Each unknown name shows one box captioned "< Error >" and returns 0, so two lookups give
        // exactly two captions.
        Assert.Equal(new[] { "< Error >", "< Error >" }, Boxes(() =>
        {
            iVendorGroupID = DbUtils.FindVendorGroupIDFromVendorGroupName(conn, dbFunc, "Nobody's");
            iTermID = DbUtils.FindTermOfPaymentIDFromTermOfPaymentName(conn, dbFunc, "Never");
        }));
        Assert.Equal(0, iVendorGroupID);
        Assert.Equal(0, iTermID);
        // Vendor group 4 is not seeded, and this lookup returns the fixed fallback text rather
        // than an empty string or a box.
        Assert.Equal("- ไม่พบกลุ่มผู้จัดจำหน่าย-", DbUtils.FindVendorGroupName(conn, dbFunc, "4", 1));
        Assert.Equal("", DbUtils.FindProvinceName(conn, dbFunc, "10", 2));
        // Province IDs are strings, so the miss gives "0" rather than the integer 0.
        Assert.Equal("0", DbUtils.FindProvinceIDFromProvinceName(conn, dbFunc, "Nowhere"));
        Assert.Equal("", DbUtils.FindTermOfPayment(conn, dbFunc, "2", 2));
    }

    [Fact]
    public void DocumentFacts()
    {
        Assert.Equal(new DateTime(2026, 3, 5), Convert.ToDateTime(DbUtils.GetDocDateFromDocumentID(conn, dbFunc, 100, 1)));
        Assert.Equal("second", DbUtils.GetRemarkFromDocumentID(conn, dbFunc, 101, 1));
        Assert.Equal("Receive", DbUtils.GetDocumentTypeName(conn, dbFunc, 1, 1, 1));
        Assert.Equal(2, DbUtils.GetDocTypeIDFromDocTypeName(conn, dbFunc, "Sale", 1, 1));
        Assert.Equal(2, DbUtils.GetDocumentTypeIDFromDocumentTypeName(conn, dbFunc, null, "Sale", 1));
        // The Sale type is seeded with -1 in the column read here, while Receive has 1.
        Assert.Equal(-1, DbUtils.GetMovementInStockFromDocumentTypeName(conn, dbFunc, null, "Sale", 1));
        Assert.Equal(2, DbUtils.GetDocStatusFromDocumentID(conn, dbFunc, 101));
        Assert.Equal(100, DbUtils.GetDocIDRefFromDocumentID(conn, dbFunc, 101));
        Assert.Equal(43, DbUtils.GetCreateStaffIDFromDocumentID(conn, dbFunc, null, 101, 1, 5));
        Assert.True(DbUtils.GetCalcCostNetUseFromDocumentTypeID(conn, dbFunc, 1, 1));
        // Type 10 is seeded with 0 where types 1 and 2 have 1, so the flag reads false.
        Assert.False(DbUtils.GetCalcCostNetUseFromDocumentTypeID(conn, dbFunc, 10, 1));
    }

    [Fact]
    public void DocumentFacts_UnknownDocumentGivesZeroAndMessage()
    {
        int iSum = -1;
        // Each of the five failing lookups shows one box and returns 0, so the sum stays 0. The
        // last call names document 100, which exists, but passes 6 where the document row holds 5.
        Assert.Equal(5, Boxes(() =>
        {
            iSum = DbUtils.GetDocTypeIDFromDocTypeName(conn, dbFunc, "Sale", 2, 1) +
                   DbUtils.GetDocumentTypeIDFromDocumentTypeName(conn, dbFunc, null, "Lost", 1) +
                   DbUtils.GetDocStatusFromDocumentID(conn, dbFunc, 999) +
                   DbUtils.GetDocIDRefFromDocumentID(conn, dbFunc, 999) +
                   DbUtils.GetCreateStaffIDFromDocumentID(conn, dbFunc, null, 100, 1, 6);
        }).Count);
        Assert.Equal(0, iSum);
        Assert.Equal("", DbUtils.GetDocDateFromDocumentID(conn, dbFunc, 999, 1));
        Assert.Equal("", DbUtils.GetRemarkFromDocumentID(conn, dbFunc, 999, 1));
        Assert.Equal("", DbUtils.GetDocumentTypeName(conn, dbFunc, 1, 2, 1));
    }

    [Fact]
    public void NextIDs_WithoutTransaction()
    {
        // Each value is the largest existing ID among the matching rows: documents 100 to 102 give
        // 102, details of document 101 give 2, and document type 2 in that month has number 8.
        Assert.Equal(102, DbUtils.GetMaxDocumentID(conn, dbFunc, null, 1));
        Assert.Equal(3, DbUtils.GetMaxDocDetailIDFromDocDetail(conn, dbFunc, null, 1));
        Assert.Equal(2, DbUtils.GetMaxDocDetailIDFromDocDetail(conn, dbFunc, null, 1, 101));
        Assert.Equal(4, DbUtils.GetMaxDocDetailIDFromDocDetailTemp(conn, dbFunc, null, 1));
        Assert.Equal(8, DbUtils.GetMaxDocumentNumber(conn, dbFunc, null, 2, 1, 2026, 3));
        Assert.Equal(6, DbUtils.GetMaxStockHistroyID(conn, dbFunc, null));
    }

    [Fact]
    public void NextIDs_InsideTransactionSeeItsOwnRows()
    {
        // Rows added inside the transaction are seen only when dbTrans is passed on. An ODBC
        // command on a connection with an open local transaction must carry that transaction.
        OdbcTransaction dbTrans = conn.BeginTransaction();
        foreach (string szSql in new[] { "INSERT INTO Document (DocumentID, ShopID, DocumentTypeID, DocumentNumber, DocumentYear, DocumentMonth) VALUES (103, 1, 2, 9, 2026, 3)",
                                         "INSERT INTO DocDetail (DocDetailID, DocumentID, ShopID) VALUES (5, 101, 1)",
                                         "INSERT INTO DocDetailTemp VALUES (7, 1)", "INSERT INTO StockHistory VALUES (8)" })
            new OdbcCommand(szSql, conn, dbTrans).ExecuteNonQuery();

        Assert.Equal(103, DbUtils.GetMaxDocumentID(conn, dbFunc, dbTrans, 1));
        Assert.Equal(5, DbUtils.GetMaxDocDetailIDFromDocDetail(conn, dbFunc, dbTrans, 1));
        Assert.Equal(5, DbUtils.GetMaxDocDetailIDFromDocDetail(conn, dbFunc, dbTrans, 1, 101));
        Assert.Equal(7, DbUtils.GetMaxDocDetailIDFromDocDetailTemp(conn, dbFunc, dbTrans, 1));
        Assert.Equal(9, DbUtils.GetMaxDocumentNumber(conn, dbFunc, dbTrans, 2, 1, 2026, 3));
        Assert.Equal(8, DbUtils.GetMaxStockHistroyID(conn, dbFunc, dbTrans));
        dbTrans.Rollback();

        // After the rollback the added rows are gone and the value is again 102.
        Assert.Equal(102, DbUtils.GetMaxDocumentID(conn, dbFunc, null, 1));
    }

    [Fact]
    public void NextIDs_ZeroWhenNothingMatches()
    {
        // StockHistory is the only table emptied; every other case finds no row because it names
        // another shop, document, month or type.
        dbFunc.sqlExecute("DELETE FROM StockHistory", conn);

        Assert.Equal(0, DbUtils.GetMaxDocumentID(conn, dbFunc, null, 2));
        Assert.Equal(0, DbUtils.GetMaxDocDetailIDFromDocDetail(conn, dbFunc, null, 2));
        Assert.Equal(0, DbUtils.GetMaxDocDetailIDFromDocDetail(conn, dbFunc, null, 1, 102));
        Assert.Equal(0, DbUtils.GetMaxDocDetailIDFromDocDetailTemp(conn, dbFunc, null, 2));
        Assert.Equal(0, DbUtils.GetMaxDocumentNumber(conn, dbFunc, null, 2, 1, 2026, 4));
        Assert.Equal(0, DbUtils.GetMaxStockHistroyID(conn, dbFunc, null));
    }

    [Fact]
    public void LastStockCount()
    {
        // Document 104 is an earlier confirmed count for the same type, shop and inventory 5, so
        // it must not be picked as the last one.
        Insert("Document", 104, 1, new DateTime(2026, 1, 31), "older", 10, 1, 2026, 1, 2, 5, 42, 0);
        DateTime dtLast = DateTime.MinValue;

        Assert.Equal(new DateTime(2026, 2, 28), Convert.ToDateTime(DbUtils.GetLastDocDateFromDocType(conn, dbFunc, 10, 2, 1, 5)));
        Assert.Equal(102, DbUtils.GetDocIDFromLastDocDateOfDocType(conn, dbFunc, 10, 2, 1, 5));
        // CheckLastUpdateMonthly returns true and writes the found date through the ref argument.
        Assert.True(DbUtils.CheckLastUpdateMonthly(conn, dbFunc, ref dtLast, 1, 5));
        Assert.Equal(new DateTime(2026, 2, 28), dtLast);

        // Document 105 falls on the same day as 102 but later in it, so the time of day decides
        // which count is last.
        Insert("Document", 105, 1, new DateTime(2026, 2, 28, 18, 30, 0), "recount", 10, 2, 2026, 2, 2, 5, 42, 0);
        Assert.Equal(new DateTime(2026, 2, 28, 18, 30, 0), Convert.ToDateTime(DbUtils.GetLastDocDateFromDocType(conn, dbFunc, 10, 2, 1, 5)));
        Assert.Equal(105, DbUtils.GetDocIDFromLastDocDateOfDocType(conn, dbFunc, 10, 2, 1, 5));
    }

    [Fact]
    public void LastStockCount_NoneYet()
    {
        DateTime dtLast = DateTime.MinValue;
        int iConfirmed = -1, iDraft = -1;

        Assert.Equal("", DbUtils.GetLastDocDateFromDocType(conn, dbFunc, 10, 2, 1, 6));
        // Inventory 6 has no count document, and the ID lookup shows one box and returns 0.
        Assert.Single(Boxes(() => iConfirmed = DbUtils.GetDocIDFromLastDocDateOfDocType(conn, dbFunc, 10, 2, 1, 6)));
        // With status 1 no count document matches either, but this lookup returns 0 without a box.
        Assert.Empty(Boxes(() => iDraft = DbUtils.GetDocIDFromLastDocDateOfDocType(conn, dbFunc, 10, 1, 1, 5)));
        Assert.Equal(0, iConfirmed + iDraft);
        Assert.False(DbUtils.CheckLastUpdateMonthly(conn, dbFunc, ref dtLast, 1, 6));
        // With no count found, CheckLastUpdateMonthly returns false and writes today's date
        // through the ref argument.
        Assert.Equal(DateTime.Today, dtLast);
    }

    [Fact]
    public void DateLiteralsAndMonthBounds_AnyCulture()
    {
        CultureInfo ciOld = Thread.CurrentThread.CurrentCulture;
        // th-TH defaults to the Thai Buddhist calendar, so a culture-bound format would print a
        // different year; the literals must still read the Gregorian year.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
        try
        {
            Assert.Equal("{ ts '2026-03-05 14:07:09' }", DbUtils.FormatDateTime(new DateTime(2026, 3, 5, 14, 7, 9)));
            Assert.Equal("{ d '2026-03-05' }", DbUtils.FormatDate(new DateTime(2026, 3, 5, 14, 7, 9)));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = ciOld;
        }
        // The bounds run from the first to the last day of the month, and February 2028 ends on
        // the 29th because 2028 is a leap year.
        Assert.Equal(new DateTime(2028, 2, 1), DbUtils.GetStartDate(2, 2028));
        Assert.Equal(new DateTime(2028, 2, 29), DbUtils.GetEndDate(2, 2028));
    }

    [Fact]
    public void ShopSettings()
    {
        Assert.Equal(2569, DbUtils.GetYearSetting(conn, dbFunc));
        Assert.True(DbUtils.CanAllowDoneWhenNoMaterialInStock(conn, dbFunc));
        // Clearing this Property column turns the permission off, which shows it is read on each
        // call.
        dbFunc.sqlExecute("UPDATE Property SET AllowTranferWhenNoMaterialInStock=0", conn);
        Assert.False(DbUtils.CanAllowDoneWhenNoMaterialInStock(conn, dbFunc));
    }

    [Fact]
    public void Cost_OfMaterialAndOfPreFinish()
    {
        // The expected values agree with total price over total amount: material 7 gives (1500 +
        // 300) / (60 + 12) = 25. Material 8 gives 100 / 10 = 10. Pre-finish 9 uses 0.2 of 7 and
        // 1.5 of 8, giving 0.2 * 25 + 1.5 * 10 = 20, of which material 7's share is 5.
        Assert.Equal(25f, DbUtils.CalcProductPricePerSmallUnit(conn, dbFunc, null, 7, 5, dtStart, dtEnd));
        Assert.Equal(20f, DbUtils.CalcPreFinishPricePerSmallUnit(conn, dbFunc, null, 9, 5, dtStart, dtEnd), 3);
        Assert.Equal(5f, DbUtils.CalcMaterialPriceOfPreFinish(conn, dbFunc, null, 9, 7, 5, dtStart, dtEnd), 3);
    }

    [Fact]
    public void Cost_CountsOnlyConfirmedPricedDocumentsOfTheRangeAndInventory()
    {
        // Each added row carries price 5000 and would move the average if counted. Document 105
        // has status 1, document 106 is of a type seeded with 0 in the column that types 1 and 2
        // have as 1, and document 107 is dated after the range.
        Insert("Document", 105, 1, new DateTime(2026, 3, 31), "draft", 1, 9, 2026, 3, 1, 5, 42, 0);
        Insert("DocDetail", 6, 105, 1, 7, 5000m, 1m);
        Insert("Document", 106, 1, new DateTime(2026, 3, 31), "count", 10, 2, 2026, 3, 2, 5, 42, 0);
        Insert("DocumentType", 10, 1, 1, "Monthly count", 1, 0, 1);
        Insert("DocDetail", 7, 106, 1, 7, 5000m, 1m);
        Insert("Document", 107, 1, new DateTime(2026, 4, 1), "april", 1, 1, 2026, 4, 2, 5, 42, 0);
        Insert("DocDetail", 8, 107, 1, 7, 5000m, 1m);

        Assert.Equal(25f, DbUtils.CalcProductPricePerSmallUnit(conn, dbFunc, null, 7, 5, dtStart, dtEnd));
        // Inventory 6 has no documents, so the result is 0; the range of the month before holds
        // only the count document 102.
        Assert.Equal(0f, DbUtils.CalcProductPricePerSmallUnit(conn, dbFunc, null, 7, 6, dtStart, dtEnd));
        Assert.Equal(0f, DbUtils.CalcProductPricePerSmallUnit(conn, dbFunc, null, 7, 5, dtStart.AddMonths(-1), dtStart.AddDays(-1)));
        // A detail row with a NULL price still returns 0 rather than failing.
        dbFunc.sqlExecute("INSERT INTO DocDetail VALUES (9, 100, 1, 10, NULL, 5)", conn);
        Assert.Equal(0f, DbUtils.CalcProductPricePerSmallUnit(conn, dbFunc, null, 10, 5, dtStart, dtEnd));
    }

    [Fact]
    public void Cost_PreFinishWithoutRecipeOrComponentGivesZeroAndMessage()
    {
        float fPrice = -1, fShare = -1;
        // Material 7 has no MaterialComponent rows, and material 6 is not a component of 9; each
        // shows one "< Warning >" box and gives 0.
        Assert.Equal(new[] { "< Warning >", "< Warning >" }, Boxes(() =>
        {
            fPrice = DbUtils.CalcPreFinishPricePerSmallUnit(conn, dbFunc, null, 7, 5, dtStart, dtEnd);
            fShare = DbUtils.CalcMaterialPriceOfPreFinish(conn, dbFunc, null, 9, 6, 5, dtStart, dtEnd);
        }));
        Assert.Equal(0f, fPrice + fShare);
    }

    [Fact]
    public void MaterialsAndUnits()
    {
        Assert.Equal(7, DbUtils.GetMaterialIDFromMaterialCode(conn, dbFunc, null, "M-007"));
        Assert.Equal("M-007", DbUtils.GetMaterialCodeFromMaterialID(conn, dbFunc, 7));
        Assert.Equal("Sugar", DbUtils.GetMaterialNameFromMaterialID(conn, dbFunc, 7));
        Assert.Equal(2, DbUtils.GetUnitSmallIDFromMaterialID(conn, dbFunc, null, 8));
        Assert.Equal("bottle", DbUtils.GetUnitSmallNameFromUnitSmallID(conn, dbFunc, null, 2));
        Assert.Equal("piece", DbUtils.GetUnitSmallNameFromMaterialID(conn, dbFunc, null, 7));
        Assert.Equal("dozen", DbUtils.GetUnitSmallName2FromMaterialID(conn, dbFunc, null, 7));
        // The 2 picks the third UnitRatio row of material 7's small unit, the gross row with ratio
        // 144; material 8 has only two rows, so the same 2 misses in the not-found test.
        Assert.Equal(144, DbUtils.GetUnitSmallRatioFromMaterialID(conn, dbFunc, null, 7, 2));
        Assert.Equal("gross", DbUtils.GetUnitNameRatioFromMaterialID(conn, dbFunc, null, 7, 2));
        // Three UnitRatio rows share unit small 1, the small unit of material 7.
        Assert.Equal(3, DbUtils.FindTotalAmountOfUnit(conn, dbFunc, null, 7));
    }

    [Fact]
    public void MaterialsAndUnits_NotFoundGivesFallbackAndMessage()
    {
        object[] aryResult = null;
        // Six misses give six boxes. Material 6 exists under code M-006 but carries a set flag,
        // and its lookup by code still returns 0.
        Assert.Equal(6, Boxes(() => aryResult = new object[]
        {
            DbUtils.GetMaterialIDFromMaterialCode(conn, dbFunc, null, "M-006"),
            DbUtils.GetMaterialNameFromMaterialID(conn, dbFunc, 99),
            DbUtils.GetUnitSmallIDFromMaterialID(conn, dbFunc, null, 6),
            DbUtils.GetUnitSmallName2FromMaterialID(conn, dbFunc, null, 99),
            DbUtils.GetUnitSmallRatioFromMaterialID(conn, dbFunc, null, 8, 2),
            DbUtils.GetUnitNameRatioFromMaterialID(conn, dbFunc, null, 8, 2)
        }).Count);
        Assert.Equal(new object[] { 0, "---", 0, "", 0, "" }, aryResult);
    }

    [Fact]
    public void SmallUnitsAsUnitText()
    {
        // Material 7 units are 144, 12 and 1: 300 = 2 * 144 + 12 gives "2 gross  1 dozen  ". A
        // fraction left over goes to the smallest unit, so 300.5 adds "0.5 piece  ". Each part
        // ends with two spaces.
        Assert.Equal("2 gross  1 dozen  ", DbUtils.ConvertSmallUnitToStringUnitRatio(conn, dbFunc, null, 7, 300));
        Assert.Equal("1 piece  ", DbUtils.ConvertSmallUnitToStringUnitRatio(conn, dbFunc, null, 7, 1));
        // Material 8 has units of 12 and 1: 30.5 = 2 * 12 + 6.5 gives 2 dozen and 6.5 bottle.
        Assert.Equal("2 dozen  6.5 bottle  ", DbUtils.ConvertSmallUnitToStringUnitRatio(conn, dbFunc, null, 8, 30.5f));
        Assert.Equal("2 gross  1 dozen  0.5 piece  ", DbUtils.ConvertSmallUnitToStringUnitRatio(conn, dbFunc, null, 7, 300.5f));
        Assert.Equal("0.5 bottle  ", DbUtils.ConvertSmallUnitToStringUnitRatio(conn, dbFunc, null, 8, 0.5f));
    }

    [Fact]
    public void SmallUnitsAsUnitText_QuotientOfExactlyOneIsKept()
    {
        // A quotient of exactly 1 still prints, and a zero remainder prints no smallest-unit part:
        // 13 gives "1 dozen  1 bottle  ", and 12 gives only "1 dozen  ".
        Assert.Equal("1 dozen  1 bottle  ", DbUtils.ConvertSmallUnitToStringUnitRatio(conn, dbFunc, null, 8, 13f));
        Assert.Equal("1 dozen  ", DbUtils.ConvertSmallUnitToStringUnitRatio(conn, dbFunc, null, 8, 12f));
    }

    [Fact]
    public void InventoriesAndStaff()
    {
        Assert.Equal(5, DbUtils.GetProductLevelIDFromProductLevelName(conn, dbFunc, "Main store"));
        Assert.Equal("Main store", DbUtils.GetProductLevelNameFromProductLevelID(conn, dbFunc, 5));
        Assert.Equal("Somchai Dee", DbUtils.GetStaffFullNameFromStaffID(conn, dbFunc, 42));
        Assert.Equal(2, DbUtils.GetStaffRoleIDFromStaffID(conn, dbFunc, 42));
    }

    [Fact]
    public void InventoriesAndStaff_NotFoundGivesFallbackAndMessage()
    {
        object[] aryResult = null;
        Assert.Equal(4, Boxes(() => aryResult = new object[]
        {
            DbUtils.GetProductLevelIDFromProductLevelName(conn, dbFunc, "Back store"),
            DbUtils.GetProductLevelNameFromProductLevelID(conn, dbFunc, 6),
            DbUtils.GetStaffFullNameFromStaffID(conn, dbFunc, 44),
            DbUtils.GetStaffRoleIDFromStaffID(conn, dbFunc, 44)
        }).Count);
        // The misses fall back to 0 for IDs, "*" for an inventory name and "---" for a staff name.
        Assert.Equal(new object[] { 0, "*", "---", 0 }, aryResult);
    }

    [Fact]
    public void Permissions_FollowTheStaffRole()
    {
        // Every public method whose name starts with CanAccess or CanAction takes the connection,
        // the helper and a staff ID, which lets each be invoked the same way.
        MethodInfo[] aryMethod = typeof(DbUtils).GetMethods().Where(m => m.Name.StartsWith("CanAccess") || m.Name.StartsWith("CanAction")).ToArray();
        // Role 2, the role of staff 42, gets all twenty items; role 3, the role of staff 43, gets
        // only item 41.
        foreach (int iItem in new[] { 16, 17, 18, 19, 20, 21, 32, 41, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121 })
        {
            Insert("PermissionItem", iItem, 0);
            Insert("StaffPermission", 2, iItem);
        }
        Insert("StaffPermission", 3, 41);

        Assert.Equal(20, aryMethod.Length);
        Assert.True(DbUtils.CheckAccessPermission(conn, dbFunc, 42, 16));
        foreach (MethodInfo method in aryMethod)
        {
            Assert.True((bool)method.Invoke(null, new object[] { conn, dbFunc, 42 }), method.Name);
            // Staff 43 passes only the check that item 41 grants, and the test expects that check
            // to be CanAccessMonthlyStock.
            Assert.Equal(method.Name == "CanAccessMonthlyStock", (bool)method.Invoke(null, new object[] { conn, dbFunc, 43 }));
        }
        // Staff 99 does not exist, so even an item granted to another role is refused.
        Assert.False(DbUtils.CheckAccessPermission(conn, dbFunc, 99, 41));
    }

    [Fact]
    public void ErrorLog_OdbcErrorIsLoggedAndShown()
    {
        string szLog = Path.GetTempFileName();
        DbUtils.bSaveLog = true;
        DbUtils.szLogFileName = szLog;
        DbUtils.lLogFileSize = 100;
        int iYear = -1;
        try
        {
            // Dropping Property makes the next query fail with an OdbcException, which DbUtils
            // turns into a box, a log entry and the value 0.
            dbFunc.sqlExecute("DROP TABLE Property", conn);
            Assert.Equal(new[] { "< Error odbc >" }, Boxes(() => iYear = DbUtils.GetYearSetting(conn, dbFunc)));
        }
        finally
        {
            // bSaveLog is static and shared by every test, so it is cleared even when the
            // assertion fails.
            DbUtils.bSaveLog = false;
        }

        Assert.Equal(0, iYear);
        string[] aryLine = File.ReadAllLines(szLog);
        // Each error is logged as three lines naming the method, the SQL and the message, followed
        // by a blank line.
        Assert.Equal("***Error - DbUtils() - GetYearSetting().", aryLine[0]);
        Assert.Equal("** Error SQL : SELECT YearSetting FROM Property", aryLine[1]);
        Assert.StartsWith("*  Error : ", aryLine[2]);
        Assert.Equal("", aryLine[3]);
        File.Delete(szLog);
    }

    [Fact]
    public void ErrorLog_OffWritesNothingAndFullFileStartsAnew()
    {
        string szLog = Path.GetTempFileName();
        DbUtils.szLogFileName = szLog;
        DbUtils.lLogFileSize = 1;
        // The 1020-byte file sits under the limit of 1 * 1024 bytes. "kept" is appended and brings
        // it to 1026 bytes with a CRLF line end, so "over" finds it past the limit and starts the
        // file anew.
        File.WriteAllText(szLog, new string('x', 1019) + "\n");

        // With bSaveLog off, WriteLog returns before touching the file.
        Log.WriteLog("off");
        DbUtils.bSaveLog = true;
        Log.WriteLog("kept");
        Log.WriteLog("over");
        DbUtils.bSaveLog = false;

        Assert.Equal(new[] { "over" }, File.ReadAllLines(szLog));
        File.Delete(szLog);
    }
}
