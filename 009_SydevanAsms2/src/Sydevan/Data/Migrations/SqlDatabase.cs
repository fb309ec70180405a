/*
 * Wraps a SQL Server connection string and runs schema checks, scripts, bulk copies and
 * version-driven upgrades against it. Instances come only from Open, which either keeps a full
 * connection string as is or builds one from a local SQLEXPRESS template by splicing values into
 * regex-matched key positions; Use and UseMaster derive new instances aimed at another catalog.
 * Every query goes through Execute<T>, which opens a fresh connection per call and can wrap the
 * delegate in a transaction. Apply ties these together: it reads the stored version, asks the user
 * through message boxes, applies schema and script, then stamps the new version.
 */
using ASMS2;
using ASMS2.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace Sydevan.Data.Migrations
{
    public class SqlDatabase
    {
        /// <summary>
        /// Template for a Windows login against the local SQLEXPRESS instance's master catalog;
        /// Open replaces parts of it rather than building a string from scratch.
        /// </summary>
        private static readonly string IntegratedSecurityConnectionString = @"Data Source=.\sqlexpress;Initial Catalog=master;Integrated Security=SSPI;MultipleActiveResultSets=True";
        /// <summary>
        /// User ID and Password are left empty so their regex groups match a zero-length span that
        /// ReplaceInConnectionString fills, e.g. "User ID=;" becomes "User ID=someuser;".
        /// </summary>
        private static readonly string UserPasswordConnectionString = @"Data Source=.\sqlexpress;Initial Catalog=master;User ID=;Password=;MultipleActiveResultSets=True";
        /// <summary>
        /// Accepts either key spelling and captures up to the next ';'. Open also uses a match here
        /// as its test for whether it was given a full connection string.
        /// </summary>
        private static readonly Regex DbNameMatch = new Regex(@"(?:Initial Catalog|Database)\s*=(?<db>[^;]*)", RegexOptions.IgnoreCase);
        private static readonly Regex ServerMatch = new Regex(@"(?:Data Source|Server)\s*=(?<server>[^;]*)", RegexOptions.IgnoreCase);
        private static readonly Regex UserIdMatch = new Regex(@"User ID\s*=(?<userId>[^;]*)", RegexOptions.IgnoreCase);
        /// <summary>
        /// Also used by GetDatabaseVersion to mask the password before logging.
        /// </summary>
        private static readonly Regex PasswordMatch = new Regex(@"Password\s*=(?<password>[^;]*)", RegexOptions.IgnoreCase);

        public string ConnectionString { get; private set; }

        private SqlDatabase(String connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Finds the regex's single named group (GetGroupNames also returns "0", which the length
        /// filter drops, and Single throws unless exactly one name remains) and replaces only the
        /// captured value. A null value is inserted as an empty string.
        /// </summary>
        private static string ReplaceInConnectionString(string connectionString, Regex regex, string value)
        {
            var group = regex.GetGroupNames().Where(x => x.Length > 1).Single();
            Console.WriteLine("Found: " + group);
            var match = regex.Match(connectionString).Groups[group];
            if (!match.Success)
                throw new ArgumentException(group + " not found in ConnectionString");
            return connectionString.Remove(match.Index, match.Length).Insert(match.Index, value ?? "");
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL string literal; null
        /// stays null.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Doubles ']' so the value can sit inside [bracketed] identifier quoting; null stays null.
        /// </summary>
        private static string SqlName(string value)
        {
            return value?.Replace("]", "]]");
        }

        public static SqlDatabase Open()
        {
            return SqlDatabase.Open(ConfigManager.ConnectionStringASMS2);
        }
        /// <summary>
        /// if databaseOrCs is a db name then other parameter will define server and credentials
        /// if databaseOrCs is a full connection string then it is used as is
        /// </summary>        
        public static SqlDatabase Open(string databaseOrCs, string server = null, string userId = null, string password = null)
        {
            // Any string containing "Initial Catalog=" or "Database=" is taken as a full
            // connection string. A null argument throws from Regex.IsMatch before any check below.
            if (DbNameMatch.IsMatch(databaseOrCs))
            {
                return new SqlDatabase(databaseOrCs);
            }
            else
            {
                string cs = IntegratedSecurityConnectionString;
                // Either credential being non-blank switches to SQL login; the other one, if null,
                // becomes empty.
                if (!string.IsNullOrWhiteSpace(userId) || !string.IsNullOrWhiteSpace(password))
                {
                    cs = UserPasswordConnectionString;
                    cs = ReplaceInConnectionString(cs, UserIdMatch, userId);
                    cs = ReplaceInConnectionString(cs, PasswordMatch, password);
                }
                // Blank values leave the template's master catalog and .\sqlexpress server.
                // Example: Open("Stock", "srv") yields "Data Source=srv;Initial
                // Catalog=Stock;Integrated Security=SSPI;...".
                if (!string.IsNullOrWhiteSpace(databaseOrCs))
                    cs = ReplaceInConnectionString(cs, DbNameMatch, databaseOrCs);
                if (!string.IsNullOrWhiteSpace(server))
                    cs = ReplaceInConnectionString(cs, ServerMatch, server);
                return new SqlDatabase(cs);
            }
        }
        public string DatabaseName
        {
            get
            {
                // Returns the raw captured text, so any spaces after '=' are kept.
                var match = DbNameMatch.Match(ConnectionString).Groups["db"];
                if (!match.Success)
                    throw new ArgumentException("Database name not found in connection string");
                return match.Value;
            }
        }

        public SqlDatabase Use(string db)
        {
            // A null name means master. The comparison ignores case, and a match returns this same
            // instance.
            db = db ?? "master";
            var match = DbNameMatch.Match(ConnectionString).Groups["db"];
            if (!match.Success)
                throw new ArgumentException("Database name not found in connection string");
            if (match.Value.Equals(db, StringComparison.OrdinalIgnoreCase))
                return this;

            // The spliced string still contains the catalog key, so Open keeps it verbatim; the
            // current instance is left unchanged.
            return SqlDatabase.Open(ConnectionString.Remove(match.Index, match.Length).Insert(match.Index, db));
        }

        public SqlDatabase UseMaster()
        {
            return Use("master");
        }
        public bool Exists()
        {
            // Any failure to open, whether a missing database, a rejected login or an unreachable
            // server, reads as false; Reset relies on this to decide whether to drop.
            try
            {
                using (var connection = new SqlConnection(ConnectionString))
                {
                    connection.Open();
                    connection.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public IEnumerable<T> ObjectQuery<T>(string query, IsolationLevel? isolation = null, bool rollback = false) where T : class, new()
        {
            return Execute(cmd => cmd.ObjectQuery<T>(query), isolation, rollback);
        }
        public void BulkInsert(string tableName, IDataReader reader)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();

                using (var bcp = new SqlBulkCopy(cn))
                {
                    // Each reader column is mapped to a destination column of the same name, so
                    // the table must have columns with those names.
                    for (var i = 0; i < reader.FieldCount; i++)
                        bcp.ColumnMappings.Add(reader.GetName(i), reader.GetName(i));

                    bcp.DestinationTableName = tableName;
                    // Rows are sent in batches of 10, with a 600-second timeout for the whole
                    // copy.
                    bcp.BatchSize = 10;
                    bcp.BulkCopyTimeout = 600;
                    bcp.WriteToServer(reader);
                }
            }
        }
        public T Execute<T>(Func<DbCommand, T> fn, IsolationLevel? isolation = null, bool rollback = false)
        {
            // A new connection is opened for every call; nothing is kept between calls.
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                try
                {
                    if (isolation != null)
                    {
                        // If fn throws, the transaction is disposed without commit, which rolls it
                        // back. With rollback true the work runs and its result is returned, but
                        // nothing persists.
                        using (var transaction = connection.BeginTransaction(isolation.Value))
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            T result = fn(command);
                            if (rollback)
                                transaction.Rollback();
                            else
                                transaction.Commit();
                            return result;
                        }
                    }
                    else
                    {
                        using (var command = connection.CreateCommand())
                        {
                            return fn(command);
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

        }
        public List<SqlTable> GetSchema()
        {
            Func<DbCommand, List<SqlTable>> query = cmd => cmd.GetSchema();
            return Execute(query);
        }
        public List<SqlTable> GetCustomSchema()
        {
            Func<DbCommand, List<SqlTable>> query = cmd => cmd.GetCustomSchema();
            return Execute(query);
        }
        public bool ColumnExists(string schema, string table, string column)
        {
            // Schema and table are bracket-quoted first and then quote-escaped, since the
            // bracketed name sits inside the object_id string literal. Converting the count to bit
            // turns any nonzero count into true.
            return Execute(cmd => cmd.ExecuteScalar<bool>($"select convert(bit, count(*)) from sys.columns where name='{SqlLiteral(column)}' and object_id = object_id('[{SqlLiteral(SqlName(schema))}].[{SqlLiteral(SqlName(table))}]')"));
        }
        public bool TableExists(string schema, string name)
        {
            // True only when exactly one table matches both the name and the schema name.
            return Execute(cmd => cmd.ExecuteScalar<int>($"select count(*) from sys.tables where name='{SqlLiteral(name)}' and schema_name(schema_id)='{SqlLiteral(schema)}'") == 1);
        }
        public bool SchemaExists(string schema)
        {
            // schema_id returns NULL for an unknown schema, which arrives as a null int?.
            return Execute(cmd => cmd.ExecuteScalar<int?>($"select schema_id('{SqlLiteral(schema)}')") != null);
        }
        public void Drop()
        {
            // Runs from master because a database cannot be dropped while connected to it;
            // SINGLE_USER WITH ROLLBACK IMMEDIATE first disconnects other sessions and rolls back
            // their transactions.
            UseMaster().Execute(cmd => cmd.Execute($"ALTER DATABASE [{SqlName(DatabaseName)}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE DROP DATABASE [{SqlName(DatabaseName)}]"));
        }
        public void Reset(string initscript = null)
        {
            if (Exists())
                Drop();
            CreateDatabase(initscript);
        }

        public void CreateDatabase(string initscript = null)
        {
            UseMaster().Execute(cmd => cmd.Execute($"create database [{SqlName(DatabaseName)}]"));
            // Discards pooled connections so later calls open new ones instead of reusing
            // connections from before the create, such as those left by a Drop in Reset.
            SqlConnection.ClearAllPools();
            try
            {
                // The init script is handed whole to the command's Execute, which splits it on GO.
                if (!string.IsNullOrWhiteSpace(initscript))
                    Execute(cmd => cmd.Execute(initscript), IsolationLevel.ReadCommitted);
            }
            catch (Exception ex)
            {
                try
                {
                    Drop();
                }//super, even delete failed, we've failed to create database
                catch (Exception delEx)
                {
                    // The drop error becomes the message and the script error the inner exception.
                    throw new Exception(delEx.Message, ex);
                }
                // When the cleanup drop succeeds, the original script error propagates unchanged.
                throw;
            }
        }
        public static IEnumerable<String> SplitCommands(string script)
        {
            script = script ?? "";
            // Matches GO in any case when it begins the script or follows whitespace and ends the
            // script or precedes whitespace; the surrounding whitespace is consumed with it.
            // Example: "A\nGO\nB" matches "\nGO\n" at index 1, yielding "A" and then "B".
            var match = Regex.Match(script, @"(^|\s)GO(\s|$)", RegexOptions.IgnoreCase);
            int last = 0;
            while (match.Success)
            {
                var command = script.Substring(last, match.Index - last);
                // Blank pieces, such as the text before a leading GO, are skipped.
                if (!String.IsNullOrWhiteSpace(command))
                    yield return command;
                last = match.Index + match.Length;
                match = match.NextMatch();
            }
            var remaining = script.Substring(last);
            if (!String.IsNullOrWhiteSpace(remaining))
                yield return remaining;
        }
        public T ExecuteScalar<T>(string command, IsolationLevel? isolation = null, bool rollback = false)
        {
            return Execute(t => t.ExecuteScalar<T>(command), isolation, rollback);
        }
        public int? GetDatabaseVersion()
        {
            int? ver;
            // Without a dbo.ConfigurationSettings table the database counts as unversioned.
            if (!TableExists("dbo", "ConfigurationSettings"))
                return null;
            // If no DatabaseVersion row exists, max returns NULL and the result is null.
            ver = ExecuteScalar<int?>("select convert(int, max(Settings)) from ConfigurationSettings where SettingName = 'DatabaseVersion'", IsolationLevel.ReadCommitted);
            // Password=value is replaced by Password=***** before logging; a null version prints
            // as empty text.
            Logger.Debug("db version for connection string " + PasswordMatch.Replace(this.ConnectionString, "Password=*****") + " reports version " + ver.ToString());
            return ver;
        }
        public void SetDatabaseVersion(int version)
        {
            // Updates when a version row can be read, otherwise inserts one; the number is stored
            // as text.
            if (GetDatabaseVersion() != null)
                Execute("update ConfigurationSettings set Settings = '" + version.ToString() + "' where SettingName = 'DatabaseVersion'");
            else
                Execute("insert into ConfigurationSettings (SettingType, SettingName, SettingFormat, Settings) values ('Param', 'DatabaseVersion', 'Text', '" + version.ToString() + "')");
        }
        public int Execute(string command, IsolationLevel? isolation = null, bool rollback = false)
        {
            // A blank or GO-only script returns 0 without connecting. A non-empty script is handed
            // whole to the command's Execute, which splits it on GO and sends each batch in turn.
            if (SplitCommands(command).Any())
                return Execute(cmd => cmd.Execute(command), isolation, rollback);
            return 0;
        }
        /// <summary>
        /// Returns true only when an upgrade ran. Lifted comparisons are false for a null version,
        /// so an unversioned database skips both dialogs and goes straight to the upgrade. Example:
        /// stored 5 and changeset 7 ask for confirmation, then upgrade to 7; stored 7 returns
        /// false; stored 8 shows an error and throws.
        /// </summary>
        public bool Apply(SqlChangeSet changeset, string upgradescript)
        {
            var ver = this.GetDatabaseVersion();
            if (ver > changeset.DatabaseVersion)
            {
                MessageBox.Show($"The Target Database is more recent then the application. \r\nDatabase Version is {ver} and application is {changeset.DatabaseVersion}. \r\nPlease update the STOCK application.", "STOCK", MessageBoxButton.OK, MessageBoxImage.Error);
                throw new InvalidOperationException("Invalid Database Version");
            }
            if (ver < changeset.DatabaseVersion)
            {
                var result = MessageBox.Show($"WARNING!!!!!! \r\nThe application will update the database." +
                    $" \r\nDatabase Version is {ver} and application is {changeset.DatabaseVersion}. " +
                    $"\r\nClick OK to update the application or CANCEL to close the application.", "STOCK", MessageBoxButton.OKCancel, MessageBoxImage.Error);
                if (result == MessageBoxResult.Cancel)
                    throw new InvalidOperationException("STOCK is higher version than database ... aborting startup");
            }
            if (ver == null || ver.Value < changeset.DatabaseVersion)
            {
                // The version is stamped last, so if the schema step or the script throws, the
                // stored version is left as it was.
                SqlMigrator.ApplySchema(this.ConnectionString, changeset.Tables, changeset.Data);
                this.Execute(upgradescript);
                this.SetDatabaseVersion(changeset.DatabaseVersion);
                return true;
            }
            return false;
        }
    }
}
