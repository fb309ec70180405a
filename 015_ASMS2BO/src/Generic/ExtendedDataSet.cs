using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ASMS2.BO.Generic
{
	/// <summary>
	/// The DataSet of ExtendedDataTables. With a name formula set, a row whose Name is blank, or
	/// still the one the formula gave, gets its Name from the formula evaluated over the row's
	/// values whenever one of them changes.
	/// </summary>
	[Serializable]
	public class ExtendedDataSet : DataSet
	{
		/// <summary>Evaluates an expression over values (a row's dictionary or an object) with the program's evaluator.</summary>
		public static object Evaluator(string expression, object values)
		{
			return Sydevan.Data.Business.Context.Evaluator(expression, values);
		}

		[NonSerialized]
		readonly ConditionalWeakTable<DataRow, string> computedNames = new ConditionalWeakTable<DataRow, string>();

		string NameFormula;

		/// <summary>Sets the name formula of the tables; refreshRows fills the blank names of the rows already there.</summary>
		public void RefreshReferences(string nameFormula, bool refreshRows)
		{
			NameFormula = string.IsNullOrWhiteSpace(nameFormula) ? null : nameFormula;
			foreach (DataTable t in Tables)
			{
				t.ColumnChanged -= OnColumnChanged;
				t.ColumnChanged += OnColumnChanged;
				if (refreshRows)
					foreach (DataRow r in t.Rows)
						FillName(r);
			}
		}

		void OnColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			if (!"Name".Equals(e.Column.ColumnName, StringComparison.InvariantCultureIgnoreCase))
				FillName(e.Row);
		}

		void FillName(DataRow row)
		{
			if (NameFormula == null || !row.Table.Columns.Contains("Name") || row.RowState == DataRowState.Deleted
				|| !(string.IsNullOrWhiteSpace(row["Name"] as string) || (computedNames.TryGetValue(row, out var computed) && computed == row["Name"] as string)))
				return;
			var values = row.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => row[c] is DBNull ? null : row[c]);
			var name = Convert.ToString(Evaluator(NameFormula, values));
			computedNames.AddOrUpdate(row, name);
			row["Name"] = name;
		}
	}
}
