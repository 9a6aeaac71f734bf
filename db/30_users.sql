-- Users: the admin's member list and lookups, member search/update/add, profile image, notifications.
CREATE TABLE IF NOT EXISTS tbl_Notification (
    NotificationId INT AUTO_INCREMENT PRIMARY KEY,
    UserAccountId INT NOT NULL,
    Message VARCHAR(500) NOT NULL,
    IsSeen INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //
-- p_Option 1: member list (p_IsD 1: its export); 2: flip a member's active flag; 3: lookups by paramvalue
-- (2 referrers, 5 cities, 6 states); 5: new profile image path (old and new paths handed back);
-- 6: one member's details.
CREATE OR REPLACE PROCEDURE pr_UsersDetails(
    p_Option INT,
    p_UserAccountId INT,
    p_RefredBy INT,
    p_IsActive INT,
    p_CityId INT,
    p_StateId INT,
    p_FromDate DATE,
    p_ToDate DATE,
    p_Status INT,
    p_SearchCriteria VARCHAR(1000),
    p_IsD INT,
    paramvalue INT,
    p_ProfileImgPath VARCHAR(200),
    INOUT p_ProfileImgOldPath VARCHAR(300),
    INOUT p_ProfileImgFullPath VARCHAR(300))
BEGIN
    IF p_Option = 1 THEN
        DROP TEMPORARY TABLE IF EXISTS tmp_UsersList;
        CREATE TEMPORARY TABLE tmp_UsersList AS
        SELECT u.UserAccountId, DATE_FORMAT(u.RegistrationDate, '%d-%m-%Y') AS RegistrationDate,
               CONCAT(u.FirstName, ' ', u.LastName) AS Name, u.UserId, u.PhoneNo, u.Email,
               u.ProductId AS Productid, IFNULL(p.ProductName, '') AS ProductName,
               IFNULL(r.UserId, '') AS RefByUser, IFNULL(CONCAT(r.FirstName, ' ', r.LastName), '') AS RefByUserName,
               IFNULL(r.PhoneNo, '') AS RefByPhoneNo, IFNULL(r.Email, '') AS refEmail,
               IFNULL(rp.ProductName, '') AS ReferalCourse, IFNULL(s.Name, '') AS State, IFNULL(c.Name, '') AS City,
               IFNULL(u.Address, '') AS Address, IFNULL(u.Pincode, '') AS Pincode,
               IFNULL(k.`Rank`, '') AS LevelName, u.IsActive, u.RegistrationDate AS RegDate
        FROM tbl_UserAccount u
        LEFT JOIN tbl_Products p ON p.ProductID = u.ProductId
        LEFT JOIN tbl_UserAccount r ON r.UserAccountId = u.RefBy
        LEFT JOIN tbl_Products rp ON rp.ProductID = r.ProductId
        LEFT JOIN tbl_State s ON s.StateId = u.StateId
        LEFT JOIN tbl_City c ON c.CityId = u.CityId
        LEFT JOIN tbl_Rank k ON k.RankId = u.RankId
        WHERE (p_RefredBy IS NULL OR u.RefBy = p_RefredBy)
          AND (IFNULL(p_IsActive, p_Status) IS NULL OR u.IsActive = IFNULL(p_IsActive, p_Status))
          AND (p_CityId IS NULL OR u.CityId = p_CityId)
          AND (p_StateId IS NULL OR u.StateId = p_StateId)
          AND (p_FromDate IS NULL OR u.RegistrationDate >= p_FromDate)
          AND (p_ToDate IS NULL OR u.RegistrationDate < p_ToDate + INTERVAL 1 DAY);
        SET @users_sql = CONCAT(
            IF(IFNULL(p_IsD, 0) = 1,
               'SELECT RegistrationDate, Name, UserId, PhoneNo, Email, ProductName, RefByUser, RefByUserName, RefByPhoneNo, refEmail, ReferalCourse, State, City, Address, Pincode, LevelName, IF(IsActive = 1, ''Active'', ''Inactive'') AS Status',
               'SELECT *'),
            ' FROM tmp_UsersList WHERE 1 = 1 ', IFNULL(p_SearchCriteria, ''), ' ORDER BY RegDate DESC, UserAccountId DESC');
        PREPARE users_stmt FROM @users_sql;
        EXECUTE users_stmt;
        DEALLOCATE PREPARE users_stmt;
        DROP TEMPORARY TABLE tmp_UsersList;
    ELSEIF p_Option = 2 THEN
        UPDATE tbl_UserAccount SET IsActive = 1 - IsActive WHERE UserAccountId = p_UserAccountId;
    ELSEIF p_Option = 3 AND paramvalue = 2 THEN
        SELECT UserAccountId, CONCAT(FirstName, ' ', LastName, ' (', UserId, ')') AS USERNAME
        FROM tbl_UserAccount
        WHERE UserAccountId IN (SELECT RefBy FROM tbl_UserAccount WHERE RefBy IS NOT NULL)
        ORDER BY FirstName, LastName;
    ELSEIF p_Option = 3 AND paramvalue = 5 THEN
        SELECT CityId, Name FROM tbl_City ORDER BY Name;
    ELSEIF p_Option = 3 AND paramvalue = 6 THEN
        SELECT StateId, Name FROM tbl_State WHERE IsActive = 1 ORDER BY Name;
    ELSEIF p_Option = 5 THEN
        SELECT ProfileImg, CONCAT(p_ProfileImgPath, UserAccountId, '_', REPLACE(UUID(), '-', ''), '.png')
        INTO p_ProfileImgOldPath, p_ProfileImgFullPath
        FROM tbl_UserAccount WHERE UserAccountId = p_UserAccountId;
        UPDATE tbl_UserAccount SET ProfileImg = p_ProfileImgFullPath WHERE UserAccountId = p_UserAccountId;
    ELSEIF p_Option = 6 THEN
        SELECT u.UserAccountId, u.UserId, u.FirstName, u.LastName, u.Email, u.PhoneNo,
               DATE_FORMAT(u.RegistrationDate, '%d-%m-%Y') AS RegistrationDate,
               IFNULL(s.Name, '') AS State, IFNULL(c.Name, '') AS City, IFNULL(u.Pincode, '') AS Pincode,
               IFNULL(u.Address, '') AS Address, IFNULL(p.ProductName, '') AS ProductName, IFNULL(k.`Rank`, '') AS `Rank`,
               IFNULL(r.UserId, '') AS RefByUser, IFNULL(CONCAT(r.FirstName, ' ', r.LastName), '') AS RefByUserName,
               IFNULL(u.ProfileImg, '') AS ProfileImg, u.IsActive
        FROM tbl_UserAccount u
        LEFT JOIN tbl_Products p ON p.ProductID = u.ProductId
        LEFT JOIN tbl_UserAccount r ON r.UserAccountId = u.RefBy
        LEFT JOIN tbl_State s ON s.StateId = u.StateId
        LEFT JOIN tbl_City c ON c.CityId = u.CityId
        LEFT JOIN tbl_Rank k ON k.RankId = u.RankId
        WHERE u.UserAccountId = p_UserAccountId;
    END IF;
END //

-- p_mode 0: find a member by user id or email; 1: update the member p_UserId (a UserAccountId);
-- 2: add a member referred by the user id p_RefUserId, with the product Courseid.
CREATE OR REPLACE PROCEDURE pr_customerload(
    p_mode INT,
    p_UserNameorEmail VARCHAR(150),
    p_FirstName VARCHAR(100),
    p_LastName VARCHAR(100),
    p_Email VARCHAR(150),
    p_PhoneNo VARCHAR(20),
    p_StateId INT,
    p_CityId INT,
    p_Pincode VARCHAR(10),
    p_UserId VARCHAR(20),
    p_Password VARCHAR(255),
    p_RefUserId VARCHAR(20),
    p_Updateby VARCHAR(20),
    Courseid INT)
BEGIN
    DECLARE v_RefBy INT;
    DECLARE v_Id INT;
    IF p_mode = 0 THEN
        SELECT u.UserAccountId, u.FirstName, u.LastName, u.Email, u.PhoneNo, u.StateId AS Stateid,
               IFNULL(s.Name, '') AS StateName, u.CityId, IFNULL(c.Name, '') AS cityName, IFNULL(u.Pincode, '') AS Pincode,
               u.Password, IFNULL(r.UserId, '') AS RefBy, u.RefBy AS RefByid
        FROM tbl_UserAccount u
        LEFT JOIN tbl_State s ON s.StateId = u.StateId
        LEFT JOIN tbl_City c ON c.CityId = u.CityId
        LEFT JOIN tbl_UserAccount r ON r.UserAccountId = u.RefBy
        WHERE u.UserId = p_UserNameorEmail OR u.Email = p_UserNameorEmail
        LIMIT 1;
    ELSE
        SET v_Id = IF(p_mode = 1, CAST(NULLIF(p_UserId, '') AS SIGNED), NULL);
        IF p_mode = 1 AND v_Id IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Search a member before updating.';
        END IF;
        IF EXISTS (SELECT 1 FROM tbl_UserAccount WHERE (Email = p_Email OR PhoneNo = p_PhoneNo)
                   AND UserAccountId <> IFNULL(v_Id, 0)) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'This email or phone number is already registered.';
        END IF;
        IF p_mode = 1 THEN
            UPDATE tbl_UserAccount
            SET FirstName = p_FirstName, LastName = p_LastName, Email = p_Email, PhoneNo = p_PhoneNo,
                StateId = p_StateId, CityId = p_CityId, Pincode = p_Pincode, Password = p_Password
            WHERE UserAccountId = v_Id;
        ELSEIF p_mode = 2 THEN
            SELECT UserAccountId INTO v_RefBy FROM tbl_UserAccount WHERE UserId = p_RefUserId;
            IF v_RefBy IS NULL THEN
                SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Oops! Invalid referral ID. Please ensure it is entered correctly.';
            END IF;
            INSERT INTO tbl_UserAccount (UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, Role,
                IsAccountActivationProcessDone, StateId, CityId, Pincode, RankId, ProductId)
            VALUES (LEFT(REPLACE(UUID(), '-', ''), 20), p_FirstName, p_LastName, p_Email, p_PhoneNo, p_Password,
                v_RefBy, 'USER', 1, p_StateId, p_CityId, p_Pincode, 1, Courseid);
            SET v_Id = LAST_INSERT_ID();
            UPDATE tbl_UserAccount SET UserId = CONCAT('RL', 1000 + v_Id) WHERE UserAccountId = v_Id;
            INSERT INTO tbl_PurchasedCourses (UserAccountId, ProductID, Amount)
            SELECT v_Id, ProductID, Price FROM tbl_Products WHERE ProductID = Courseid;
        END IF;
    END IF;
END //

-- p_Source SEEN marks a notification read; REMOVE deletes it.
CREATE OR REPLACE PROCEDURE pr_Notification(p_Source VARCHAR(20), P_NotificationId INT)
BEGIN
    IF p_Source = 'SEEN' THEN
        UPDATE tbl_Notification SET IsSeen = 1 WHERE NotificationId = P_NotificationId;
    ELSEIF p_Source = 'REMOVE' THEN
        DELETE FROM tbl_Notification WHERE NotificationId = P_NotificationId;
    END IF;
END //
DELIMITER ;
