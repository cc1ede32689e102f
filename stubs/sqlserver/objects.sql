-- Stands in for the objects of the product's SQL Server database that the library calls:
-- the row-level security context procedures, the auto-log activity procedures,
-- the view vFirstErrorMessageNumber and the function GetUTCDate().
-- MariaDB syntax under sql_mode=MSSQL (ANSI_QUOTES); safe to load again.

CREATE TABLE IF NOT EXISTS SecurityContext (
  ConnectionId BIGINT NOT NULL PRIMARY KEY,
  CredentialKey VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS ChangeLogActivity (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ConnectionId BIGINT NOT NULL,
  ActivitySystemResourceId INT,
  DbChangeLogTransactionId INT,
  PrincipalName VARCHAR(255) NULL,
  BeganAt DATETIME(3) NOT NULL,
  EndedAt DATETIME(3) NULL
);

CREATE OR REPLACE VIEW vFirstErrorMessageNumber AS SELECT 59001 AS ErrorMessageNumber;

DELIMITER //

CREATE OR REPLACE PROCEDURE "RowLevelSecurity$setSecurityContext"(IN CredentialKey VARCHAR(255))
BEGIN
  REPLACE INTO SecurityContext (ConnectionId, CredentialKey) VALUES (CONNECTION_ID(), CredentialKey);
END //

CREATE OR REPLACE PROCEDURE "RowLevelSecurity$dropSecurityContext"(IN CredentialKey VARCHAR(255))
BEGIN
  DELETE FROM SecurityContext WHERE SecurityContext.ConnectionId = CONNECTION_ID();
END //

CREATE OR REPLACE PROCEDURE "zp$BeginAutoLogActivity"(IN ActivitySystemResourceId INT,
  IN DbChangeLogTransactionId INT, IN PrincipalName VARCHAR(255))
BEGIN
  INSERT INTO ChangeLogActivity (ConnectionId, ActivitySystemResourceId, DbChangeLogTransactionId, PrincipalName, BeganAt)
  VALUES (CONNECTION_ID(), ActivitySystemResourceId, DbChangeLogTransactionId, PrincipalName, UTC_TIMESTAMP(3));
END //

CREATE OR REPLACE PROCEDURE "zp$EndAutoLogActivity"(IN ActivitySystemResourceId INT,
  IN DbChangeLogTransactionId INT, IN PrincipalName VARCHAR(255))
BEGIN
  UPDATE ChangeLogActivity a SET a.EndedAt = UTC_TIMESTAMP(3)
  WHERE a.ConnectionId = CONNECTION_ID() AND a.EndedAt IS NULL;
END //

CREATE OR REPLACE FUNCTION GetUTCDate() RETURNS DATETIME(3) NOT DETERMINISTIC
BEGIN
  RETURN UTC_TIMESTAMP(3);
END //

DELIMITER ;
