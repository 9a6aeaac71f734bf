-- Sign-in and password change.
DELIMITER //
CREATE OR REPLACE PROCEDURE pr_UserAccount(
    p_Source VARCHAR(20),
    p_EmailOrPhone VARCHAR(150),
    p_Password VARCHAR(255),
    p_UserAccountId INT)
BEGIN
    IF p_Source = 'LOGIN' THEN
        SELECT Password AS PASSWORD
        FROM tbl_UserAccount
        WHERE Email = p_EmailOrPhone OR PhoneNo = p_EmailOrPhone
        LIMIT 1;

        SELECT UserAccountId, UserId, FirstName, LastName, Email, PhoneNo, RegistrationDate,
               IFNULL(RefBy, '') AS RefBy, Role, IsAccountActivationProcessDone
        FROM tbl_UserAccount
        WHERE (Email = p_EmailOrPhone OR PhoneNo = p_EmailOrPhone) AND Password = p_Password
        LIMIT 1;
    ELSEIF p_Source = 'Frd' THEN
        UPDATE tbl_UserAccount SET Password = p_Password WHERE UserAccountId = p_UserAccountId;
    END IF;
END //
DELIMITER ;
