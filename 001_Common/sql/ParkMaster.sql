-- Схема БД аудита ParkMaster (SQL Server): таблицы, хранимые процедуры, которые вызывает SA_Dalc, и начальные данные.
-- Колонки результатов - в том порядке, в каком их читает SA_Dalc.

CREATE TABLE SA_Module (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ChangedAt DATETIME NOT NULL DEFAULT GETDATE(),
    Code NVARCHAR(32) NOT NULL UNIQUE,
    Description NVARCHAR(256) NOT NULL,
    VersionInfo BIGINT NOT NULL,
    Active BIT NOT NULL DEFAULT 1
)
GO
CREATE TABLE SA_User (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    UserName NVARCHAR(100) NOT NULL UNIQUE
)
GO
CREATE TABLE SA_AuditType (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Code NVARCHAR(128) NOT NULL UNIQUE,
    Description NVARCHAR(256) NOT NULL
)
GO
CREATE TABLE SA_AuditExtensionType (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Code NVARCHAR(128) NOT NULL UNIQUE,
    Description NVARCHAR(256) NOT NULL
)
GO
CREATE TABLE SA_Audit (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    CreatedAt DATETIME NOT NULL DEFAULT GETDATE(),
    ModuleId INT NOT NULL REFERENCES SA_Module(Id),
    UserId INT NOT NULL REFERENCES SA_User(Id),
    AuditTypeId INT NOT NULL REFERENCES SA_AuditType(Id)
)
GO
CREATE TABLE SA_AuditExtension (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    CreatedAt DATETIME NOT NULL DEFAULT GETDATE(),
    AuditId BIGINT NOT NULL REFERENCES SA_Audit(Id),
    AuditExtensionTypeId INT NOT NULL REFERENCES SA_AuditExtensionType(Id),
    Data NVARCHAR(MAX) NOT NULL
)
GO

CREATE PROCEDURE SA_Module_SelectByCode @Code NVARCHAR(32)
AS
    SELECT Id, ChangedAt, Code, Description, VersionInfo, Active FROM SA_Module WHERE Code = @Code
GO
CREATE PROCEDURE SA_UserSelectIdByName @UserName NVARCHAR(100)
AS
    SELECT Id FROM SA_User WHERE UserName = @UserName
GO
CREATE PROCEDURE SA_AuditType_GetArray
AS
    SELECT Id, Code, Description FROM SA_AuditType ORDER BY Id
GO
CREATE PROCEDURE SA_AuditExtensionType_GetArray
AS
    SELECT Id, Code, Description FROM SA_AuditExtensionType ORDER BY Id
GO
CREATE PROCEDURE SA_AuditType_Insert @Id INT OUTPUT, @Code NVARCHAR(128), @Desc NVARCHAR(256)
AS
    INSERT INTO SA_AuditType (Code, Description) VALUES (@Code, @Desc)
    SET @Id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE SA_Audit_Insert @Id BIGINT OUTPUT, @CreatedAt DATETIME OUTPUT,
    @ModuleId INT, @UserId INT, @AuditTypeId INT
AS
    SET @CreatedAt = GETDATE()
    INSERT INTO SA_Audit (CreatedAt, ModuleId, UserId, AuditTypeId) VALUES (@CreatedAt, @ModuleId, @UserId, @AuditTypeId)
    SET @Id = SCOPE_IDENTITY()
GO
CREATE PROCEDURE SA_AuditExtension_Insert @Id BIGINT OUTPUT, @CreatedAt DATETIME OUTPUT,
    @AuditId BIGINT, @AuditExtensionTypeId INT, @Data NVARCHAR(MAX)
AS
    SET @CreatedAt = GETDATE()
    INSERT INTO SA_AuditExtension (CreatedAt, AuditId, AuditExtensionTypeId, Data)
        VALUES (@CreatedAt, @AuditId, @AuditExtensionTypeId, @Data)
    SET @Id = SCOPE_IDENTITY()
GO
-- Записи аудита модуля и пользователя
CREATE PROCEDURE SA_Audit_GetArray @ModuleId INT, @UserId INT
AS
    SELECT Id, CreatedAt, ModuleId, UserId, AuditTypeId FROM SA_Audit
    WHERE ModuleId = @ModuleId AND UserId = @UserId
    ORDER BY Id
GO
-- Расширения записи аудита (все записи, если @AuditId не задан; все типы, если не задан @AuditTypeId)
CREATE PROCEDURE SA_AuditExtension_GetArray @AuditId BIGINT = NULL, @AuditTypeId INT = NULL
AS
    SELECT Id, CreatedAt, AuditId, AuditExtensionTypeId, Data FROM SA_AuditExtension
    WHERE (ISNULL(@AuditId, 0) = 0 OR AuditId = @AuditId)
      AND (ISNULL(@AuditTypeId, 0) = 0 OR AuditExtensionTypeId = @AuditTypeId)
    ORDER BY Id
GO
-- Ошибка вне записи аудита: новая запись аудита типа AuditError модуля и её расширение Error
CREATE PROCEDURE SA_AddAuditError @SAMOD_CODE NVARCHAR(32), @SAUSR_USER_ID INT, @SAAUD_DATA NVARCHAR(MAX)
AS
    DECLARE @AuditId BIGINT
    INSERT INTO SA_Audit (ModuleId, UserId, AuditTypeId)
        SELECT m.Id, @SAUSR_USER_ID, t.Id FROM SA_Module m, SA_AuditType t
        WHERE m.Code = @SAMOD_CODE AND t.Code = 'AuditError'
    IF @@ROWCOUNT = 0
    BEGIN
        RAISERROR('Модуль %s не найден.', 16, 1, @SAMOD_CODE)
        RETURN
    END
    SET @AuditId = SCOPE_IDENTITY()
    INSERT INTO SA_AuditExtension (AuditId, AuditExtensionTypeId, Data)
        SELECT @AuditId, Id, @SAAUD_DATA FROM SA_AuditExtensionType WHERE Code = 'Error'
GO

INSERT INTO SA_Module (ChangedAt, Code, Description, VersionInfo, Active) VALUES ('2024-01-01', N'ParkMaster', N'Система ParkMaster', 17179869184, 1)
INSERT INTO SA_User (UserName) VALUES (N'Супервизор')
INSERT INTO SA_AuditType (Code, Description) VALUES (N'AuditError', N'Ошибка вне задачи')
INSERT INTO SA_AuditExtensionType (Code, Description) VALUES
    (N'Message', N'Сообщение'), (N'Log', N'Запись в журнал'), (N'Error', N'Ошибка'), (N'ErrorStack', N'Стек ошибки'),
    (N'TaskStart', N'Начало задачи'), (N'TaskParameters', N'Параметры задачи'), (N'TaskDone', N'Окончание задачи')
GO
