namespace Sydevan.Data.Migrations
{
	/// <summary>
	/// A set of constant strings representing the query that produces a representation of the model
	/// </summary>
	public static class SqlSchema
	{
		/// <summary>
		/// Some metadata that is considered custom, because it is derived from the STOCK metadata tables
		/// </summary>
		public const string CustomMetadata = @"select Name as TableName, a.ColumnName, a.DataType, a.MaxLength, a.Precision, a.Scale, a.ReferencedTable
	from PropertySets 
	cross join 
	(
		select 'Id' as ColumnName, 'int' as DataType, 0 as MaxLength, 0 as Precision, 0 as Scale, null as ReferencedTable
		union all
		select 'Name' as ColumnName, 'nvarchar' as DataType, 128 as MaxLength, 0 as Precision, 0 as Scale, null as ReferencedTable
		union all
		select 'EditId' as ColumnName, 'int' as DataType, 0 as MaxLength, 0 as Precision, 0 as Scale, 'DBEdit' as ReferencedTable
		union all
		select 'Favourite' as ColumnName, 'bit' as DataType, 0 as MaxLength, 0 as Precision, 0 as Scale, null as ReferencedTable
		union all
		select 'RowIdentity' as ColumnName, 'uniqueidentifier' as DataType, 0 as MaxLength, 0 as Precision, 0 as Scale, null as ReferencedTable
	) a
	where Type = 0 and Name not in ('Item', 'ItemLocation')
	union all
	select 
		case b.Type
			when 1 then 'Product'
			when 2 then 'Location'
			--when 3 then 'ItemLocation'
			--when 4 then 'Projects'
			--when 5 then 'ProductionOrders'
			when 6 then 'Components'
			when 7 then 'Operations'
			--when 8 then 'Assemblies'
		else
			b.Name
		end as TableName,
		'P' + convert(nvarchar, a.Id) + '_' + a.Name as ColumnName,
		case a.Type
			when 'bool' then 'bit'
			when 'decimal' then 'decimal'
			when 'formula' then 'nvarchar'
			when 'string' then 'nvarchar'
			when 'datetime' then 'datetime'
			when 'date' then 'datetime'
			when 'ps' then 'int'
			when 'lk' then 'int'
			when 'int' then 'int'
		end as DataType,
		case when a.Type in ('string', 'formula') then isnull(d.RangeTo, 0) else 0 end as MaxLength,
		case when a.Type = 'decimal' then 18 else 0 end as Precision,
		case when a.Type = 'decimal' then a.Decimals else 0 end as Scale,
		case a.Type		
			when 'lk' then 'LookupTableItems'
			when 'ps' then c.Name
		end as ReferencedTable
	from Properties a
	inner join PropertySets b on a.PropertySetId = b.Id
	left join PropertySets c on a.ReferencedPropertySetId = c.Id
	left join ValidationRules d on a.Id = d.PropertyId and d.Type = 'length' and len(d.RangeTo) > 0
	where a.Type not in ('fk') and b.Name not in ('Item', 'ItemLocation')
	";

        /// <summary>
        /// A SQL query that produces a representation of the complete physical model
        /// </summary>
        public const string MetadataQuery = @"
	select object_id as id into #t from sys.tables where type = 'U' and name not in ('__MigrationHistory', 'sysdiagrams')

	select object_id as [#TableId],
		schema_name(schema_id) as [Schema],
		Name
	from sys.tables
	where object_id in (select id from #t)
	order by object_id

	select object_id as [@TableId],
		convert(nvarchar, object_id) + '.' + convert(nvarchar, column_id) as [#ColumnId],
		name as [Columns/Name],
		column_id as [Columns/ColumnIndex],
		type_name(system_type_id) as [Columns/DataType],
		convert(int, case when type_name(system_type_id) like 'n%' then max_length / 2 else max_length end) as [Columns/MaxLength],
		convert(int, Precision) as [Columns/Precision],
		convert(int, Scale) as [Columns/Scale],
		convert(bit, case is_identity when 1 then 1 else 0 end) as [Columns/IsIdentity],
		convert(bit, case is_sparse when 1 then 1 else 0 end) as [Columns/IsSparse],
		convert(bit, case is_nullable when 1 then 1 else 0 end) as [Columns/IsNullable]
	from sys.columns
	where object_id in (select id from #t)
	order by object_id, column_id

	select convert(nvarchar, parent_object_id) + '.' + convert(nvarchar, parent_column_id) as [@ColumnId],
		name as [Default/Name],
		definition as [Default/Expression]
	from sys.default_constraints
	where parent_object_id in (select id from #t)

	select object_id as [@TableId], convert(nvarchar, object_id) + '.' + convert(nvarchar, index_id) as [#IndexId],
		Name as [Indexes/Name],
		is_primary_key as [Indexes/IsPrimaryKey],
		convert(bit, case when type = 1 then 1 else 0 end) as [Indexes/IsClustered],
		is_unique as [Indexes/IsUnique],
		filter_definition as [Indexes/Filter]
	from sys.indexes
	where object_id in (select id from #t) and index_id > 0

	select convert(nvarchar, a.object_id) + '.' + convert(nvarchar, index_id) as [@IndexId],
		b.Name as [Columns/Expression],
		convert(bit, 1 - a.is_descending_key) as [Columns/IsAscending]
	from sys.index_columns a
	inner join sys.columns b
		on a.object_id = b.object_id
	and a.column_id = b.column_id
	where a.object_id in (select id from #t) and a.is_included_column = 0
	order by a.object_id, a.index_id, a.key_ordinal

	select a.parent_object_id as [@TableId],
		a.object_id as [#RelationId],
		a.Name as [Relations/Name],
		b.name as [Relations/TableName],
		schema_name(b.schema_id) as [Relations/TableSchema]
	from sys.foreign_keys a
	inner join sys.tables b on a.referenced_object_id = b.object_id
	where a.parent_object_id in (select id from #t)

	select a.constraint_object_id as [@RelationId],
		b.Name as [Columns/Referer],
		c.Name as [Columns/Referee]
	from sys.foreign_key_columns a
	inner join sys.columns b on a.parent_object_id = b.object_id and a.parent_column_id = b.column_id
	inner join sys.columns c on a.referenced_object_id = c.object_id and a.referenced_column_id = c.column_id
	where a.parent_object_id in (select id from #t)
	order by a.constraint_column_id
	";
    }
}
