-- Functions and procedures that a new database gets before its schema (split on GO).

-- The identity of a row: the same column values, as one XML row, always give the same id.
CREATE FUNCTION dbo.GetRowIdentity(@row xml)
RETURNS uniqueidentifier
AS
BEGIN
	RETURN convert(uniqueidentifier, HASHBYTES('MD5', convert(nvarchar(max), @row)))
END
GO

-- Rebuilds every index of every user table.
CREATE PROCEDURE dbo.sp_DatabaseReindex
AS
BEGIN
	DECLARE @name nvarchar(300)
	DECLARE tables CURSOR LOCAL FAST_FORWARD FOR
		SELECT quotename(s.name) + '.' + quotename(t.name) FROM sys.tables t INNER JOIN sys.schemas s ON s.schema_id = t.schema_id
	OPEN tables
	FETCH NEXT FROM tables INTO @name
	WHILE @@FETCH_STATUS = 0
	BEGIN
		EXEC('ALTER INDEX ALL ON ' + @name + ' REBUILD')
		FETCH NEXT FROM tables INTO @name
	END
	CLOSE tables
	DEALLOCATE tables
END
GO

-- Deletes the audit records older than the given number of days; the row count is returned.
CREATE PROCEDURE dbo.sp_CleanupDatabaseDefault @days int
AS
BEGIN
	DELETE FROM dbo.Audit WHERE EventTime < DATEADD(day, -@days, GETDATE())
END
GO

-- The ids handed to the component procedures.
CREATE TYPE dbo.IdList AS TABLE (Id int NOT NULL)
GO

-- Assigns to the production order the quantity of each component that no order holds yet.
CREATE PROCEDURE dbo.sp_AssignComponents @ProductionOrderId int, @Components dbo.IdList READONLY
AS
BEGIN
	UPDATE x SET Quantity = x.Quantity + c.QuantityTotal - a.Assigned
	FROM dbo.ComponentsXProductionOrder x
	INNER JOIN dbo.Components c ON c.Id = x.IdComponent
	CROSS APPLY (SELECT IsNull(sum(y.Quantity), 0) AS Assigned FROM dbo.ComponentsXProductionOrder y WHERE y.IdComponent = c.Id) a
	WHERE x.IdPO = @ProductionOrderId AND c.Id IN (SELECT Id FROM @Components) AND c.QuantityTotal > a.Assigned

	INSERT INTO dbo.ComponentsXProductionOrder (IdPO, IdComponent, Quantity)
	SELECT @ProductionOrderId, c.Id, c.QuantityTotal - a.Assigned
	FROM dbo.Components c
	CROSS APPLY (SELECT IsNull(sum(y.Quantity), 0) AS Assigned FROM dbo.ComponentsXProductionOrder y WHERE y.IdComponent = c.Id) a
	WHERE c.Id IN (SELECT Id FROM @Components) AND c.QuantityTotal > a.Assigned
		AND NOT EXISTS (SELECT * FROM dbo.ComponentsXProductionOrder x WHERE x.IdPO = @ProductionOrderId AND x.IdComponent = c.Id)
END
GO

-- Takes the components back from the production order.
CREATE PROCEDURE dbo.sp_UnassignComponents @ProductionOrderId int, @Components dbo.IdList READONLY
AS
BEGIN
	DELETE FROM dbo.ComponentsXProductionOrder WHERE IdPO = @ProductionOrderId AND IdComponent IN (SELECT Id FROM @Components)
END
GO
