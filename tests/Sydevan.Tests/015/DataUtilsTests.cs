/*
 * Checks DataUtils.MergeAfterSave, which copies the outcome of a save from the changed-rows copy
 * back onto the source table, and the automatic naming of rows in ExtendedDataTable. The merge
 * tests build a table, make one change of each kind, take GetChanges, and then mark that copy as a
 * save would with accepted rows, row errors and new keys. After the merge, accepted rows are
 * Unchanged, errors land on their source rows, generated keys reach added rows and saved deletes
 * are gone.
 */
using System.Data;
using System.Linq;
using ASMS2.BO;
using Xunit;

namespace Sydevan.Tests._015
{
    public class DataUtilsTests
    {
        [Fact]
        public void MergeAfterSaveBringsBackIdsDeletesAndErrors()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            foreach (var i in new[] { 1, 2, 3, 4 })
                table.Rows.Add(i, "n" + i);
            table.AcceptChanges();
            table.Rows[1]["Name"] = "edited";
            table.Rows[2].Delete();
            table.Rows[3]["Name"] = "refused";
            // GetChanges keeps table order, so saved rows 0 to 3 are the edited, deleted, refused
            // and added rows, table rows 1 to 4.
            table.Rows.Add(null, "new");

            // What TransactionExtensions.TrySave leaves in the saved copy.
            var saved = table.GetChanges();
            saved.Rows[0].AcceptChanges();
            saved.Rows[1].RowError = "used";
            saved.Rows[2].RowError = "Empty rows are not allowed!";
            // The added row gets key 10 and is accepted, as after an insert.
            saved.Rows[3]["Id"] = 10;
            saved.Rows[3].AcceptChanges();

            DataUtils.MergeAfterSave(table, saved);

            Assert.Equal(DataRowState.Unchanged, table.Rows[1].RowState);
            Assert.Equal("used", table.Rows[2].RowError);
            // The refused row keeps its Modified state and takes the error from the saved copy.
            Assert.Equal(DataRowState.Modified, table.Rows[3].RowState);
            Assert.Equal("Empty rows are not allowed!", table.Rows[3].RowError);
            Assert.Equal(10, table.Rows[4]["Id"]);
            Assert.Equal(DataRowState.Unchanged, table.Rows[4].RowState);
        }

        [Fact]
        public void MergeAfterSaveDropsSavedDeletes()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Rows.Add(1);
            table.Rows.Add(2);
            table.AcceptChanges();
            table.Rows[0].Delete();
            var saved = table.GetChanges();
            // Accepting the copy removes its deleted row, yet the merge still removes row 1 from
            // the source, leaving only 2.
            saved.AcceptChanges();

            DataUtils.MergeAfterSave(table, saved);

            Assert.Equal(new object[] { 2 }, table.Rows.Cast<DataRow>().Select(x => x["Id"]));
        }
    }
}

namespace Sydevan.Tests._015
{
    public class ExtendedDataTableTests
    {
        [Fact]
        public void NewRowsTakeTheirNameFromTheSetsFormulaUntilOneIsGiven()
        {
            Sydevan.Asms2.Asms2DbContext.Init();
            var dt = new ASMS2.BO.Generic.ExtendedDataTable();
            dt.EnsureColumn("Name", typeof(string));
            dt.EnsureColumn("P1_W", typeof(int));
            // The set's name formula is [P1_W] * 2, so P1_W 12 names the row 24 and 5 names it 10.
            dt.DataSet.RefreshReferences("[P1_W] * 2", false);
            var row = dt.NewRow();
            dt.Add(row);

            Assert.True(dt.GetColumn("P1_W").TrySetConverted(row, "12"));
            Assert.Equal("24", row["Name"]);
            // A value that does not convert to int returns false.
            Assert.False(dt.GetColumn("P1_W").TrySetConverted(row, "x"));
            dt.GetColumn("P1_W").TrySetConverted(row, 5);
            Assert.Equal("10", row["Name"]);
            // Once Name is given directly, later changes to P1_W leave it alone.
            row["Name"] = "mine";
            dt.GetColumn("P1_W").TrySetConverted(row, 7);
            Assert.Equal("mine", row["Name"]);
        }
    }
}
