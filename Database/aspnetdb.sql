-- The Users table of Mono's SqliteMembershipProvider (App_Data/aspnetdb.sqlite).
CREATE TABLE Users (pId GUID PRIMARY KEY, Username TEXT, ApplicationName TEXT, Email TEXT, Comment TEXT,
    Password TEXT, PasswordQuestion TEXT, PasswordAnswer TEXT, IsApproved BOOLEAN, IsLockedOut BOOLEAN,
    CreationDate DATETIME, LastLoginDate DATETIME, LastActivityDate DATETIME, LastPasswordChangedDate DATETIME,
    LastLockedOutDate DATETIME, FailedPasswordAttemptCount INTEGER, FailedPasswordAttemptWindowStart DATETIME,
    FailedPasswordAnswerAttemptCount INTEGER, FailedPasswordAnswerAttemptWindowStart DATETIME);
