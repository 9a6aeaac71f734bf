-- Support tickets: raised by members (SupportUser), answered by admins (SupportAdmin).
CREATE TABLE IF NOT EXISTS tbl_SupportTicket (
    TicketId INT AUTO_INCREMENT PRIMARY KEY,
    FullName VARCHAR(150) NOT NULL,
    UserID VARCHAR(20) NOT NULL,
    Email VARCHAR(150) NOT NULL,
    PhoneNo VARCHAR(20) NOT NULL,
    CourseId INT NULL,
    Issue TEXT NOT NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    Remark VARCHAR(500) NULL,
    RaisedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    ActionDate DATETIME NULL,
    KEY (UserID)
);

DELIMITER //
-- P_MODE 0 raise a ticket, 1 admin list (dates + a ' Where ...' fragment), 2 set status/remark, 3 a member's own tickets.
CREATE OR REPLACE PROCEDURE pr_getSetCustomerDetails(
    P_MODE INT,
    p_FullName VARCHAR(150),
    p_UserID VARCHAR(20),
    p_Email VARCHAR(150),
    p_phoneno VARCHAR(20),
    p_Courseid VARCHAR(20),
    p_Issue TEXT,
    p_FromDate VARCHAR(10),
    p_ToDate VARCHAR(10),
    p_SearchCriteria TEXT,
    p_Status VARCHAR(20),
    Remarks VARCHAR(500),
    p_Ticketid INT)
BEGIN
    IF P_MODE = 0 THEN
        INSERT INTO tbl_SupportTicket (FullName, UserID, Email, PhoneNo, CourseId, Issue)
        VALUES (p_FullName, p_UserID, p_Email, p_phoneno, NULLIF(p_Courseid, ''), p_Issue);
    ELSEIF P_MODE = 1 THEN
        SET @fromDate = IFNULL(NULLIF(p_FromDate, ''), '1900-01-01'), @toDate = IFNULL(NULLIF(p_ToDate, ''), '9999-12-31');
        SET @sql = CONCAT('SELECT * FROM (SELECT t.TicketId, t.FullName, t.UserID, t.Email, t.PhoneNo, p.ProductName,',
            ' t.Issue, t.Status, t.Remark AS Remarks, t.RaisedDate, t.ActionDate',
            ' FROM tbl_SupportTicket t LEFT JOIN tbl_Products p ON p.ProductID = t.CourseId',
            ' WHERE DATE(t.RaisedDate) BETWEEN ? AND ?) x', IFNULL(p_SearchCriteria, ''), ' ORDER BY TicketId DESC');
        PREPARE stmt FROM @sql;
        EXECUTE stmt USING @fromDate, @toDate;
        DEALLOCATE PREPARE stmt;
    ELSEIF P_MODE = 2 THEN
        UPDATE tbl_SupportTicket SET Status = p_Status, Remark = Remarks, ActionDate = NOW()
        WHERE TicketId = p_Ticketid;
    ELSEIF P_MODE = 3 THEN
        SELECT t.TicketId, t.FullName, t.Email, t.PhoneNo, p.ProductName, t.Issue, t.Status, t.Remark AS Remarks,
               t.RaisedDate
        FROM tbl_SupportTicket t LEFT JOIN tbl_Products p ON p.ProductID = t.CourseId
        WHERE t.UserID = p_UserID
        ORDER BY t.TicketId DESC;
    END IF;
END //
DELIMITER ;
