-- Tables of the site (MariaDB). Loaded first by the start script; the procedures come after.
CREATE TABLE IF NOT EXISTS tbl_State (
    StateId INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(100) NOT NULL,
    IsActive INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS tbl_City (
    CityId INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(100) NOT NULL,
    StateId INT NOT NULL
);

CREATE TABLE IF NOT EXISTS tbl_Rank (
    RankId INT AUTO_INCREMENT PRIMARY KEY,
    `Rank` VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbl_UserAccount (
    UserAccountId INT AUTO_INCREMENT PRIMARY KEY,
    UserId VARCHAR(20) NOT NULL UNIQUE,
    FirstName VARCHAR(100) NOT NULL,
    LastName VARCHAR(100) NOT NULL DEFAULT '',
    Email VARCHAR(150) NOT NULL,
    PhoneNo VARCHAR(20) NOT NULL,
    Password VARCHAR(255) NOT NULL,
    RegistrationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    RefBy INT NULL,
    Role VARCHAR(20) NOT NULL DEFAULT 'USER',
    IsAccountActivationProcessDone INT NOT NULL DEFAULT 0,
    IsActive INT NOT NULL DEFAULT 1,
    StateId INT NULL,
    CityId INT NULL,
    Pincode VARCHAR(10) NULL,
    Address VARCHAR(500) NULL,
    RankId INT NULL,
    ProductId INT NULL,
    ProfileImg VARCHAR(300) NULL
);

CREATE TABLE IF NOT EXISTS tbl_Courses (
    CourseId INT AUTO_INCREMENT PRIMARY KEY,
    Course VARCHAR(150) NOT NULL,
    Price DECIMAL(18,2) NOT NULL DEFAULT 0,
    CourseImg LONGBLOB NULL
);

CREATE TABLE IF NOT EXISTS tbl_PaymentScanner (
    PaymentScannerId INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(150) NOT NULL,
    UPIID VARCHAR(150) NULL,
    Scanner LONGBLOB NULL
);

CREATE TABLE IF NOT EXISTS tbl_Products (
    ProductID INT AUTO_INCREMENT PRIMARY KEY,
    ProductName VARCHAR(200) NOT NULL,
    Price DECIMAL(18,2) NOT NULL DEFAULT 0,
    ImagePath VARCHAR(300) NULL,
    Description TEXT NULL,
    AboutProduct TEXT NULL,
    Quantity INT NOT NULL DEFAULT 0,
    IsComboCourse INT NOT NULL DEFAULT 0,
    PaymentScannerId INT NULL,
    SrNo INT NULL
);

CREATE TABLE IF NOT EXISTS tbl_PurchasedCourses (
    PurchasedCoursId INT AUTO_INCREMENT PRIMARY KEY,
    UserAccountId INT NOT NULL,
    ProductID INT NULL,
    CourseId INT NULL,
    Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
    PurchasedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS tbl_TestimonialCard (
    TestimonialCardId INT AUTO_INCREMENT PRIMARY KEY,
    CardPath VARCHAR(300) NULL,
    YoutubeURL VARCHAR(300) NULL,
    CustomerName VARCHAR(150) NULL,
    SequenceNo INT NULL
);

-- Income credited to a member: one row per credit (level income on an approved purchase, awards, royalty).
CREATE TABLE IF NOT EXISTS tbl_Income (
    IncomeId INT AUTO_INCREMENT PRIMARY KEY,
    UserAccountId INT NOT NULL,
    FromUserAccountId INT NULL,
    IncomeType VARCHAR(30) NOT NULL DEFAULT 'LEVEL',
    LevelNo INT NULL,
    Amount DECIMAL(18,2) NOT NULL,
    IncomeDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Remark VARCHAR(300) NULL
);

-- Share of a purchase that each level of the referral chain above the buyer earns.
CREATE TABLE IF NOT EXISTS tbl_LevelIncomeRate (
    LevelNo INT PRIMARY KEY,
    LevelName VARCHAR(50) NOT NULL,
    Percentage DECIMAL(5,2) NOT NULL
);

-- A member's withdrawal request and, once an admin acts on it, its figures.
CREATE TABLE IF NOT EXISTS tbl_PaymentRequest (
    PaymentRequestId INT AUTO_INCREMENT PRIMARY KEY,
    UserAccountId INT NOT NULL,
    Amount DECIMAL(18,2) NOT NULL,
    Remark VARCHAR(500) NULL,
    RequestDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Status VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    ResponseDate DATETIME NULL,
    RejectionRemark VARCHAR(500) NULL,
    OpeningBalance DECIMAL(18,2) NULL,
    DebitAmount DECIMAL(18,2) NULL,
    ClosingBalance DECIMAL(18,2) NULL,
    ServiceCharge DECIMAL(18,2) NULL,
    TDS DECIMAL(18,2) NULL,
    CreditedAmount DECIMAL(18,2) NULL
);

-- Product orders and course requests (tbl_UserAccountPreApprove) draw their ids from one sequence: the pending
-- orders page hands an order's id to readers of course requests, so no order id may name another member's request.
CREATE SEQUENCE IF NOT EXISTS seq_PreApproval;

-- A product order placed from the cart (paid by UTR number and screenshot), and its lines.
CREATE TABLE IF NOT EXISTS tbl_PreAppTransaction (
    PreAppTransactionId INT NOT NULL DEFAULT (NEXT VALUE FOR seq_PreApproval) PRIMARY KEY,
    UserAccountId INT NOT NULL,
    Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
    UTRNumber VARCHAR(100) NULL,
    PaymentSS LONGBLOB NULL,
    TransactionDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Status VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    DeliveryStatus VARCHAR(30) NOT NULL DEFAULT 'PENDING',
    Remarks VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS tbl_PreAppTransactionDetails (
    PreAppTransactionDetailId INT AUTO_INCREMENT PRIMARY KEY,
    PreAppTransactionId INT NOT NULL,
    ProductId INT NOT NULL,
    Quantity INT NOT NULL,
    Price DECIMAL(18,2) NOT NULL DEFAULT 0
);
