-- KYC: a member's documents and bank details (KycDetails), checked by admins (KYCRequest, GetImage, /api/KycDetails).
CREATE TABLE IF NOT EXISTS tbl_NomineeRelation (
    NomineeRelationId INT PRIMARY KEY,
    Relation VARCHAR(50) NOT NULL
);

-- The KYC dropdown lists these ids as its item values.
INSERT IGNORE INTO tbl_NomineeRelation (NomineeRelationId, Relation) VALUES
    (1, 'Father'), (2, 'Mother'), (3, 'Spouse'), (4, 'Son'), (5, 'Daughter'), (6, 'Brother'), (7, 'Sister'), (8, 'Other');

-- One row per member; a rejected request is overwritten when the member submits again.
CREATE TABLE IF NOT EXISTS tbl_KYCDetails (
    KYCDetailId INT AUTO_INCREMENT PRIMARY KEY,
    UserAccountId INT NOT NULL UNIQUE,
    AadhaarFrontIMG LONGBLOB NULL,
    AadhaarBackIMG LONGBLOB NULL,
    PANFrontIMG LONGBLOB NULL,
    PANBACKIMG LONGBLOB NULL,
    BankAccountIMG LONGBLOB NULL,
    AadharNumber VARCHAR(20) NULL,
    Address VARCHAR(500) NULL,
    PANCardNo VARCHAR(20) NULL,
    NOMINEENAME VARCHAR(150) NULL,
    NomineeRelationid INT NULL,
    AccountNumber VARCHAR(30) NULL,
    ENTERBANKNAME VARCHAR(150) NULL,
    ENTERBANKHOLDERNAME VARCHAR(150) NULL,
    IFSCCODE VARCHAR(20) NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    Remark VARCHAR(500) NULL,
    RequestDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    ActionDate DATETIME NULL
);

DELIMITER //
-- p_Mode 1 submit, 2 a member's own row, 3 admin list, 4 set status, 5 one image as base64 text, 6 admin export.
CREATE OR REPLACE PROCEDURE pr_KYCDetails(
    p_Mode INT,
    UserAccountId INT,
    AadhaarFrontIMG LONGBLOB,
    AadhaarBackIMG LONGBLOB,
    PANFrontIMG LONGBLOB,
    PANBACKIMG LONGBLOB,
    BankAccountIMG LONGBLOB,
    AadharNumber VARCHAR(20),
    Address VARCHAR(500),
    PANCardNo VARCHAR(20),
    NOMINEEName VARCHAR(150),
    NomineeRelationid INT,
    AccountNumber VARCHAR(30),
    ENTERBANKNAME VARCHAR(150),
    ENTERBANKHOLDERNAME VARCHAR(150),
    IFSCCODE VARCHAR(20),
    Status VARCHAR(20),
    FromDate VARCHAR(10),
    ToDate VARCHAR(10),
    Remarks VARCHAR(500),
    KYCDetailId INT,
    DocType VARCHAR(20))
BEGIN
    -- Unqualified names below are the parameters; the table's columns are always written k.Column.
    IF p_Mode = 1 THEN
        IF (SELECT k.Status FROM tbl_KYCDetails k WHERE k.UserAccountId = UserAccountId) IN ('PENDING', 'APPROVED') THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Your KYC is already submitted.';
        END IF;
        REPLACE INTO tbl_KYCDetails (UserAccountId, AadhaarFrontIMG, AadhaarBackIMG, PANFrontIMG, PANBACKIMG,
            BankAccountIMG, AadharNumber, Address, PANCardNo, NOMINEENAME, NomineeRelationid, AccountNumber,
            ENTERBANKNAME, ENTERBANKHOLDERNAME, IFSCCODE)
        VALUES (UserAccountId, AadhaarFrontIMG, AadhaarBackIMG, PANFrontIMG, PANBACKIMG,
            BankAccountIMG, AadharNumber, Address, PANCardNo, NOMINEEName, NomineeRelationid, AccountNumber,
            ENTERBANKNAME, ENTERBANKHOLDERNAME, IFSCCODE);
    ELSEIF p_Mode = 2 THEN
        SELECT * FROM tbl_KYCDetails k WHERE k.UserAccountId = UserAccountId;
    ELSEIF p_Mode IN (3, 6) THEN
        SELECT k.KYCDetailId, DATE_FORMAT(k.RequestDate, '%d-%m-%Y %H:%i') AS RequestDate, u.UserId,
               CONCAT(u.FirstName, ' ', u.LastName) AS Name, k.AadharNumber, k.PANCardNo, k.NOMINEENAME,
               r.Relation AS NomineeRelationid, k.ENTERBANKNAME, k.IFSCCODE, k.AccountNumber,
               k.ENTERBANKHOLDERNAME, k.Address, k.Status,
               DATE_FORMAT(k.ActionDate, '%d-%m-%Y %H:%i') AS ActionDate, k.Remark
        FROM tbl_KYCDetails k
        JOIN tbl_UserAccount u ON u.UserAccountId = k.UserAccountId
        LEFT JOIN tbl_NomineeRelation r ON r.NomineeRelationId = k.NomineeRelationid
        WHERE (Status IS NULL OR k.Status = Status)
          AND DATE(k.RequestDate) BETWEEN IFNULL(NULLIF(FromDate, ''), '1900-01-01') AND IFNULL(NULLIF(ToDate, ''), '9999-12-31')
        ORDER BY k.KYCDetailId DESC;
    ELSEIF p_Mode = 4 THEN
        -- The admin page names the row and sends the status and a remark; the API names the member
        -- and sends the status as @Remarks.
        IF KYCDetailId IS NOT NULL THEN
            UPDATE tbl_KYCDetails k SET k.Status = Status, k.Remark = Remarks, k.ActionDate = NOW()
            WHERE k.KYCDetailId = KYCDetailId;
        ELSE
            UPDATE tbl_KYCDetails k SET k.Status = Remarks, k.ActionDate = NOW() WHERE k.UserAccountId = UserAccountId;
        END IF;
    ELSEIF p_Mode = 5 THEN
        SELECT REPLACE(TO_BASE64(CASE DocType WHEN 'aadharfront' THEN k.AadhaarFrontIMG
                   WHEN 'aadharback' THEN k.AadhaarBackIMG WHEN 'panfront' THEN k.PANFrontIMG
                   WHEN 'panback' THEN k.PANBACKIMG WHEN 'bankpassbook' THEN k.BankAccountIMG END), '\n', '') AS Doc
        FROM tbl_KYCDetails k
        WHERE k.UserAccountId = UserAccountId
        HAVING Doc IS NOT NULL;
    END IF;
END //
DELIMITER ;
