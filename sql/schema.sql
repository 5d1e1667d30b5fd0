-- Tables and columns that src/DbUtils.cs reads, for MariaDB.
-- ExcelTable is made by the Excel export itself and is not part of the schema.

CREATE OR REPLACE TABLE VendorGroup (VendorGroupID int, VendorGroupName varchar(100), ShopID int);
CREATE OR REPLACE TABLE Provinces (ProvinceID int, ProvinceName varchar(100), LangID int);
CREATE OR REPLACE TABLE TermOfPayment (TermOfPaymentID int, Description varchar(100), LangID int);
CREATE OR REPLACE TABLE Document (DocumentID int, ShopID int, DocumentDate datetime, Remark varchar(255), DocumentTypeID int,
    DocumentNumber int, DocumentYear int, DocumentMonth int, DocumentStatus int, ProductLevelID int, InputBy int, DocumentIDRef int);
CREATE OR REPLACE TABLE DocDetail (DocDetailID int, DocumentID int, ShopID int, ProductID int, ProductNetPrice decimal(18,4),
    UnitSmallAmount decimal(18,4));
CREATE OR REPLACE TABLE DocDetailTemp (DocDetailID int, ShopID int);
CREATE OR REPLACE TABLE DocumentType (DocumentTypeID int, ShopID int, LangID int, DocumentTypeName varchar(100),
    MovementInStock int, CalculateInProfitLoss int, CalculateNetUse int);
CREATE OR REPLACE TABLE Property (YearSetting int, AllowTranferWhenNoMaterialInStock int);
CREATE OR REPLACE TABLE MaterialComponent (MaterialID int, SelMaterialID int, MaterialAmount decimal(18,4));
CREATE OR REPLACE TABLE Materials (MaterialID int, MaterialCode varchar(50), MaterialName varchar(100), UnitSmallID int, Deleted int);
CREATE OR REPLACE TABLE UnitSmall (UnitSmallID int, UnitSmallName varchar(50));
CREATE OR REPLACE TABLE UnitLarge (UnitLargeID int, UnitLargeName varchar(50));
CREATE OR REPLACE TABLE UnitRatio (UnitSmallID int, UnitLargeID int, UnitSmallRatio int);
CREATE OR REPLACE TABLE ProductLevel (ProductLevelID int, ProductLevelName varchar(100));
CREATE OR REPLACE TABLE Staffs (StaffID int, StaffFirstName varchar(100), StaffLastName varchar(100), StaffRoleID int);
CREATE OR REPLACE TABLE StockHistory (HistoryID int);
CREATE OR REPLACE TABLE PermissionItem (PermissionItemID int, PermissionItemParam int);
CREATE OR REPLACE TABLE StaffPermission (StaffRoleID int, PermissionItemID int);
