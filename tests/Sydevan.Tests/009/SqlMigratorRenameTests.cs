/*
 * Builds two tables in memory, one holding a foreign key that refers to a column of the other. It
 * then calls the migrator's private RenameColumn and CreateForeignKey by reflection, on an
 * uninitialized migrator whose script builder and Tables are set by hand. The key is written after
 * the rename, so the expected script shows the rename first and then a constraint that names the
 * new column.
 */
using Sydevan.Data.Migrations;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

namespace Sydevan.Tests._009;

// A custom column renamed by the migrator (a property renamed) is renamed in every table's references to it,
// so the foreign keys that the migrator writes afterwards name the new column.
public class SqlMigratorRenameTests
{
    [Fact]
    public void RenamedColumnIsRenamedInOtherTablesReferences()
    {
        var size = new SqlColumn { Name = "P12_Size", DataType = "int" };
        var parts = new SqlTable { Schema = "dbo", Name = "Parts", Columns = new List<SqlColumn> { new SqlColumn { Name = "Id", DataType = "int" }, size } };
        // Referer is the column in Cuts, and Referee is the column it points to in Parts, the
        // table that the relation names.
        var fk = new SqlRelation { Name = "FK_Cuts_P20_Part", TableSchema = "dbo", TableName = "Parts", Columns = new List<SqlMapping> { new SqlMapping { Referer = "P20_Part", Referee = "P12_Size" } } };
        var cuts = new SqlTable { Schema = "dbo", Name = "Cuts", Columns = new List<SqlColumn> { new SqlColumn { Name = "P20_Part", DataType = "int" } }, Relations = new List<SqlRelation> { fk } };

        var migrator = (SqlMigrator)RuntimeHelpers.GetUninitializedObject(typeof(SqlMigrator));
        var script = new StringBuilder();
        typeof(SqlMigrator).GetField("script", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(migrator, script);
        migrator.Tables = new List<SqlTable> { parts, cuts };
        // The rename changes the SqlColumn object itself and the Referee of every mapping that
        // pointed at the old name.
        typeof(SqlMigrator).GetMethod("RenameColumn", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(migrator, new object[] { parts, size, "P12_Length" });
        typeof(SqlMigrator).GetMethod("CreateForeignKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(migrator, new object[] { cuts, fk });

        Assert.Equal("P12_Length", size.Name);
        // Each statement ends with CRLF, GO and CRLF, so the script splits into batches.
        Assert.Equal("EXEC sp_rename '[dbo].[Parts].[P12_Size]', 'P12_Length', 'COLUMN'\r\nGO\r\n"
            + "ALTER TABLE [dbo].[Cuts] WITH CHECK ADD CONSTRAINT [FK_Cuts_P20_Part] FOREIGN KEY ([P20_Part]) REFERENCES [dbo].[Parts] ([P12_Length])\r\nGO\r\n", script.ToString());
    }
}
