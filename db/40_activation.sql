-- Account activation, course upgrades and the admin's approval of them; the admin's decision on a product order.
-- Every course purchase a member asks for (activation or upgrade) waits in tbl_UserAccountPreApprove, with the
-- member's details as they were, until an admin approves or rejects it; the member's own view of it is kept in
-- tbl_AccountActivationRequest (one row per member) or tbl_AccountUpgradationRequest (one row per request).
CREATE TABLE IF NOT EXISTS tbl_UserAccountPreApprove (
    UserAccountPreApproveId INT NOT NULL DEFAULT (NEXT VALUE FOR seq_PreApproval) PRIMARY KEY,
    UserAccountId INT NOT NULL,
    FirstName VARCHAR(100) NOT NULL,
    LastName VARCHAR(100) NOT NULL DEFAULT '',
    Email VARCHAR(150) NOT NULL,
    PhoneNo VARCHAR(20) NOT NULL,
    StateId INT NULL,
    CityId INT NULL,
    Pincode VARCHAR(10) NULL,
    CourseId INT NOT NULL,
    Amount DECIMAL(18,2) NOT NULL,
    UTRNumber VARCHAR(100) NULL,
    PaymentSS LONGBLOB NULL,
    RegistrationDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Status VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    Remark VARCHAR(500) NULL,
    ResponseDate DATETIME NULL
);

CREATE TABLE IF NOT EXISTS tbl_AccountActivationRequest (
    AccountActivationRequestId INT AUTO_INCREMENT PRIMARY KEY,
    UserAccountId INT NOT NULL UNIQUE,
    UserAccountPreApproveId INT NOT NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    Remark VARCHAR(500) NULL,
    RequestDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS tbl_AccountUpgradationRequest (
    AccountUpgradationRequestId INT AUTO_INCREMENT PRIMARY KEY,
    UserAccountId INT NOT NULL,
    CourseId INT NOT NULL,
    UserAccountPreApproveId INT NOT NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    Remark VARCHAR(500) NULL,
    RequestDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //
-- Queues a course purchase for approval, with the member's details; returns the new request's id (NULL if
-- there is no such member or course).
CREATE OR REPLACE PROCEDURE pr_PreApproveCourse(p_UserAccountId INT, p_CourseId INT, p_UTRNumber VARCHAR(100),
    p_PaymentSS LONGBLOB, OUT p_Id INT)
BEGIN
    INSERT INTO tbl_UserAccountPreApprove
        (UserAccountId, FirstName, LastName, Email, PhoneNo, StateId, CityId, Pincode, CourseId, Amount, UTRNumber, PaymentSS)
    SELECT u.UserAccountId, u.FirstName, u.LastName, u.Email, u.PhoneNo, u.StateId, u.CityId, u.Pincode,
           c.CourseId, c.Price, p_UTRNumber, p_PaymentSS
    FROM tbl_UserAccount u JOIN tbl_Courses c ON c.CourseId = p_CourseId
    WHERE u.UserAccountId = p_UserAccountId;
    SET p_Id = IF(ROW_COUNT() = 0, NULL, PREVIOUS VALUE FOR seq_PreApproval);
END //

-- Mode 1: a member asks for activation (sends p_UserAccountId) or the admin lists requests (sends dates).
-- Mode 2: the admin approves or rejects a request. Mode 3: the API decides a product order (sends
-- p_AccountActivationRequestId, the order's id) or the admin exports the list (sends dates).
CREATE OR REPLACE PROCEDURE pr_AccountActivation(
    p_Mode INT, p_UserAccountId INT, p_Amount DECIMAL(18,2), p_UTRNumber VARCHAR(100),
    p_FromDate VARCHAR(20), p_ToDate VARCHAR(20), p_Status VARCHAR(20),
    p_Name VARCHAR(200), p_Email VARCHAR(150), p_PhoneNo VARCHAR(20), p_StateId VARCHAR(10), p_CityId VARCHAR(10),
    p_Pincode VARCHAR(10), p_RefBy VARCHAR(150), p_RefByPhoneNo VARCHAR(20), p_CourseId VARCHAR(10),
    p_UserAccountPreApproveId INT, p_Remark VARCHAR(500), p_AccountActivationRequestId INT,
    OUT OutEmailForInvoice VARCHAR(150), OUT STATUS INT, OUT Name VARCHAR(210))
BEGIN
    DECLARE v_Id, v_User, v_Course INT;
    DECLARE v_Price DECIMAL(18,2);
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;

    IF p_Mode = 1 AND p_UserAccountId IS NOT NULL THEN
        IF EXISTS (SELECT 1 FROM tbl_AccountActivationRequest r
                   WHERE r.UserAccountId = p_UserAccountId AND r.Status IN ('PENDING', 'APPROVED')) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Your activation request is already pending or approved.';
        END IF;
        SET v_Course = (SELECT c.CourseId FROM tbl_Courses c WHERE c.Price = p_Amount ORDER BY c.CourseId LIMIT 1);
        IF v_Course IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No plan has this amount.';
        END IF;
        START TRANSACTION;
        CALL pr_PreApproveCourse(p_UserAccountId, v_Course, p_UTRNumber, NULL, v_Id);
        INSERT INTO tbl_AccountActivationRequest (UserAccountId, UserAccountPreApproveId, Status, Remark)
        VALUES (p_UserAccountId, v_Id, 'PENDING', 'Your request is waiting for approval.')
        ON DUPLICATE KEY UPDATE UserAccountPreApproveId = v_Id, Status = 'PENDING',
            Remark = 'Your request is waiting for approval.', RequestDate = NOW();
        COMMIT;
    ELSEIF p_Mode IN (1, 3) AND p_AccountActivationRequestId IS NULL THEN
        SELECT a.UserAccountPreApproveId, DATE_FORMAT(a.RegistrationDate, '%d-%b-%Y %H:%i') AS RequestDate,
               u.UserId, CONCAT(a.FirstName, ' ', a.LastName) AS Name, a.Email, a.PhoneNo,
               s.Name AS State, ci.Name AS City, a.Pincode, IFNULL(r.UserId, '') AS RefBy, c.Course, a.Amount,
               a.UTRNumber, a.Status, IFNULL(a.Remark, '') AS Remark,
               IFNULL(DATE_FORMAT(a.ResponseDate, '%d-%b-%Y %H:%i'), '') AS ResponseDate
        FROM tbl_UserAccountPreApprove a
        JOIN tbl_UserAccount u ON u.UserAccountId = a.UserAccountId
        JOIN tbl_Courses c ON c.CourseId = a.CourseId
        LEFT JOIN tbl_UserAccount r ON r.UserAccountId = u.RefBy
        LEFT JOIN tbl_State s ON s.StateId = a.StateId
        LEFT JOIN tbl_City ci ON ci.CityId = a.CityId
        WHERE DATE(a.RegistrationDate) BETWEEN p_FromDate AND p_ToDate
          AND (p_Status IS NULL OR a.Status = p_Status)
          AND (p_Name IS NULL OR CONCAT(a.FirstName, ' ', a.LastName) LIKE CONCAT('%', p_Name, '%'))
          AND (p_Email IS NULL OR a.Email LIKE CONCAT('%', p_Email, '%'))
          AND (p_PhoneNo IS NULL OR a.PhoneNo LIKE CONCAT('%', p_PhoneNo, '%'))
          AND (IFNULL(p_StateId, '') = '' OR a.StateId = p_StateId)
          AND (IFNULL(p_CityId, '') = '' OR a.CityId = p_CityId)
          AND (p_Pincode IS NULL OR a.Pincode LIKE CONCAT('%', p_Pincode, '%'))
          AND (p_RefBy IS NULL OR r.UserId = p_RefBy OR CONCAT(r.FirstName, ' ', r.LastName) LIKE CONCAT('%', p_RefBy, '%'))
          AND (p_RefByPhoneNo IS NULL OR r.PhoneNo LIKE CONCAT('%', p_RefByPhoneNo, '%'))
          AND (IFNULL(p_CourseId, '') = '' OR a.CourseId = p_CourseId)
          AND (p_UTRNumber IS NULL OR a.UTRNumber LIKE CONCAT('%', p_UTRNumber, '%'))
        ORDER BY a.UserAccountPreApproveId DESC;
    ELSEIF p_Mode = 2 THEN
        START TRANSACTION;
        UPDATE tbl_UserAccountPreApprove a SET a.Status = p_Status, a.Remark = p_Remark, a.ResponseDate = NOW()
        WHERE a.UserAccountPreApproveId = p_UserAccountPreApproveId AND a.Status = 'PENDING';
        IF ROW_COUNT() = 0 THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'This request is no longer pending.';
        END IF;
        UPDATE tbl_AccountActivationRequest r SET r.Status = p_Status, r.Remark = p_Remark
        WHERE r.UserAccountPreApproveId = p_UserAccountPreApproveId;
        UPDATE tbl_AccountUpgradationRequest r SET r.Status = p_Status, r.Remark = p_Remark
        WHERE r.UserAccountPreApproveId = p_UserAccountPreApproveId;
        IF p_Status = 'APPROVED' THEN
            SELECT a.UserAccountId, a.CourseId, a.Amount INTO v_User, v_Course, v_Price
            FROM tbl_UserAccountPreApprove a WHERE a.UserAccountPreApproveId = p_UserAccountPreApproveId;
            UPDATE tbl_UserAccount u SET u.IsAccountActivationProcessDone = 1 WHERE u.UserAccountId = v_User;
            INSERT INTO tbl_PurchasedCourses (UserAccountId, CourseId, Amount) VALUES (v_User, v_Course, v_Price);
            -- Level income: each member up the referral chain earns their level's share of the price.
            INSERT INTO tbl_Income (UserAccountId, FromUserAccountId, IncomeType, LevelNo, Amount, Remark)
            WITH RECURSIVE up (LevelNo, UserAccountId) AS (
                SELECT 1, u.RefBy FROM tbl_UserAccount u WHERE u.UserAccountId = v_User
                UNION ALL
                SELECT up.LevelNo + 1, u.RefBy FROM up JOIN tbl_UserAccount u ON u.UserAccountId = up.UserAccountId
                WHERE up.LevelNo < (SELECT MAX(LevelNo) FROM tbl_LevelIncomeRate))
            SELECT up.UserAccountId, v_User, 'LEVEL', up.LevelNo, ROUND(v_Price * lr.Percentage / 100, 2),
                   CONCAT('Level ', up.LevelNo, ' income on a course purchase')
            FROM up JOIN tbl_LevelIncomeRate lr ON lr.LevelNo = up.LevelNo
            WHERE up.UserAccountId IS NOT NULL;
        END IF;
        COMMIT;
    ELSEIF p_Mode = 3 THEN
        START TRANSACTION;
        UPDATE tbl_PreAppTransaction t SET t.Status = p_Status, t.Remarks = IFNULL(p_Remark, t.Remarks)
        WHERE t.PreAppTransactionId = p_AccountActivationRequestId AND t.Status = 'PENDING';
        -- STATUS tells the caller which mail to send: 1 approved, 2 rejected, 0 none (the order was not pending).
        SET STATUS = IF(ROW_COUNT() = 0, 0, IF(p_Status = 'APPROVED', 1, 2));
        IF STATUS <> 0 THEN
            SELECT u.Email, CONCAT(u.FirstName, ' ', u.LastName) INTO OutEmailForInvoice, Name
            FROM tbl_PreAppTransaction t JOIN tbl_UserAccount u ON u.UserAccountId = t.UserAccountId
            WHERE t.PreAppTransactionId = p_AccountActivationRequestId;
        END IF;
        IF STATUS = 1 THEN
            INSERT INTO tbl_PurchasedCourses (UserAccountId, ProductID, Amount)
            SELECT t.UserAccountId, d.ProductId, d.Price * d.Quantity
            FROM tbl_PreAppTransaction t JOIN tbl_PreAppTransactionDetails d ON d.PreAppTransactionId = t.PreAppTransactionId
            WHERE t.PreAppTransactionId = p_AccountActivationRequestId;
        END IF;
        COMMIT;
    END IF;
END //

CREATE OR REPLACE PROCEDURE pr_AccountUpgradation(p_Mode INT, p_UserAccountId INT, p_CourseId INT,
    p_UTRNumber VARCHAR(100), p_PaymentSS LONGBLOB)
BEGIN
    DECLARE v_Id INT;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;
    IF p_Mode = 1 THEN
        IF EXISTS (SELECT 1 FROM tbl_PurchasedCourses WHERE UserAccountId = p_UserAccountId AND CourseId = p_CourseId)
           OR EXISTS (SELECT 1 FROM tbl_AccountUpgradationRequest
                      WHERE UserAccountId = p_UserAccountId AND CourseId = p_CourseId AND Status = 'PENDING') THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'This course is already active or requested.';
        END IF;
        START TRANSACTION;
        CALL pr_PreApproveCourse(p_UserAccountId, p_CourseId, p_UTRNumber, p_PaymentSS, v_Id);
        IF v_Id IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such course.';
        END IF;
        INSERT INTO tbl_AccountUpgradationRequest (UserAccountId, CourseId, UserAccountPreApproveId, Status, Remark)
        VALUES (p_UserAccountId, p_CourseId, v_Id, 'PENDING', 'Your request is waiting for approval.');
        COMMIT;
    END IF;
END //
DELIMITER ;
