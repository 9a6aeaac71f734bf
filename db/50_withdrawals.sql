-- Withdrawals: a member asks for part of the balance (fn_AvailableBalance: income rows less withdrawals not
-- cancelled); the admin completes or cancels the request; the invoice mail reads it back. A request's figures are
-- kept when it is made: opening balance, amount debited, closing balance, 5% service charge, 5% TDS and the amount
-- credited.
DELIMITER //
CREATE OR REPLACE PROCEDURE pr_WithdrawPayment(
    p_Mode VARCHAR(20),
    p_UserAccountId INT,
    p_Amount DECIMAL(18,2),
    p_Remark VARCHAR(500),
    p_Status VARCHAR(20),
    p_RejectionRemark VARCHAR(500),
    p_PaymentRequestId INT,
    p_FromDate VARCHAR(20),
    p_ToDate VARCHAR(20),
    p_SearchCriteria VARCHAR(1000))
BEGIN
    DECLARE v_Balance DECIMAL(18,2);
    DECLARE v_Charge DECIMAL(18,2);

    IF p_Mode = 'MakeReq' THEN
        SET v_Balance = fn_AvailableBalance(p_UserAccountId);
        IF p_Amount IS NULL OR p_Amount <= 0 THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Enter an amount greater than zero.';
        END IF;
        IF p_Amount > v_Balance THEN
            SET @wp_msg = CONCAT('Insufficient balance. Available balance is ', v_Balance, '.');
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = @wp_msg;
        END IF;
        SET v_Charge = ROUND(p_Amount * 0.05, 2);
        INSERT INTO tbl_PaymentRequest (UserAccountId, Amount, Remark, Status, OpeningBalance, DebitAmount,
                                        ClosingBalance, ServiceCharge, TDS, CreditedAmount)
        VALUES (p_UserAccountId, p_Amount, p_Remark, 'PENDING', v_Balance, p_Amount,
                v_Balance - p_Amount, v_Charge, v_Charge, p_Amount - 2 * v_Charge);

    ELSEIF p_Mode = 'GetForUser' THEN
        SELECT PaymentRequestId, DATE_FORMAT(RequestDate, '%d-%m-%Y %H:%i') AS RequestDate, Amount, ServiceCharge,
               TDS, CreditedAmount, Remark, Status, DATE_FORMAT(ResponseDate, '%d-%m-%Y %H:%i') AS ResponseDate,
               RejectionRemark
        FROM tbl_PaymentRequest
        WHERE UserAccountId = p_UserAccountId
        ORDER BY PaymentRequestId DESC;

    ELSEIF p_Mode = 'Acknowledge' THEN
        -- A cancelled request debits nothing: its amount goes back to the balance.
        UPDATE tbl_PaymentRequest
        SET Status = p_Status, ResponseDate = NOW(), RejectionRemark = p_RejectionRemark,
            DebitAmount = IF(p_Status = 'CANCEL', 0, DebitAmount),
            ClosingBalance = IF(p_Status = 'CANCEL', OpeningBalance, ClosingBalance),
            ServiceCharge = IF(p_Status = 'CANCEL', 0, ServiceCharge),
            TDS = IF(p_Status = 'CANCEL', 0, TDS),
            CreditedAmount = IF(p_Status = 'CANCEL', 0, CreditedAmount)
        WHERE PaymentRequestId = p_PaymentRequestId AND Status = 'PENDING';
        IF ROW_COUNT() = 0 THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'This request is not pending any more.';
        END IF;

    ELSEIF p_Mode IN ('GetForAdmin', 'PrintForAdmin') THEN
        -- Bank details come from the member's KYC; p_SearchCriteria is an 'AND ...' fragment on the
        -- columns of x (UserId, NameAsPerBankPassbook, AccountNo, ENTERBANKNAME, IFSCCode, PhoneNo, Status).
        SET @wp_from = NULLIF(p_FromDate, ''), @wp_to = NULLIF(p_ToDate, ''), @wp_status = NULLIF(p_Status, '');
        SET @wp_sql = CONCAT(
            'SELECT DATE_FORMAT(RequestDate, ''%d-%m-%Y %H:%i'') AS RequestDate, UserId, NameAsPerBankPassbook, PhoneNo,
                    ENTERBANKNAME AS BankName, IFSCCode, AccountNo, IFNULL(OpeningBalance, 0) AS OpeningBalance,
                    IFNULL(DebitAmount, 0) AS DebitAmount, IFNULL(ClosingBalance, 0) AS ClosingBalance,
                    IFNULL(ServiceCharge, 0) AS ServiceCharge, IFNULL(TDS, 0) AS TDS,
                    IFNULL(CreditedAmount, 0) AS CreditedAmount, Remark, PaymentRequestId,
                    DATE_FORMAT(ResponseDate, ''%d-%m-%Y %H:%i'') AS ResponseDate, Status, RejectionRemark
             FROM (SELECT r.*, u.UserId, u.PhoneNo,
                          IFNULL(k.ENTERBANKHOLDERNAME, CONCAT(u.FirstName, '' '', u.LastName)) AS NameAsPerBankPassbook,
                          IFNULL(k.ENTERBANKNAME, '''') AS ENTERBANKNAME, IFNULL(k.IFSCCODE, '''') AS IFSCCode,
                          IFNULL(k.AccountNumber, '''') AS AccountNo
                   FROM tbl_PaymentRequest r
                   JOIN tbl_UserAccount u ON u.UserAccountId = r.UserAccountId
                   LEFT JOIN tbl_KYCDetails k ON k.UserAccountId = r.UserAccountId) x
             WHERE (? IS NULL OR DATE(RequestDate) >= ?) AND (? IS NULL OR DATE(RequestDate) <= ?)
               AND (? IS NULL OR Status = ?) ',
            IFNULL(p_SearchCriteria, ''), ' ORDER BY PaymentRequestId DESC');
        PREPARE wp_st FROM @wp_sql;
        EXECUTE wp_st USING @wp_from, @wp_from, @wp_to, @wp_to, @wp_status, @wp_status;
        DEALLOCATE PREPARE wp_st;

    ELSEIF p_Mode = 'FORINVOICE' THEN
        SELECT u.Email, CONCAT(u.FirstName, ' ', u.LastName) AS FULLNAME, u.PhoneNo, IFNULL(u.Address, '') AS ADDRESS,
               u.UserId, r.Amount, IFNULL(r.ServiceCharge, 0) AS SERVICECHARGE, IFNULL(r.TDS, 0) AS TDSCHARGE,
               DATE_FORMAT(r.RequestDate, '%d-%m-%Y %H:%i') AS RequestDate,
               DATE_FORMAT(r.ResponseDate, '%d-%m-%Y %H:%i') AS ResponseDate,
               IFNULL(r.RejectionRemark, '') AS CancelRemark, IFNULL(r.OpeningBalance, 0) AS OpeningBalance,
               IFNULL(r.ClosingBalance, 0) AS ClosingBalance
        FROM tbl_PaymentRequest r
        JOIN tbl_UserAccount u ON u.UserAccountId = r.UserAccountId
        WHERE r.PaymentRequestId = p_PaymentRequestId;
    END IF;
END //
DELIMITER ;
