-- Stand-in for the host ERP's databases: only the tables and columns that the service and the
-- business DLL stand-ins use, with demo rows. Loaded by stubs/start.sh with psql into databases
-- that it has just created afresh.

\connect MunimMaster

CREATE TABLE CompanyGroup (
    DatabaseName varchar(100) NOT NULL,
    ServerName varchar(100) NOT NULL,
    ServerUserName varchar(100) NOT NULL,
    ServerPassword varchar(100) NOT NULL,
    IsInquiry integer NOT NULL DEFAULT 0
);
INSERT INTO CompanyGroup VALUES
    ('Company01', '127.0.0.1', 'sa', 'MunimSql', 1),
    ('Company02', '127.0.0.1', 'sa', 'MunimSql', 0);

\connect Company01

CREATE TABLE Accountmaster (
    AccountMasterId numeric(18,0) PRIMARY KEY,
    AccountName varchar(100) NOT NULL
);
CREATE TABLE GodownMasterAPIDetail (
    GodownMasterAPIDetailId numeric(18,0) PRIMARY KEY,
    BranchGodownMasterId numeric(18,0) NOT NULL,
    APIURL varchar(500) NOT NULL
);
CREATE TABLE GodownMasterAPIDetailFieldMapping (
    GodownMasterAPIDetailId numeric(18,0) NOT NULL REFERENCES GodownMasterAPIDetail,
    APIDetailFieldName varchar(100) NOT NULL,
    GridFieldName varchar(100) NOT NULL
);
CREATE TABLE B2BServiceConfigSetup (
    B2BServiceConfigSetupId numeric(18,0) PRIMARY KEY,
    CompanyMasterid numeric(18,0) NOT NULL,
    BranchGodownMasterId numeric(18,0) NOT NULL,
    DivisionMasterId numeric(18,0) NOT NULL,
    CategoryMasterId numeric(18,0) NOT NULL,
    PartyAccountMasterId numeric(18,0) NOT NULL REFERENCES Accountmaster,
    StartDate timestamp NOT NULL,
    GodownMasterAPIDetailId numeric(18,0) NOT NULL REFERENCES GodownMasterAPIDetail
);
CREATE TABLE GridSchemaDetails (
    CaptionSetId smallint NOT NULL,
    TableName varchar(100) NOT NULL,
    FieldName varchar(100) NOT NULL,
    FieldType varchar(20) NOT NULL,
    Precision integer NOT NULL DEFAULT 0,
    Mandatory integer NOT NULL DEFAULT 0
);
CREATE TABLE SalesInquiry (
    SalesInquiryId numeric(18,0) PRIMARY KEY,
    DocumentNo varchar(30) NOT NULL,
    DocumentDate timestamp NOT NULL,
    CompanyMasterid numeric(18,0),
    BranchGodownMasterId numeric(18,0),
    DivisionMasterId numeric(18,0),
    CategoryMasterId numeric(18,0),
    PartyAccountMasterId numeric(18,0)
);
CREATE TABLE SalesInquiryDetails (
    SalesInquiryDetailsId numeric(18,0) PRIMARY KEY,
    SalesInquiryId numeric(18,0) NOT NULL REFERENCES SalesInquiry,
    SerialNo integer,
    ItemCode varchar(50),
    ItemName varchar(200),
    Quantity numeric(18,3),
    Remarks varchar(500),
    APIUniqueId numeric(18,0),
    GodownMasterAPIDetailId numeric(18,0)
);
CREATE TABLE SalesInquiryDetailsUDF (
    SalesInquiryDetailsId numeric(18,0) PRIMARY KEY REFERENCES SalesInquiryDetails,
    UDF_APIDate_205 timestamp,
    UDF_BuyerName_205 varchar(50),
    UDF_Mobile_205 varchar(20),
    UDF_Email_205 varchar(100),
    UDF_Product_205 varchar(100),
    UDF_Message_205 varchar(200)
);

INSERT INTO Accountmaster VALUES (1, 'IndiaMart'), (2, 'TradeIndia'), (3, 'O''Neil');
INSERT INTO GodownMasterAPIDetail VALUES
    (1, 1, 'http://127.0.0.1:8089/indiamart?glusr_crm_key=IM-DEMO-KEY'),
    (2, 1, 'http://127.0.0.1:8089/tradeindia?userid=TI-DEMO&profile_id=4711&key=TI-DEMO-KEY');
INSERT INTO B2BServiceConfigSetup VALUES
    (1, 1, 1, 1, 1, 1, '2026-12-01', 1),
    (2, 1, 1, 1, 1, 2, '2026-12-01', 2);
INSERT INTO GodownMasterAPIDetailFieldMapping (GodownMasterAPIDetailId, APIDetailFieldName, GridFieldName) VALUES
    (1, 'QUERY_TIME', 'UDF_APIDate_205'),
    (1, 'SENDER_NAME', 'UDF_BuyerName_205'),
    (1, 'SENDER_MOBILE', 'UDF_Mobile_205'),
    (1, 'SENDER_EMAIL', 'UDF_Email_205'),
    (1, 'QUERY_PRODUCT_NAME', 'UDF_Product_205'),
    (1, 'QUERY_MESSAGE', 'UDF_Message_205'),
    (2, 'generated_date', 'UDF_APIDate_205'),
    (2, 'sender_name', 'UDF_BuyerName_205'),
    (2, 'sender_mobile', 'UDF_Mobile_205'),
    (2, 'sender_email', 'UDF_Email_205'),
    (2, 'product_name', 'UDF_Product_205'),
    (2, 'message', 'UDF_Message_205'),
    (2, 'quantity', 'Quantity');
INSERT INTO GridSchemaDetails (CaptionSetId, TableName, FieldName, FieldType, Precision, Mandatory) VALUES
    (205, 'SalesInquiryDetails', 'SerialNo', 'int', 0, 0),
    (205, 'SalesInquiryDetails', 'ItemCode', 'varchar', 50, 0),
    (205, 'SalesInquiryDetails', 'ItemMasterId', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'Purity', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'CostGroupCode', 'varchar', 50, 0),
    (205, 'SalesInquiryDetails', 'CostGroupName', 'varchar', 100, 0),
    (205, 'SalesInquiryDetails', 'ItemName', 'varchar', 200, 0),
    (205, 'SalesInquiryDetails', 'AlternateItemName', 'varchar', 200, 0),
    (205, 'SalesInquiryDetails', 'ProductCode', 'varchar', 50, 0),
    (205, 'SalesInquiryDetails', 'DesignNo', 'varchar', 50, 0),
    (205, 'SalesInquiryDetails', 'Quantity', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'UnitQuantity', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'TransactionMode', 'varchar', 20, 0),
    (205, 'SalesInquiryDetails', 'Unit', 'varchar', 20, 0),
    (205, 'SalesInquiryDetails', 'RequiredSampleApprovalQuot', 'bit', 0, 0),
    (205, 'SalesInquiryDetails', 'RequiredSampleApprovalDispatch', 'bit', 0, 0),
    (205, 'SalesInquiryDetails', 'RequiredSampleWithDispatch', 'bit', 0, 0),
    (205, 'SalesInquiryDetails', 'ChangableItem', 'bit', 0, 0),
    (205, 'SalesInquiryDetails', 'Remarks', 'varchar', 500, 0),
    (205, 'SalesInquiryDetails', 'ConversionFactor', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'AlternateUnitQuantity', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'SalesInquiryDetailsId', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'SalesQuotationDetailsId', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'CostGroupMasterId', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'StockMaintain', 'bit', 0, 0),
    (205, 'SalesInquiryDetails', 'StockMaintainBaseServiceOrCapitalGoods', 'bit', 0, 0),
    (205, 'SalesInquiryDetails', 'APIUniqueId', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'GodownMasterAPIDetailId', 'numeric', 18, 0),
    (205, 'SalesInquiryDetails', 'UDF_APIDate_205', 'datetime', 0, 1),
    (205, 'SalesInquiryDetails', 'UDF_BuyerName_205', 'varchar', 50, 0),
    (205, 'SalesInquiryDetails', 'UDF_Mobile_205', 'varchar', 20, 0),
    (205, 'SalesInquiryDetails', 'UDF_Email_205', 'varchar', 100, 0),
    (205, 'SalesInquiryDetails', 'UDF_Product_205', 'varchar', 100, 0),
    (205, 'SalesInquiryDetails', 'UDF_Message_205', 'varchar', 200, 0);

-- An inquiry entered by hand, with no API detail.
INSERT INTO SalesInquiry (SalesInquiryId, DocumentNo, DocumentDate, CompanyMasterid, BranchGodownMasterId, DivisionMasterId, CategoryMasterId, PartyAccountMasterId)
    VALUES (1, 'SI/1', '2026-11-20', 1, 1, 1, 1, 3);
INSERT INTO SalesInquiryDetails (SalesInquiryDetailsId, SalesInquiryId, SerialNo, ItemCode, ItemName, Quantity, Remarks)
    VALUES (1, 1, 1, 'ITEM-1', 'Steel pipe', 10, 'Entered by hand');
