-- Schema of the stand-ins' own database (CR_ClientManagerService.StandInEntities, StandIns.db),
-- in SQLite's dialect: the SQLite stand-in makes the file from it. Only what the till reads.

CREATE TABLE Numerations (
    ID integer PRIMARY KEY,
    Type int NOT NULL,
    Name nvarchar,
    Prefix nvarchar,
    Number integer NOT NULL,
    CashOperation bit NOT NULL,
    Closed bit NOT NULL
);

CREATE TABLE GiftCards (
    CardCode nvarchar PRIMARY KEY,
    CustomerID integer,
    Amount float NOT NULL,
    Spent float NOT NULL DEFAULT 0,
    Closed bit NOT NULL DEFAULT 0,
    Expired bit NOT NULL DEFAULT 0,
    ValidityFrom datetime,
    ValidityTo datetime
);

CREATE TABLE Coupons (
    Code nvarchar PRIMARY KEY,
    Value float NOT NULL,
    ValueRemaining float NOT NULL,
    MinTotal float NOT NULL DEFAULT 0,
    Consumed bit NOT NULL DEFAULT 0,
    Expired bit NOT NULL DEFAULT 0,
    ValidityFrom datetime,
    ValidityTo datetime
);

CREATE TABLE Bags (
    ID integer PRIMARY KEY,
    BalanceGroup int NOT NULL,
    Bag int NOT NULL,
    Plu int NOT NULL,
    Price float NOT NULL
);

CREATE TABLE LoyaltyCards (
    Code nvarchar PRIMARY KEY,
    Holder nvarchar,
    Active bit NOT NULL DEFAULT 1,
    Points int NOT NULL DEFAULT 0,
    Amount float NOT NULL DEFAULT 0
);

-- type is "coupon-valore" or "product-gift"; dateStart and dateEnd are yyyyMMdd.
CREATE TABLE ArdWalletCoupons (
    ID integer PRIMARY KEY,
    CardCode nvarchar NOT NULL,
    code nvarchar NOT NULL,
    name nvarchar,
    type nvarchar NOT NULL,
    productCode nvarchar,
    qty float NOT NULL DEFAULT 0,
    value float NOT NULL,
    amount float NOT NULL DEFAULT 0,
    dateStart nvarchar,
    dateEnd nvarchar
);

CREATE TABLE PaperVouchers (
    Code nvarchar PRIMARY KEY,
    Value float NOT NULL,
    Used bit NOT NULL DEFAULT 0
);
