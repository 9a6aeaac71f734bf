-- Reports: dashboard, income, network, account summary, member details, level distribution and TDS.
-- They read the income ledger tbl_Income, whose IncomeType is one of 'LEVEL', 'ROYALTY', 'CARFUND', 'HOUSEFUND',
-- 'TRAVELFUND', 'AWARDREWARD', 'LEVELACHIEVMENTFUND', 'FRANCHASEE&PRODUCT'; withdrawals (tbl_PaymentRequest,
-- Amount debited unless 'CANCEL', paid when 'COMPLETE') and purchases (tbl_PurchasedCourses, the admin's revenue).
DELIMITER //

-- What a member may still withdraw: all income credited less every withdrawal that is not cancelled.
CREATE OR REPLACE FUNCTION fn_AvailableBalance(p_UserAccountId INT) RETURNS DECIMAL(18,2)
READS SQL DATA
RETURN (SELECT IFNULL(SUM(Amount), 0) FROM tbl_Income WHERE UserAccountId = p_UserAccountId)
     - (SELECT IFNULL(SUM(Amount), 0) FROM tbl_PaymentRequest WHERE UserAccountId = p_UserAccountId AND Status <> 'CANCEL') //

-- The member and everyone under them (tmp_Team: UserAccountId, UserLevel; the member is level 0).
CREATE OR REPLACE PROCEDURE pr_FillTeam(p_UserAccountId INT)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_Team (UserAccountId INT PRIMARY KEY, UserLevel INT NOT NULL);
    INSERT IGNORE INTO tmp_Team
        WITH RECURSIVE t AS (
            SELECT UserAccountId, 0 AS UserLevel FROM tbl_UserAccount WHERE UserAccountId = p_UserAccountId
            UNION ALL
            SELECT u.UserAccountId, t.UserLevel + 1 FROM tbl_UserAccount u JOIN t ON u.RefBy = t.UserAccountId
            WHERE t.UserLevel < 100)
        SELECT UserAccountId, UserLevel FROM t ORDER BY UserLevel;
END //

-- A member's income rows, newest first (Income page list, admin's income history).
CREATE OR REPLACE PROCEDURE pr_IncomeRows(p_UserAccountId INT)
BEGIN
    SELECT DATE_FORMAT(i.IncomeDate, '%Y-%m-%d') AS IncomeDate, i.IncomeType, r.LevelName, f.UserId AS FromUserId,
           TRIM(CONCAT(f.FirstName, ' ', f.LastName)) AS FromName, i.Amount, i.Remark
    FROM tbl_Income i
    LEFT JOIN tbl_LevelIncomeRate r ON r.LevelNo = i.LevelNo
    LEFT JOIN tbl_UserAccount f ON f.UserAccountId = i.FromUserAccountId
    WHERE i.UserAccountId = p_UserAccountId
    ORDER BY i.IncomeDate DESC, i.IncomeId DESC;
END //

-- Dashboard cards, monthly chart and purchased courses; with p_IsExport = 1 the cards as Label/Count rows.
-- A member's cards sum their income; an admin's sum every purchase (revenue) and count members.
CREATE OR REPLACE PROCEDURE pr_GetDashboardDetailsV2(p_UserAccountId INT, p_IncomeDetails VARCHAR(20),
    p_FromDate DATE, p_ToDate DATE, p_IsExport INT)
BEGIN
    DECLARE v_Admin INT DEFAULT (SELECT COUNT(*) FROM tbl_UserAccount WHERE UserAccountId = p_UserAccountId AND Role = 'ADMIN');
    DECLARE v_From DATE DEFAULT IFNULL(p_FromDate, '1000-01-01');
    DECLARE v_To DATE DEFAULT IFNULL(p_ToDate, '9999-12-31');
    DECLARE v_Today, v_Last7, v_Last30, v_Total, v_Award, v_Royalty, v_Withdrawal, v_Balance, v_Users DECIMAL(18,2);

    -- EARN rows feed the earning cards and the chart; every income row feeds the award and royalty cards.
    CREATE OR REPLACE TEMPORARY TABLE tmp_Dash AS
        SELECT IF(v_Admin = 1, 'INCOME', 'EARN') AS Kind, IncomeType, Amount, IncomeDate AS TheDate
        FROM tbl_Income
        WHERE (v_Admin = 1 OR UserAccountId = p_UserAccountId) AND DATE(IncomeDate) BETWEEN v_From AND v_To
        UNION ALL
        SELECT 'EARN', '', Amount, PurchasedDate FROM tbl_PurchasedCourses
        WHERE v_Admin = 1 AND DATE(PurchasedDate) BETWEEN v_From AND v_To;

    SELECT IFNULL(SUM(IF(Kind = 'EARN' AND DATE(TheDate) = CURDATE(), Amount, 0)), 0),
           IFNULL(SUM(IF(Kind = 'EARN' AND DATE(TheDate) > CURDATE() - INTERVAL 7 DAY, Amount, 0)), 0),
           IFNULL(SUM(IF(Kind = 'EARN' AND DATE(TheDate) > CURDATE() - INTERVAL 30 DAY, Amount, 0)), 0),
           IFNULL(SUM(IF(Kind = 'EARN', Amount, 0)), 0),
           IFNULL(SUM(IF(IncomeType = 'AWARDREWARD', Amount, 0)), 0),
           IFNULL(SUM(IF(IncomeType = 'ROYALTY', Amount, 0)), 0)
    INTO v_Today, v_Last7, v_Last30, v_Total, v_Award, v_Royalty
    FROM tmp_Dash;

    SELECT IFNULL(SUM(Amount), 0) INTO v_Withdrawal FROM tbl_PaymentRequest
    WHERE Status = 'COMPLETE' AND (v_Admin = 1 OR UserAccountId = p_UserAccountId)
      AND DATE(IFNULL(ResponseDate, RequestDate)) BETWEEN v_From AND v_To;
    SELECT COUNT(*), SUM(DATE(RegistrationDate) = CURDATE()) INTO v_Users, v_Balance FROM tbl_UserAccount WHERE Role = 'USER';
    IF v_Admin = 0 THEN
        SET v_Balance = fn_AvailableBalance(p_UserAccountId);
    END IF;

    IF p_IsExport = 1 THEN
        SELECT IF(v_Admin = 1, 'Today''s Revenue', 'Today''s Earning') AS Label, v_Today AS `Count`
        UNION ALL SELECT IF(v_Admin = 1, 'Last 7 Days Revenue', 'Last 7 Days Earning'), v_Last7
        UNION ALL SELECT IF(v_Admin = 1, 'Last 30 Days Revenue', 'Last 30 Days Earning'), v_Last30
        UNION ALL SELECT IF(v_Admin = 1, 'Total Turnover', 'Total Earning'), v_Total
        UNION ALL SELECT 'Awards & Rewards', v_Award
        UNION ALL SELECT 'Royalty', v_Royalty
        UNION ALL SELECT IF(v_Admin = 1, 'Total Distributed Amount', 'Total Withdrawal'), v_Withdrawal
        UNION ALL SELECT IF(v_Admin = 1, 'Today''s Joinee', 'Available Balance'), v_Balance
        UNION ALL SELECT 'Total Users', v_Users FROM DUAL WHERE v_Admin = 1;
    ELSE
        SELECT v_Today AS TodaysEarning, v_Last7 AS Last7DaysEarning, v_Last30 AS Last30DaysEarning,
               v_Total AS TotalEarning, v_Award AS AwardAndRewardIncome, v_Royalty AS RoyaltyIncome,
               v_Withdrawal AS TotalWithdrawal, v_Balance AS AvailableBalance, v_Users AS TotalUser;

        -- Monthly earnings: the months of the date window, or of the last twelve months without one.
        SELECT DATE_FORMAT(TheDate, '%b %Y') AS Month, SUM(Amount) AS Income
        FROM tmp_Dash
        WHERE Kind = 'EARN' AND (p_FromDate IS NOT NULL OR TheDate >= DATE_FORMAT(CURDATE() - INTERVAL 11 MONTH, '%Y-%m-01'))
        GROUP BY YEAR(TheDate), MONTH(TheDate)
        ORDER BY YEAR(TheDate), MONTH(TheDate);

        -- Course cards: every course, each with the date the member bought it (NULL if not held).
        SELECT c.CourseId, c.Course AS CourseName, NULL AS ImagePath, c.Price AS Amount, MAX(pc.PurchasedDate) AS PurchasedDate
        FROM tbl_Courses c
        LEFT JOIN tbl_PurchasedCourses pc ON pc.CourseId = c.CourseId AND pc.UserAccountId = p_UserAccountId
        GROUP BY c.CourseId, c.Course, c.Price
        ORDER BY c.CourseId;
    END IF;
    DROP TEMPORARY TABLE tmp_Dash;
END //

-- Income page: the totals (no mode), or the income list and each income type's amount and last date (mode 1).
CREATE OR REPLACE PROCEDURE pr_GetIncomeDetails(p_UserAccountId INT, p_mode INT)
BEGIN
    IF p_mode = 1 THEN
        CALL pr_IncomeRows(p_UserAccountId);
        SELECT IFNULL(SUM(IF(IncomeType = 'LEVEL', Amount, NULL)), 0) AS `LEVEL`,
               DATE_FORMAT(MAX(IF(IncomeType = 'LEVEL', IncomeDate, NULL)), '%Y-%m-%d') AS LEVELDATE,
               IFNULL(SUM(IF(IncomeType = 'ROYALTY', Amount, NULL)), 0) AS ROYALTY,
               DATE_FORMAT(MAX(IF(IncomeType = 'ROYALTY', IncomeDate, NULL)), '%Y-%m-%d') AS ROYALTYLastDATE,
               IFNULL(SUM(IF(IncomeType = 'CARFUND', Amount, NULL)), 0) AS CARFUND,
               DATE_FORMAT(MAX(IF(IncomeType = 'CARFUND', IncomeDate, NULL)), '%Y-%m-%d') AS CARLASTDATE,
               IFNULL(SUM(IF(IncomeType = 'HOUSEFUND', Amount, NULL)), 0) AS HOUSEFUND,
               DATE_FORMAT(MAX(IF(IncomeType = 'HOUSEFUND', IncomeDate, NULL)), '%Y-%m-%d') AS HOUSELASTDATE,
               IFNULL(SUM(IF(IncomeType = 'TRAVELFUND', Amount, NULL)), 0) AS TRAVELFUND,
               DATE_FORMAT(MAX(IF(IncomeType = 'TRAVELFUND', IncomeDate, NULL)), '%Y-%m-%d') AS TRAVELLASTDATE,
               IFNULL(SUM(IF(IncomeType = 'AWARDREWARD', Amount, NULL)), 0) AS AWARDREWARD,
               DATE_FORMAT(MAX(IF(IncomeType = 'AWARDREWARD', IncomeDate, NULL)), '%Y-%m-%d') AS AWARDREWARDLASTDATE,
               IFNULL(SUM(IF(IncomeType = 'LEVELACHIEVMENTFUND', Amount, NULL)), 0) AS LEVELACHIEVMENTFUND,
               DATE_FORMAT(MAX(IF(IncomeType = 'LEVELACHIEVMENTFUND', IncomeDate, NULL)), '%Y-%m-%d') AS LEVELACHIEVMENTFUNDDATE,
               IFNULL(SUM(IF(IncomeType = 'FRANCHASEE&PRODUCT', Amount, NULL)), 0) AS `FRANCHASEE&PRODUCT`,
               DATE_FORMAT(MAX(IF(IncomeType = 'FRANCHASEE&PRODUCT', IncomeDate, NULL)), '%Y-%m-%d') AS `FRANCHASEE&PRODUCTDATE`
        FROM tbl_Income WHERE UserAccountId = p_UserAccountId;
    ELSE
        SELECT IFNULL(SUM(Amount), 0) AS TotalEarnings,
               fn_AvailableBalance(p_UserAccountId) AS AvailableBalance,
               IFNULL(SUM(IF(IncomeDate >= DATE_FORMAT(CURDATE(), '%Y-%m-01'), Amount, 0)), 0) AS ThisMonthEarning,
               (SELECT IFNULL(SUM(Amount), 0) FROM tbl_PaymentRequest
                WHERE UserAccountId = p_UserAccountId AND Status = 'COMPLETE') AS TotalWithdrawal
        FROM tbl_Income WHERE UserAccountId = p_UserAccountId;
    END IF;
END //

-- Network page: the member's totals, and the member with everyone under them for the tree.
CREATE OR REPLACE PROCEDURE pr_GetNetworkDetails(p_UserAccountId INT)
BEGIN
    CALL pr_FillTeam(p_UserAccountId);
    SELECT COUNT(*) AS NETWORKSIZE,
           IFNULL(SUM(u.IsActive = 1 AND u.IsAccountActivationProcessDone = 1), 0) AS ISACTIVE,
           IFNULL(SUM(t.UserLevel = 1), 0) AS DirectMember,
           -- the share of the network that joined in the last 30 days
           IFNULL(ROUND(SUM(u.RegistrationDate >= NOW() - INTERVAL 30 DAY) * 100 / COUNT(*), 2), 0) AS GrowthPercentage
    FROM tmp_Team t JOIN tbl_UserAccount u ON u.UserAccountId = t.UserAccountId
    WHERE t.UserLevel > 0;

    SELECT u.UserAccountId, TRIM(CONCAT(u.FirstName, ' ', u.LastName)) AS FullName, t.UserLevel, u.ProfileImg, u.RefBy
    FROM tmp_Team t JOIN tbl_UserAccount u ON u.UserAccountId = t.UserAccountId
    ORDER BY t.UserLevel, u.UserAccountId;
END //

-- Account summary. A member: their statement (income credited, withdrawals debited, running balance).
-- An admin: every member with their figures, filtered by registration date, status ('1'/'0') and one criterion.
CREATE OR REPLACE PROCEDURE pr_UserSummery(p_Option INT, p_UserAccountId INT, p_FromDate DATE, p_ToDate DATE,
    p_Status VARCHAR(10), p_Name VARCHAR(150), p_Email VARCHAR(150), p_PhoneNo VARCHAR(20), p_StateId INT, p_CityId INT,
    p_Pincode VARCHAR(10), p_RefBy VARCHAR(150), p_CourseId INT)
BEGIN
    IF EXISTS (SELECT 1 FROM tbl_UserAccount WHERE UserAccountId = p_UserAccountId AND Role = 'ADMIN') THEN
        SELECT u.UserId, TRIM(CONCAT(u.FirstName, ' ', u.LastName)) AS Name, u.Email, u.PhoneNo, s.Name AS State,
               c.Name AS City, u.Pincode, r.UserId AS RefBy,
               (SELECT GROUP_CONCAT(DISTINCT co.Course ORDER BY co.Course SEPARATOR ', ')
                FROM tbl_PurchasedCourses pc JOIN tbl_Courses co ON co.CourseId = pc.CourseId
                WHERE pc.UserAccountId = u.UserAccountId) AS Course,
               DATE_FORMAT(u.RegistrationDate, '%Y-%m-%d') AS RegistrationDate,
               IF(u.IsActive = 1, 'Active', 'Inactive') AS Status,
               (SELECT IFNULL(SUM(Amount), 0) FROM tbl_Income WHERE UserAccountId = u.UserAccountId) AS TotalIncome,
               (SELECT IFNULL(SUM(Amount), 0) FROM tbl_PaymentRequest
                WHERE UserAccountId = u.UserAccountId AND Status = 'COMPLETE') AS TotalWithdrawal,
               fn_AvailableBalance(u.UserAccountId) AS AvailableBalance
        FROM tbl_UserAccount u
        LEFT JOIN tbl_State s ON s.StateId = u.StateId
        LEFT JOIN tbl_City c ON c.CityId = u.CityId
        LEFT JOIN tbl_UserAccount r ON r.UserAccountId = u.RefBy
        WHERE u.Role = 'USER'
          AND (p_FromDate IS NULL OR DATE(u.RegistrationDate) >= p_FromDate)
          AND (p_ToDate IS NULL OR DATE(u.RegistrationDate) <= p_ToDate)
          AND (p_Status IS NULL OR u.IsActive = p_Status)
          AND (p_Name IS NULL OR CONCAT(u.FirstName, ' ', u.LastName) LIKE CONCAT('%', p_Name, '%'))
          AND (p_Email IS NULL OR u.Email LIKE CONCAT('%', p_Email, '%'))
          AND (p_PhoneNo IS NULL OR u.PhoneNo LIKE CONCAT('%', p_PhoneNo, '%'))
          AND (p_StateId IS NULL OR u.StateId = p_StateId)
          AND (p_CityId IS NULL OR u.CityId = p_CityId)
          AND (p_Pincode IS NULL OR u.Pincode = p_Pincode)
          AND (p_RefBy IS NULL OR r.UserId = p_RefBy OR r.PhoneNo = p_RefBy)
          AND (p_CourseId IS NULL OR EXISTS (SELECT 1 FROM tbl_PurchasedCourses pc
                                             WHERE pc.UserAccountId = u.UserAccountId AND pc.CourseId = p_CourseId))
        ORDER BY u.RegistrationDate DESC, u.UserAccountId DESC;
    ELSE
        SELECT DATE_FORMAT(d.TheDate, '%Y-%m-%d') AS `Date`, d.Particulars, d.Credit, d.Debit,
               SUM(d.Credit - d.Debit) OVER (ORDER BY d.TheDate, d.Kind, d.Seq) AS Balance
        FROM (SELECT i.IncomeDate AS TheDate, 1 AS Kind, i.IncomeId AS Seq,
                     CONCAT(i.IncomeType, ' income', IFNULL(CONCAT(' from ', f.UserId), '')) AS Particulars,
                     i.Amount AS Credit, 0 AS Debit
              FROM tbl_Income i LEFT JOIN tbl_UserAccount f ON f.UserAccountId = i.FromUserAccountId
              WHERE i.UserAccountId = p_UserAccountId
              UNION ALL
              SELECT RequestDate, 2, PaymentRequestId, CONCAT('Withdrawal (', Status, ')'), 0, Amount
              FROM tbl_PaymentRequest WHERE UserAccountId = p_UserAccountId AND Status <> 'CANCEL') d
        ORDER BY d.TheDate, d.Kind, d.Seq;
    END IF;
END //

-- Member details for admins: the up line, the team under a member, or their income history.
CREATE OR REPLACE PROCEDURE pr_ShowDetails(p_Option VARCHAR(20), p_UserAccountId INT)
BEGIN
    IF p_Option = 'TotalUpLine' THEN
        WITH RECURSIVE up AS (
            SELECT RefBy AS UserAccountId, 1 AS Level FROM tbl_UserAccount WHERE UserAccountId = p_UserAccountId
            UNION ALL
            SELECT u.RefBy, up.Level + 1 FROM up JOIN tbl_UserAccount u ON u.UserAccountId = up.UserAccountId
            WHERE up.Level < 100)
        SELECT up.Level, u.UserId, TRIM(CONCAT(u.FirstName, ' ', u.LastName)) AS Name, u.PhoneNo, u.Email,
               DATE_FORMAT(u.RegistrationDate, '%Y-%m-%d') AS RegistrationDate
        FROM up JOIN tbl_UserAccount u ON u.UserAccountId = up.UserAccountId
        ORDER BY up.Level;
    ELSEIF p_Option = 'TotalTeam' THEN
        CALL pr_FillTeam(p_UserAccountId);
        SELECT t.UserLevel AS Level, u.UserId, TRIM(CONCAT(u.FirstName, ' ', u.LastName)) AS Name, u.PhoneNo, u.Email,
               r.UserId AS RefBy, DATE_FORMAT(u.RegistrationDate, '%Y-%m-%d') AS RegistrationDate,
               IF(u.IsActive = 1, 'Active', 'Inactive') AS Status
        FROM tmp_Team t JOIN tbl_UserAccount u ON u.UserAccountId = t.UserAccountId
        LEFT JOIN tbl_UserAccount r ON r.UserAccountId = u.RefBy
        WHERE t.UserLevel > 0
        ORDER BY t.UserLevel, u.UserAccountId;
    ELSEIF p_Option = 'IncomeHistory' THEN
        CALL pr_IncomeRows(p_UserAccountId);
    END IF;
END //

-- Level income paid out between two dates; p_SearchCriteria is the page's ' AND <column> ...' fragment on the
-- columns UserName, UserId, Email, PhoneNo, Course (the plan of the member whose purchase paid it, or else
-- that member's latest purchase) and, not shown, StateId, CityId, Pincode, RefBy and RefByPhoneNo (the earner's
-- referrer).
CREATE OR REPLACE PROCEDURE pr_GetLevelDistributionDetails(P_Todate DATE, P_FromDate DATE, p_SearchCriteria TEXT,
    P_IsExport INT)
BEGIN
    SET @sql = CONCAT('SELECT IncomeDate, UserId, UserName, Email, PhoneNo, LevelName, FromUserId, FromUserName, Course, Amount FROM (
        SELECT DATE_FORMAT(i.IncomeDate, ''%Y-%m-%d'') AS IncomeDate, u.UserId, TRIM(CONCAT(u.FirstName, '' '', u.LastName)) AS UserName,
               u.Email, u.PhoneNo, r.LevelName, f.UserId AS FromUserId, TRIM(CONCAT(f.FirstName, '' '', f.LastName)) AS FromUserName,
               COALESCE(p.ProductName, (SELECT COALESCE(bp.ProductName, bc.Course) FROM tbl_PurchasedCourses pc
                   LEFT JOIN tbl_Products bp ON bp.ProductID = pc.ProductID LEFT JOIN tbl_Courses bc ON bc.CourseId = pc.CourseId
                   WHERE pc.UserAccountId = i.FromUserAccountId ORDER BY pc.PurchasedDate DESC, pc.PurchasedCoursId DESC LIMIT 1)) AS Course,
               i.Amount, u.StateId, u.CityId, u.Pincode, rb.UserId AS RefBy, rb.PhoneNo AS RefByPhoneNo
        FROM tbl_Income i
        JOIN tbl_UserAccount u ON u.UserAccountId = i.UserAccountId
        LEFT JOIN tbl_UserAccount rb ON rb.UserAccountId = u.RefBy
        LEFT JOIN tbl_LevelIncomeRate r ON r.LevelNo = i.LevelNo
        LEFT JOIN tbl_UserAccount f ON f.UserAccountId = i.FromUserAccountId
        LEFT JOIN tbl_Products p ON p.ProductID = f.ProductId
        WHERE i.IncomeType = ''LEVEL'' AND DATE(i.IncomeDate) BETWEEN ? AND ?) d WHERE 1 = 1',
        IFNULL(p_SearchCriteria, ''), ' ORDER BY IncomeDate DESC, UserId');
    PREPARE stmt FROM @sql;
    EXECUTE stmt USING IFNULL(P_FromDate, '1000-01-01'), IFNULL(P_Todate, '9999-12-31');
    DEALLOCATE PREPARE stmt;
END //

-- TDS deducted from every paid withdrawal.
CREATE OR REPLACE PROCEDURE Pr_GetTdsDetails()
BEGIN
    SELECT pr.PaymentRequestId, u.UserId, TRIM(CONCAT(u.FirstName, ' ', u.LastName)) AS Name, u.PhoneNo,
           DATE_FORMAT(pr.RequestDate, '%Y-%m-%d') AS RequestDate, DATE_FORMAT(pr.ResponseDate, '%Y-%m-%d') AS PaidOn,
           pr.Amount, IFNULL(pr.TDS, 0) AS TDS, IFNULL(pr.ServiceCharge, 0) AS ServiceCharge,
           IFNULL(pr.CreditedAmount, 0) AS CreditedAmount
    FROM tbl_PaymentRequest pr JOIN tbl_UserAccount u ON u.UserAccountId = pr.UserAccountId
    WHERE pr.Status = 'COMPLETE'
    ORDER BY pr.ResponseDate DESC, pr.PaymentRequestId DESC;
END //
DELIMITER ;
