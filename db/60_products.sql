-- Products area: payment scanners, product orders (placing and listing), order history, franchise stock.

-- A franchise's stock: one row per franchise and product.
CREATE TABLE IF NOT EXISTS tbl_FranchiseDetails (
    FranchiseDetailId INT AUTO_INCREMENT PRIMARY KEY,
    UserAccountId INT NOT NULL,
    PreAppTransactionId INT NOT NULL DEFAULT 0,
    ProductId INT NOT NULL,
    StockAvailable INT NOT NULL DEFAULT 0,
    UNIQUE KEY uq_FranchiseProduct (UserAccountId, ProductId)
);

DELIMITER //
-- 1 add, 2 list, 3 one scanner, 4 modify, 5 delete.
CREATE OR REPLACE PROCEDURE pr_PaymentScanner(
    p_Option INT,
    p_Name VARCHAR(150),
    p_UPIID VARCHAR(150),
    p_Scanner LONGBLOB,
    p_PaymentScannerId INT)
BEGIN
    IF p_Option = 1 THEN
        INSERT INTO tbl_PaymentScanner (Name, UPIID, Scanner) VALUES (p_Name, p_UPIID, p_Scanner);
    ELSEIF p_Option = 2 THEN
        SELECT PaymentScannerId, Name, UPIID FROM tbl_PaymentScanner ORDER BY PaymentScannerId;
    ELSEIF p_Option = 3 THEN
        SELECT PaymentScannerId, Name, UPIID, Scanner FROM tbl_PaymentScanner WHERE PaymentScannerId = p_PaymentScannerId;
    ELSEIF p_Option = 4 THEN
        UPDATE tbl_PaymentScanner SET Name = p_Name, UPIID = p_UPIID, Scanner = p_Scanner
        WHERE PaymentScannerId = p_PaymentScannerId;
    ELSEIF p_Option = 5 THEN
        DELETE FROM tbl_PaymentScanner WHERE PaymentScannerId = p_PaymentScannerId;
    END IF;
END //

-- With p_Mode 1: the admin's list of product orders (Remarks carries the approval status).
-- Without p_Mode: a member places an order for the cart rows in the temporary table p_ProductList
-- (ProductId, Quantity), priced from tbl_Products.
CREATE OR REPLACE PROCEDURE pr_BuyOrderDetails(
    p_Mode INT,
    p_FromDate VARCHAR(20),
    p_ToDate VARCHAR(20),
    p_Status VARCHAR(30),
    p_UserAccountId INT,
    p_Remark VARCHAR(500),
    p_ResultMessage VARCHAR(500),
    P_UTRNumber VARCHAR(100))
BEGIN
    DECLARE v_Amount DECIMAL(18,2);
    DECLARE v_Id INT;
    IF p_Mode = 1 THEN
        SELECT t.PreAppTransactionId, t.TransactionDate, CONCAT(u.FirstName, ' ', u.LastName) AS Name,
               u.Email, u.PhoneNo, s.Name AS State, c.Name AS City, u.Pincode, u.Address, t.Amount,
               t.UTRNumber, t.Status AS Remarks, t.DeliveryStatus
        FROM tbl_PreAppTransaction t
        JOIN tbl_UserAccount u ON u.UserAccountId = t.UserAccountId
        LEFT JOIN tbl_State s ON s.StateId = u.StateId
        LEFT JOIN tbl_City c ON c.CityId = u.CityId
        WHERE t.TransactionDate >= p_FromDate AND t.TransactionDate < p_ToDate
          AND (p_Status IS NULL OR p_Status = '' OR t.Status = p_Status)
        ORDER BY t.PreAppTransactionId DESC;
    ELSEIF p_Mode IS NULL THEN
        SELECT SUM(p.Price * l.Quantity) INTO v_Amount
        FROM p_ProductList l JOIN tbl_Products p ON p.ProductID = l.ProductId
        WHERE l.Quantity > 0;
        IF v_Amount IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The cart has no products.';
        END IF;
        INSERT INTO tbl_PreAppTransaction (UserAccountId, Amount, UTRNumber, DeliveryStatus, Remarks)
        VALUES (p_UserAccountId, v_Amount, P_UTRNumber, 'Pending', p_Remark);
        SET v_Id = PREVIOUS VALUE FOR seq_PreApproval;
        INSERT INTO tbl_PreAppTransactionDetails (PreAppTransactionId, ProductId, Quantity, Price)
        SELECT v_Id, l.ProductId, l.Quantity, p.Price
        FROM p_ProductList l JOIN tbl_Products p ON p.ProductID = l.ProductId
        WHERE l.Quantity > 0;
    END IF;
END //

-- Product orders with their delivery status: every member's for an ADMIN account, else the account's own.
CREATE OR REPLACE PROCEDURE pr_GetOrderHistoryDetails(
    p_Mode INT,
    p_UserAccountId INT,
    p_FromDate VARCHAR(20),
    p_ToDate VARCHAR(20),
    p_Status VARCHAR(30))
BEGIN
    DECLARE v_All INT DEFAULT (SELECT COUNT(*) FROM tbl_UserAccount WHERE UserAccountId = p_UserAccountId AND Role = 'ADMIN');
    IF p_Mode = 1 THEN
        SELECT t.PreAppTransactionId, t.TransactionDate, CONCAT(u.FirstName, ' ', u.LastName) AS Name,
               u.Email, u.PhoneNo, u.Pincode, u.Address, t.Amount, t.UTRNumber, t.DeliveryStatus,
               t.Status AS Remarks
        FROM tbl_PreAppTransaction t
        JOIN tbl_UserAccount u ON u.UserAccountId = t.UserAccountId
        WHERE (v_All > 0 OR t.UserAccountId = p_UserAccountId)
          AND t.TransactionDate >= p_FromDate AND t.TransactionDate < p_ToDate
          AND (p_Status IS NULL OR p_Status = '' OR t.DeliveryStatus = p_Status)
        ORDER BY t.PreAppTransactionId DESC;
    END IF;
END //

-- Mode 1: the franchise's stock.
CREATE OR REPLACE PROCEDURE pr_GetFranchiseDetails(
    P_Mode INT,
    p_UserAccountId INT)
BEGIN
    IF P_Mode = 1 THEN
        SELECT f.ProductId, p.ProductName, p.Price, f.StockAvailable
        FROM tbl_FranchiseDetails f
        JOIN tbl_Products p ON p.ProductID = f.ProductId
        WHERE f.UserAccountId = p_UserAccountId
        ORDER BY p.ProductName;
    END IF;
END //
DELIMITER ;
