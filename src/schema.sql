-- Business database tables that the sync reads and writes, one per entity, named as the class.
CREATE TABLE IF NOT EXISTS `BA_SysEnType` (
  `Id` INT AUTO_INCREMENT PRIMARY KEY,
  `Describe` VARCHAR(100),
  `Name` VARCHAR(100)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS `BA_SysArea` (
  `Id` INT AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(100)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS `OR_Person` (
  `Id` INT AUTO_INCREMENT PRIMARY KEY,
  `PsnNum` VARCHAR(50),
  `Name` VARCHAR(100)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS `AC_SysRoles` (
  `Id` INT AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(100)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS `CUS_Customer` (
  `Id` INT AUTO_INCREMENT PRIMARY KEY,
  `CustomerTypeId` INT,
  `CusCode` VARCHAR(50),
  `CompanyName` VARCHAR(200),
  `SAPCode` VARCHAR(50),
  `Province` INT,
  `City` INT,
  `AreaId` INT,
  `Address` VARCHAR(500),
  `Tel` VARCHAR(50),
  `PostCode` VARCHAR(20),
  `Nature` INT,
  `BusinessDivision` INT,
  `SalesRepresentativer` INT,
  `Distributor` INT,
  `Status` TINYINT(1),
  `Longtiude` VARCHAR(30),
  `Latitude` VARCHAR(30),
  `IsSyncYida` TINYINT(1),
  `UpdateTime` DATETIME
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS `CUS_Contacts` (
  `Id` INT AUTO_INCREMENT PRIMARY KEY,
  `IdCustomer` INT NOT NULL,
  `IdDivision` INT,
  `Name` VARCHAR(100),
  `MobilePhone` VARCHAR(50),
  `Mail` VARCHAR(100),
  `IsSyncYida` TINYINT(1) NOT NULL DEFAULT 0,
  `YidaId` VARCHAR(100)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS `DV_StageTask` (
  `Id` INT AUTO_INCREMENT PRIMARY KEY,
  `BuId` INT NOT NULL,
  `IdType` INT,
  `IdStage` INT,
  `Task` VARCHAR(500),
  `Percentage` DECIMAL(5,2),
  `Ps` VARCHAR(500),
  `Memo` VARCHAR(500),
  `CreateTime` DATETIME
) DEFAULT CHARSET = utf8mb4;
