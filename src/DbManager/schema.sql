-- Schema of the central database (DbManager.DbOperatons.DatabaseEntities), in SQLite's dialect:
-- the stand-in for SQL Server makes a new database file from it. Only the tables and columns the
-- till uses. Dates are ticks; enums are their numbers.

CREATE TABLE Customers (
    ID integer PRIMARY KEY,
    DefaultPayment integer,
    Customer nvarchar,
    Address nvarchar,
    City nvarchar,
    PostalCode nvarchar,
    Province nvarchar,
    Country nvarchar,
    Tel nvarchar,
    Cell nvarchar,
    Email nvarchar,
    FiscalCode nvarchar,
    VatNumber nvarchar,
    CodeSdi nvarchar,
    _PriceGroupidLocal integer
);

CREATE TABLE CashBarrier (
    ID integer PRIMARY KEY,
    Warehouse integer NOT NULL
);

CREATE TABLE Documents (
    ID integer PRIMARY KEY,
    Code nvarchar,
    Type int NOT NULL,
    NumerationID integer NOT NULL,
    Date integer NOT NULL,
    CreationDate integer NOT NULL,
    CreatedBy nvarchar,
    UpdateDate integer NOT NULL,
    UpdateBy nvarchar,
    Closed bit NOT NULL,
    CustomerId integer,
    WarehouseId integer,
    PaymentType integer,
    Info nvarchar,
    TicketForInvoice bit NOT NULL,
    TotalTicketInvoice float,
    Total float NOT NULL,
    TotalNoVat float NOT NULL,
    TotalRow int NOT NULL,
    TotalItems int NOT NULL,
    TotalPoint int,
    TotalDiscount float NOT NULL,
    TotalDiscountRow float,
    TotalDiscountHeader float,
    TotalToPaid float,
    PaymentCash float,
    PaymentPos float,
    PaymentTicket float,
    PaymentCoupon float,
    PaymentFidelity float,
    Credits float,
    Quotations float,
    CashIn float,
    CashOut float,
    Reverted bit
);

CREATE TABLE DocumentLines (
    ID integer PRIMARY KEY,
    DocumentId integer NOT NULL,
    LineType int NOT NULL,
    ItemId integer,
    Description nvarchar,
    Quantity float NOT NULL,
    PriceUnit float NOT NULL,
    VatValue float NOT NULL,
    TotalDiscount float NOT NULL,
    TotalLine float NOT NULL,
    TotalLineNoVat float NOT NULL,
    Info nvarchar,
    TicketNo nvarchar,
    DateTimeTicket integer,
    CustomerID integer,
    Closed bit NOT NULL,
    Confirmed bit NOT NULL,
    CreationDate integer NOT NULL,
    CreatedBy nvarchar,
    UpdateDate integer NOT NULL,
    UpdateBy nvarchar
);
