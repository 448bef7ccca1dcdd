-- Schema of the till's database (SymeLorEntities), in SQLite's dialect: the stand-in for
-- SQL Server makes a new database file from it. Dates are ticks; enums are their numbers.

CREATE TABLE Settings (
    SettingKey int PRIMARY KEY,
    SettingValue nvarchar
);

CREATE TABLE Documents (
    ID integer PRIMARY KEY,
    Code nvarchar,
    Type int NOT NULL,
    Date integer NOT NULL,
    CreationDate integer NOT NULL,
    CreatedBy nvarchar,
    UpdateDate integer NOT NULL,
    UpdateBy nvarchar,
    OpenBill int,
    Closed bit NOT NULL,
    CustomerId integer,
    FidelityCard nvarchar,
    Info nvarchar,
    Coupons nvarchar,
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
    PaymentTicketCollected float,
    PaymentCoupon float,
    PaymentFidelity float,
    Credits float,
    Quotations float,
    CashIn float,
    CashOut float,
    Reverted bit,
    IsVoid bit,
    TicketSingleValue float,
    TicketsNumber int,
    TicketsTypeID integer,
    PaiedCash bit NOT NULL,
    PaiedPos bit NOT NULL,
    PaiedTicket bit NOT NULL
);

CREATE TABLE DocumentLines (
    ID integer PRIMARY KEY,
    DocumentId integer NOT NULL,
    LineType int NOT NULL,
    ItemId integer,
    Description nvarchar,
    Quantity float NOT NULL,
    PriceUnit float NOT NULL,
    DiscountPrice float,
    PriceGroupID integer NOT NULL,
    VatValue float NOT NULL,
    TotalDiscount float NOT NULL,
    TotalLine float NOT NULL,
    TotalLineNoVat float NOT NULL,
    ExtraPoint int,
    Info nvarchar,
    DepartmentId integer,
    Variant1 integer,
    Variant2 integer,
    ReturnedOfLineID integer,
    ReturnedQuantity float,
    Returned bit,
    Coupons nvarchar,
    TicketNo nvarchar,
    Closed bit NOT NULL,
    CashIn float,
    CashOut float
);

CREATE TABLE Users (
    ID integer PRIMARY KEY,
    Username nvarchar,
    Password nvarchar,
    Name nvarchar,
    Surname nvarchar,
    Cell nvarchar,
    Email nvarchar,
    Info nvarchar,
    UpdateDate integer NOT NULL,
    UserLevel int NOT NULL,
    MaxDiscountOperator float,
    MaxIncrementOperator float,
    CashPriviledges int
);

CREATE TABLE Customers (
    ID integer PRIMARY KEY,
    Customer nvarchar,
    Address nvarchar,
    City nvarchar,
    PostalCode nvarchar,
    Province nvarchar,
    Country nvarchar,
    Tel nvarchar,
    Cell nvarchar,
    Fax nvarchar,
    Email nvarchar,
    WebSite nvarchar,
    Bank nvarchar,
    IBAN nvarchar,
    FiscalCode nvarchar,
    VatNumber nvarchar,
    SdiCode nvarchar,
    CodeToShow nvarchar,
    CodeType int,
    ExternalID nvarchar,
    BirthDate integer,
    Genders int,
    Points int,
    PriceGroup integer,
    CreatedBy nvarchar,
    CreationDate integer NOT NULL,
    UpdateBy nvarchar,
    UpdateDate integer NOT NULL
);

CREATE TABLE PriceGroups (
    ID integer PRIMARY KEY,
    PriceGroup nvarchar,
    Blocked bit NOT NULL,
    CanDiscount bit NOT NULL,
    CanPromo bit NOT NULL,
    Currency int NOT NULL,
    MaxDiscountPercent float NOT NULL,
    CardDiscountPercent float NOT NULL
);

CREATE TABLE PriceTable (
    ID integer PRIMARY KEY,
    ItemID integer NOT NULL,
    PriceGroupID integer NOT NULL,
    Price float NOT NULL
);

CREATE TABLE Items (
    ID integer PRIMARY KEY,
    ItemCode nvarchar,
    Description nvarchar,
    UM int NOT NULL,
    VatID integer NOT NULL,
    CashCategory integer,
    DepartmentID integer,
    State int NOT NULL,
    Type int NOT NULL,
    SellType int NOT NULL,
    Variant1 integer,
    Variant2 integer,
    ImagePath nvarchar
);

CREATE TABLE Barcodes (
    ID integer PRIMARY KEY,
    ItemId integer,
    Barcode nvarchar,
    Type int NOT NULL
);

CREATE TABLE ItemVariantLine (
    ID integer PRIMARY KEY,
    ItemVariantID integer NOT NULL,
    Description nvarchar,
    VariantCode nvarchar
);

CREATE TABLE SellPromo (
    ID integer PRIMARY KEY,
    FromDateTime integer NOT NULL,
    ToDateTime integer NOT NULL,
    CashOnlyFidelity int,
    CashFromAge int,
    CashToAge int,
    CashGender int,
    CashMinPoint int,
    CashValidityPeriods nvarchar
);

CREATE TABLE SellPromoLines (
    ID integer PRIMARY KEY,
    ID_SellPromo integer NOT NULL,
    ID_Item integer NOT NULL,
    PricePromo float,
    Take int NOT NULL,
    Buy int NOT NULL,
    OnlyOne bit NOT NULL,
    ExtraPoint int NOT NULL,
    MaxQuantityPromo float NOT NULL
);

CREATE TABLE SellPromoTrigger (
    ID integer PRIMARY KEY,
    ID_SellPromo integer NOT NULL,
    ID_Item integer NOT NULL,
    DiscountPrice float NOT NULL,
    Quantity int,
    TriggerValue float,
    TriggerItemID integer,
    TriggerGroupID integer
);

CREATE TABLE GroupLines (
    ID integer PRIMARY KEY,
    GroupsID integer NOT NULL,
    ItemID integer
);

CREATE TABLE SellPromoLastCall (
    ID integer PRIMARY KEY,
    ID_Item integer NOT NULL,
    Code nvarchar,
    PriceDiscount float NOT NULL
);

CREATE TABLE Balances (
    ID integer PRIMARY KEY,
    Balance nvarchar,
    Active bit,
    BalanceBrand int NOT NULL,
    BalanceGroup int NOT NULL,
    SlaveBalance bit NOT NULL,
    IpBalance nvarchar,
    Mask nvarchar,
    PluMax int NOT NULL,
    PriceGroupId integer,
    TypeOperation int NOT NULL
);

CREATE TABLE PLUTable (
    ID integer PRIMARY KEY,
    BalanceID integer NOT NULL,
    PLU int NOT NULL,
    ItemID integer NOT NULL
);

CREATE TABLE Departments (
    ID integer PRIMARY KEY,
    Department nvarchar,
    DepartmentId int NOT NULL,
    EnabledTicket bit,
    EnabledTicketDiscount bit
);

CREATE TABLE TicketsType (
    ID integer PRIMARY KEY,
    Code nvarchar,
    Description nvarchar,
    ValueForTicket float
);

CREATE TABLE CashCategories (
    ID integer PRIMARY KEY,
    Name nvarchar,
    CashOrder int,
    Color nvarchar,
    ImagePath nvarchar,
    VatID integer
);

CREATE TABLE VAT (
    ID integer PRIMARY KEY,
    VatCode nvarchar,
    VatValue float NOT NULL
);

CREATE TABLE CashContent (
    ID integer PRIMARY KEY,
    Cash float NOT NULL,
    Pos float NOT NULL,
    Ticket float NOT NULL,
    Coupon float NOT NULL,
    Credit float NOT NULL,
    Fidelity float NOT NULL,
    Total float NOT NULL,
    LastOperation integer NOT NULL,
    LastOperationDate nvarchar,
    LastVariation integer NOT NULL,
    LastVariationDate nvarchar,
    LastReset integer NOT NULL,
    LastResetDate nvarchar
);

CREATE TABLE CashOperations (
    ID integer PRIMARY KEY,
    CreationDate integer NOT NULL,
    OperationType int NOT NULL,
    Operator nvarchar,
    AdditionalInfo nvarchar,
    CashVariation float NOT NULL,
    PosVariation float NOT NULL,
    TicketVariation float NOT NULL,
    CouponVariation float NOT NULL,
    CreditVariation float NOT NULL,
    FidelityVariation float NOT NULL,
    TotalVariation float NOT NULL
);

CREATE TABLE CouponsToSend (
    ID integer PRIMARY KEY,
    Code nvarchar,
    Value float NOT NULL,
    MinTotal float NOT NULL,
    CreationDate integer NOT NULL,
    ValidFrom integer,
    ValidTo integer,
    TicketNoProducer nvarchar,
    Consumed bit NOT NULL,
    TicketNoConsumed nvarchar
);

CREATE TABLE ImageBuffer (
    ID integer PRIMARY KEY,
    ImageName nvarchar,
    ImageSource blob
);
