/*
 * Loads the default schema from an embedded JSON resource and edits one copy of it to play the
 * live database. It then calls a single private migrator method by name to get the T-SQL that
 * method writes. The migrator is created uninitialized, so the helper supplies the script builder
 * and the foreign-key set that the methods use.
 */
using Newtonsoft.Json;
using Sydevan.Data.Migrations;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

namespace Sydevan.Tests._009;

// The T-SQL that SqlMigrator writes for the shipped default schema against a database that lacks parts of it.
// The live schema (read from sys.* on a server) is given here as the migrator's Tables.
public class SqlMigratorTests
{
    /// <summary>
    /// Deserializes afresh on every call, so an edit to one copy never reaches another.
    /// </summary>
    static List<SqlTable> DefaultTables() => JsonConvert.DeserializeObject<SqlChangeSet>(
        typeof(SqlChangeSet).Assembly.GetResourceText("DefaultSchema.DefaultSchema.json")).Tables;

    static string Migrate(List<SqlTable> live, string method, SqlTable table)
    {
        var migrator = (SqlMigrator)RuntimeHelpers.GetUninitializedObject(typeof(SqlMigrator));
        var script = new StringBuilder();
        typeof(SqlMigrator).GetField("script", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(migrator, script);
        // The set of touched foreign keys must exist before the call, because the constructor did
        // not run.
        typeof(SqlMigrator).GetField("m_TouchedForeignKeys", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(migrator, new HashSet<string>());
        migrator.Tables = live;
        typeof(SqlMigrator).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(migrator, new object[] { table });
        return script.ToString();
    }

    [Fact]
    public void MissingColumnIsAddedAndNewTableCreated()
    {
        var live = DefaultTables();
        // Removing the column from the live copy gives AlterTable something to add.
        live.Single(x => x.Name == "ItemLocation").Columns.RemoveAll(x => x.Name == "P37_Quantity");
        var wanted = DefaultTables().Single(x => x.Name == "ItemLocation");
        Assert.Equal("ALTER TABLE [dbo].[ItemLocation] ADD [P37_Quantity] int NULL\r\nGO\r\n", Migrate(live, "AlterTable", wanted));

        var sql = Migrate(live, "CreateTable", DefaultTables().Single(x => x.Name == "ImportExportColumns"));
        Assert.StartsWith("CREATE TABLE [dbo].[ImportExportColumns]\r\n(\r\n\t[Id] int NOT NULL IDENTITY,\r\n", sql);
        Assert.Contains("\t[Name] nvarchar(max) NULL", sql);
        // The primary key is added as its own constraint after the CREATE TABLE statement.
        Assert.Contains("ALTER TABLE [dbo].[ImportExportColumns] ADD CONSTRAINT [PK_ImportExportColumns] PRIMARY KEY CLUSTERED (", sql);
    }

    [Fact]
    public void StartupSchemaLeavesPropertyColumnsToTheData()
    {
        var set = JsonConvert.DeserializeObject<SqlChangeSet>(typeof(SqlChangeSet).Assembly.GetResourceText("DefaultSchema.DefaultSchema.json"));
        set.RemoveCustomProperties();
        var columns = set.Tables.Single(x => x.Name == "ItemLocation").Columns.Select(x => x.Name);
        // P37_Quantity, which the schema holds, is removed, while Id and the PS-prefixed columns
        // stay.
        Assert.Equal(new[] { "Id", "PS1_Location", "PS17_Item" }, columns);
    }
}
