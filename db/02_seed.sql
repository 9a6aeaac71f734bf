-- Seed rows: the lookups that the pages need, one ADMIN account and one member account.
-- Sign-ins: admin@rennelin.local / Admin@123 and member@rennelin.local (or 9000000002) / Member@123.
INSERT IGNORE INTO tbl_State (StateId, Name) VALUES
    (1, 'Maharashtra'), (2, 'Karnataka'), (3, 'Gujarat');

INSERT IGNORE INTO tbl_City (CityId, Name, StateId) VALUES
    (1, 'Mumbai', 1), (2, 'Pune', 1), (3, 'Bengaluru', 2), (4, 'Mysuru', 2), (5, 'Ahmedabad', 3);

INSERT IGNORE INTO tbl_Rank (RankId, `Rank`) VALUES
    (1, 'Associate'), (2, 'Silver'), (3, 'Gold'), (4, 'Diamond');

INSERT IGNORE INTO tbl_Courses (CourseId, Course, Price) VALUES
    (1, 'Basic Plan', 700), (2, 'Pro Plan', 1200);

INSERT IGNORE INTO tbl_LevelIncomeRate (LevelNo, LevelName, Percentage) VALUES
    (1, 'Level 1', 10), (2, 'Level 2', 5), (3, 'Level 3', 3), (4, 'Level 4', 2), (5, 'Level 5', 1);

INSERT IGNORE INTO tbl_UserAccount
    (UserAccountId, UserId, FirstName, LastName, Email, PhoneNo, Password, RefBy, Role,
     IsAccountActivationProcessDone, StateId, CityId, Pincode, Address, RankId)
VALUES
    (1, 'RL1001', 'Site', 'Admin', 'admin@rennelin.local', '9000000001', 'MVkRFchfb/Wu4S5bxHimmQ==', NULL, 'ADMIN',
     1, 1, 1, '400001', 'Head Office', 4),
    (2, 'RL1002', 'Meera', 'Member', 'member@rennelin.local', '9000000002', 'im26pGL0f7j9QFHJeUgYVA==', 1, 'USER',
     1, 1, 2, '411001', 'Pune', 1);
