using System;
using System.Data;
using System.Linq;

namespace ASMS2.BO
{
	public static partial class DataUtils
	{
		/// <summary>
		/// Brings the outcome of saving <paramref name="saved"/>, the GetChanges copy of
		/// <paramref name="target"/>, back into target: saved rows take the stored values (new Ids
		/// included) and are accepted, deleted rows are removed, failed rows keep their changes
		/// and get the RowError. Rows are matched by Id; new rows, which had none, in order.
		/// </summary>
		public static void MergeAfterSave(DataTable target, DataTable saved)
		{
			var savedRows = saved.Rows.Cast<DataRow>().ToList();
			foreach (var row in target.Rows.Cast<DataRow>().Where(x => x.RowState == DataRowState.Deleted).ToList())
			{
				var failed = savedRows.FirstOrDefault(x => x.RowState == DataRowState.Deleted && Equals(x["Id", DataRowVersion.Original], row["Id", DataRowVersion.Original]));
				if (failed == null)
					row.AcceptChanges();
				else
					row.RowError = failed.RowError;
			}

			var added = target.Rows.Cast<DataRow>().Where(x => x.RowState == DataRowState.Added).ToList();
			int nextAdded = 0;
			foreach (var s in savedRows.Where(x => x.RowState != DataRowState.Deleted))
			{
				var t = s.RowState == DataRowState.Added ? null
					: target.Rows.Cast<DataRow>().FirstOrDefault(x => x.RowState != DataRowState.Added && x.RowState != DataRowState.Deleted && Equals(x["Id"], s["Id"]));
				if (t == null && nextAdded < added.Count)
					t = added[nextAdded++];
				if (t == null)
					continue;
				if (s.RowState != DataRowState.Unchanged)
				{
					t.RowError = s.RowError;
					continue;
				}
				foreach (DataColumn c in saved.Columns)
				{
					var tc = target.Columns[c.ColumnName];
					if (tc == null)
						continue;
					var readOnly = tc.ReadOnly;
					tc.ReadOnly = false;
					t[tc] = s[c];
					tc.ReadOnly = readOnly;
				}
				t.RowError = string.Empty;
				t.AcceptChanges();
			}
		}
	}
}
