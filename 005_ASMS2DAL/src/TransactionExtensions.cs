/*
 * Saves DataTable changes to SQL Server tables row by row, loads cached property-set value tables,
 * and realigns the schema with the Properties and PropertySets rows. The public TrySave opens a
 * connection and transaction and hands off to the private TrySave. That method reads the table's
 * column map, which is cached in tableMetadata and may gain a Favourite column on first read. It
 * then picks a delete, insert, update or upsert command per row state and builds each kind once
 * for reuse. TryExecuteAndAccept fills that command from the row, runs it, copies the returned
 * rows back and records failures in RowError. GetPropertySetValues caches whole tables in
 * psvaluescache and returns filtered or sorted copies, and InvalidatePSValues nulls both caches so
 * the next read reloads.
 */
using ASMS2.BO;
using ASMS2.BO.Generic;
using ASMS2.Common;
using Sydevan.Asms2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ASMS2.DAL
{

    public static class TransactionExtensions
    {
        /// <summary>
        /// Walks every entity result that is not valid and appends that result's text once for each
        /// of its validation errors, one per line; returns an empty string when all results are
        /// valid.
        /// </summary>
        public static string GetExceptions(this DbEntityValidationException validationexception)
        {
            var message = string.Empty;

            foreach (var valres in validationexception.EntityValidationErrors)
            {
                if (!valres.IsValid)
                {
                    foreach (var i in valres.ValidationErrors)
                    {
                        message += valres.ToString() + Environment.NewLine;
                    }
                }
            }
            return message;
        }

        /// <summary>
        /// Shared cache instance, used here for the property-set lookup when reading metadata and
        /// for rebuilding views after schema changes.
        /// </summary>
        static ASMS2DALWithCache dalCache = ASMS2DALWithCache.Instance;

        /// <summary>
        /// Maps each table name to its column names and CLR types, ignoring case for both; a stored
        /// null means the table has not been read yet, which is how InvalidatePSValues forces a
        /// reload.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Dictionary<string, Type>> tableMetadata
            = new ConcurrentDictionary<string, Dictionary<string, Type>>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Only letters, digits and underscores pass, which lets the name be placed straight into
        /// the bracketed identifiers and the object_id literal below.
        /// </summary>
        private static readonly Regex TableNameValidator = new Regex(@"^\w+$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Returns the cached column map for a table or reads it with a zero-row query inside the
        /// caller's transaction. For a table with Name but no Favourite that is an ENUM property
        /// set, it also adds and fills Favourite in that same transaction.
        /// </summary>
        private static Dictionary<string, Type> GetTableMetadataAndFix(this SqlTransaction transaction, string tableName)
        {
            if (!TableNameValidator.IsMatch(tableName))
                throw new ArgumentException($"Invalid table name: '{tableName}'", nameof(tableName));

            // GetOrAdd with null only reserves the key, so both a brand-new name and an
            // invalidated entry reach the schema read below.
            Dictionary<string, Type> metadata = tableMetadata.GetOrAdd(tableName, (Dictionary<string, Type>)null);
            if (metadata == null)
            {
                using (var command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // When the table does not exist the IF skips the SELECT, the reader has no
                    // fields, and an empty map is cached; GetPropertySetValues treats that as a
                    // Name/Favourite table with no rows.
                    command.CommandText = $"if object_id('{tableName}') is not null SELECT TOP 0 * FROM [{tableName}]";
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                            metadata = new Dictionary<string, Type>();
                        else
                            metadata = Enumerable
                               .Range(0, reader.FieldCount)
                               .ToDictionary(reader.GetName, reader.GetFieldType, StringComparer.InvariantCultureIgnoreCase);

                    }

                    // Add Favourite to PropertySet Tables
                    if (metadata.ContainsKey("Name") && !metadata.ContainsKey("Favourite")
                        && dalCache.GetPropertySetIdByNameAndType(tableName, ps_type.ENUM) > 0)
                    {
                        command.CommandText = $"ALTER TABLE [{tableName}] Add Favourite bit";   // Create the column
                        command.ExecuteNonQuery();
                        // Rows with a real Name become favourites: Name 'Red' gives 1, while '' or
                        // NULL gives 0 because NULLIF turns '' into NULL.
                        command.CommandText = $"UPDATE [{tableName}] SET Favourite = CASE WHEN NULLIF(Name, '') IS NULL THEN 0 ELSE 1 END";  // Update values
                        command.ExecuteNonQuery();
                        metadata.Add("Favourite", typeof(bool));    // include it in the table's metadata!
                    }

                    // Even an empty map is stored, so a missing table stays cached as empty until
                    // InvalidatePSValues clears it.
                    tableMetadata[tableName] = metadata;
                }
            }
            return metadata;
        }

        /// <summary>
        /// Deletes by the row's original Id; SetParameters fills Original_Id from the Original
        /// version, the only version a Deleted row still has.
        /// </summary>
        private static SqlCommand CreateDeleteCommand(this SqlTransaction transaction, string tableName)
        {
            SqlCommand deleteCommand = transaction.Connection.CreateCommand();
            deleteCommand.Transaction = transaction;
            deleteCommand.CommandText = $"DELETE FROM [{tableName}] WHERE Id = @Original_Id";
            deleteCommand.Parameters.Add(new SqlParameter("Original_Id", SqlDbType.Int));

            return deleteCommand;
        }

        private static SqlCommand CreateInsertCommand(this SqlTransaction transaction, string tableName, Dictionary<string, Type> metadata, DataTable dataTable)
        {
            SqlCommand insertCommand = transaction.Connection.CreateCommand();
            foreach (var info in metadata.Where(x => dataTable.Columns.Contains(x.Key)))
            {
                if (!info.Key.ToLower().Equals("id"))
                    insertCommand.Parameters.Add(new SqlParameter() { ParameterName = info.Key });
            }
            // Parameters created without a Direction are Input, so every parameter added above is
            // listed here.
            string columnList = string.Join(",\r\n\t", insertCommand.Parameters.Cast<SqlParameter>().Where(x => x.Direction == ParameterDirection.Input).Select(x => x.ParameterName));
            string valueList = string.Join(",\r\n\t", insertCommand.Parameters.Cast<SqlParameter>().Where(x => x.Direction == ParameterDirection.Input).Select(x => "@" + x.ParameterName));
            insertCommand.CommandText = $"INSERT INTO [{tableName}] ({columnList}) VALUES({valueList})\r\n" +
                $"SELECT * FROM [{tableName}] WHERE Id = scope_identity()\r\n";

            insertCommand.Transaction = transaction;
            return insertCommand;
        }

        /// <summary>
        /// Uses the same parameter set as the insert, sets every non-Id column and then reads the
        /// updated row back so TryExecuteAndAccept can copy it into the DataTable.
        /// </summary>
        private static SqlCommand CreateUpdateCommand(this SqlTransaction transaction, string tableName, Dictionary<string, Type> metadata, DataTable dataTable)
        {
            SqlCommand updateCommand = transaction.Connection.CreateCommand();
            foreach (var info in metadata.Where(x => dataTable.Columns.Contains(x.Key)))
            {
                if (!info.Key.ToLower().Equals("id"))
                    updateCommand.Parameters.Add(new SqlParameter() { ParameterName = info.Key });
            }

            string assignments = string.Join(",\r\n\t", updateCommand.Parameters.Cast<SqlParameter>().Where(x => x.Direction == ParameterDirection.Input).Select(x => $"{x.ParameterName} = @{x.ParameterName}"));
            updateCommand.CommandText = $"UPDATE [{tableName}] SET {assignments} WHERE Id = @Original_Id\r\n" +
                $"SELECT * FROM [{tableName}] WHERE Id = @Original_Id\r\n";

            // Added after the SET list is built so Original_Id is matched in WHERE without being
            // assigned as a column.
            updateCommand.Parameters.Add(new SqlParameter("Original_Id", SqlDbType.Int));
            updateCommand.Transaction = transaction;
            return updateCommand;
        }

        private static SqlCommand CreateUpsertCommand(this SqlTransaction transaction, string tableName, Dictionary<string, Type> metadata, DataTable dataTable)
        {
            var command = transaction.Connection.CreateCommand();
            // Added first as an Output parameter so the Input filters below leave it out of the
            // column and value lists.
            command.Parameters.Add(new SqlParameter("@RowIdentity", SqlDbType.UniqueIdentifier) { Direction = ParameterDirection.Output });
            foreach (var info in metadata.Where(x => dataTable.Columns.Contains(x.Key)))
            {
                if (!info.Key.ToLower().Equals("id"))
                    command.Parameters.Add(new SqlParameter() { ParameterName = info.Key });
            }

            string columnList = string.Join(",\r\n\t", command.Parameters.Cast<SqlParameter>().Where(x => x.Direction == ParameterDirection.Input).Select(x => x.ParameterName));
            string valueList = string.Join(",\r\n\t", command.Parameters.Cast<SqlParameter>().Where(x => x.Direction == ParameterDirection.Input).Select(x => "@" + x.ParameterName));
            // Added after the lists are built so it is not inserted. For an Added row
            // SetParameters gives it DBNull, so an identity match skips the UPDATE but still
            // selects the existing row, which TryExecuteAndAccept then merges into the DataTable.
            command.Parameters.Add(new SqlParameter() { ParameterName = "Original_Id" });
            command.CommandText = "SELECT @RowIdentity = dbo.GetRowIdentity(\r\n" +
                "(\r\n\tSELECT * FROM (SELECT TOP 0 " + columnList + $" FROM [{tableName}]" +
                "\r\n\tUNION ALL\r\n\tSELECT " + valueList + ") a\r\n" +
                "\tFOR XML PATH('Row')\r\n))\r\n" +
                $"DECLARE @existing int\r\nSELECT @existing = Id FROM [{tableName}] WHERE RowIdentity = @RowIdentity Order By Id\r\n" +
                "IF @existing Is Null\r\n" +
                "BEGIN\r\n\t" +
                $"INSERT INTO [{tableName}] (" + columnList + ", RowIdentity) values(" + valueList + ", @RowIdentity)\r\n" +
                "    SELECT * FROM [" + tableName + "] WHERE Id = scope_identity()\r\n" +
                "END\r\n" +
                "ELSE\r\n" +
                "BEGIN\r\n" +
                $"    UPDATE [{tableName}] SET Name = @Name, Favourite = IsNull(@Favourite, 0)\r\n" +
                "    WHERE Id = @existing and @existing = @Original_Id\r\n" +
                $"    SELECT TOP 1 * FROM [{tableName}] WHERE Id = @existing\r\n" +
                "END\r\n";

            command.Transaction = transaction;
            return command;
        }

        /// <summary>
        /// Fills each Input parameter from the row: a name starting with Original_ reads the
        /// Original version of the column after the prefix, and any other name reads the current
        /// value. Null becomes DBNull. Added rows have no Original version, so they get DBNull
        /// there instead.
        /// </summary>
        private static SqlCommand SetParameters(this SqlCommand command, DataRow row)
        {
            foreach (var p in command.Parameters.Cast<SqlParameter>().Where(x => x.Direction == ParameterDirection.Input))
            {
                if (p.ParameterName.StartsWith("Original_"))
                {
                    if (row.RowState == DataRowState.Added)
                        p.Value = DBNull.Value;
                    else
                        p.Value = row.Field<object>(p.ParameterName.Substring("Original_".Length), DataRowVersion.Original) ?? DBNull.Value;
                }
                else
                {
                    p.Value = row.Field<object>(p.ParameterName) ?? DBNull.Value;
                }
            }
            return command;
        }

        /// <summary>
        /// Runs one command for one row and reports success. There are three outcomes: rows
        /// returned are merged into the DataTable and accepted; a result set with no rows is an
        /// error; no result set is valid only for a delete. Any exception is caught and stored in
        /// RowError, so callers only see false.
        /// </summary>
        private static bool TryExecuteAndAccept(this SqlCommand cmd, DataRow row)
        {
            try
            {
                using var reader = SetParameters(cmd, row).ExecuteReader();

                // Insert, update and upsert batches end with a SELECT, so a result set marks a
                // non-delete command.
                if (reader.FieldCount > 0)
                {
                    if (!reader.HasRows)
                    {
                        row.RowError = $"ResultSet was expected, but no response was received";
                        return false;
                    }
                    else
                    if (row.RowState == DataRowState.Deleted)
                    {
                        row.RowError = $"Invalid Deleted RowState for a script that returns data";
                        return false;
                    }

                    while (reader.Read())
                    {
                        int id = reader.GetInt32(reader.GetOrdinal("Id"));

                        // Row lookup by Id below needs a primary key; if the table has none, Id
                        // becomes the key on the caller's table and stays so.
                        if (row.Table.PrimaryKey.Length == 0)
                            row.Table.PrimaryKey = new[] { row.Table.Columns["Id"] };

                        // For an insert returning Id 42 that is not yet in the table, the Added
                        // row itself becomes the target and receives 42. If an upsert returns an
                        // Id already present, that existing row is the target and the Added row is
                        // dropped afterwards.
                        var target = row.Table.Rows.Find(id) // row existed in Dest DataTable (useful on INSERT / UPSERT)
                            ?? (row.RowState == DataRowState.Added ? row : row.Table.NewRow()); // first time fetching row (useful on Deleted only)
 
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var name = reader.GetName(i);
                            var col = row.Table.Columns[name];
                            if (col != null)
                            {
                                // Rows not yet in the table take every column, including read-only
                                // ones; rows already in the table skip read-only columns.
                                if (target.RowState == DataRowState.Detached || !col.ReadOnly)
                                    target[col] = reader.GetValue(i);
                            }
                        }

                        if (target.RowState == DataRowState.Detached)
                            row.Table.Rows.Add(target);

                        target.RowError = string.Empty;
                        // The target now matches the server, so its pending changes are cleared
                        // and it becomes Unchanged.
                        target.AcceptChanges();
                    } 

                    // If the sent row's data went into a different target, its pending change is
                    // undone; for an Added row this removes it from the table, which the save loop
                    // relies on when it does not advance its index.
                    if (row.RowState != DataRowState.Unchanged)
                        row.RejectChanges();
                    return true;
                }
                else
                {
                    // With no result set, only a delete counts as success; accepting a Deleted row
                    // removes it from the table.
                    if (row.RowState != DataRowState.Deleted)
                    {
                        row.RowError = $"ResultSet was expected, but no response was received";
                        return false;
                    } 
                    row.RowError = string.Empty;
                    row.AcceptChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                // A message naming both DELETE and REFERENCE is taken as a foreign-key refusal,
                // and a plain message is shown instead.
                if (message.IndexOf("DELETE", StringComparison.InvariantCultureIgnoreCase) >= 0 &&
                    message.IndexOf("REFERENCE", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    message = "Could not delete this row because it is used";
                row.RowError = message;
                return false;
            }
        }
        /// <summary>
        /// Walks the rows by index rather than with foreach because successful deletes and dropped
        /// duplicate inserts leave the table. The index advances only when the current row stays.
        /// Unchanged rows get no command, and each command kind is built on first use and reused
        /// for later rows.
        /// </summary>
        private static bool TrySave(this SqlTransaction transaction, DataTable dataTable, string tableName, bool allOrNothing)
        {
            bool result = true;

            var metadata = transaction.GetTableMetadataAndFix(tableName);

			SqlCommand insertCommand = null, updateCommand = null, upsertCommand = null, deleteCommand = null;
            for (int i = 0; i < dataTable.Rows.Count; )
            {
                var row = dataTable.Rows[i];
                // A row is empty when every column outside non_valued_columns is null, DBNull or
                // whitespace text. A row holding only Name = 'A' is therefore empty, and so is
                // every row of a table that has only those columns.
                bool empty = true;
                foreach (DataColumn col in row.Table.Columns)
                {
                    // Deleted rows are skipped here because their current values can no longer be
                    // read.
                    if (row.RowState != DataRowState.Deleted && !non_valued_columns.Contains(col.ColumnName))
                    {
                        var val = row.Field<object>(col);
                        if ((val ?? DBNull.Value) is not DBNull && !string.IsNullOrWhiteSpace(val.ToString()))
                        {
                            empty = false;
                            break;
                        }
                    }
                }

                SqlCommand command = null;

                if (row.RowState == DataRowState.Deleted)
                    command = deleteCommand ??= transaction.CreateDeleteCommand(tableName);
                else
                if (row.RowState == DataRowState.Added)
                {
                    if (metadata.ContainsKey("RowIdentity"))
                        command = upsertCommand ??= transaction.CreateUpsertCommand(tableName, metadata, dataTable);
                    else
                        command = insertCommand ??= transaction.CreateInsertCommand(tableName, metadata, dataTable);
                }
                else if (row.RowState == DataRowState.Modified)
                {
                    if (metadata.ContainsKey("RowIdentity"))
                        command = upsertCommand ??= transaction.CreateUpsertCommand(tableName, metadata, dataTable);
                    else
                        command = updateCommand ??= transaction.CreateUpdateCommand(tableName, metadata, dataTable);
                }

                if (command != null)
                {
                    // Empty added or modified rows are never sent to the server and count as
                    // failed.
                    bool ret = (row.RowState == DataRowState.Deleted || !empty) ? command.TryExecuteAndAccept(row) : false;
                    if (empty & !ret)
                    {
                        if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                            row.RowError = $"Empty rows are not allowed!";
                    }

                    // In all-or-nothing mode the first failure stops the walk; the public TrySave
                    // then skips the commit.
                    if (allOrNothing && !ret)
                        // Aborting due to Error on DataTable member
                        return false;

                    if (ret && row.RowState != DataRowState.Unchanged)
                        // deleted successfully, no need to increment index
                    { }
                    else
                        ++i;
                    // Without allOrNothing every row is still tried, and the result is false if
                    // any row failed.
                    result = result && ret;
                }
                else
                    ++i;
            }

            if (insertCommand != null)
                insertCommand.Dispose();

            if (updateCommand != null)
                updateCommand.Dispose();

            if (upsertCommand != null)
                upsertCommand.Dispose();

            if (deleteCommand != null)
                deleteCommand.Dispose();

            return result;
        }
        /// <summary>
        /// Loads a whole table once into psvaluescache within its own connection and transaction;
        /// that transaction also covers a Favourite column added while metadata is read. Each call
        /// returns a new ExtendedDataTable built from a DataView of the cached table, in one of
        /// three shapes: no rows, favourites only, or all rows with favourites first.
        /// </summary>
        public static ExtendedDataTable GetPropertySetValues(string tableName, bool favouriteOnly, int includeId, bool returnEmptyTable = false)
        {
            Stopwatch sw = Stopwatch.StartNew();
            ExtendedDataTable data = new ExtendedDataTable();
            data.BeginInit();
            data.BeginLoadData();
            string text = $"SELECT * FROM [{tableName}]";
            string filter = string.Empty;

            if (favouriteOnly)
            {
                filter += " Favourite = 1";
                // With favouriteOnly and includeId 7 the filter is " Favourite = 1 OR Id = 7", so
                // a selected row that is not a favourite still appears; includeId is ignored
                // without favouriteOnly.
                if (includeId > 0)
                    filter += " OR Id = " + includeId;
            }
            var table = psvaluescache.GetOrAdd(tableName, (ExtendedDataTable)null);
            if (table == null)
            {
                table = new ExtendedDataTable();
                using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
                {
                    conn.Open();
                    using (SqlTransaction tran = conn.BeginTransaction())
                    {
                        var metadata = GetTableMetadataAndFix(tran, tableName);
                        // An empty map means the table does not exist, so the cached table gets
                        // only Name and Favourite and no rows.
                        if (metadata.Count == 0)
                        {
                            table.EnsureColumn("Name", typeof(string));
                            table.EnsureColumn("Favourite", typeof(bool));
                        }
                        else
                        {
                            // Thrown inside the transaction, so it is never committed and nothing
                            // is cached.
                            if (!metadata.ContainsKey("Favourite") & favouriteOnly)
                                throw new InvalidOperationException("Could not load Favourite rows from a table that has no Favourite column");

                            foreach (var item in metadata)
                                table.EnsureColumn(item.Key, item.Value);
                            using (var cmd = tran.Connection.CreateCommand())
                            {
                                cmd.Transaction = tran;
                                cmd.CommandText = text;
                                using var reader = cmd.ExecuteReader();
                                table.Load(reader, LoadOption.OverwriteChanges);
                            }
                        }

                        tran.Commit();
                    }
                }

                // These columns are removed from the cached table, so no returned copy contains
                // them.
                table.RemoveColumns("xp", "rowidentity", "editid");

                psvaluescache[tableName] = table;
            }

            // The "1=0" filter keeps the schema but no rows.
            if (returnEmptyTable)
                data.Load(new DataView(table, "1=0", "", DataViewRowState.CurrentRows).ToTable().CreateDataReader());
            else
            if (favouriteOnly)
                data.Load(new DataView(table, filter, "", DataViewRowState.CurrentRows).ToTable().CreateDataReader());
            else
                // favourites first, then by Name
                data.Load(new DataView(table, "", "Favourite DESC, Name ASC", DataViewRowState.CurrentRows).ToTable().CreateDataReader());

            data.EndLoadData();
            data.EndInit();
            return data;
        }
        /// <summary>
        /// Saves the table's changes in one transaction. Id is made writable first so keys returned
        /// by the server can be written into rows already in the table. In all-or-nothing mode a
        /// failed save is not committed and the DataTable is put back as it was, because rows
        /// already accepted or removed in memory would otherwise not match the rolled-back
        /// database.
        /// </summary>
        public static bool TrySave(this DataTable dataTable, string tableName, bool allOrNothing)
        {
            dataTable.Columns["Id"].ReadOnly = false;
            // With allOrNothing the rows are kept as they were so a rolled back save can put them back.
            var rows = allOrNothing ? dataTable.Rows.Cast<DataRow>().ToArray() : null;
            // Copy keeps the row values and row states, so the restored rows can be saved again.
            var backup = allOrNothing ? dataTable.Copy() : null;

            ASMS2DAL.InvalidateCachedTable(tableName);
            using SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2);
            conn.Open();
            bool ret;
            using (SqlTransaction tran = conn.BeginTransaction())
            {
                ret = tran.TrySave(dataTable, tableName, allOrNothing);
                // Partial saves are committed even when some rows failed; leaving the using block
                // without a commit rolls back a failed all-or-nothing save.
                if (ret || !allOrNothing)
                    tran.Commit();
                else
                    RestoreRows(dataTable, backup, rows);
            }
            return ret;
        }

        /// <summary>
        /// Empties the table and merges the backup back in, giving the key columns the backup's
        /// names because the backup's key points at its own columns. It then copies each RowError
        /// by position from the rows captured before the save, so the failed row stays marked.
        /// </summary>
        private static void RestoreRows(DataTable dataTable, DataTable backup, DataRow[] rows)
        {
            dataTable.Clear();
            dataTable.PrimaryKey = backup.PrimaryKey.Select(c => dataTable.Columns[c.ColumnName]).ToArray();
            dataTable.Merge(backup, false);
            for (int i = 0; i < rows.Length; i++)
                dataTable.Rows[i].RowError = rows[i].RowError;
        }

        /// <summary>
        /// Sets entries to null instead of removing them; both readers treat null as not loaded and
        /// reload on the next call. The View_ entries for the same table are cleared too.
        /// </summary>
        internal static void InvalidatePSValues(string table)
        {
            tableMetadata[table] = null;
            psvaluescache[table] = null;

            tableMetadata["View_" + table] = null;
            psvaluescache["View_" + table] = null;
        }

        /// <summary>
        /// Cached property-set tables by name; unlike tableMetadata this uses the default
        /// case-sensitive comparer.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ExtendedDataTable> psvaluescache = new ConcurrentDictionary<string, ExtendedDataTable>();

        /// <summary>
        /// Columns that do not count as content when deciding whether a row is empty.
        /// </summary>
        static HashSet<string> non_valued_columns = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        {
            "Id", "Name", "DefaultName", "HasCustomName", "RowIdentity", "XP", "Favourite"
        };

        /// <summary>
        /// Runs two steps in one transaction. First it renames each table holding P&lt;id&gt;_
        /// columns of a type 0 property set to that set's name. Then it drops each P&lt;id&gt;_
        /// column whose name no longer equals 'P' + property Id + '_' + property Name, or whose
        /// property is gone. For a column P12_Color, CHARINDEX gives 4, the substring from 2 of
        /// length 2 gives property 12, and a property renamed to Colour makes P12_Colour, so
        /// P12_Color is dropped. Any exception returns at once without regenerating anything.
        /// </summary>
        public static void ValidateDatabaseModel(bool force = false)
        {
            bool requireRegenerate = false;
            try
            {
                using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
                {
                    conn.Open();
                    StringBuilder sbSql = new StringBuilder();
                    using (SqlTransaction tran = conn.BeginTransaction())
                    {
                        using (SqlCommand cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = tran;
                            cmd.CommandText = "select distinct * from\r\n" +
                                "(\r\n" +
                                "select props.TableName, b.Name as NewTableName\r\nfrom\r\n" +
                                "(select a.Name as TableName, b.Name as ColumnName, convert(int, substring(b.Name, 2, CHARINDEX('_', b.Name)-2)) as PropertyId \r\n" +
                                "from sys.tables a\r\n" +
                                "inner join sys.columns b on a.type = 'u' and a.object_id = b.object_id and b.name like 'P[1-9]%[_]%' and b.name not like '%[0-9]x[0-9]%')\r\n" +
                                "props \r\n" +
                                "inner join Properties a\r\n" +
                                "\ton a.Id = props.PropertyId\r\n" +
                                "inner join PropertySets b\r\n" +
                                "\ton b.Id = a.PropertySetId\r\n" +
                                "where b.Type = 0\r\n" +
                                ") a\r\n" +
                                "where a.TableName != a.NewTableName";
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Single quotes are doubled because the names are placed
                                    // inside string literals.
                                    sbSql.AppendFormat("EXEC sp_rename '{0}', '{1}';\r\n", reader.GetString(0).Replace("'", "''"), reader.GetString(1).Replace("'", "''"));
                                }
                            }

                            if (sbSql.Length > 0)
                            {
                                cmd.CommandText = sbSql.ToString();
                                cmd.ExecuteNonQuery();

                                requireRegenerate = true;
                                // The builder is reset so the drop batch starts empty; its length
                                // also serves as the variable suffix below.
                                sbSql = new StringBuilder();
                            }

                            cmd.CommandText =
                                "select a.TableName, a.ColumnName, a.NewColumnName\r\n" +
                                "from\r\n" +
                                "(select props.TableName, props.ColumnName, props.PropertyId, \r\n" +
                                "\tcase b.Type when 1 then 'Product' when 2 then 'Location' else b.Name end as NewTableName, \r\n" +
                                "\t'P' + convert(nvarchar, a.Id) + '_' + a.Name as NewColumnName\r\n" +
                                "from\r\n" +
                                "(select a.Name as TableName, b.Name as ColumnName, convert(int, substring(b.Name, 2, CHARINDEX('_', b.Name)-2)) as PropertyId \r\n" +
                                "from sys.tables a\r\n" +
                                "inner join sys.columns b on a.object_id = b.object_id and b.name like 'P[1-9]%[_]%' and b.name not like '%[0-9]x[0-9]%') \r\n" +
                                "props \r\n" +
                                "left join Properties a\r\n" +
                                "\ton a.Id = props.PropertyId\r\n" +
                                "left join PropertySets b\r\n" +
                                "\ton b.Id = a.PropertySetId) a\r\n" +
                                "where a.ColumnName != a.NewColumnName or a.NewColumnName is null\r\n";
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // The current builder length names each @fk variable, and it
                                    // grows with every append, so the variables stay distinct: the
                                    // first is @fk0, the next uses the first block's length. A
                                    // foreign key on a column with that name is dropped before the
                                    // column because SQL Server refuses to drop a column a
                                    // constraint uses.
                                    sbSql.AppendFormat("\r\n" +
                                    "declare @fk{2} nvarchar(1024)\r\n" +
                                    "select @fk{2} = 'alter table ' + object_name(a.object_id) + ' drop constraint ' + OBJECT_NAME(b.constraint_object_id) " +
                                    "from sys.columns a\r\n" +
                                    "inner join sys.foreign_key_columns b\r\n" +
                                    "on b.parent_object_id = a.object_id and b.parent_column_id = a.column_id\r\n" +
                                    "where a.name = '{3}'\r\n" +
                                    "if @fk{2} is not null exec(@fk{2})\r\n" +
                                    "alter table [{0}] drop column [{1}];\r\n", reader.GetString(0).Replace("]", "]]"), reader.GetString(1).Replace("]", "]]"), sbSql.Length, reader.GetString(1).Replace("'", "''"));
                                }
                            }

                            if (sbSql.Length > 0)
                            {
                                cmd.CommandText = sbSql.ToString();
                                cmd.ExecuteNonQuery();

                                requireRegenerate = true;
                            }
                        }
                        tran.Commit();
                    }
                }

            }
            catch (Exception)
            {
                return;
            }

            // Regenerate DAL Tables and ReadOnlyTables
            Asms2DbContext.Regenerate();
            dalCache.Init();

            if (requireRegenerate || force)
                RegenerateViews();
        }

        // Regenerate in SQL the views and custom functions
        public static void RegenerateViews()
        {
            // Runs the three cache updates in order: views, extra views, then custom functions.
            dalCache.UpdateViews();
            dalCache.UpdateExtraViews();
            dalCache.UpdateCustomSPFunctions();
        }


        /// <summary>
        /// Passes both names as parameters to sp_rename, so they need no quoting; it uses its own
        /// connection with no transaction, and errors reach the caller.
        /// </summary>
        public static void RenameTable(string oldName, string newName)
        {
            using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "EXEC sp_rename @oldName, @newName";
                    cmd.Parameters.AddWithValue("@oldName", oldName);
                    cmd.Parameters.AddWithValue("@newName", newName);
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Same as RenameTable but with the 'COLUMN' type, so oldName follows sp_rename's
        /// table.column form.
        /// </summary>
        internal static void RenameColumn(string oldName, string newName)
        {
            using (SqlConnection conn = new SqlConnection(ConfigManager.ConnectionStringASMS2))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "EXEC sp_rename @oldName, @newName, 'COLUMN'";
                    cmd.Parameters.AddWithValue("@oldName", oldName);
                    cmd.Parameters.AddWithValue("@newName", newName);
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteScalar();
                }
            }
        }
    }
}
