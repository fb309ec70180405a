/*
 * Extension methods that run SQL through a DbCommand and turn the results into values,
 * dictionaries or object graphs, and that read table definitions into SqlTable objects. Every
 * method overwrites cmd.CommandText, so a command reused across calls keeps only the last text.
 * ObjectQuery is the core mapper. It reads each result set in turn and builds top-level objects
 * from sets without an '@' column. It attaches later sets' rows to objects registered under '#'
 * key columns, following '/' paths in column names. GetSchema relies on that convention, while
 * GetCustomSchema uses ObjectQuery only for flat rows and assembles the tables itself.
 */
using Sydevan;
using Sydevan.Data.Migrations;
using Newtonsoft;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace Sydevan.Data.Migrations
{
    public static class DataExtensions
    {
        /// <summary>
        /// Resolves the ordinal by name first, so an unknown column name throws from GetOrdinal
        /// before any value is read.
        /// </summary>
        public static T Field<T>(this IDataReader reader, string name)
            => Field<T>(reader, reader.GetOrdinal(name));

        /// <summary>
        /// A database NULL yields default(T): null for reference or nullable types, 0 or false for
        /// value types. Otherwise the boxed value is unboxed with no conversion, so a SQL int read
        /// as long throws InvalidCastException, while object always succeeds.
        /// </summary>
        public static T Field<T>(this IDataReader reader, int fieldIndex)
        {
            if (reader.IsDBNull(fieldIndex))
                return default(T);

            return (T)reader.GetValue(fieldIndex);
        }

        /// <summary>
        /// DBNull becomes null. The cast is an unboxing with no conversion, so T must be the
        /// provider's exact type or object, and a null result only casts to a reference or nullable
        /// T.
        /// </summary>
        public static T ExecuteScalar<T>(this DbCommand cmd, string command)
        {
            cmd.CommandText = command;

            var result = cmd.ExecuteScalar();

            if (result is DBNull)
                result = null;

            return (T)result;
        }

        /// <summary>
        /// Runs each non-blank piece from SqlDatabase.SplitCommands as its own ExecuteNonQuery,
        /// printing it first, and sums the reported counts. A statement that reports -1, such as
        /// DDL, lowers the sum: counts 3, -1 and 2 give 4.
        /// </summary>
        public static int Execute(this DbCommand cmd, string commands)
        {
            int num = 0;
            foreach (var command in SqlDatabase.SplitCommands(commands))
            {
                if (!string.IsNullOrWhiteSpace(command))
                {
                    Console.WriteLine(command);
                    cmd.CommandText = command;
                    // An exception from any statement ends the loop; statements already run are
                    // not undone here.
                    try
                    {
                      num += cmd.ExecuteNonQuery();
                      continue;
                    }
                    catch (Exception ex)
                    {
                      throw ex;
                    }
                  }
            }
            return num;
        }

        /// <summary>
        /// Reads only the first result set, one dictionary per row keyed by column name. NULL
        /// columns are left out, so a missing key means NULL. Two columns with the same name make
        /// Add throw.
        /// </summary>
        public static List<Dictionary<string, object>> DictionaryQuery(this DbCommand cmd, string query)
        {
            List<Dictionary<string, object>> r = new List<Dictionary<string, object>>();
            cmd.CommandText = query;
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                   Dictionary<string, object> element = new Dictionary<string, object>();
                   for (int i = 0; i < reader.FieldCount; i++)
                   {
                       if (!reader.IsDBNull(i))
                       {
                        element.Add(reader.GetName(i), reader.GetValue(i));
                       }
                   }

                    r.Add(element);
                }
            }

            return r;
        }

        /// <summary>
        /// Maps a multi-result-set query onto objects by column-name conventions. A '#' column
        /// names a key under which each created object is registered. An '@' column refers back to
        /// such a key, so that set's rows fill existing objects instead of creating new T. Other
        /// columns are property paths split on '/'. Only objects from sets without an '@' column
        /// are returned.
        /// </summary>
        public static List<T> ObjectQuery<T>(this DbCommand cmd, string query)
        {
            // Maps a key name, without its '#' or '@', to a map from key value to object. Names
            // compare case-insensitively, but values use object equality, so a boxed int key never
            // matches a long or string with the same digits.
            var groups = new Dictionary<string, Dictionary<object, object>>(StringComparer.OrdinalIgnoreCase);

            var items = new List<T>();

            string primaryKeyField = null;

            cmd.CommandText = query;
            using (var reader = cmd.ExecuteReader())
            {
               
                // Sets are handled in order, so an '@' column must name a key declared by an
                // earlier set, or the groups lookup throws KeyNotFoundException.
                do
                {
                  // At most one '@' column per set: two make SingleOrDefault throw, and none
                  // leaves prefix null so every row becomes a new T.
                  var prefix = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).SingleOrDefault(x => x.StartsWith("@"));

                  Dictionary<object, object> elements = null;

                  if (!string.IsNullOrWhiteSpace(prefix))
                    elements = groups[prefix.Substring(1)];

                  // Likewise at most one '#' column per set. Each is added as a new group, so two
                  // sets declaring the same key name make groups.Add throw.
                  var keyname = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).SingleOrDefault(x => x.StartsWith("#"));

                    Dictionary<object, object> optimized = null;

                     if (!string.IsNullOrWhiteSpace(keyname))
                     {
                        if (primaryKeyField == null)
                            primaryKeyField = keyname.Substring(1);

                        optimized = new Dictionary<object, object>();
                        groups.Add(keyname.Substring(1), optimized);
                     }

                    while (reader.Read())
                  {
                    // Root rows create T through its parameterless constructor. Child rows look up
                    // their parent by the '@' value: an unknown value throws KeyNotFoundException,
                    // and a NULL one gives a null key, which the dictionary rejects.
                    object item = elements == null ? Activator.CreateInstance<T>() : elements[Field<object>(reader, prefix)];

                    if (elements == null)                        
                        items.Add((T)item);
                      
                    // Roots are indexed by their own '#' value, so a duplicate key value in one
                    // set throws from Add.
                    if (elements == null && optimized != null)
                      optimized.Add(Field<object>(reader, keyname), item);
                    
                      // There is one list element per row. Every path in this row that passes
                      // through a List property writes into the same new element, so Columns/Name
                      // and Columns/DataType fill one SqlColumn.
                      object list_element = null;

                        for (int i = 0; i < reader.FieldCount; i++)
                      {
                            // NULL columns are skipped, leaving the property as the constructor
                            // set it.
                            if (!reader.IsDBNull(i))
                          {
                              string fullFieldName = reader.GetName(i);

                              // Key and reference columns only steer placement and are never
                              // written to properties.
                              if (fullFieldName.StartsWith("@") || fullFieldName.StartsWith("#") || fullFieldName == prefix)
                              continue;
                              
                              // 'Indexes/Name' gives two segments, walked from the row's object
                              // down to the property that takes the value.
                              var path = fullFieldName.Split('/');
                              object currentObject = item;

                                for (int pathIndex = 0; pathIndex < path.Length; pathIndex++)
                              {
                                    // The segment is resolved on the current object's runtime
                                    // type; a null result throws, naming the segment and type.
                                    PropertyInfo propertyInfo = currentObject.GetType().GetCachedProperty(path[pathIndex], true);
                              
                                    if (propertyInfo == null)
                                  {
                                        throw new ArgumentException("Property " + path[pathIndex] + " not found on type " + currentObject.GetType().Name);
                                  }
                                  
                                    // On the last segment a List<> property gets the raw value
                                    // appended, creating the list when null. Any other property is
                                    // assigned the raw value, so its type must accept the
                                    // provider's type, such as bit to bool, or SetValue throws.
                                    if (pathIndex == path.Length - 1)
                                  {
                                        if (propertyInfo.PropertyType.IsGenericType && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                      {
                                            if (propertyInfo.GetValue(currentObject) == null)
                                          {
                                            // The assignment inside the call stores the new
                                            // instance in the property and in currentObject at
                                            // once.
                                            propertyInfo.SetValue(currentObject, currentObject = Activator.CreateInstance(propertyInfo.PropertyType));
                                          }
                                          else
                                          {
                                                currentObject = propertyInfo.GetValue(currentObject);
                                          }

                                          ((IList)currentObject).Add(reader.GetValue(i));                                          
                                      }
                                      else
                                      {
                                            propertyInfo.SetValue(currentObject, reader.GetValue(i));
                                      }
                                  }
                                  else if (propertyInfo.PropertyType != typeof(string) && propertyInfo.PropertyType.IsClass)
                                  {
                                        if (propertyInfo.GetValue(currentObject) == null)
                                      {
                                            propertyInfo.SetValue(currentObject, currentObject = Activator.CreateInstance(propertyInfo.PropertyType));
                                      }
                                      else
                                      {
                                            currentObject = propertyInfo.GetValue(currentObject);
                                      }
                                      
                                        // A List<> intermediate gets this row's element: made on
                                        // first use from the list's item type, registered under
                                        // the row's '#' value if the set has one, then appended.
                                        // For example, a GetSchema row with @TableId 5, #ColumnId
                                        // '5.1' and Columns/Name 'Id' finds table 5, adds a
                                        // SqlColumn to Columns, stores it under '5.1' and sets
                                        // Name. A later default row with @ColumnId '5.1' then
                                        // reaches that column.
                                        if (propertyInfo.PropertyType.IsGenericType && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                                      {
                                            if (list_element == null)
                                          {
                                                list_element = Activator.CreateInstance(propertyInfo.PropertyType.GetGenericArguments().Single());
                                                
                                                if (optimized != null)
                                                    optimized.Add(Field<object>(reader, keyname), list_element);
                              
                                              ((IList)currentObject).Add(list_element);
                                          }
                                          
                                            currentObject = list_element;
                                      }
                                  }                                  
                              }
                          }
                      }
                  }
                }
                while (reader.NextResult());
            }

            // Nested objects are reachable only through the returned roots' properties.
            return items;
        }

        public static List<SqlTable> GetSchema(this DbCommand cmd)
        {
            // The batch puts user tables other than __MigrationHistory and sysdiagrams into temp
            // table #t. It then returns sets in an order where each '@' column refers to an
            // earlier '#' key: tables, columns, defaults, indexes, index columns, foreign keys,
            // then key column pairs. Column and index keys are strings such as '5.1'. MaxLength is
            // halved for types starting with n because sys.columns counts bytes, so nvarchar(50)
            // reads as 50, while nvarchar(max), stored as -1, becomes 0, which GetSqlType renders
            // as (max).
            var tables = cmd.ObjectQuery<SqlTable>(@"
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
	");



            // Copies the key columns of the primary-key index into PrimaryKey, in the key_ordinal
            // order of the query. A table with no index rows keeps Indexes null and PrimaryKey
            // unset, and two primary-key indexes would make SingleOrDefault throw.
            foreach (var table in tables)
            {
                if (table.Indexes != null)
                {
                    var primaryKey = table.Indexes.SingleOrDefault(x => x.IsPrimaryKey);
                    if (primaryKey != null)
                        table.PrimaryKey = primaryKey.Columns.Select(x => x.Expression).ToList();
                }
            }
            return tables;
        }

        /// <summary>
        /// Builds table definitions from the PropertySets and Properties tables. The query has no
        /// '#' or '@' columns, so ObjectQuery just fills flat SqlCustomColumn rows. The first
        /// branch gives each Type 0 set the fixed Id, Name, EditId, Favourite and RowIdentity
        /// columns. The second adds one 'P' + property id + '_' + name column per property, on a
        /// table chosen by the set's Type. A string property without a length rule gets MaxLength
        /// 0, which GetSqlType renders as nvarchar(max).
        /// </summary>
        public static List<SqlTable> GetCustomSchema(this DbCommand cmd)
        {
            return cmd.ObjectQuery<SqlCustomColumn>(@"select Name as TableName, a.ColumnName, a.DataType, a.MaxLength, a.Precision, a.Scale, a.ReferencedTable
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
	")
      .GroupBy(x => x.TableName)
      .Select(x => new SqlTable
      {
        Schema = "dbo",
        Name = x.Key,
        PrimaryKey = new List<string>() { "Id" },
        Columns = x.Select(y => new SqlColumn
        {
          Name = y.ColumnName,
          DataType = y.DataType,
          MaxLength = y.MaxLength,
          Precision = y.Precision,
          Scale = y.Scale,
          IsIdentity = y.ColumnName.Equals("Id", StringComparison.OrdinalIgnoreCase),
          IsNullable = !y.ColumnName.Equals("Id", StringComparison.OrdinalIgnoreCase)
        }).ToList(),
        Indexes = new List<SqlIndex>()
        {
          new SqlIndex {
            // Each table gets Id as an identity column and the only non-nullable one, backed by a
            // clustered unique primary key named PK_ plus the table name.
            Name = "PK_" + x.Key,
            IsPrimaryKey = true,
            IsClustered = true,
            IsUnique = true,
            Columns = new List<SqlSort>(){
              new SqlSort {
                // Every foreign key maps its column to the referenced table's Id. For example,
                // property 12 'Weight' of type lk on a Type 1 set gives column P12_Weight and
                // relation FK_Product_x_LookupTableItems_By_P12.
                Expression = "Id",
                IsAscending = true
              }
            }
          }
        },
        Relations = x.Where(y => !string.IsNullOrWhiteSpace(y.ReferencedTable))
          .Select(y => new SqlRelation()
          {
            Name = "FK_" + x.Key + "_x_" + y.ReferencedTable + "_By_" + y.GetColumnId(),
            TableSchema = "dbo",
            TableName = y.ReferencedTable,
            Columns = new List<SqlMapping>() { new SqlMapping() { Referer = y.ColumnName, Referee = "Id" } }
          }).ToList()
      }).ToList();
        }
    }
}
