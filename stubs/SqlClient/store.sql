-- The store's tables that MELDADEX.Reports.Core reads, for the SQLite stand-in of SQL Server,
-- with a few sample rows. Make the database with: sqlite3 store.db < stubs/SqlClient/store.sql
CREATE TABLE configuration (
    StoreName VARCHAR(50),
    StoreAddress1 VARCHAR(50),
    StoreAddress2 VARCHAR(50),
    StoreCity VARCHAR(50),
    StoreZip VARCHAR(20),
    StorePhone VARCHAR(30),
    StoreFax VARCHAR(30),
    StoreEmail VARCHAR(100)
);
CREATE TABLE CustomCaption (ID INT, Style INT, Caption VARCHAR(50));
CREATE TABLE [Transaction] (TransactionNumber INT, BatchNumber INT);
CREATE TABLE Customer (AutoID INT, ID INT, AccountNumber VARCHAR(20));
CREATE TABLE Item (ID INT, ItemLookupCode VARCHAR(25));

INSERT INTO configuration VALUES ('Harbour Hardware', '12 Quay Street', 'Unit 4', 'Portsmouth', 'PO1 2AB', '023 9200 1234', '023 9200 1235', 'shop@harbour.example');
-- Style is the caption's number plus 15 for Item or 18 for Supplier, plus 5 for CustomNumber or
-- 10 for CustomDate: 16 is !CaptionItemCustomText1, 26 is !CaptionSupplierCustomNumber3.
INSERT INTO CustomCaption VALUES (1, 16, 'Colour'), (2, 26, 'Pack Size');
INSERT INTO [Transaction] VALUES (1001, 7);
INSERT INTO Customer VALUES (3, 42, 'C-0042');
INSERT INTO Item VALUES (5, 'HAMMER-16');
