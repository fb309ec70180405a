/*
 * Holds SQL Server catalog query text returning one row per column of every user table and view
 * except __MigrationHistory, ordered by table name, with result columns named like
 * TableColumnType's properties.
 */
using System;

namespace Sydevan.Data.Metadata
{
    public class Queries
    {
        /// <summary>
        /// TypeDef joins the type name, a size or precision part and flags, e.g. "int primary key
        /// identity not null order(1)" or "decimal(18, 2) null order(3) reference(Orders)". Listed
        /// fixed types get no size; for types starting with n the byte length is halved, and -1
        /// becomes max.
        /// </summary>
        public static String DATABASE_SCHEMA = @"select object_name(t.object_id) as TableName,
	    c.name as ColumnName,
		type_name(c.user_type_id)
		+ case 
		when type_name(c.user_type_id) in ('sysname','date', 'datetime', 'int', 'float', 'real', 'bit', 'uniqueidentifier')
			then '' 
		when c.precision = 0
		then
			'(' + isnull(convert(nvarchar, nullif(case when type_name(c.system_type_id) like 'n%' then c.max_length / 2 else c.max_length end, -1)), 'max') + ')'
		else
			'(' + convert(nvarchar, c.precision) + ', ' + convert(nvarchar, c.scale) + ')'
		end
		+ case when pkc.index_id is null then '' else ' primary key' end
		+ case c.is_identity when 1 then ' identity' else '' end
		+ case c.is_nullable when 1 then ' null' else ' not null' end
		+ ' order(' + convert(nvarchar, c.column_id) + ')'
		+ isnull(' reference(' + object_name(fkc.referenced_object_id) + ')', '')
		as TypeDef,
		convert(bit, case t.Type when 'v' then 1 else 0 end) as IsView
	from sys.objects t
	inner join sys.columns c on c.object_id = t.object_id
	left join sys.indexes pk on pk.object_id = t.object_id and pk.is_primary_key = 1
	left join sys.index_columns pkc on pkc.object_id = t.object_id and pkc.column_id = c.column_id and pk.index_id = pkc.index_id 
	left join sys.foreign_key_columns fkc on fkc.parent_object_id = t.object_id and fkc.parent_column_id = c.column_id
    where t.name != '__MigrationHistory' and t.type in ('u', 'v')
order by 1";
    }
}
